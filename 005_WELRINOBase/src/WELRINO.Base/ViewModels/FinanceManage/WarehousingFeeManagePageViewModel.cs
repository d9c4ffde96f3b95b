/*
 * Backs a WPF page that lists warehousing fee rows not yet attached to a bill, filters them,
 * exports them and turns selected rows into a bill. Query builds an Oracle WHERE fragment plus a
 * positional argument list from the bound filter properties and splices them into BaseSql. It then
 * runs the statement on a BackgroundWorker and either replaces or appends to DataList before
 * recomputing the quantity, volume and fee totals. The keep, remove, save and return commands
 * reshape DataList in memory through each row's IsSelected flag, with SaveData holding a snapshot
 * that Return restores. Menu("GenerateBill") posts the selected fee IDs for a single client and
 * drops the billed rows locally on success.
 */
using Common;
using Common.Export;
using Common.Ext;
using Common.Ext.Models;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.FinanceManage;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    /// <summary>
    /// View model bound to the warehousing fee page; every settable property raises PropertyChanged
    /// so the view refreshes on assignment.
    /// </summary>
    class WarehousingFeeManagePageViewModel : NotificationObject
    {
        /// <summary>
        /// SQL template with two format slots: {0} receives the filter fragment built in Query and
        /// {1} receives BaseSqlOrder.
        /// </summary>
        string BaseSql;
        string BaseSqlOrder;
        /// <summary>
        /// Holds a Visibility name as text ("Collapsed" or "Visible"); it switches to "Visible"
        /// once SaveData gets rows and back to "Collapsed" in Return.
        /// </summary>
        private string _visible = "Collapsed";
        private string _quantity;
        private string _volume;
        private string _warehousingFee;
        private DataTable _saveData;
        private int _pageCount;
        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="grid"></param>
        public DelegateCommand<DataGrid> ExportCommand { private set; get; }
        /// <summary>
        /// 货主
        /// </summary>
        public DelegateCommand ClientCommand { get; set; }
        /// <summary>
        /// 页面加载
        /// </summary>
        public DelegateCommand LoadedCommand { get; set; }
        /// <summary>
        /// 页面卸载
        /// </summary>
        public DelegateCommand UnLoadedCommand { get; set; }
        /// <summary>
        /// 刷新
        /// </summary>
        public DelegateCommand RefreshCommand { get; set; }
        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; set; }
        /// <summary>
        /// 行双击
        /// </summary>
        public DelegateCommand RowDoubleClickCommand { get; set; }
        /// <summary>
        /// 查询回调方法
        /// </summary>
        public Action<string> SearchAction { get; set; }
        public string Visible { get { return _visible; } set { _visible = value; RaisePropertyChanged("Visible"); } }

        public string Quantity { get { return _quantity; } set { _quantity = value; RaisePropertyChanged("Quantity"); } }
        public string Volume { get { return _volume; } set { _volume = value; RaisePropertyChanged("Volume"); } }
        public string WarehousingFee { get { return _warehousingFee; } set { _warehousingFee = value; RaisePropertyChanged("WarehousingFee"); } }
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                // The panel is only ever revealed here, never hidden: assigning an empty or null
                // table leaves Visible as it was, and only Return collapses it again.
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }

                RaisePropertyChanged("SaveData");
            }
        }
        public int PageCount { get { return _pageCount; } set { _pageCount = value; RaisePropertyChanged("PageCount"); } }
        private int _totalCount;
        public int TotalCount { get { return _totalCount; } set { _totalCount = value; RaisePropertyChanged("TotalCount"); } }

        private DataTable _dataList;
        public DataTable DataList { get { return _dataList; } set { _dataList = value; RaisePropertyChanged("DataList"); } }
        private DataRowView _row;
        public DataRowView Row { get { return _row; } set { _row = value; RaisePropertyChanged("Row"); } }
        private string _selectionFormat;
        public string SelectionFormat { get { return _selectionFormat; } set { _selectionFormat = value; RaisePropertyChanged("SelectionFormat"); } }

        private int? _selectedIndex;
        public int? SelectedIndex { get { return _selectedIndex; } set { _selectedIndex = value; RaisePropertyChanged("SelectedIndex"); } }
        /// <summary>
        /// Set to true on the worker thread when a query starts and back to false in the completion
        /// handler.
        /// </summary>
        private bool? _isLoading = false;
        public bool? IsLoading { get { return _isLoading; } set { _isLoading = value; RaisePropertyChanged("IsLoading"); } }

        /// <summary>
        /// 菜单权限
        /// </summary>
        private MenuPermition _permition = new MenuPermition();
        public MenuPermition Permition { get { return _permition; } set { _permition = value; RaisePropertyChanged("Permition"); } }
        /// <summary>
        /// Visibility flags for menu items; MenuInit sets them from the user's permissions when the
        /// view model is built.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            private System.Windows.Visibility _generateBillVisible = System.Windows.Visibility.Collapsed;
            public System.Windows.Visibility GenerateBillVisible { get { return _generateBillVisible; } set { _generateBillVisible = value; RaisePropertyChanged("GenerateBillVisible"); } }

        }
        #region 查询条件

        private string _clientName;
        private string _sKU;
        private string _depotCode;
        private DateTime? _startTime;
        private DateTime? _endTime;
        private DateTime? _startFeeTime;
        private DateTime? _endFeeTime;
        private int? _paymentStatus;
        public String ClientName { get { return _clientName; } set { _clientName = value; RaisePropertyChanged("ClientName"); } }
        public string SKU { get { return _sKU; } set { _sKU = value; RaisePropertyChanged("SKU"); } }
        public string DepotCode { get { return _depotCode; } set { _depotCode = value; RaisePropertyChanged("DepotCode"); } }

        public DateTime? StartTime { get { return _startTime; } set { _startTime = value; RaisePropertyChanged("StartTime"); } }

        public DateTime? EndTime { get { return _endTime; } set { _endTime = value; RaisePropertyChanged("EndTime"); } }
        public DateTime? StartFeeTime { get { return _startFeeTime; } set { _startFeeTime = value; RaisePropertyChanged("StartFeeTime"); } }

        public DateTime? EndFeeTime { get { return _endFeeTime; } set { _endFeeTime = value; RaisePropertyChanged("EndFeeTime"); } }
        public int? PaymentStatus { get { return _paymentStatus; } set { _paymentStatus = value; RaisePropertyChanged("PaymentStatus"); } }
        #endregion

        /// <summary>
        /// Rebuilt by every Query call: the filter fragment and its positional arguments, whose
        /// order must match the order of the ? placeholders in that fragment.
        /// </summary>
        string parameter;
        List<object> parameters;
        /// <summary>
        /// 菜单
        /// </summary>
        public DelegateCommand<string> MenuCommand { get; set; }
        public WarehousingFeeManagePageViewModel()
        {
            this.ExportCommand = new DelegateCommand<DataGrid>(this.Export);
            LoadedCommand = new DelegateCommand(Loaded);
            ClientCommand = new DelegateCommand(Client);
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            RefreshCommand = new DelegateCommand(Refresh);
            QueryCommand = new DelegateCommand<string>(Query);
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            SearchAction = Search;
            MenuCommand = new DelegateCommand<string>(Menu);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(this.SaveSelected);
            ReturnCommand = new DelegateCommand(this.Return);
            // Runs after the commands are wired so the generate-bill button is shown or hidden
            // before the view binds.
            MenuInit();

            // Lists only fees with no BILL_WAREHOUSING_FEE_ID, so rows already billed never
            // appear. StorageAge is the whole number of days from warehousing to creation, e.g.
            // created 10.5 days after warehousing gives floor(10.5) = 10. depot_code is returned
            // twice, the second time under the alias depot_name, which the export uses.
            BaseSql = @"
                           SELECT T.ID, 
         T.SKU,
         T.QUANTITY,
         T.VOLUME, 
         T.WAREHOUSING_DATE,
         T.FEE,
         T.CREATE_USER,
         T.CREATE_DATE,
         T.MODIFY_USER,
         T.MODIFY_DATE,
         T.STATUS,
         T.MEMO,
         i.depot_code,
         floor(t.create_date-T.WAREHOUSING_DATE) StorageAge,
i.depot_code depot_name,
         c.name client_name,
         b.client_id
         FROM T_WAREHOUSING_FEE T 
          left join t_goods b
          on t.sku = b.sku
          left join T_INVENTORY i
          on b.id = i.goods_id
          --LEFT JOIN t_Depot d
          --on i.depot_code = d.code
          left join t_client c
          on b.client_id = c.id
       where   1=1 and T.BILL_WAREHOUSING_FEE_ID is null {0} {1}
                            ";
            // Newest fee rows first; appended through slot {1} after the filters.
            BaseSqlOrder = @"   order by t.id desc";
        }
        /// <summary>
        /// 货主查询
        /// </summary>
       public  void Client()
        {
            // Modal client picker; ClientName changes only when the dialog returns true, so
            // cancelling keeps the current filter.
            ClientSelectWindow window = new ClientSelectWindow();
            bool? b = window.ShowDialog();
            if (b == true)
            {
                ClientName = window.ClientName;
            }
        }
        /// <summary>
        /// 页面加载
        /// </summary>
        void Loaded()
        {

        }
        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="grid"></param>
       void Export(DataGrid grid)
        {
            // A table without columns is treated like no data at all, since there would be nothing
            // to map export columns to.
            if (DataList == null || DataList.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }

            // The grid's ColumnManager id is the key under which the user's saved column layout is
            // stored; a grid without one gets the default columns below.
            string fileKey = (string)grid.GetValue(ColumnManager.IdProperty);

            ColumnSettingModel settingObject = Common.Utils.SerializeUtils.Deserialize<ColumnSettingModel>();

            List<Column> columns = new List<Column>();
            // Saved columns are used only when a settings object exists and has an entry for this
            // grid's key; otherwise columns stays empty.
            if (settingObject != null && fileKey != null && settingObject.Setting.ContainsKey(fileKey))
            {
                columns = settingObject.Setting[fileKey];
            }
            List<Common.Export.ExcelGridTextColumn> cols = new List<Common.Export.ExcelGridTextColumn>();
            foreach (Column column in columns)
            {
                // The status column is recognised by its localized header text and exported
                // through ResourceUtils.Status so the file shows the PaymentStatus label instead
                // of the raw code.
                if (column.Header.Equals(Language.Get("Lang.State")))
                {
                    cols.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", (object value) => WELRINO.Base.Utils.ResourceUtils.Status("PaymentStatus", value)));
                }
                else
                {
                    cols.Add(new Common.Export.ExcelGridTextColumn(column.Header, column.Path));
                }
            }
            // Fallback when no saved layout exists or the saved layout is empty: ten fixed columns
            // whose paths match the upper-case column names from BaseSql.
            if (cols.Count.Equals(0))
            {
                cols.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENT_NAME"));
                cols.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.SKU"), "SKU"));
                cols.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Quantity"), "QUANTITY"));
                cols.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Volume"), "VOLUME"));
                cols.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.WareHousingDate"), "WAREHOUSING_DATE"));
                cols.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.WarehousingFee"), "FEE"));
                cols.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Depot"), "DEPOT_NAME"));
                cols.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.StorageAge"), "STORAGEAGE"));
                cols.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", (object value) => WELRINO.Base.Utils.ResourceUtils.Status("PaymentStatus", value)));
                cols.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
            }

            // The export window is shown non-modally and receives the live DataList, so it exports
            // whatever rows the grid holds at that moment.
            ExportWindow window = new ExportWindow();
            (window.DataContext as ExportViewModel).DataSouce = DataList;
            (window.DataContext as ExportViewModel).Columns = cols;
            (window.DataContext as ExportViewModel).Name = Language.Get("Lang.WarehousingFeeManagement");
            window.Show();
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="type"></param>
        void Query(string type)
        {
            try
            {
                // Resetting both here means each query starts with only the filters currently set.
                parameter = "";
                parameters = new List<object>();
                // Client name uses a contains match built with Oracle's || concatenation, so the
                // name itself travels as a bound argument.
                if (!String.IsNullOrEmpty(ClientName))
                {
                    parameter += " and c.name like '%'||?||'%'";
                    parameters.Add(ClientName);
                }

                if (!String.IsNullOrEmpty(DepotCode))
                {
                    parameter += " and   i.depot_code = ?";
                    parameters.Add(DepotCode);
                }
                // The four date filters are written into the SQL as TO_DATE literals with no
                // arguments; trunc on the column compares whole days, so an end date of 2 includes
                // rows timed anywhere on that day.
                if (StartTime != null)
                {
                    string aFrom = StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    aFrom = $"{"TO_DATE('"}{aFrom}{"','yyyy-MM-dd')"}";
                    parameter += $" AND trunc(t.warehousing_date)>={aFrom}";
                }
                if (EndTime != null)
                {
                    string aTo = EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    aTo = $"{"TO_DATE('"}{aTo}{"','yyyy-MM-dd')"}";
                    parameter += $" AND trunc(t.warehousing_date)<={aTo}";
                }
                if (StartFeeTime != null)
                {
                    string aFrom = StartFeeTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    aFrom = $"{"TO_DATE('"}{aFrom}{"','yyyy-MM-dd')"}";
                    parameter += $" AND trunc(t.CREATE_DATE)>={aFrom}";
                }
                if (EndFeeTime != null)
                {
                    string aTo = EndFeeTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    aTo = $"{"TO_DATE('"}{aTo}{"','yyyy-MM-dd')"}";
                    parameter += $" AND trunc(t.CREATE_DATE)<={aTo}";
                }
                // SKUs are entered one per line: the text is split on CRLF or CR, blank lines are
                // skipped, and each value is trimmed and upper-cased to match upper(t.sku).
                List<string> ObjectList = new List<string>();
                if (!String.IsNullOrWhiteSpace(SKU))
                {
                    foreach (var item in Regex.Split(SKU, "\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            string Text = item.ToString().Trim().ToUpper();
                            ObjectList.Add(Text);
                        }
                    }
                    // BuildInCondition appends the SKU values to parameters itself, so their
                    // placeholders land after the client and depot arguments and before the status
                    // argument, keeping the positional order.
                    parameter += $"and ({BuildInCondition(" upper(t.sku) ", ObjectList, parameters)})";
                }
                // Status is filtered only when one is chosen; null means all statuses.
                if (PaymentStatus != null)
                {
                    parameter += " and   t.status = ?";
                    parameters.Add(PaymentStatus);
                }

                // Type "1" is a fresh query: RowsStart takes PageCount and RowsEnd is 0, and both
                // go to SqlUtils.ConvertSql with the statement.
                if (type == "1")
                {
                    PageArgument.RowsStart = PageCount;
                    PageArgument.RowsEnd = 0;
                }
                // Type "2" loads the next block by moving the window forward 5000 rows, e.g.
                // RowsStart 100 becomes RowsEnd 100 and RowsStart 5100.
                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart += 5000;
                }

                // Order matters: filters fill slot {0} and the ORDER BY slot {1} before the row
                // window is applied by SqlUtils.ConvertSql.
                QuerySql = $"{SqlUtils.ConvertSql(string.Format(BaseSql, parameter, BaseSqlOrder), PageArgument.RowsStart, PageArgument.RowsEnd)}";
                if (!string.IsNullOrEmpty(QuerySql))
                {
                    // The database call runs off the UI thread; results are applied in
                    // RunWorkerCompleted.
                    BackgroundWorker WorkerPageData = new BackgroundWorker();
                    WorkerPageData.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // A fresh query clears the bound table through the dispatcher because
                            // DataList is bound to the grid, which belongs to the UI thread.
                            if (type == "1")
                            {
                                Application.Current.Dispatcher.Invoke(() => DataList?.Clear());
                            }
                            IsLoading = true;
                            // Uses the same parameters list that built QuerySql, so the arguments
                            // line up with its ? placeholders.
                            DataTable table = DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);

                            e.Result = table;
                        }
                        catch (Exception ex)
                        {
                            // On failure e.Result is never set, so the completion handler sees
                            // null, keeps DataList and may show the no-data toast.
                            MessageBox.Show(ex.Message);
                        }
                    };

                    WorkerPageData.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable table = (DataTable)e.Result;
                        if (table != null)
                        {
                            // A fresh query, or a next-block request with no table yet, replaces
                            // DataList; otherwise the new rows are appended.
                            if (type == "1" || DataList == null)
                            {
                                DataList = table;
                            }
                            else if (type == "2")
                            {
                                // Rows are copied by ItemArray because a DataRow cannot belong to
                                // two tables; this relies on both tables having the same column
                                // order.
                                foreach (DataRow row in table.Rows)
                                {
                                    DataList.Rows.Add(row.ItemArray);
                                }
                            }
                            // TotalCount is the number of rows loaded so far, not a database-wide
                            // count.
                            TotalCount = DataList.Rows.Count;

                            // The "true" filter selects every row. With no rows the sums come back
                            // as DBNull, whose ToString gives an empty text.
                            Quantity = DataList.Compute("sum(QUANTITY)", "true").ToString();
                            Volume = DataList.Compute("sum(VOLUME)", "true").ToString();
                            WarehousingFee = DataList.Compute("sum(FEE)", "true").ToString();
                        }
                        // Also reached when the worker failed and DataList was cleared or never
                        // loaded.
                        if (DataList == null || DataList.Rows.Count.Equals(0))
                        {
                            Toast.Show(Language.Get("Lang.Validate.NoData"));
                        }
                        IsLoading = false;
                    };
                    WorkerPageData.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Builds one IN list per 1000 values joined with OR, since Oracle accepts at most 1000
        /// expressions in a single IN list. For 2500 values it returns three groups of 1000, 1000
        /// and 500 placeholders and appends the values to args in the same order. An empty list
        /// yields an empty string.
        /// </summary>
        private static string BuildInCondition(string column, List<string> values, List<object> args)
        {
            List<string> groups = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                List<string> chunk = values.Skip(i).Take(1000).ToList();
                groups.Add($"{column} in ({string.Join(",", chunk.Select(v => "?"))})");
                args.AddRange(chunk);
            }
            return string.Join(" or ", groups);
        }
        /// <summary>
        /// 移除选中行
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand SaveSelectedCommand { get; private set; }

        public DelegateCommand ReturnCommand { get; private set; }
        /// <summary>
        /// 保留选中行
        /// </summary>
        void KeepSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // Every row must have an IsSelected value that bool.Parse accepts; anything else
                // throws and is reported by the catch below.
                var List = (from x in DataList.AsEnumerable()
                            where bool.Parse(x["IsSelected"].ToString())
                            select x).ToList();
                DataTable dataTable = new DataTable();
                // Clone copies only the schema, so the new table starts empty and receives copies
                // of the selected rows; assigning it rebinds the grid.
                dataTable = DataList.Clone();
                foreach (var list in List)
                {
                    dataTable.Rows.Add(list.ItemArray);
                }
                DataList = dataTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 移除选中行
        /// </summary>
        void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // Selected rows are gathered into a list first, because removing rows while
                // enumerating the table itself would break the enumeration.
                var List = (from x in DataList.AsEnumerable()
                            where bool.Parse(x["IsSelected"].ToString())
                            select x).ToList();

                // Removals are in place on DataList, so TotalCount and the sum properties are not
                // refreshed here.
                foreach (var list in List)
                {
                    DataList.Rows.Remove(list);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 保存选中行
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // Builds a snapshot of the selected rows in a new table with the same schema;
                // assigning it to SaveData reveals the saved-rows panel when the snapshot is not
                // empty.
                var List = (from x in DataList.AsEnumerable()
                            where bool.Parse(x["IsSelected"].ToString())
                            select x).ToList();
                DataTable dataTable = new DataTable();
                dataTable = DataList.Clone();
                foreach (var list in List)
                {
                    dataTable.Rows.Add(list.ItemArray);
                }
                SaveData = dataTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void Return()
        {
            try
            {
                // After this DataList and SaveData point to the same table, so later in-place row
                // removals on the grid also change SaveData. If SaveData was never set the grid
                // gets null.
                DataList = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 菜单处理
        /// </summary>
        /// <param name="aOperType"></param>
        void Menu(string aOperType)
        {
            // Only "GenerateBill" is handled; any other operation text is ignored.
            if (aOperType.Equals("GenerateBill"))
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                // Same IsSelected rule as the keep and remove commands; with nothing selected the
                // user is asked to select rows.
                var List = (from x in DataList.AsEnumerable()
                            where bool.Parse(x["IsSelected"].ToString())
                            select x).ToList();
                if (List.Count() > 0)
                {
                    string Result = "";
                    long? ClientId = null;
                    // The user confirms before the client check runs, so a mixed-client selection
                    // is rejected only after OK is pressed.
                    if (System.Windows.MessageBox.Show(Language.Get("Lang.ConfirmCreateBillsSelected", "Lang.WarehousingFee"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        foreach (var item in List)
                        {
                            // Result gets a trailing comma after each ID, e.g. IDs 5 and 7 give
                            // "5,7,".
                            Result += item["ID"].ToString() + ",";
                            long rowClientId;
                            // All selected rows must share one client: a CLIENT_ID that fails to
                            // parse (for example an empty value from the left join) or differs
                            // from the first row stops the whole operation without sending
                            // anything.
                            if (!long.TryParse(item["CLIENT_ID"].ToString(), out rowClientId) || (ClientId != null && ClientId != rowClientId))
                            {
                                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheOneUser"));
                                return;
                            }
                            ClientId = rowClientId;
                        }
                        // Serialized as JSON with the property names fees and clientId, as shown
                        // in the object below.
                        var bill = new
                        {
                            fees = Result,
                            clientId = ClientId
                        };
                        try
                        {
                            string json = JsonConvert.SerializeObject(bill);
                            // The third argument, 300000, is passed through to DataRequest.Post as
                            // given.
                            Common.Result<int?> result = DataRequest.Post<int?>("/pay/warehouseBill", json, 300000);
                            if (result.Status == "success")
                            {
                                // On success the billed rows are removed from the grid locally
                                // instead of re-querying; a re-query would also drop them because
                                // BaseSql excludes billed fees.
                                foreach (var item in List)
                                {
                                    DataList.Rows.Remove(item);
                                }
                                System.Windows.MessageBox.Show(Language.Get("Lang.CreateBillSuccess"));
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(Language.Get("Lang.CreateBillFailed") + " " + Utils.EH.Parse(result.Message));
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
            }
        }
        /// <summary>
        /// 页面卸载
        /// </summary>
        void UnLoaded()
        {
        }

        /// <summary>
        /// 刷新
        /// </summary>
        void Refresh()
        {
            // Refresh always starts a fresh query with the current filters.
            Query("1");
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="str"></param>
        public void Search(string str)
        {

        }
        /// <summary>
        /// 行双击
        /// </summary>
        void RowDoubleClick()
        {

        }
        /// <summary>
        /// 菜单初始
        /// </summary>
        void MenuInit()
        {
            // The generate-bill button stays collapsed, its initial value, unless the user has the
            // BillWarehouseAdd permission.
            if (UserPermition.HasPermition("BillWarehouseAdd"))
            {
                Permition.GenerateBillVisible = Visibility.Visible;
            }
        }

        #region 分页
        private string _querySql;
        /// <summary>
        /// Holds the last SQL built by Query, including its row window; the worker reads this
        /// property when it runs.
        /// </summary>
        public string QuerySql
        {
            get { return _querySql; }
            set
            {
                _querySql = value;
                RaisePropertyChanged("QuerySql");
            }
        }
        #endregion
    }
}
