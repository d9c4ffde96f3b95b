/*
 * A WPF view model for searching inbound orders and acting on the rows the user checks. Query
 * builds a WHERE text with ? placeholders over BaseSql, filling the shared parameters list in the
 * order the placeholders appear. It pages through Common.Model.PageArgument and loads the result
 * on a BackgroundWorker into DataList. Most commands read each row's IsSelected column to pick
 * their targets: KeepSelectedItem, RemoveSelectedItem and SaveSelected reshape the table, the
 * export commands open an ExportWindow, and Menu posts shipping numbers to server endpoints or
 * opens edit dialogs. SelectionChanged fills the PreData and ScanData detail tables, but only
 * while ShowDetail has made the detail panel visible.
 */
using Common;
using Common.Export;
using Common.Models;
using Common.Utils;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using Smith.WPF.HtmlEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.WarehouseManage;
using Res = WELRINO.Base.Data.Language;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    /// <summary>
    /// Prism NotificationObject whose properties each raise PropertyChanged in their setters. The
    /// command properties are wired to private handlers in the constructor, so the view binds to
    /// commands and data tables only.
    /// </summary>
    public class InBoundRecordPageViewModel : NotificationObject
    {
        /// <summary>
        /// Each DelegateCommand below is created once in the constructor and never reassigned, so
        /// bindings made after construction stay valid.
        /// </summary>
        public DelegateCommand DateCommand { get; private set; }
        public DelegateCommand BoxExportsCommand { get; private set; }
        public DelegateCommand ExportsCommand { get; private set; }
        public DelegateCommand SaveSelectedCommand { get; private set; }
        public DelegateCommand ReturnCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand<DataGrid> ExportCommand { get; set; }
        public DelegateCommand ScanListExportCommand { get; set; }

        public DelegateCommand UnLoadedCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand ClientCommand { get; set; }
        public DelegateCommand<string> QueryCommand { get; set; }
        public DelegateCommand RowDoubleClickCommand { get; set; }
        public DelegateCommand SelectionChangedCommand { get; set; }
        public DelegateCommand ShowDetailCommand { get; set; }
        /// <summary>
        /// Delegate to Search, assigned in the constructor so the view can call it with the current
        /// search text.
        /// </summary>
        public Action<string> SearchAction { get; set; }
        public DelegateCommand<string> MenuCommand { get; set; }

        /// <summary>
        /// Query template with three format slots. Query fills them, in order, with the delivery
        /// filter (addWhere), the user filters (queryWhere) and BaseSqlOrder.
        /// </summary>
        private string BaseSql;
        private string BaseSqlOrder;
        /// <summary>
        /// Positional values for the ? placeholders, rebuilt on each Query call. The order must
        /// match the placeholders' order in the final SQL text. addWhere comes first in the
        /// template but never adds a placeholder, so appending in the order queryWhere is built
        /// keeps them aligned.
        /// </summary>
        private List<object> parameters;

        #region Format

        private string _selectionFormat;
        public string SelectionFormat
        {
            get
            {
                return _selectionFormat;
            }
            set
            {
                _selectionFormat = value;
                RaisePropertyChanged("SelectionFormat");
            }
        }
        #endregion
        /// <summary>
        /// Starts as the localized creation-date label. Date toggles it with the out-date label,
        /// and Query compares it against these same localized strings to choose which date column
        /// to filter.
        /// </summary>
        private string _dateType = Res.Get("Lang.CreationDate");

        public string DateType
        {
            get
            {
                return _dateType;
            }
            set
            {
                _dateType = value;
                RaisePropertyChanged("DateType");
            }
        }



        /// <summary>
        /// Paging start used by Query("1"), which copies it into PageArgument.RowsStart before
        /// building the SQL.
        /// </summary>
        private int _pageCount;
        public int PageCount
        {
            get
            {
                return _pageCount;
            }
            set
            {
                _pageCount = value;
                RaisePropertyChanged("PageCount");
            }
        }


        /// <summary>
        /// Status choices produced by InboundStatus in the constructor. Query turns the entries
        /// whose IsSelected is set into an IN list on i.status.
        /// </summary>
        private IList<IntEntry> _dataStatus;
        public IList<IntEntry> DataStatus
        {
            get
            {
                return _dataStatus;
            }
            set
            {
                _dataStatus = value;
                RaisePropertyChanged("dataStatus");
            }
        }



        /// <summary>
        /// With StartTime, this bounds the date filter. If both are set, Query filters an inclusive
        /// day range; if only one is set, it filters that exact day, preferring EndTime.
        /// </summary>
        private DateTime? _endTime;
        public DateTime? EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        private DateTime? _startTime;
        public DateTime? StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }

        /// <summary>
        /// Detail panel switch flipped by ShowDetail. SelectionChanged returns at once while this
        /// is Collapsed, so no detail queries run when the panel is hidden.
        /// </summary>
        private Visibility _detailVisuble = Visibility.Collapsed;

        public Visibility DetailVisuble
        {
            get
            {
                return _detailVisuble;
            }
            set
            {
                _detailVisuble = value;
                RaisePropertyChanged("DetailVisuble");
            }
        }

        /// <summary>
        /// Height paired with DetailVisuble: ShowDetail sets it to 200 on open and 0 on close.
        /// </summary>
        private float _detailHeight;
        public float DetailHeight
        {
            get
            {
                return _detailHeight;
            }
            set
            {
                _detailHeight = value;
                RaisePropertyChanged("DetailHeight");
            }
        }

        /// <summary>
        /// Delivery filter. A null value adds no condition, 1 keeps orders whose latest forward
        /// record has status SUCCESS, and any other value keeps orders without that status.
        /// </summary>
        private int? _isDelivered;
        public int? IsDelivered
        {
            get
            {
                return _isDelivered;
            }
            set
            {
                _isDelivered = value;
                RaisePropertyChanged("IsDelivered");
            }
        }



        private string _handlePerson;
        public string HandlePerson
        {
            get
            {
                return _handlePerson;
            }
            set
            {
                _handlePerson = value;
                RaisePropertyChanged("HandlePerson");
            }
        }

        private DataTable _goodsData;
        public DataTable GoodsData
        {
            get
            {
                return _goodsData;
            }
            set
            {
                _goodsData = value;
                RaisePropertyChanged("GoodsData");
            }
        }

        /// <summary>
        /// Per-SKU comparison of planned, scanned and received quantities for the current row.
        /// Filled by SelectionChanged from sqlB and exported by ScanListExport.
        /// </summary>
        private DataTable _scanData;
        public DataTable ScanData
        {
            get
            {
                return _scanData;
            }
            set
            {
                _scanData = value;
                RaisePropertyChanged("ScanData");
            }
        }

        /// <summary>
        /// Packing-list lines with box number and goods data for the current row. Filled by
        /// SelectionChanged from sqlA and exported by Export(DataGrid).
        /// </summary>
        private DataTable _preData;
        public DataTable PreData
        {
            get
            {
                return _preData;
            }
            set
            {
                _preData = value;
                RaisePropertyChanged("PreData");
            }
        }

        private int? _status;
        public int? Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// String-typed visibility for the saved-selection view. The SaveData setter changes it to
        /// "Visible" and Return sets it back to "Collapsed".
        /// </summary>
        private string _visible = "Collapsed";

        public string Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }
        /// <summary>
        /// Snapshot of checked rows made by SaveSelected and restored by Return.
        /// </summary>
        private DataTable _saveData;
        public DataTable SaveData
        {
            get
            {
                return _saveData;
            }
            set
            {
                _saveData = value;
                // Only a non-empty table switches Visible on. Assigning null or an empty table
                // leaves Visible as it was, and the field is written directly with its own
                // notification.
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }
        }

        /// <summary>
        /// Main result grid. Every selection-based method runs bool.Parse on each row's IsSelected
        /// value, so each row must hold a parseable "True" or "False" there, or the method throws
        /// and shows the error.
        /// </summary>
        private DataTable _dataList;
        public DataTable DataList
        {
            get
            {
                return _dataList;
            }
            set
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
            }
        }

        /// <summary>
        /// Current grid row, read by SelectionChanged for the order ID used in the detail queries.
        /// </summary>
        private DataRowView _row = null;
        public DataRowView Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        private int? _selectedIndex = null;
        public int? SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Busy flag for the main grid. It is raised around the background query and around the
        /// synchronous server posts in Menu.
        /// </summary>
        private bool? _isLoading = false;
        public bool? IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        private bool? _isPreDataLoading = false;
        public bool? IsPreDataLoading
        {
            get
            {
                return _isPreDataLoading;
            }
            set
            {
                _isPreDataLoading = value;
                RaisePropertyChanged("IsPreDataLoading");
            }
        }

        private bool? _isScanDataLoading = false;
        public bool? IsScanDataLoading
        {
            get
            {
                return _isScanDataLoading;
            }
            set
            {
                _isScanDataLoading = value;
                RaisePropertyChanged("IsScanDataLoading");
            }
        }
        /// <summary>
        /// Visibility switches for menu entries. All start Collapsed, and the constructor makes
        /// only ForwardToVisible visible, when the user holds the matching permission.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            private Visibility _modPackVisible = Visibility.Collapsed;
            public Visibility ModPackVisible
            {
                get
                {
                    return _modPackVisible;
                }
                set
                {
                    _modPackVisible = value;
                    RaisePropertyChanged("ModPackVisible");
                }
            }
            private Visibility _forwardToVisible = Visibility.Collapsed;
            public Visibility ForwardToVisible
            {
                get
                {
                    return _forwardToVisible;
                }
                set
                {
                    _forwardToVisible = value;
                    RaisePropertyChanged("ForwardToVisible");
                }
            }
            private Visibility _modVisibility = Visibility.Collapsed;

            public Visibility ModVisible
            {
                get
                {
                    return _modVisibility;
                }
                set
                {
                    _modVisibility = value;
                    RaisePropertyChanged("ModVisible");
                }
            }
        }
        /// <summary>
        /// Created eagerly so the view can bind to Permition's nested properties as soon as the
        /// view model exists.
        /// </summary>
        private MenuPermition _permition = new MenuPermition();
        public MenuPermition Permition
        {
            get
            {
                return _permition;
            }
            set
            {
                _permition = value;
                RaisePropertyChanged("Permition");
            }
        }



        public InBoundRecordPageViewModel()
        {
            // Permission is checked once at construction, so a later change in permissions does
            // not show or hide the forward menu until a new view model is built.
            if(UserPermition.HasPermition("SendinSend")) { 
                Permition.ForwardToVisible = Visibility.Visible;
            }
            DateCommand = new DelegateCommand(Date);
            BoxExportsCommand = new DelegateCommand(BoxExports);
            ExportsCommand = new DelegateCommand(Export);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);
            LoadedCommand = new DelegateCommand(Loaded);
            ExportCommand = new DelegateCommand<DataGrid>(Export);
            ScanListExportCommand = new DelegateCommand(ScanListExport);
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            RefreshCommand = new DelegateCommand(Refresh);
            QueryCommand = new DelegateCommand<string>(Query);
            ClientCommand = new DelegateCommand(Client);
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            SelectionChangedCommand = new DelegateCommand(SelectionChanged);
            ShowDetailCommand = new DelegateCommand(ShowDetail);
            SearchAction = new Action<string>(Search);
            MenuCommand = new DelegateCommand<string>(Menu);
            // With Optional set, InboundStatus supplies the list that Query later inspects for
            // selected status values.
            InboundStatus IS = new InboundStatus();
            IS.Optional = true;
            DataStatus = IS.ProvideValue();

            // pnum counts the order's packages. SKQ concatenates "SKU=qty," pairs over all package
            // details of the order, sorted by SKU, with a null receive quantity counted as 0; for
            // example, details A with 3 received and B with none give "A=3,B=0,". That text is
            // what the SKU filter searches with LIKE. f keeps one T_ORDER_FORWARD row per
            // client_number, the one with the highest id, and joins it on transport_num; its
            // REQUEST, status and memo feed the menu actions, the export and the delivery filter.
            BaseSql = @"
               SELECT  i.id,
               i.client_id,
               i.depot_code,
               i.contact,
               i.contact_tel,
               i.status,
               i.memo,
               i.memo1,
               i.memo2,
               i.memo3,
               i.memo4,
               i.memo5,
               i.create_user,
               i.create_date,
               i.modify_user,
               i.modify_date,
               i.source,
               i.provider,
               i.shipping_num,
               i.transport_mode,
               i.transport_num,
               i.transport_param,
               i.out_date,
               i.weight_pram,
               i.WAREHOUSE_ID,
               (SELECT count(1)  FROM t_package where sendin_order_id = i.id) pnum,
               cli.service_user_name,
               cli.Settler_Name,
               cli.id cli_id,
               cli.MANAGER_NAME,
               cli.name cli_name,
               SKQ.SENDINID,
               SKQ.SKUQ,
               f.REQUEST,
               f.status fstatus,
               f.memo fmemo,
               i.CHECK_IN_SITE
               from T_SENDIN_ORDER I
  LEFT JOIN t_client cli on  cli.id = i.client_id
  LEFT JOIN (SELECT SENDINID,
                    xmlagg(xmlparse(content SKU||'='||QUANTITY||',' wellformed) order by SKU).getclobval() SKUQ
               FROM (SELECT P.SENDIN_ORDER_ID SENDINID,
                            PD.SKU            SKU,
                            nvl(PD.RECEIVE_QTY,0)    QUANTITY
                       FROM T_PACKAGE P, T_PACKAGE_DETAIL PD
                      WHERE P.ID = PD.PACKAGE_ID /*and nvl(PD.RECEIVE_QTY,0)>0*/)
              GROUP BY SENDINID) SKQ 
    ON SKQ.SENDINID = I.ID 
    left join (select * from (select t.*,
               row_number() over(partition by T.client_number order by T.id desc) rn
          from T_ORDER_FORWARD t
         where 1 = 1)
 where rn = '1') f 
    on  i.transport_num = f.client_number 
    where 1=1 {0} {1} {2} ";
            // Newest orders first. The value is passed into the third slot of BaseSql, so it lands
            // after both filter texts.
            BaseSqlOrder = " ORDER BY I.ID DESC";
        }
        /// <summary>
        /// Replaces DataList with a new table holding copies of only the checked rows. Clone copies
        /// the schema but no rows. If nothing is checked, the grid becomes an empty table with the
        /// same columns.
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Res.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // ToList is evaluated before any rows are copied, so the source table is only read
                // during the filter.
                List<DataRow> list = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dataTable = new DataTable();
                dataTable = DataList.Clone();
                foreach (DataRow row in list)
                {
                    dataTable.Rows.Add(row.ItemArray);
                }
                DataList = dataTable;
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }
        /// <summary>
        /// Deletes the checked rows from the current DataList in place. The table object stays the
        /// same, so anything else holding this table, such as SaveData after Return, changes with
        /// it.
        /// </summary>
        private void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Res.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // The query is materialized with ToList first; removing rows while enumerating the
                // live table would change the collection being enumerated.
                foreach (DataRow item in DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList())
                {
                    DataList.Rows.Remove(item);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Copies the checked rows into a new table assigned to SaveData, which also shows the
        /// saved view when at least one row is copied. DataList itself is left unchanged.
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Res.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                List<DataRow> list = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dataTable = new DataTable();
                dataTable = DataList.Clone();
                foreach (DataRow row in list)
                {
                    dataTable.Rows.Add(row.ItemArray);
                }
                SaveData = dataTable;
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }
        /// <summary>
        /// Puts SaveData back as the grid source. Both properties then refer to the same table, so
        /// later edits through DataList also change SaveData. If SaveData is null, the grid becomes
        /// null.
        /// </summary>
        public void Return()
        {
            try
            {
                DataList = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Toggles the detail panel. Opening only sets visibility and height; the data is loaded on
        /// the next SelectionChanged. Closing also empties both detail tables so stale rows are not
        /// shown on reopen.
        /// </summary>
        private void ShowDetail()
        {
            if (DetailVisuble == Visibility.Collapsed)
            {
                DetailVisuble = Visibility.Visible;
                DetailHeight = 200;
                return;
            }
            if (DetailVisuble == Visibility.Visible)
            {
                DetailVisuble = Visibility.Collapsed;
                DetailHeight = 0;
                PreData?.Clear();
                ScanData?.Clear();
            }
        }
        /// <summary>
        /// Exports PreData through a non-modal ExportWindow with four fixed columns. Errors go to
        /// the console only, not to the user.
        /// </summary>
        private void Export(DataGrid DataGrid)
        {
            try
            {
                if (PreData == null || PreData.Rows.Count == 0)
                {
                    MessageBox.Show(Res.Get("Lang.Tips.DataRequired"));
                    return;
                }
                List<ExcelGridTextColumn> columns = new ExcelGridTextColumn[]
                {
                            new ExcelGridTextColumn(Res.Get("Lang.Sku"), "SKU"),
                            new ExcelGridTextColumn(Res.Get("Lang.GOODS_CN_NAME"), "GOODS_CN_NAME"),
                            new ExcelGridTextColumn(Res.Get("Lang.BoxNo"), "BOX_NO"),
                            new ExcelGridTextColumn(Res.Get("Lang.Quantity"), "QUANTITY"),
                }.ToList();

                ExportWindow win = new ExportWindow();
                (win.DataContext as ExportViewModel).DataSouce = PreData;
                (win.DataContext as ExportViewModel).Columns = columns;
                (win.DataContext as ExportViewModel).Name = Res.Get("Lang.ExportData");
                win.Show();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Same flow as the packing export, but for ScanData with its planned, scanned and received
        /// quantity columns.
        /// </summary>
        private void ScanListExport()
        {
            try
            {
                if (ScanData == null || ScanData.Rows.Count == 0)
                {
                    MessageBox.Show(Res.Get("Lang.Tips.DataRequired"));
                    return;
                }
                List<ExcelGridTextColumn> columns = new ExcelGridTextColumn[]
                {
                            new ExcelGridTextColumn(Res.Get("Lang.Sku"), "SKU"),
                            new ExcelGridTextColumn(Res.Get("Lang.GOODS_CN_NAME"), "GOODS_CN_NAME"),
                            new ExcelGridTextColumn(Res.Get("Lang.PreNum"), "PRE_QTY"),
                            new ExcelGridTextColumn(Res.Get("Lang.ScanNum"), "SEND_QTY"),
                            new ExcelGridTextColumn(Res.Get("Lang.ShiftNum"), "RECEIVE_QTY"),
                }.ToList();

                ExportWindow win = new ExportWindow();
                (win.DataContext as ExportViewModel).DataSouce = ScanData;
                (win.DataContext as ExportViewModel).Columns = columns;
                (win.DataContext as ExportViewModel).Name = Res.Get("Lang.ExportData");
                win.Show();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Switches between the two localized date labels. Any other value of DateType is left as
        /// it is.
        /// </summary>
        private void Date()
        {
            if (DateType == Res.Get("Lang.CreationDate"))
            {
                DateType = Res.Get("Lang.OUT_DATE");
                return;
            }
            if (DateType == Res.Get("Lang.OUT_DATE"))
            {
                DateType = Res.Get("Lang.CreationDate");
                return;
            }
        }
        /// <summary>
        /// For each checked order ID in turn, posts {"id": ...} to the export endpoint and expects
        /// Base64 file content in Data, which is decoded and written to the file chosen in a save
        /// dialog. Cancelling the dialog skips that ID and continues with the next. The first
        /// non-success response shows its message and stops the remaining IDs.
        /// </summary>
        private void BoxExports()
        {
            // The null-conditional chain yields null when DataList is null, which the check below
            // treats the same as an empty selection.
            var selectdata = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()))?.Select(i => i["ID"]?.ToString())?.ToList<string>();

            if (selectdata == null || selectdata.Count == 0)
            {
                MessageBox.Show(Res.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            foreach (string id in selectdata)
            {
                var pars = JsonConvert.SerializeObject(new { id = id });
                Result<object> retA = DataRequest.Post<object>(@"/welrino/sendin/export", pars, 300000);
                if (retA.Status == "success")
                {
                    System.Windows.Forms.SaveFileDialog r = new System.Windows.Forms.SaveFileDialog();
                    r.Filter = "Excel文件|*.xls;*.xlsx";
                    r.RestoreDirectory = true;
                    // Each selected order gets its own save dialog, and the suggested file name
                    // carries the current time in the "yyyyMMddmmss" pattern.
                    r.FileName = Res.Get("Lang.BoxsDetails") + DateTime.Now.ToString("yyyyMMddmmss") + ".xlsx";
                    if (r.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {

                        byte[] bytes = Convert.FromBase64String((string)retA.Data);
                        if (File.Exists(r.FileName))
                        {
                            File.Delete(r.FileName);
                        }
                        File.WriteAllBytes(r.FileName, bytes);
                        if (MessageBox.Show(Res.Get("Lang.DownloadCompletedOpenNow"), Res.Get("Lang.Title.Alert"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            Process.Start(r.FileName);
                        }
                    }
                    continue;
                }
                else
                {
                    MessageBox.Show(Res.Get("Lang.DownloadFailed") + retA.Message);
                    return;
                }
            }
        }
        /// <summary>
        /// Exports the whole main grid. The guard checks for columns, not rows, so a table with a
        /// schema but no rows still reaches the export window. Depot codes are turned into names
        /// and STATUS values into localized InboundStatus text as they are written.
        /// </summary>
        private void Export()
        {
            if (DataList == null || DataList.Columns.Count == 0)
            {
                MessageBox.Show(Res.Get("Lang.Tips.DataRequired"));
                return;
            }
            List<ExcelGridTextColumn> columns = new ExcelGridTextColumn[]
            {
                        new ExcelGridTextColumn(Res.Get("Lang.Depot"), "DEPOT_CODE",new ExcelGridConverter(value =>CommonUtils.GetDepotNameByCode(value.ToString()))),
                        new ExcelGridTextColumn(Res.Get("Lang.ContactsUser"), "CONTACT"),
                        new ExcelGridTextColumn(Res.Get("Lang.State"), "STATUS",new ExcelGridConverter(value =>ResourceUtils.Enum("InboundStatus",value)) ),
                        new ExcelGridTextColumn(Res.Get("Lang.ContactPhone"), "CONTACT_TEL"),
                        new ExcelGridTextColumn(Res.Get("Lang.Memo"), "MEMO"),
                        new ExcelGridTextColumn(Res.Get("Lang.CREATE_USER"), "CREATE_USER"),
                        new ExcelGridTextColumn(Res.Get("Lang.CreationDate"), "CREATE_DATE"),
                        new ExcelGridTextColumn(Res.Get("Lang.Modifier"), "MODIFY_USER"),
                        new ExcelGridTextColumn(Res.Get("Lang.MODIFY_DATE"), "MODIFY_DATE"),
                        new ExcelGridTextColumn(Res.Get("Lang.Source"), "SOURCE"),
                        new ExcelGridTextColumn(Res.Get("Lang.ServiceProvider"), "PROVIDER"),
                        new ExcelGridTextColumn(Res.Get("Lang.ShippingNumber"), "SHIPPING_NUM"),
                        new ExcelGridTextColumn(Res.Get("Lang.TransshipmentMode"), "TRANSPORT_MODE"),
                        new ExcelGridTextColumn(Res.Get("Lang.TransshipmentNumber"), "TRANSPORT_NUM"),
                        new ExcelGridTextColumn(Res.Get("Lang.TransshipmentParameters"), "TRANSPORT_PARAM"),
                        new ExcelGridTextColumn(Res.Get("Lang.ClientName"),"CLI_NAME"),
                        new ExcelGridTextColumn(Res.Get("Lang.CustomerService1"),"SERVICE_USER_NAME"),
                        new ExcelGridTextColumn(Res.Get("Lang.Settler"),"SETTLER_NAME"),
                        new ExcelGridTextColumn(Res.Get("Lang.HandlePerson"),"MANAGER_NAME"),
                        new ExcelGridTextColumn(Res.Get("Lang.IsTransfered"),"FSTATUS")
                ,
                        new ExcelGridTextColumn(Res.Get("Lang.ReturnValue"),"FMEMO")
                }.ToList();
            ExportWindow win = new ExportWindow();
            (win.DataContext as ExportViewModel).DataSouce = DataList;
            (win.DataContext as ExportViewModel).Columns = columns;
            (win.DataContext as ExportViewModel).Name = Res.Get("Lang.InboundQuery");
            win.Show();
        }

        /// <summary>
        /// Opens the client picker modally. ClientName changes only when the dialog returns true,
        /// and Query then uses it as a substring filter on cli.name.
        /// </summary>
        public void Client()
        {
            var win = new WELRINO.Base.Views.WIN.ClientSelectWindow();
            if (true == win.ShowDialog())
            {
                ClientName = win.ClientName;
            }
        }

        private void Loaded()
        {
        }

        /// <summary>
        /// Builds an OR of IN lists with at most 1000 placeholders each and appends the matching
        /// values to parameters in the same order. For 2500 values it gives three lists of 1000,
        /// 1000 and 500 placeholders, wrapped in one pair of parentheses. It must be called at the
        /// point in the WHERE text where its placeholders appear.
        /// </summary>
        private string BuildInClause(List<string> values, string column)
        {
            List<string> chunks = new List<string>();
            for (int start = 0; start < values.Count; start += 1000)
            {
                int count = Math.Min(1000, values.Count - start);
                chunks.Add(column + " in (" + string.Join(",", Enumerable.Repeat("?", count)) + ")");
                parameters.AddRange(values.GetRange(start, count));
            }
            return "(" + string.Join(" or ", chunks) + ")";
        }

        /// <summary>
        /// type "1" starts a fresh search and replaces the grid; type "2" fetches the next window
        /// of rows and appends them. Other values run the search without changing the paging state.
        /// </summary>
        private void Query(string type)
        {
            try
            {
                string addWhere = "";
                string queryWhere = "";

                // A fresh list for every search, so values from a previous call never shift
                // placeholder positions.
                parameters = new List<object>();
                if (!string.IsNullOrEmpty(ClientName))
                {
                    // Concatenating '%' around the bound value gives a substring match without
                    // putting the user's text into the SQL.
                    queryWhere += " and cli.name like '%'||?||'%'";
                    parameters.Add(ClientName);
                }
                if (!string.IsNullOrEmpty(SKU))
                {
                    // Matches against the aggregated "SKU=qty," text, so any order whose text
                    // contains the entered value is returned, including orders where it is only
                    // part of a longer SKU.
                    queryWhere += " and SKQ.SKUQ like '%'||?||'%' ";
                    parameters.Add(SKU);
                }
                if (DataStatus != null)
                {
                    // If any checked entry has a null Value, no status filter is added.
                    var StatusList = DataStatus.Where(i => i.IsSelected).Select(i => i.Value).ToList<int?>();
                    if (StatusList.Count > 0 && !StatusList.Contains(null))
                    {
                        string StatusWhere = "";
                        foreach (var item in StatusList)
                        {
                            parameters.Add(item);
                            StatusWhere += ",?";

                        }
                        if (!StatusWhere.Contains(Res.Get("Lang.None")))
                        {
                            // Substring(1) drops the leading comma: three statuses build ",?,?,?"
                            // and become "in (?,?,?)".
                            queryWhere += string.Format("and i.status  in ({0}) ", StatusWhere.Substring(1));
                        }
                    }
                };
                // Dates are compared as yyyy-MM-dd strings on both sides. That fixed, zero-padded
                // format sorts the same way as the dates, so >= and <= act as an inclusive day
                // range that ignores the time of day.
                if (!string.IsNullOrEmpty(DateType))
                {
                    if (DateType == Res.Get("Lang.CreationDate"))
                    {
                        if (StartTime != null && EndTime != null)
                        {
                            parameters.Add(StartTime?.ToString("yyyy-MM-dd"));
                            queryWhere += " and to_char(i.CREATE_DATE,'yyyy-MM-dd') >= ?";
                            parameters.Add(EndTime?.ToString("yyyy-MM-dd"));
                            queryWhere += " and to_char(i.CREATE_DATE,'yyyy-MM-dd') <= ?";
                        }
                        else if ((EndTime ?? StartTime) != null)
                        {
                            // With only one bound set, the filter is an exact day. EndTime wins
                            // when both are checked through ??, though this branch only runs when
                            // exactly one of them is set.
                            string time = (EndTime ?? StartTime)?.ToString("yyyy-MM-dd");
                            parameters.Add(time);
                            queryWhere += " and to_char(i.CREATE_DATE,'yyyy-MM-dd') = ? ";
                        }
                    }
                    if (DateType == Res.Get("Lang.OUT_DATE"))
                    {
                        if (StartTime != null && EndTime != null)
                        {
                            string time = StartTime?.ToString("yyyy-MM-dd");
                            parameters.Add(time);
                            queryWhere += " and to_char(i.out_date,'yyyy-MM-dd') >= ?";
                            string otime = EndTime?.ToString("yyyy-MM-dd");
                            parameters.Add(otime);
                            queryWhere += " and to_char(i.out_date,'yyyy-MM-dd') <= ?";
                        }
                        else if ((EndTime ?? StartTime) != null)
                        {
                            var time = (EndTime ?? StartTime)?.ToString("yyyy-MM-dd");
                            parameters.Add(time);
                            queryWhere += " and to_char(i.out_date,'yyyy-MM-dd') = ? ";
                        }
                    }
                }
                if (IsDelivered != null)
                {
                    if (IsDelivered.Equals(1))
                    {
                        // Goes into addWhere rather than queryWhere, so this filter alone does not
                        // stop the 30-day default below from being added.
                        addWhere += " and nvl(f.STATUS,'') = 'SUCCESS'";
                    }
                    else
                    {
                        // nvl maps a missing forward record to '0', so orders that were never
                        // forwarded also pass this branch.
                        addWhere += " and nvl(f.STATUS,'0') <> 'SUCCESS'";
                    }
                }
                // Waybill input holds one number per line, split on CRLF or CR. Lines are trimmed
                // and blank ones dropped, so a non-blank input always leaves at least one value.
                List<string> OrderList = new List<string>();
                if (!string.IsNullOrWhiteSpace(WaybillNumber))
                {
                    foreach (string item in Regex.Split(WaybillNumber, "\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!item.ToString().Trim().Equals("")) { string t = item.ToString().Trim(); OrderList.Add(t); }
                    }
                    // Each number is tested against both transport_num and shipping_num.
                    // BuildInClause runs twice, so the values are added twice in the order the two
                    // clauses appear; three numbers add six parameters.
                    queryWhere += string.Format("and ({0} or {1})", BuildInClause(OrderList, " i.transport_num "), BuildInClause(OrderList, " i.shipping_num "));
                }
                if (!string.IsNullOrEmpty(Depot))
                {
                    queryWhere += " and i.depot_code = ? ";
                    parameters.Add(Depot);
                }
                if (!string.IsNullOrEmpty(Warehouse))
                {
                    queryWhere += " and i.WAREHOUSE_ID = ? ";
                    parameters.Add(Warehouse);
                }
                // When no user filter produced SQL, the search is limited to orders created within
                // the last 30 days so that an empty form does not return the whole table.
                if (queryWhere == "")
                {
                    queryWhere += string.Format(" AND TRUNC(i.CREATE_DATE)>SYSDATE-30 ");
                }
                // Paging lives in the static Common.Model.PageArgument and moves as a window. With
                // PageCount 5000, type "1" sets RowsStart 5000 and RowsEnd 0; a following type "2"
                // sets RowsEnd 5000 and RowsStart 10000.
                switch (type)
                {
                    case "1":
                        {
                            Common.Model.PageArgument.RowsStart = PageCount;
                            Common.Model.PageArgument.RowsEnd = 0;
                            break;
                        }
                    case "2":
                        {
                            Common.Model.PageArgument.RowsEnd = Common.Model.PageArgument.RowsStart;
                            Common.Model.PageArgument.RowsStart += 5000;
                            break;
                        }
                }
                // The inner Format fills BaseSql's three slots. SqlUtils.ConvertSql then applies
                // the paging values, and the result is stored in QuerySql for the worker.
                QuerySql = string.Format(SqlUtils.ConvertSql(string.Format(BaseSql, addWhere, queryWhere, BaseSqlOrder), Common.Model.PageArgument.RowsStart, Common.Model.PageArgument.RowsEnd));
                if (!string.IsNullOrEmpty(QuerySql))
                {
                    // A fresh search empties the grid and both detail tables before the worker
                    // starts, so earlier results are not shown beside the new ones.
                    if (type == "1")
                    {
                        DataList?.Clear();
                        PreData?.Clear();
                        ScanData?.Clear();
                    }
                    // DoWork runs the query off the UI thread. RunWorkerCompleted runs on the UI
                    // thread that started the worker, so DataList is only replaced there.
                    BackgroundWorker work = new BackgroundWorker();
                    work.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // If the query throws, the error is shown and e.Result stays null,
                            // which the completed handler treats as no data.
                            DataTable QueryData = (DataRequest.Query(QuerySql, parameters.ToArray(), Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true));
                            e.Result = QueryData;
                        }
                        catch (Exception ex) { MessageBox.Show(ex.Message); }
                    };
                    work.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable QueryData = (DataTable)e.Result;
                        if (QueryData != null)
                        {
                            // The first page, or a next page when no table exists yet, replaces
                            // DataList. A next page is appended row by row through ItemArray,
                            // which relies on both tables having the same column order.
                            if (type == "1" || DataList == null)
                            {
                                DataList = QueryData;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow item in QueryData.Rows)
                                {
                                    DataList.Rows.Add(item.ItemArray);
                                }
                            }
                            // Counts the rows loaded so far, not the matching total on the server,
                            // so it grows with each type "2" call.
                            TotalCount = DataList.Rows.Count;
                        }
                        if (DataList == null || DataList.Rows.Count == 0)
                        {
                            Toast.Show(Res.Get("Lang.QueryEmpty"));
                        }
                        IsLoading = false;
                    };
                    work.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs the operation named by the menu. Each if block handles one name and catches its own
        /// errors, and names that match none do nothing.
        /// </summary>
        private void Menu(string aOperType)
        {
            if (aOperType.Equals("ForwardToRequest"))
            {
                try
                {
                    // Writes the REQUEST text of each checked row that has one to
                    // XMLFiles\<transport_num>.xml under the application folder, creating the
                    // folder on first use. File.Create truncates an existing file of the same
                    // name. Only the last file written is offered for opening.
                    string filepath = AppDomain.CurrentDomain.BaseDirectory + @"XMLFiles\";
                    string path = "";
                    foreach (DataRow item in DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList())
                    {
                        if (!string.IsNullOrEmpty(item["REQUEST"].ToString()))
                        {
                            if (!Directory.Exists(filepath))
                            {
                                Directory.CreateDirectory(filepath);
                            }
                            string file = filepath + item["transport_num"].ToString() + ".xml";
                            File.Create(file).Close();
                            StreamWriter sw = new StreamWriter(file);
                            sw.WriteLine(item["REQUEST"]);
                            path = item["transport_num"].ToString() + ".xml";
                            sw.Flush();
                            sw.Close();
                        }
                    }
                    if (!string.IsNullOrEmpty(path) && MessageBox.Show(Res.Get("Lang.DownloadCompletedOpenNow"), Res.Get("Lang.Title.Alert"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        System.Diagnostics.Process.Start(filepath + path);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
            if (aOperType.Equals("ForwardTo"))
            {
                try
                {
                    List<string> OrderList = new List<string>();
                    // Shipping numbers of the checked rows. They are sent as a JSON array such as
                    // [{"shippingNum":"S1"},{"shippingNum":"S2"}] in one post to the transit
                    // endpoint.
                    OrderList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()))?.Select(i => i["SHIPPING_NUM"].ToString())?.ToList();
                    if (OrderList != null && OrderList.Count > 0)
                    {
                        var pars = new List<object>();
                        try
                        {
                            // The post is synchronous on the UI thread, so the busy flag is set
                            // before it and cleared after the result is shown.
                            IsLoading = true;
                            foreach (var item in OrderList)
                            {
                                object s = new { shippingNum = item.ToString() };
                                pars.Add(s);
                            }
                            string YandOrder = JsonConvert.SerializeObject(pars);
                            var retYandOrder = DataRequest.Post<BatchResult>(string.Format(@"/welrino/sendin/transit"), YandOrder, 600000);
                            // On a non-success status, each errorList entry becomes a
                            // "target:message" line in one text dialog; otherwise a single success
                            // box is shown.
                            if (retYandOrder.Status != "success")
                            {
                                string msg = "";
                                foreach (var item in retYandOrder.Data.errorList)
                                {
                                    msg += item.target?.ToString() + ":" + item.message + "\r\n";
                                }
                                MessageUtils.ShowText(Res.Get("Lang.SendToDepotFailed"), msg);
                            }
                            else
                            {
                                MessageBox.Show(Res.Get("Lang.SendSuccess"));
                            }
                            IsLoading = false;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Exception:" + ex.Message);
                            return;
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show("Exception:" + e.Message);
                }
            }
            if (aOperType.Equals("ModStatus"))
            {
                try
                {
                    List<string> OrderList = new List<string>();
                    // Same request shape as ForwardTo, but posted to the delivery endpoint and
                    // reported with update messages.
                    OrderList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["SHIPPING_NUM"].ToString()).ToList();
                    if (OrderList != null && OrderList.Count > 0)
                    {
                        var pars = new List<object>();
                        try
                        {
                            IsLoading = true;
                            foreach (var item in OrderList)
                            {
                                object s = new { shippingNum = item.ToString() };
                                pars.Add(s);
                            }
                            string YandOrder = JsonConvert.SerializeObject(pars);
                            var retYandOrder = DataRequest.Post<BatchResult>(string.Format(@"/welrino/sendin/delivery"), YandOrder, 300000);
                            if (retYandOrder.Status != "success")
                            {
                                string msg = "";
                                foreach (var item in retYandOrder.Data.errorList)
                                {
                                    msg += item.target?.ToString() + ":" + item.message + "\r\n";
                                }
                                MessageUtils.ShowText(Res.Get("Lang.UpdateFailed"), msg);
                            }
                            else
                            {
                                MessageBox.Show(Res.Get("Lang.UpdateSuccess"));
                            }
                            IsLoading = false;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Exception:" + ex.Message);
                            return;
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show("Exception:" + e.Message);
                }
            }
            if (aOperType.Equals("Mod"))
            {
                try
                {
                    // Editing needs exactly one checked row. The dialog gets the DataRowView of
                    // that row from DefaultView, so it works on the grid's live row.
                    var selects = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                    if (selects != null && selects.Count == 1)
                    {
                        try
                        {
                            InBoundDetailWindow win = new InBoundDetailWindow();
                            (win.DataContext as InBoundDetailViewModel).Row = DataList.DefaultView.Cast<DataRowView>().First(v => bool.Parse(v["IsSelected"].ToString()));
                            win.ShowDialog();
                            if (true == win.DialogResult)
                            {
                                // A confirmed edit reruns the first-page search, which resets
                                // paging and reloads the grid instead of patching the single row.
                                Query("1");
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Exception:" + ex.Message);
                            return;
                        }
                    }
                    else
                    {
                        MessageUtils.OnlyOneCanBeSelected();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
            if (aOperType.Equals("ModPack"))
            {
                try
                {
                    // Same single-selection rule as Mod, but opens the package detail dialog with
                    // the row passed as ParaRow.
                    var selects = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                    if (selects != null && selects.Count == 1)
                    {
                        try
                        {
                            InBoundPackDetailWindow win = new InBoundPackDetailWindow();
                            (win.DataContext as InBoundPackDetailWindowViewModel).ParaRow = DataList.DefaultView.Cast<DataRowView>().First(v => bool.Parse(v["IsSelected"].ToString()));
                            win.ShowDialog();
                            if (true == win.DialogResult)
                            {
                                Query("1");
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Exception:" + ex.Message);
                            return;
                        }
                    }
                    else
                    {
                        MessageUtils.OnlyOneCanBeSelected();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }

        }

        private void UnLoaded()
        {
        }
        /// <summary>
        /// Same as a fresh first-page search with the current filters.
        /// </summary>
        private void Refresh()
        {
            Query("1");
        }

        public void Search(string str)
        {
        }

        /// <summary>
        /// Acts on the checked row, not on the row that was double-clicked, because Mod reads the
        /// IsSelected column.
        /// </summary>
        private void RowDoubleClick()
        {
            Menu("Mod");
        }


        /// <summary>
        /// Loads both detail tables for Row's order ID in the background. Nothing runs while the
        /// panel is collapsed or no row is current.
        /// </summary>
        private void SelectionChanged()
        {
            if (DetailVisuble == Visibility.Collapsed)
            {
                return;
            }
            if (Row == null) { return; }
            // The ID is converted to int before it is formatted into the SQL, so only a number
            // reaches the statement text.
            int shippingOrderId = Common.Utils.Converter.Convert<int>(Row["ID"]);
            try
            {
                // Lists every packing-list line of the order with its box number and goods fields,
                // sorted by SKU.
                string sqlA = string.Format(@"SELECT i.id, 
                                             i.sendin_packing_id,
                                             i.goods_id,
                                             i.quantity,
                                             i.status,
                                             i.memo,
                                             i.create_user,
                                             i.create_date,
                                             i.modify_user,
                                             i.modify_date,
                                             p.box_no,
                                             p.sendin_order_id,
                                             g.id g_id,
                                             g.client_id,
                                             g.group_id,
                                             g.goods_cn_name,
                                             g.goods_en_name,
                                             g.goods_img,
                                             g.goods_url,
                                             g.goods_dir,
                                             g.hs_code,
                                             g.sku,
                                             g.declare_value,
                                             g.weight,
                                             g.charged,
                                             g.status g_status,
                                             g.memo g_memo,
                                             g.mark,
                                             g.param,
                                             g.length,
                                             g.width,
                                             g.height
                                        FROM T_SENDIN_PACKING_DETAIL i, T_SENDIN_PACKING_LIST p, t_goods g
                                       where i.sendin_packing_id = p.id and i.goods_id = g.id 
                                         and p.sendin_order_id = {0} order by g.sku", shippingOrderId);
                // Per goods item, compares the planned quantity with the scanned (send) and
                // received sums from active package details. ZT is '0' only when send equals
                // planned and send equals received, with nulls read as 0. For example, planned 10,
                // send 10 and received 8 give '1'. The (+) outer join keeps planned goods that
                // have no scans.
                string sqlB = string.Format(@"
                            select pre.quantity pre_qty,
                                    g.send_qty,g.receive_qty,
                                    decode(nvl(g.send_qty,0)-nvl(pre.quantity,0),0,decode(nvl(g.send_qty,0)-nvl(g.receive_qty,0),0,'0','1'),'1') ZT,
                                    s.sku, s.goods_cn_name
                             from (select ii.goods_id, sum(ii.quantity) quantity
                                     from t_sendin_packing_detail ii, t_sendin_packing_list pp
                                    where ii.sendin_packing_id = pp.id  
                                      and pp.sendin_order_id = {0}
                                    group by ii.goods_id) pre,
                                  (select ii.sku,
                                          sum(ii.send_qty) send_qty,
                                          sum(ii.receive_qty) receive_qty
                                     from t_package_detail ii, t_package pp
                                    where ii.package_id = pp.id and ii.status=1
                                      and pp.sendin_order_id = {0}
                                    group by ii.sku) g,
                                  t_goods s
                            where s.sku = g.sku(+)
                              and pre.goods_id = s.id
                           ", shippingOrderId);
                PreData?.Clear();
                ScanData?.Clear();
                BackgroundWorker work = new BackgroundWorker();
                // Both queries run in one worker and return as a two-item list, data first and
                // scans second, which the completed handler unpacks by position.
                work.DoWork += (sender, e) =>
                {
                    try
                    {
                        IsPreDataLoading = true;
                        IsScanDataLoading = true;
                        DataTable data = DataRequest.Query(sqlA, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
                        DataTable dataScan = DataRequest.Query(sqlB, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
                        List<object> s = new List<object>();
                        s.Add(data);
                        s.Add(dataScan);
                        e.Result = s;
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message); }
                };
                work.RunWorkerCompleted += (sender, e) =>
                {
                    PreData = (DataTable)((List<object>)e.Result)[0];
                    ScanData = (DataTable)((List<object>)e.Result)[1];
                    IsPreDataLoading = false;
                    IsScanDataLoading = false;
                };
                PreData?.Clear();
                ScanData?.Clear();
                work.RunWorkerAsync();
            }
            catch (Exception) { return; }

        }

        /// <summary>
        /// Re-runs the base query wrapped in an outer select filtered on the given id and
        /// overwrites the ItemArray of every DataList row with that ID. A null id does nothing.
        /// </summary>
        private void RefreshRow(int? id)
        {
            if (id == null) { return; }
            string sql = string.Format(@"select * from
                                            ( {0} ) where id={1} ", BaseSql, id);
            var row = DataList.Clone();
            row = DataRequest.Query(sql, Common.Utils.DataColumnUtils.IsSelectedDefaultTrue, true);
            DataRow dRow = row?.Rows[0];
            DataList.Select(string.Format(@"[ID] = {0}", id)).ToList().ForEach(r => { r.ItemArray = dRow.ItemArray; });
        }


        /// <summary>
        /// Rows currently held in DataList after the last search, set in Query's completion
        /// handler.
        /// </summary>
        private int _totalCount;

        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                _totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        /// <summary>
        /// Final SQL of the last search, exposed for binding and read by the background worker.
        /// </summary>
        private string _querySql;
        public string QuerySql
        {
            get
            {
                return _querySql;
            }
            set
            {
                _querySql = value;
                RaisePropertyChanged("QuerySql");
            }
        }

        private string _ClientName;
        public string ClientName
        {
            get
            {
                return _ClientName;
            }
            set
            {
                _ClientName = value;
                RaisePropertyChanged("ClientName");
            }
        }

        private string _SKU;
        public string SKU
        {
            get
            {
                return _SKU;
            }
            set
            {
                _SKU = value;
                RaisePropertyChanged("SKU");
            }
        }

        /// <summary>
        /// Multi-line input; Query splits it by line into values matched against both transport and
        /// shipping numbers.
        /// </summary>
        private string _WaybillNumber;
        public string WaybillNumber
        {
            get
            {
                return _WaybillNumber;
            }
            set
            {
                _WaybillNumber = value;
                RaisePropertyChanged("WaybillNumber");
            }
        }

        /// <summary>
        /// Compared for equality with i.WAREHOUSE_ID when not empty.
        /// </summary>
        private string _warehouse;
        public string Warehouse
        {
            get
            {
                return _warehouse;
            }
            set
            {
                _warehouse = value;
                RaisePropertyChanged("Warehouse");
            }
        }

        /// <summary>
        /// Compared for equality with i.depot_code when not empty.
        /// </summary>
        private string _Depot;
        public string Depot
        {
            get
            {
                return _Depot;
            }
            set
            {
                _Depot = value;
                RaisePropertyChanged("Depot");
            }
        }
    }
}
