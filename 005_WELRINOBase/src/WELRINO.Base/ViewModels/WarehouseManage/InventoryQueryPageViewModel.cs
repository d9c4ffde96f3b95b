/*
 * Backs a WPF inventory query page: it builds an Oracle query over inventory, goods, clients,
 * pending outbound orders and scanned inbound items, runs it on a BackgroundWorker and binds the
 * resulting DataTable to a grid through DataList. Query appends filter text with ? placeholders to
 * the parameter field and pushes the matching values onto parameters in the same order, then fills
 * the {0} and {1} slots of BaseSql and sets paging bounds in PageArgument. Most grid actions read
 * each row's IsSelected column, while ModifySKUUInventory and the SyncSKU menu entry use the
 * current Row instead. SaveSelected and Return keep a side copy in SaveData that can be swapped
 * back into DataList, and Visible follows that copy.
 */
using Common;
using Common.Export;
using Common.Ext;
using Common.Ext.Models;
using Common.Model;
using Common.Utils;
using Common.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Smith.WPF.HtmlEditor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Shapes;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Utils;
using WELRINO.Base.Views;
using WELRINO.Base.Views.WarehouseManage;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    /// <summary>
    /// Exposes Prism commands and change-notifying properties for the view. DataList is the single
    /// table that the query, export, selection and menu handlers all read and replace.
    /// </summary>
    class InventoryQueryPageViewModel : NotificationObject
    {
        /// <summary>
        /// Holds visibility flags for menu entries. MenuInit sets them once from the constructor,
        /// and the view reads them through Permition.
        /// </summary>
        private MenuPermition _permition = new MenuPermition();
        /// <summary>
        /// Each flag starts Collapsed and raises its own change notification, so a menu item stays
        /// hidden until MenuInit or a later assignment shows it.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            private Visibility _handSyncVisible = Visibility.Collapsed;
            public Visibility HandSyncVisible {
                get { return _handSyncVisible; }
                set
                {
                    _handSyncVisible = value;
                    RaisePropertyChanged("HandSyncVisible");
                }
            }
            private Visibility _inventoryRecordVisible= Visibility.Collapsed;
            public Visibility InventoryRecordVisible {
                get { return _inventoryRecordVisible; }
                set
                {
                    _inventoryRecordVisible = value;
                    RaisePropertyChanged("InventoryRecordVisible");
                }
            }
            private Visibility _syncVisible= Visibility.Collapsed;
            public Visibility SyncVisible {
                get { return _syncVisible; }
                set
                {
                    _syncVisible = value;
                    RaisePropertyChanged("SyncVisible");
                }
            }

            public MenuPermition()
            {
            }

        }

        /// <summary>
        /// Each command is wired to its handler before MenuInit runs. ExportCommand receives the
        /// DataGrid as its parameter, QueryCommand receives a string that selects the paging mode,
        /// and MenuCommand receives a string that selects the menu operation.
        /// </summary>
        public InventoryQueryPageViewModel()
        {
            ExportCommand = new DelegateCommand<DataGrid>(Export);
            RemoveSelectedItemCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(SaveSelected);
            ReturnCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(Return);
            ModifySKUUInventoryCommand = new DelegateCommand(ModifySKUUInventory);
            LoadedCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(Loaded);
            UnLoadedCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(UnLoaded);
            RefreshCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(Refresh);
            QueryCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<string>(Query);
            RowDoubleClickCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(RowDoubleClick);
            ClientCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(Client);
            SearchAction = new Action<string>(Search);
            MenuCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<string>(Menu);
            MenuInit();

            // Template for every inventory query: {0} takes the AND-joined filter text built by
            // Query and {1} takes BaseSqlOrder. The Oracle (+) outer joins keep each inventory row
            // even when it has no pending outbound, goods or inbound totals. Available_quantity
            // subtracts quantities on outbound orders with status 1 or 2 for the same goods and
            // depot; with no such orders, nvl falls back to QUANTITY. For example, 10 with 3
            // pending gives 7, and 10 with none gives 10. ZT is 1 when history IN minus OUT equals
            // QUANTITY (15 in, 5 out, 10 on hand gives 1), else 0.
            BaseSql = @"
                  SELECT 
                         i.ID i_ID,
                         i.GOODS_ID,
                         th.THEWAY,
                         i.DEPOT_CODE,
                         i.WEIGHT I_WEIGHT,
                         i.QUANTITY,
                         nvl((i.quantity - ss.quantity),i.quantity) Available_quantity,
                         i.INFERIOR_QTY,
                         i.WARNING_UPPER,
                         i.WARNING_LOWER,
                         i.CREATE_USER I_CREATE_USER,
                         i.CREATE_DATE I_CREATE_DATE,
                         i.MODIFY_USER I_MODIFY_USER,
                         i.MODIFY_DATE I_MODIFY_DATE,
                         i.INBOUND_QTY,
                         i.OUTBOUND_QTY,
                         i.LENGTH        G_LENGTH,
                         i.WIDTH         I_WIDTH,
                         i.HEIGHT        I_HEIGHT,
                         g.ID            G_ID,
                         g.CLIENT_ID,
                         g.GROUP_ID,
                         g.GOODS_CN_NAME,
                         g.GOODS_EN_NAME,
                         g.GOODS_IMG,
                         g.GOODS_URL,
                         g.GOODS_DIR,
                         g.HS_CODE,
                         g.SKU,
                         g.DECLARE_VALUE,
                         g.WEIGHT,
                         g.CHARGED,
                         g.STATUS,
                         g.MEMO          G_MEMO,
                         g.MARK,
                         g.PARAM,
                         g.CREATE_USER,
                         g.CREATE_DATE,
                         g.MODIFY_USER,
                         g.MODIFY_DATE,
                         g.LENGTH,
                         g.WIDTH,
                         g.HEIGHT,
                         g.CLI_NAME,
                         g.CLI_ID,
                         g.service_user_name,
                         g.dir,
                         decode(((select nvl(sum(IN_QTY), 0) - nvl(sum(OUT_QTY), 0)
                                    from t_inventory_history ih
                                   where ih.inventory_id = i.id) - i.QUANTITY),
                                0,
                                1,
                                0) ZT
                          from t_inventory i,
                               (select st.depot_code, ti.goods_id, nvl(sum(ti.quantity), 0) quantity
                                  from t_sendout_item ti, t_sendout_order st
                                 where ti.sendout_order_id = st.id(+)
                                   and st.status in(1,2)
                                 group by ti.goods_id, st.depot_code) ss,
                               (select s.*, c.name CLI_NAME, c.id CLI_ID,c.MANAGER_NAME,
                                 c.service_user_name,(ca1.category_cnname||' '||ca2.category_cnname||' '||ca3.category_cnname) dir from t_goods s join t_client c
                                 on s.client_id = c.id
                                 left join t_goods_group gr
                                 on s.group_id = gr.id
                                 left join T_CATEGORY ca1
                                 on gr.category_id = ca1.category_id 
                                 left join  T_CATEGORY ca2
                                 on ca1.parent_id=ca2.category_id
                                 left join T_CATEGORY ca3
                                 on ca2.parent_id=ca3.category_id
                                 ) g,(SELECT NVL (SUM(SD. QUANTITY), 0) AS THEWAY, sd.GOODS_ID
                           FROM T_SENDIN_SCAN_LIST SI, T_SENDIN_ORDER SIO, t_Sendin_Scan_Detail sd
                           WHERE SI.SENDIN_ORDER_ID = SIO.ID
                           and sd. sendin_scan_id = si.id
                           AND SI. STATUS = 1
                           AND SIO. STATUS IN (2,3,5,6)
                           GROUP BY SD. GOODS_ID) th
                         where i.goods_id = ss.goods_id(+)
                           and i.depot_code = ss.depot_code(+)
                           and i.goods_id = g.id(+)
                           and i.goods_id=th.GOODS_ID(+)
                            {0} {1} ";
            // Fills the {1} slot, so results come newest inventory ID first.
            BaseSqlOrder = " ORDER BY i.ID  DESC";
        }
        /// <summary>
        /// Used as a String.Format template, so any literal braces added to the SQL must be written
        /// as {{ and }}.
        /// </summary>
        private string BaseSql;
        private string BaseSqlOrder;
        /// <summary>
        /// Opens the client picker modally and copies its ClientName only when the dialog returns
        /// true. Cancelling keeps the previous filter value, which Query later matches as a
        /// substring of CLI_NAME.
        /// </summary>
        public void Client()
        {
            WELRINO.Base.Views.WIN.ClientSelectWindow clientSelectWindow = new WELRINO.Base.Views.WIN.ClientSelectWindow();
            if (clientSelectWindow.ShowDialog() == true)
            {
                this.ClientName = clientSelectWindow.ClientName;
            }
        }
        /// <summary>
        /// Narrows the grid to the checked rows. bool.Parse throws on a missing or non-boolean
        /// IsSelected value, and the catch reports that without changing DataList.
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // Materialized into a list first, so the filter is evaluated once over the current
                // rows before the copy starts.
                List<DataRow> list = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable saveTable = new DataTable();
                // Clone copies only the columns. Each ItemArray is added as a new row because a
                // DataRow cannot belong to two tables. Assigning the new table raises DataList's
                // change notification, so the grid rebinds.
                saveTable = DataList.Clone();
                foreach (DataRow row in list)
                {
                    saveTable.Rows.Add(row.ItemArray);
                }
                DataList = saveTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Builds export columns from the saved column layout for this grid, keyed by the grid's
        /// ColumnManager.Id; if no saved layout matches, a fixed default set of headers and column
        /// paths is used. The export window receives the live DataList, not a copy, and opens
        /// non-modally.
        /// </summary>
        private void Export(DataGrid grid)
        {

            if (DataList == null || DataList.Columns.Count == 0)
            {
                System.Windows.MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // tableId is null when the grid has no Id set, which skips the saved-layout lookup.
            string tableId = grid.GetValue(ColumnManager.IdProperty) as string;
            // A null result, or settings with no entry for this tableId, leaves the column list
            // empty and falls through to the defaults below.
            ColumnSettingModel model = SerializeUtils.Deserialize<ColumnSettingModel>();
            List<Common.Ext.Models.Column> colums = new List<Common.Ext.Models.Column>();
            if (model != null && tableId != null && model.Setting.ContainsKey(tableId))
            {
                colums = model.Setting[tableId];
            }
            List<ExcelGridTextColumn> exportColumns = new List<ExcelGridTextColumn>();
            foreach (var c in colums)
            {
                exportColumns.Add(new ExcelGridTextColumn(c.Header, c.Path));
            }
            // Reached when nothing was saved for this grid or the saved list is empty. The paths
            // must match the column aliases returned by BaseSql, such as I_WEIGHT and G_LENGTH, or
            // the export cannot find the values.
            if (exportColumns.Count.Equals(0))
            {
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.ClientName"), "CLI_NAME"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.Depot"), "DEPOT_CODE"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.CustomerService1"), "SERVICE_USER_NAME"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.SKU"), "SKU"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.Weight"), "I_WEIGHT"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.QUANTITY"), "QUANTITY"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.AVAILABLE_QUANTITY"), "AVAILABLE_QUANTITY"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.InferiorQty"), "INFERIOR_QTY"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.UpperLimitWarning"), "WARNING_UPPER"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.LowerLimitWarning"), "WARNING_LOWER"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.CREATE_USER"), "I_CREATE_USER"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.CreationDate"), "I_CREATE_DATE"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.Modifier"), "I_MODIFY_USER"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.MODIFY_DATE"), "I_MODIFY_DATE"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.INBOUND_QTY"), "INBOUND_QTY"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.OUTBOUND_QTY"), "OUTBOUND_QTY"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.ProductLength"), "G_LENGTH"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.ProductWidth"), "I_WIDTH"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.ProductHeight"), "I_HEIGHT"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.GOODS_CN_NAME"), "GOODS_CN_NAME"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.GoodsDir"), "DIR"));
                exportColumns.Add(new ExcelGridTextColumn(WELRINO.Base.Data.Language.Get("Lang.GoodsEnName"), "GOODS_EN_NAME"));
            }
            // The export view model receives the data source, the column list and a localized
            // report name before the window opens.
            ExportWindow exportWindow = new ExportWindow();
            (exportWindow.DataContext as ExportViewModel).DataSouce = DataList;
            (exportWindow.DataContext as ExportViewModel).Columns = exportColumns;
            (exportWindow.DataContext as ExportViewModel).Name = WELRINO.Base.Data.Language.Get("Lang.InventoryQuery");
            exportWindow.Show();
        }

        public DelegateCommand<DataGrid> ExportCommand { get; private set; }

        /// <summary>
        /// Deletes checked rows from the in-memory table only; nothing is sent to the server.
        /// </summary>
        private void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // Collected first because removing rows while enumerating the same table would
                // throw.
                List<DataRow> list = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (var row in list)
                {
                    DataList.Rows.Remove(row);
                }
                // Reassigning the same table raises DataList's change notification, so bindings
                // refresh after the removals.
                DataList = DataList;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }



        DelegateCommand _loadedCommand;
        public DelegateCommand LoadedCommand
        {
            get
            {
                return _loadedCommand;
            }
            set
            {
                _loadedCommand = value;
            }
        }
        DelegateCommand _unLoadedCommand;
        public DelegateCommand UnLoadedCommand
        {
            get
            {
                return _unLoadedCommand;
            }
            set
            {
                _unLoadedCommand = value;
            }
        }

        DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand;
            }
            set
            {
                _refreshCommand = value;
            }
        }

        DelegateCommand<string> _queryCommand;
        public DelegateCommand<string> QueryCommand
        {
            get
            {
                return _queryCommand;
            }
            set
            {
                _queryCommand = value;
            }
        }
        public DelegateCommand ClientCommand { get; set; }
        public DelegateCommand RowDoubleClickCommand { get; set; }
            
        private String _selectionFormat;

        public System.Action<string> SearchAction { get; set; }
        public String SelectionFormat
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
        /// <summary>
        /// Bound as a string. SaveData switches it to "Visible" and Return sets it back to
        /// "Collapsed".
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
        private DataTable _saveData;
        /// <summary>
        /// Setting a non-empty table shows the saved-data controls by writing _visible directly and
        /// raising Visible. A null or empty table leaves Visible as it was, so only Return hides
        /// those controls again.
        /// </summary>
        public DataTable SaveData
        {
            get
            {
                return _saveData;
            }
            set
            {
                _saveData = value;
                if(_saveData != null && _saveData.Rows.Count>0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                
                RaisePropertyChanged("SaveData");
            }
        }
        /// <summary>
        /// Query uses this as the RowsStart bound for a first-page query (type "1").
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
        /// Either end may be null. Query compares whole days only, using the yyyy-MM-dd text of
        /// each value.
        /// </summary>
        private DateTime? _endTime;
        private DateTime? _startTime;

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
        /// Count of rows currently held in DataList after a query or a page append, not a total
        /// reported by the server.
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
        private DataTable _dataList;
        /// <summary>
        /// Replacing the table raises change notification, but changing rows inside the same table
        /// does not. That is why some handlers reassign the table after editing it.
        /// </summary>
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
        /// The grid's current row, used by ModifySKUUInventory and the SyncSKU menu entry. It is
        /// independent of the IsSelected checkboxes.
        /// </summary>
        private DataRowView _row;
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
        private int? _selectedIndex;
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
        /// Set true inside the query and sync workers and false when they complete.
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
        /// <summary>
        /// Replacing the whole object raises Permition; the flags inside it notify on their own.
        /// </summary>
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
        /// <summary>
        /// Filter text that ClientSelectWindow can fill. Query matches it as a substring of the
        /// client name.
        /// </summary>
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
        /// <summary>
        /// Multi-line text. Query treats each non-blank line as a separate SKU.
        /// </summary>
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
        /// Multi-line text of waybill numbers, matched against inventory history records.
        /// </summary>
        private string _wayBillNum;
        public string WayBillNum
        {
            get
            {
                return _wayBillNum;
            }
            set
            {
                _wayBillNum = value;
                RaisePropertyChanged("WayBillNum");
            }
        }
        /// <summary>
        /// When not empty, matched exactly against i.DEPOT_CODE.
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
        public void Search(string str)
        {
        }

        /// <summary>
        /// Copies the checked rows into a new table and stores it in SaveData, which shows the
        /// saved-data controls when at least one row was checked. DataList itself is left
        /// unchanged.
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                List<DataRow> list = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable saveTable = new DataTable();
                saveTable = DataList.Clone();
                foreach (DataRow row in list)
                {
                    saveTable.Rows.Add(row.ItemArray);
                }
                SaveData = saveTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Puts the saved snapshot back into DataList and hides the saved-data controls. If nothing
        /// was saved, DataList becomes null.
        /// </summary>
        public void Return()
        {
            try
            {
                DataList = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens the edit dialog for the current Row with its ID, depot, quantity and SKU. When the
        /// dialog returns true, the new quantity is written into every grid row with the same ID,
        /// so the grid shows it without re-running the query. Nothing happens when no row is
        /// current.
        /// </summary>
        public void ModifySKUUInventory()
        {
            if (Row != null)
            {
              
                ModifySKUUInventoryWindow dialog = new ModifySKUUInventoryWindow();
                // Kept so the matching grid rows can be found after the dialog closes.
                int id = Converter.Convert<int>(Row["i_ID"]);
                (dialog.DataContext as ModifySKUUInventoryViewModel).Id = Converter.Convert<int>(Row["i_ID"]);
                (dialog.DataContext as ModifySKUUInventoryViewModel).Depot = Row["DEPOT_CODE"].ToString();
                (dialog.DataContext as ModifySKUUInventoryViewModel).CurrentInventory = Row["QUANTITY"].ToString();
                (dialog.DataContext as ModifySKUUInventoryViewModel).SKU = Row["SKU"].ToString();
                if (dialog.ShowDialog() == true)
                {
                    foreach (DataRow rows in DataList.Rows)
                    {
                        if (Converter.Convert<int>(rows["I_ID"]) == id)
                        {
                            rows["QUANTITY"] = dialog.Inventory; 
                        }
                    }


                }

            }
        }
        void Loaded()
        {
        }

        /// <summary>
        /// Rebuilds the filter text and its positional values, computes the page bounds and runs
        /// the query on a BackgroundWorker. Values are bound to the ? placeholders in the order
        /// they are added, and BaseSql has no placeholders before {0}. Each filter must therefore
        /// add its text and its values in matching order.
        /// </summary>
        private void Query(string type)
        {
            try
            {
                // Reset on every call so that earlier filters do not carry over into this query.
                parameter = "";
                parameters = new List<object>();
                // Users with this permission see only goods whose client manager name equals the
                // logged-in name stored in Application.Current.Properties.
                if (UserPermition.HasPermition("InventoryData"))
                {
                    parameter += " and g.MANAGER_NAME = ? ";
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                }
                if (!string.IsNullOrEmpty(ClientName))
                {
                    // Oracle concatenation builds the pattern around the bound value, so
                    // ClientName "abc" matches any CLI_NAME that contains abc.
                    parameter += " and g.CLI_NAME like '%'||?||'%'";
                    parameters.Add(ClientName);
                }
                // When both bounds are set, the query keeps an inclusive day range, and yyyy-MM-dd
                // strings sort in date order, so string comparison works. With only one bound set,
                // it keeps rows created on exactly that day, preferring EndTime.
                if (StartTime != null && EndTime != null)
                {
                    String startTime = StartTime?.ToString("yyyy-MM-dd");
                    parameters.Add(startTime);
                    parameter += " and to_char(i.CREATE_DATE,'yyyy-MM-dd') >= ?";
                    String endTime = EndTime?.ToString("yyyy-MM-dd");
                    parameters.Add(endTime);
                    parameter += " and to_char(i.CREATE_DATE,'yyyy-MM-dd') <= ?";
                }
                else if (EndTime != null || StartTime != null)
                {
                    String time = EndTime != null ? EndTime?.ToString("yyyy-MM-dd") : StartTime?.ToString("yyyy-MM-dd");
                    parameters.Add(time);
                    parameter += " and to_char(i.CREATE_DATE,'yyyy-MM-dd') = ? ";
                }

                // Lines are split on CRLF or CR, trimmed, stripped of blanks and uppercased, so
                // the match against upper(g.SKU) ignores case. For example, "ab1\r\n\r\nAB2 "
                // yields AB1 and AB2.
                List<String> skus = new List<String>();
                if (!string.IsNullOrWhiteSpace(SKU))
                {
                    foreach (string item in Regex.Split(SKU, "\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            String sku = item.ToString().Trim().ToUpper();
                            skus.Add(sku);
                        }
                    }
                    parameter += String.Format("and ({0})", BuildInClause(skus, " upper(g.SKU) ", parameters));
                }
                // Each waybill line keeps its original case. An inventory row qualifies when any
                // of its history records carries one of the numbers.
                List<String> wayBillNums = new List<String>();
                if (!string.IsNullOrWhiteSpace(WayBillNum))
                {
                    foreach (string item in Regex.Split(WayBillNum, "\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            String sku = item.ToString().Trim();
                            wayBillNums.Add(sku);
                        }
                    }
                    parameter += String.Format(@"and exists(
                      SELECT null FROM T_INVENTORY_HISTORY ih where  ih.inventory_id = i.id
                      and ({0})
                      )", BuildInClause(wayBillNums, " ih.WAYBILL_NUM ", parameters));
                  
                }


                if (!string.IsNullOrEmpty(Depot))
                {
                    parameter += " and i.DEPOT_CODE = ? ";
                    parameters.Add(Depot);
                }
                // "1" starts from the first page: RowsStart takes PageCount and RowsEnd becomes 0.
                // "2" moves forward one 5000-row window, so RowsStart 5000 gives RowsEnd 5000 and
                // RowsStart 10000. Any other value reuses the current bounds.
                switch (type)
                {
                    case "1":
                        PageArgument.RowsStart = PageCount;
                        PageArgument.RowsEnd = 0;
                        break;
                    case "2":
                        PageArgument.RowsEnd = PageArgument.RowsStart;
                        PageArgument.RowsStart += 5000;
                        break;
                    default:
                        break;
                }
                // BaseSql is first filled with the filters and the order, then SqlUtils.ConvertSql
                // receives the row bounds. The outer String.Format has no arguments, so it returns
                // the text unchanged only when the text holds no brace placeholders. A leftover
                // one would throw FormatException, which the outer catch reports.
                QuerySql = String.Format(SqlUtils.ConvertSql(String.Format(BaseSql, parameter, BaseSqlOrder), PageArgument.RowsStart, PageArgument.RowsEnd), new object[] { });
                if (!string.IsNullOrEmpty(QuerySql))
                {
                    // A first-page query clears the existing rows at once, so the grid is empty
                    // while loading. A "2" query keeps them so new rows can be appended.
                    if (type == "1")
                    {
                        DataList?.Clear();
                    }
                    System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
                    // Runs off the UI thread. On a database error, the message is shown through
                    // the dispatcher and e.Result stays null, so the completion handler keeps the
                    // current table.
                    worker.DoWork += delegate (object sender, System.ComponentModel.DoWorkEventArgs e)
                    {
                        try
                        {
                            IsLoading = true;
                            DataTable dataList = WELRINO.Base.Include.DataAccess.DataRequest.Query(QuerySql, parameters.ToArray(), Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dataList;
                        }
                        catch (Exception ex)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                TextWindow window = new TextWindow()
                                {
                                    Text = ex.Message
                                };
                                window.ShowDialog();
                            }));
                        }

                    };
                    // Runs after DoWork, including after a failed query. A first-page result, or
                    // any result when no table exists yet, replaces DataList. A "2" result is
                    // appended row by row by ItemArray, which needs the same column order as the
                    // existing table.
                    worker.RunWorkerCompleted += delegate (object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
                    {
                        DataTable dataList = e.Result as DataTable;
                        if (dataList != null)
                        {
                            if (type == "1" || DataList == null)
                            {
                                DataList = dataList;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow row in dataList.Rows)
                                {
                                    DataList.Rows.Add(row.ItemArray);
                                }
                            }
                            // Counts all rows loaded so far, so after a second window is appended
                            // the count covers both windows.
                            TotalCount = DataList.Rows.Count;
                        }
                        // The empty-result toast also appears when a query fails and no rows had
                        // been loaded before.
                        if (DataList == null || DataList.Rows.Count == 0)
                        {
                            Toast.Show(WELRINO.Base.Data.Language.Get("Lang.QueryEmpty"));
                        }
                        IsLoading = false;

                    };
                    worker.RunWorkerAsync();

                }
            }
            catch (Exception ex)
            {
                TextWindow window = new TextWindow()
                {
                    Text = ex.Message
                };
                window.ShowDialog();
            }
        }
        /// <summary>
        /// Dispatches menu and toolbar actions by key. The checks are separate ifs, but each key
        /// matches at most one branch. Checked rows come from IsSelected, and a null DataList
        /// yields a null list that is treated like no selection.
        /// </summary>
        private void Menu(string aOperType)
        {
            // Needs exactly one checked row. It opens the inventory record dialog for that row's
            // SKU and depot.
            if (aOperType.Equals("InventoryRecord"))
            {
                List<DataRow> list = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (list == null || list.Count != 1)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
                else {
                    InventoryRecWindow inventoryRecWindow = new InventoryRecWindow();
                    (inventoryRecWindow.DataContext as InventoryRecWindowViewModel).SKU= list[0]["SKU"].ToString();
                    (inventoryRecWindow.DataContext as InventoryRecWindowViewModel).Depot= list[0]["DEPOT_CODE"].ToString();
                    (inventoryRecWindow.DataContext as InventoryRecWindowViewModel).Caller = "OTHER";
                    inventoryRecWindow.ShowDialog();
                }

            }

            // Needs exactly one checked row. It opens an external web page for that row's SKU
            // through Process.Start, which uses the default handler for the link.
            if (aOperType.Equals("8EInventoryRecord"))
            {
                List<DataRow> list = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (list == null || list.Count != 1)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
                else {
                    System.Diagnostics.Process.Start("http://storage-portal.example/ru/cabinet/storage?storage_item="+ list[0]["SKU"].ToString());
                }

            }

            if (aOperType.Equals("Mod"))
            {
                List<String> list = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["I_ID"].ToString()).ToList();
                if (list == null || list.Count != 1)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
            }
            // Asks for confirmation, then posts one {"id": n} object per checked row, for example
            // [{"id":12},{"id":15}]. Rows leave the grid only when the server reports "success";
            // otherwise the server message is shown and the grid stays unchanged.
            if (aOperType.Equals("Del"))
            {
                List<DataRow> list = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (list != null && list.Count>0)
                {
                    if (MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Tips.ConfirmDelete"), WELRINO.Base.Data.Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                       
                        try
                        {
                            List<Object> data = new List<Object>();
                            foreach (DataRow row in list)
                            {
                                Dictionary<String, int> items = new Dictionary<string, int>();
                                // int.Parse throws on a non-numeric I_ID, and the catch below
                                // reports it before anything is posted.
                                items.Add("id", int.Parse(row["I_ID"].ToString()));
                                data.Add(items);
                            }
                            string json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                            Common.Result<int?> result = WELRINO.Base.Include.DataAccess.DataRequest.Post<int?>("/XX/XX/XX", json, 300000);
                            if (result.Status == "success")
                            {
                                MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.DeleteSuccess"));
                                foreach (DataRow row in list)
                                {
                                    DataList.Rows.Remove(row);
                                }
                            }
                            else
                            {
                                MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.DeleteFailed") + " " + result.Message);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Exception:" + ex.Message);
                            return;
                        }
                    }
                }
                else {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            // Posts a sku and depot pair for each checked row that has a non-empty SKU, for
            // example [{"sku":"A1","depot":"D1"}], on a BackgroundWorker. IsLoading is reset in
            // the completion handler whether the post succeeded or threw.
            if (aOperType.Equals("Sync"))
            {
                List<DataRow> list = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (list == null || list.Count < 1)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseSelectedOne"));
                    return;
                } else {
                    System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
                    worker.DoWork += delegate (object sender, System.ComponentModel.DoWorkEventArgs e)
                    {
                        try
                        {
                            IsLoading = true;
                            List<Dictionary<string, object>> data = new List<Dictionary<string, object>>();
                            foreach (DataRow row in list)
                            {
                                // Rows without a SKU are left out, so checking only such rows
                                // posts an empty array.
                                if (!String.IsNullOrEmpty(row["SKU"].ToString()))
                                {
                                    Dictionary<string, object> items = new Dictionary<string, object>();
                                    items.Add("sku", row["SKU"].ToString());
                                    items.Add("depot", row["DEPOT_CODE"].ToString());
                                    data.Add(items);
                                }
                            }
                            string json = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                            Common.Result<int?> result = WELRINO.Base.Include.DataAccess.DataRequest.Post<int?>("/inventory/sync", json, 300000);
                            // Status is compared with Equals, so a null Status throws, and the
                            // catch below reports it.
                            if (result.Status.Equals("success"))
                            {
                                MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.SyncSuccess"));

                            }
                            else
                            {
                                MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.SyncFailed") + ":" + EH.Parse(result.Message));
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Exception:" + ex.Message);
                            IsLoading = false;
                        }


                    };
                    worker.RunWorkerCompleted += delegate (object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
                    {
                        IsLoading = false;
                    };
                    worker.RunWorkerAsync();
                }
            }
            // Opens the SKU sync dialog. When a current Row exists, its depot and SKU are filled
            // in first; otherwise the dialog opens blank.
            if (aOperType.Equals("SyncSKU")) {
                SynchronousSKU synchronousSKU = new SynchronousSKU();
                if (Row != null)
                {
                    (synchronousSKU.DataContext as SynchronousSKUViewModel).Depot = Row["DEPOT_CODE"].ToString();
                    (synchronousSKU.DataContext as SynchronousSKUViewModel).Skus = Row["SKU"].ToString();
                   
                }
                synchronousSKU.ShowDialog();
            }
        }
        void UnLoaded()
        {
        }

        /// <summary>
        /// Re-runs the current filters from the first page.
        /// </summary>
        void Refresh()
        {
            Query("1");
        }

        /// <summary>
        /// A double-click goes through the checkbox-based InventoryRecord path, so it acts on the
        /// checked row, which need not be the row that was clicked.
        /// </summary>
        private void RowDoubleClick()
        {
            Menu("InventoryRecord");
        }


        private String _querySql;


        /// <summary>
        /// Filter text placed into the {0} slot of BaseSql. It is paired with parameters, whose
        /// values fill its ? placeholders in order.
        /// </summary>
        private string parameter;
        private List<Object> parameters;

        /// <summary>
        /// Builds an OR of IN lists with at most 1000 placeholders each, the Oracle limit for one
        /// IN list, and appends the values to args in the same order. For example, 2500 values give
        /// three groups of 1000, 1000 and 500. An empty list yields an empty string.
        /// </summary>
        private static string BuildInClause(List<String> values, string column, List<Object> args)
        {
            List<string> groups = new List<string>();
            for (int start = 0; start < values.Count; start += 1000)
            {
                List<String> chunk = values.Skip(start).Take(1000).ToList();
                groups.Add(column + " in (" + String.Join(",", chunk.Select(v => "?")) + ")");
                args.AddRange(chunk);
            }
            return String.Join(" or ", groups);
        }

        /// <summary>
        /// Re-reads one inventory row by wrapping BaseSql as a subquery filtered by id. It then
        /// copies the values of the first returned row into each DataList row with the same ID. A
        /// null id returns without querying.
        /// </summary>
        private void RefreshRow(int? id)
        {
            if (!id.HasValue)
            {
                return;
            }
            string sql = String.Format(
                  @"select * from
                                            ( {0} ) where id={1} ", BaseSql, id);
            DataTable queryList = DataList.Clone();
            queryList = WELRINO.Base.Include.DataAccess.DataRequest.Query(sql, Common.Utils.DataColumnUtils.IsSelectedDefaultTrue, true);
            DataRow dRow = queryList?.Rows[0];
            DataList.Select(String.Format("[ID] = {0}", id)).ToList().ForEach(r =>
            {
                r.ItemArray = dRow.ItemArray;
            });

        }

        /// <summary>
        /// The sync and inventory record entries are always shown, and the hand sync entry is shown
        /// only for users with the HandSync permission. Nothing here resets a flag to Collapsed.
        /// </summary>
        private void MenuInit()
        {
            Permition.SyncVisible = Visibility.Visible;
            Permition.InventoryRecordVisible = Visibility.Visible;
            if (UserPermition.HasPermition("HandSync"))
            {
                Permition.HandSyncVisible = Visibility.Visible;
            }
        }
        /// <summary>
        /// Set by Query before the worker starts, and the worker reads it when it runs.
        /// </summary>
        public String QuerySql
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

        /// <summary>
        /// Passes its string parameter straight to Menu, so the key must match a branch exactly,
        /// case included. A null parameter throws at the first Equals call.
        /// </summary>
        public DelegateCommand<string> MenuCommand { get; set; }



        /// <summary>
        /// SaveSelectedCommand stores the checked rows, and ReturnCommand swaps them back into
        /// DataList.
        /// </summary>
        public DelegateCommand SaveSelectedCommand { get; private set; }
        public DelegateCommand ReturnCommand { get; private set; }

        public Microsoft.Practices.Prism.Commands.DelegateCommand ModifySKUUInventoryCommand { get; private set;
        }
    }
}
