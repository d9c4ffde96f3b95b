/*
 * Backs an inventory reconciliation screen. It builds an Oracle query that compares each inventory
 * row's platform quantity with its warehouse quantity, runs that query on a BackgroundWorker and
 * exposes the rows as the DataTable DataList. Query turns the bound filter properties into a
 * string of " and ..." clauses, puts it and the order clause into BaseSql, and passes the result
 * to SqlUtils.ConvertSql with the row bounds held in the static Common.Model.PageArgument. A row
 * double-click, or the CheckDifference menu with exactly one ticked row, copies that row into the
 * detail properties and opens a modal InventoryVerificationDiffWindow. Keep, Remove and
 * SaveSelected read each row's IsSelected column to reshape DataList or snapshot it into SaveData,
 * and Return puts that snapshot back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Data;
using Common;
using Common.Ext;
using Common.Ext.Models;
using Common.Utils;
using WELRINO.Base.Views.WIN;
using WELRINO.Base.Utils;
using Common.Export;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using WELRINO.Base.Include;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    public class InventoryReconciliationManageViewModel : NotificationObject
    {
        /// <summary>
        /// Query template set in the constructor: {0} receives the filter clauses built by Query
        /// and {1} receives BaseSqlOrder, both placed after the fixed join conditions of the where
        /// clause.
        /// </summary>
        private string BaseSql = "";
        /// <summary>
        /// Order clause placed into slot {1} of BaseSql after the filters.
        /// </summary>
        private string BaseSqlOrder = "";

        /// <summary>
        /// Filter text rebuilt from empty on every Query call; each piece starts with " and " so it
        /// can follow "where 1=1 ...".
        /// </summary>
        private string parameter;
        /// <summary>
        /// Reset to an empty list on every Query and passed to DataRequest.Query as the argument
        /// array; nothing in this class adds to it, so all filter values are written into the SQL
        /// text itself.
        /// </summary>
        private List<object> parameters = null;
        /// <summary>
        /// Last SQL built by Query; the background worker reads it, and its setter raises no change
        /// notification.
        /// </summary>
        private string _querySql;
        public string QuerySql
        {
            get { return _querySql; }
            set
            {
                _querySql = value;
            }
        }

        /// <summary>
        /// Set to true inside the worker before the database call and back to false when the worker
        /// completes, whether or not rows came back.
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
        /// Holds menu visibility flags; CheckDifferenceVisible starts Collapsed, and only MenuInit
        /// changes it, to Visible when the user holds the permission.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            private Visibility _checkDifferenceVisible = Visibility.Collapsed;
            public Visibility CheckDifferenceVisible
            {
                get
                {
                    return _checkDifferenceVisible;
                }
                set
                {
                    _checkDifferenceVisible = value;
                    RaisePropertyChanged("CheckDifferenceVisible");
                }
            }
        }
        MenuPermition _permition = new MenuPermition();
        public MenuPermition Permition
        {
            get
            {
                return _permition;
            }
            set
            {
                _permition = value;
                this.RaisePropertyChanged("Permition");
            }
        }

        #region 变量
        /// <summary>
        /// Grid source. A query result, KeepSelectedItem or Return replaces the whole table;
        /// RemoveSelectedItem deletes rows from the same table and then reassigns it so that
        /// bindings refresh.
        /// </summary>
        private DataTable _dataList;
        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                this.RaisePropertyChanged("DataList");

            }
        }

        /// <summary>
        /// Grid's current row, read by RowDoubleClick; if it is null, the indexer throws and the
        /// catch there shows the message.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");

            }
        }
        /// <summary>
        /// Free text holding one SKU per line; Query splits, trims and upper-cases it into an IN
        /// list.
        /// </summary>
        private string _sKU;
        public string SKU
        {
            get { return _sKU; }
            set
            {
                _sKU = value;
                this.RaisePropertyChanged("SKU");
            }
        }
        /// <summary>
        /// SkuInfo and the detail properties after it are filled from the chosen row just before
        /// the diff window opens; their setters raise no notification.
        /// </summary>
        private string _skuInfo;
        public string SkuInfo
        {
            get { return _skuInfo; }
            set
            {
                _skuInfo = value;
            }
        }
        private string _depotCode;
        public string DepotCode
        {
            get { return _depotCode; }
            set
            {
                _depotCode = value;
                this.RaisePropertyChanged("DepotCode");
            }
        }
        private string _depotCodeInfo;
        public string DepotCodeInfo
        {
            get { return _depotCodeInfo; }
            set
            {
                _depotCodeInfo = value;
            }
        }
        private string _clientName;
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }
        private DateTime? _syncTime;
        public DateTime? SyncTiming
        {
            get { return _syncTime; }
            set
            {
                _syncTime = value;
            }
        }
        private int? _availableQty;
        public int? AvailableQty
        {
            get { return _availableQty; }
            set
            {
                _availableQty = value;
            }
        }
        /// <summary>
        /// Text bound to the lower bound on the difference; Query passes it through SqlNumber
        /// before it goes into the SQL and compares it with the upper bound by long.Parse.
        /// </summary>
        private string _minDifferenceProportion;
        public string MinDifferenceProportion
        {
            get { return _minDifferenceProportion; }
            set
            {
                _minDifferenceProportion = value;
                this.RaisePropertyChanged("MinDifferenceProportion");
            }
        }

        private string _maxDifferenceProportion;
        public string MaxDifferenceProportion
        {
            get { return _maxDifferenceProportion; }
            set
            {
                _maxDifferenceProportion = value;
                this.RaisePropertyChanged("MaxDifferenceProportion");
            }
        }
        private string _minDifferenceQuantity;
        public string MinDifferenceQuantity
        {
            get { return _minDifferenceQuantity; }
            set
            {
                _minDifferenceQuantity = value;
                this.RaisePropertyChanged("MinDifferenceQuantity");
            }
        }

        private string _maxDifferenceQuantity;
        public string MaxDifferenceQuantity
        {
            get { return _maxDifferenceQuantity; }
            set
            {
                _maxDifferenceQuantity = value;
                this.RaisePropertyChanged("MaxDifferenceQuantity");
            }
        }

        /// <summary>
        /// 0 keeps positive differences (platform above warehouse), 2 keeps rows with no
        /// difference, and any other non-null value keeps negative ones; null adds no type filter.
        /// </summary>
        private int? _differenceTypes;
        public int? DifferenceTypes
        {
            get { return _differenceTypes; }
            set
            {
                _differenceTypes = value;
                this.RaisePropertyChanged("DifferenceTypes");
            }
        }
        private int? _platformQuantity;
        public int? PlatformQuantity
        {
            get
            {
                return _platformQuantity;
            }
            set
            {
                _platformQuantity = value;
            }
        }
        private int? _wareHousingQuantity;
        public int? WareHousingQuantity
        {
            get
            {
                return _wareHousingQuantity;
            }
            set
            {
                _wareHousingQuantity = value;
            }
        }
        /// <summary>
        /// Row start used for the first page: Query copies it into PageArgument.RowsStart when type
        /// is "1".
        /// </summary>
        private int _pageCount;
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                _pageCount = value;
                RaisePropertyChanged("PageCount");
            }
        }
        #endregion

        #region 选中的数据和左右摇移

        /// <summary>
        /// Snapshot of ticked rows made by SaveSelected; Return copies it back into DataList.
        /// </summary>
        private DataTable _saveData;
        /// <summary>
        /// Visibility as text, "Collapsed" or "Visible"; the SaveData setter and Return switch it.
        /// </summary>
        private string _visible = "Collapsed";
        public string Visible
        {
            get {
                return _visible;
                    }
            set
            {
                this._visible = value;
                this.RaisePropertyChanged("Visible");
            }
        }
        /// <summary>
        /// A snapshot with at least one row makes Visible "Visible", writing the field and raising
        /// the notification itself; a null or empty snapshot leaves Visible as it was, and only
        /// Return collapses it again.
        /// </summary>
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;

                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    this._visible = "Visible";
                    RaisePropertyChanged("Visible");
                }

                RaisePropertyChanged("SaveData");
            }
        }
        #endregion
        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand UnLoadedCommand { get; set; }
        public DelegateCommand<string> QueryCommand { get;  set; }
        public Action<string> SearchAction { get; set; }
        public DelegateCommand<string> MenuCommand { get; set; }
        public DelegateCommand ClientCommand { get; set; }
        public DelegateCommand RowDoubleClickCommand { get; set; }
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }
        //保存选中数据
        public DelegateCommand SaveSelectedCommand { get; private set; }
        //返回初始数据
        public DelegateCommand ReturnCommand { get; private set; }
        //保留选中数据
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        //移除选中数据
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        /// <summary>
        /// Wires every command to its private handler, applies menu permissions, then stores the
        /// SQL template and order clause that Query fills in.
        /// </summary>
        public InventoryReconciliationManageViewModel()
        {
            LoadedCommand = new DelegateCommand(Loaded);
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            QueryCommand = new DelegateCommand<string>(Query);
            MenuCommand = new DelegateCommand<string>(Menu);
            ClientCommand = new DelegateCommand(Client);
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            ExportCommand = new DelegateCommand<DataGrid>(Export);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);
            MenuInit();
            // cl and tt are joined by the comma list and matched in the where clause. ih sums
            // send-out item quantities per goods and depot for orders with status 1 or 2, and
            // AVAILABLEQTY is ti.quantity minus that sum. DIFFERENCEQUANTITY is the absolute gap,
            // so platform 10 and warehouse 13 give 3, with DIFFERENCETYPE 逆差; a platform figure
            // above the warehouse figure gives 正差 and equal figures give 无差异. DIFFERENCEPROPORTION
            // is the same absolute gap followed by '%', here "3%".
            BaseSql = @"SELECT  
                cl.name ClientName,
                tg.sku SKU,
                ti.depot_code DEPOTCODE,
                nvl(ti.QUANTITY,0) PLATFORMQUANTITY,
                nvl(ti.depot_qty,0) WAREHOUSINGQUANTITY,
                tt.depot_modify_date SYNCTIME,
                (ti.quantity)-nvl(ih.QUANTITY,0) AVAILABLEQTY,
                (case when nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0)>=0 
                 then nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0)
                 else abs(nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0))
                   end) DIFFERENCEQUANTITY,
                (case when (nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0))>0
                  then '正差' 
                      when (nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0))=0
                  then '无差异'
                  else '逆差' end) DIFFERENCETYPE,
                    abs(nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0)) || '%' DIFFERENCEPROPORTION
                FROM (SELECT c.id,c.name FROM t_client c) cl,
                (select t.id,t.depot_modify_date from t_inventory t 
                        where t.depot_modify_date is not null order by t.depot_modify_date desc) tt,
                T_INVENTORY TI 
                left join T_GOODS TG
                on TG.ID=TI.GOODS_ID
                left join (
                     SELECT p.GOODS_ID,p.DEPOT_CODE,NVL(SUM(p.QUANTITY),0) QUANTITY
                     FROM 
                     (SELECT 
                     t1.goods_id,t1.sku,t1.quantity,t.depot_code 
                     FROM t_sendout_order t,t_sendout_item t1 
                     where t.id=t1.sendout_order_id and t.status in (1,2)) p,t_goods g
                     where g.id=p.goods_id
                     GROUP BY p.GOODS_ID,p.DEPOT_CODE) ih
                     ON (ih.GOODS_ID = ti.GOODS_ID and ih.DEPOT_CODE=ti.DEPOT_CODE)
                where 1=1  and tg.client_id = cl.id and tt.id=ti.id {0} {1}";

            // nvl wraps the whole subtraction, so a row with either quantity null sorts as a
            // difference of 0; for example, platform 5 with a null warehouse quantity sorts with
            // the rows that have no difference.
            BaseSqlOrder = " order by nvl(ti.QUANTITY-ti.depot_qty,0)";

        }
        private void Loaded()
        {

        }
        private void UnLoaded()
        {
        }
        /// <summary>
        /// Parses with NumberStyles.Float under the invariant culture, which allows surrounding
        /// spaces, a sign, a decimal point and an exponent, and writes the decimal back in
        /// invariant form, so " 1e2 " becomes "100"; text that does not parse throws, and Query's
        /// catch shows the message.
        /// </summary>
        private static string SqlNumber(string value)
        {
            return decimal.Parse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// type "1" starts at the first page window, type "2" moves the window on by 500 rows, and
        /// any other value reuses the current PageArgument bounds.
        /// </summary>
        private void Query(string type)
        {
            try
            {
                parameter = "";
                parameters = new List<object>();
                if (!string.IsNullOrEmpty(ClientName))
                {
                    // Single quotes are doubled so that the value stays inside the SQL literal,
                    // e.g. a'b becomes a''b, and the name matches as a substring.
                    parameter += string.Format("  and cl.name like '%{0}%' ", ClientName.Replace("'", "''"));
                }
                if(!string.IsNullOrEmpty(DepotCode))
                {
                    parameter+= string.Format(" and TI.DEPOT_CODE = '{0}'",DepotCode.Replace("'", "''"));
                }
                // Either arm passing means the absolute gap reaches the minimum; with a minimum of
                // 3, platform 10 and warehouse 13 fail the first arm (-3) but pass the second (3).
                if (!string.IsNullOrEmpty(MinDifferenceQuantity))
                {
                    parameter += string.Format(" and (nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0)  >={0} \r\n                                            or nvl(ti.depot_qty,0)-nvl(ti.QUANTITY,0) >={0})", SqlNumber(MinDifferenceQuantity));
                }
                if (!string.IsNullOrEmpty(MaxDifferenceQuantity))
                {
                    parameter += string.Format(" and (nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0)  <={0} \r\n                                            or nvl(ti.depot_qty,0)-nvl(ti.QUANTITY,0) <={0})", SqlNumber(MaxDifferenceQuantity));
                }
                // Runs after both quantity clauses have been appended, so a rejected pair returns
                // before any query starts; the clauses already added are discarded, because
                // parameter is rebuilt on the next call.
                if ((!string.IsNullOrEmpty(MaxDifferenceQuantity) && !string.IsNullOrEmpty(MinDifferenceQuantity))
               && long.Parse(MinDifferenceQuantity) > long.Parse(MaxDifferenceQuantity))
                {
                    MessageBox.Show("最大差异数量不能小于最小差异数量");
                    return;
                }
                // Proportion bounds are compared with the same absolute quantity gap that
                // DIFFERENCEPROPORTION shows without its '%'.
                if (!string.IsNullOrEmpty(MinDifferenceProportion))
                {
                    parameter += string.Format(" and (abs(nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0))  >={0} \r\n                                            or abs(nvl(ti.depot_qty, 0) - nvl(ti.QUANTITY, 0)) >= {0})", SqlNumber(MinDifferenceProportion));
                }
                if (!string.IsNullOrEmpty(MaxDifferenceProportion))
                {
                    parameter += string.Format(" and (abs(nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0))  <={0} \r\n                                            or abs(nvl(ti.depot_qty,0)-nvl(ti.QUANTITY,0)) <={0})", SqlNumber(MaxDifferenceProportion));

                }
                // Same ordering check as for quantities; returning here again leaves DataList
                // untouched.
                if ((!string.IsNullOrEmpty(MaxDifferenceProportion) && !string.IsNullOrEmpty(MinDifferenceProportion))
              && long.Parse(MinDifferenceProportion) > long.Parse(MaxDifferenceProportion))
                {
                    MessageBox.Show("最大差异比例不能小于最小差异比例");
                    return;
                }
                // DifferenceTypes is compared through its string form, so 0 and 2 pick their
                // branches and every other number falls to the negative-difference clause.
                if (DifferenceTypes != null)
                {
                        if ("0".Equals(DifferenceTypes.ToString()))
                        {
                            parameter += " and nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0)  >0";
                        }
                        else if ("2".Equals(DifferenceTypes.ToString()))
                        {
                            parameter += " and nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0)  =0";
                        }
                        else
                        {
                            parameter += " and nvl(ti.QUANTITY,0)-nvl(ti.depot_qty,0)  < 0";
                        }
                        
                }
                List<string> skuList = new List<string>();
                if (!string.IsNullOrWhiteSpace(SKU))
                {
                    // Lines are split on CRLF or a lone CR; blank lines are skipped and each SKU
                    // is upper-cased to match upper(tg.sku), so "ab1\r\n\r\nCd2" yields AB1 and
                    // CD2.
                    string[] skuLines = Regex.Split(SKU, "\r\n|\r", RegexOptions.IgnoreCase);
                    foreach (string line in skuLines)
                    {
                        if (line.ToString().Trim().Equals(""))
                        {
                            continue;
                        }
                        string val = line.ToString().Trim().ToUpper();
                        skuList.Add(val);
                    }

                    parameter += $" and upper(tg.sku) in {SqlUtils.getOracleSQLIn(skuList)}";
                }

               
                // PageArgument is static, so its bounds persist between calls. With PageCount 500,
                // type "1" sets start 500 and end 0; a following type "2" moves the old start into
                // the end and adds 500, giving start 1000 and end 500.
                if (type == Convert.ToString(1))
                {
                    Common.Model.PageArgument.RowsStart = PageCount;
                    Common.Model.PageArgument.RowsEnd = 0;
                }
                if (type == Convert.ToString(2))
                {
                    Common.Model.PageArgument.RowsEnd = Common.Model.PageArgument.RowsStart;
                    Common.Model.PageArgument.RowsStart += 500;
                }
                // The inner Format fills the filter and order slots; ConvertSql then receives the
                // full statement together with the current row bounds.
                QuerySql = string.Format(SqlUtils.ConvertSql(string.Format(BaseSql, parameter, BaseSqlOrder), Common.Model.PageArgument.RowsStart, Common.Model.PageArgument.RowsEnd));

                if (!string.IsNullOrEmpty(QuerySql))
                {
                    // Old rows are cleared at once so that the grid empties while the worker runs.
                    DataList?.Clear();
                    BackgroundWorker bw = new BackgroundWorker();
                    // Runs on a thread-pool thread. An exception is caught here, so e.Result stays
                    // null and the completion handler reports no data.
                    bw.DoWork += (object sender, DoWorkEventArgs e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            var result =WELRINO.Base.Include.DataAccess.DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse);
                            e.Result = result;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    // Runs back on the thread that started the worker; a null or empty result both
                    // end in the no-data toast, and loading is switched off in every case.
                    bw.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        DataList = (DataTable)e.Result;
                        if (DataList == null || DataList.Rows.Count.Equals(0))
                        {
                            Toast.Show(Language.Get("Lang.Validate.NoData"));
                        }
                        IsLoading = false;
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Copies six columns of the current row into the detail properties, then writes them, with
        /// PointTiming set to now, into the diff window's view model before showing it modally.
        /// </summary>
        private void RowDoubleClick()
        {
            try
            {
                SkuInfo = Row["SKU"].Convert<string>();
                PlatformQuantity = Row["PLATFORMQUANTITY"].Convert<Nullable<Int32>>();    
                WareHousingQuantity = Row["WAREHOUSINGQUANTITY"].Convert<Nullable<Int32>>();
                DepotCodeInfo = Row["DEPOTCODE"].Convert<string>();
                SyncTiming = Row["SYNCTIME"].Convert<Nullable<DateTime>>();
                AvailableQty = Row["AVAILABLEQTY"].Convert<Nullable<Int32>>();

                var stock = new Views.WarehouseManage.InventoryVerificationDiffWindow();
                (stock.DataContext as InventoryVerificationDiffViewModel).SKU = SkuInfo;
                (stock.DataContext as InventoryVerificationDiffViewModel).PointTiming = DateTime.Now;
                (stock.DataContext as InventoryVerificationDiffViewModel).PlatformQuantity = PlatformQuantity;
                (stock.DataContext as InventoryVerificationDiffViewModel).WarehousingQuantity = WareHousingQuantity;
                (stock.DataContext as InventoryVerificationDiffViewModel).DepotCode = DepotCodeInfo;
                (stock.DataContext as InventoryVerificationDiffViewModel).SyncTime = SyncTiming;
                (stock.DataContext as InventoryVerificationDiffViewModel).CurrentAvailableQuantity = AvailableQty;
                var ret = stock.ShowDialog();

                bool showdialog = true;
                if (ret == showdialog)
                {

                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Opens the client picker modally; only an OK result (true) copies its ClientName, which
        /// raises a notification but does not run a new query.
        /// </summary>
        public void Client()
        {
            var view = new ClientSelectWindow();
            var ret = view.ShowDialog();
            bool showdialog = true;
            if (ret == showdialog)
            {
                ClientName = view.ClientName;
            }
        }
        /// <summary>
        /// Handles only "CheckDifference"; any other operation name does nothing.
        /// </summary>
        private void Menu(string aOperType)
        {
            if (aOperType.Equals("CheckDifference"))
            {
               // No query has produced a table yet, so there is nothing to check.
               if (DataList == null)
               {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
               }
               // A row counts as ticked when its IsSelected value converts to text that bool.Parse
               // reads as true.
               List<DataRow> lst = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
               // Exactly one ticked row is required; zero rows or two or more rows get the same
               // prompt.
               if (lst.Count() > 0  && lst.Count() < 2)
               {
                    SkuInfo = lst[0]["SKU"].Convert<string>();
                    PlatformQuantity = lst[0]["PLATFORMQUANTITY"].Convert<Nullable<Int32>>();
                    WareHousingQuantity = lst[0]["WAREHOUSINGQUANTITY"].Convert<Nullable<Int32>>();
                    DepotCodeInfo = lst[0]["DEPOTCODE"].Convert<string>();
                    SyncTiming = lst[0]["SYNCTIME"].Convert<Nullable<DateTime>>();
                    AvailableQty = lst[0]["AVAILABLEQTY"].Convert<Nullable<Int32>>();

                    // Same hand-off as RowDoubleClick, but from the single ticked row instead of
                    // the grid's current row.
                    var stock = new Views.WarehouseManage.InventoryVerificationDiffWindow();
                    (stock.DataContext as InventoryVerificationDiffViewModel).SKU = SkuInfo;
                    (stock.DataContext as InventoryVerificationDiffViewModel).PointTiming = DateTime.Now;
                    (stock.DataContext as InventoryVerificationDiffViewModel).PlatformQuantity = PlatformQuantity;
                    (stock.DataContext as InventoryVerificationDiffViewModel).WarehousingQuantity = WareHousingQuantity;
                    (stock.DataContext as InventoryVerificationDiffViewModel).DepotCode = DepotCodeInfo;
                    (stock.DataContext as InventoryVerificationDiffViewModel).SyncTime = SyncTiming;
                    (stock.DataContext as InventoryVerificationDiffViewModel).CurrentAvailableQuantity = AvailableQty;
                    var ret = stock.ShowDialog();

                    bool showdialog = true;
                    if (ret == showdialog)
                    {

                    }
                }
               else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }

            }
        }

        /// <summary>
        /// Builds the export columns from the layout saved for this grid, keyed by the grid's
        /// ColumnManager.IdProperty, and falls back to a fixed set when nothing is saved; it then
        /// opens the export window on the current DataList.
        /// </summary>
        private void Export(DataGrid grid)
        {
            // A table with no columns is treated like no data at all.
            if (this.DataList == null || DataList.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }

            var id = (string)grid.GetValue(ColumnManager.IdProperty);
            var columnConfig = SerializeUtils.Deserialize<ColumnSettingModel>();
            var columns = new List<Common.Ext.Models.Column>();
            if (columnConfig != null && id != null && columnConfig.Setting.ContainsKey(id))
            {
                columns = columnConfig.Setting[id];
            }

            List<ExcelGridTextColumn> cols = new List<ExcelGridTextColumn>();
            foreach (var item in columns)
            {
                // A saved column whose header equals the localized state label is exported from
                // STATUS through the PaymentStatus converter instead of its saved path.
                if (item.Header.Equals(Language.Get("Lang.State")))
                {
                    cols.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", new ExcelGridConverter((object value) =>
                    {
                        return ResourceUtils.Status("PaymentStatus", value);
                    })));
                }
                else
                {
                    cols.Add(new ExcelGridTextColumn(item.Header, item.Path));
                }
            }
            // No saved layout, or an empty one, gives the default eight columns, with the depot
            // code translated through the DepotList enum resource.
            if (cols.Count.Equals(0))
            {
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENTNAME"));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.Depot"), "DEPOTCODE", new ExcelGridConverter((object value) =>
                {
                    return ResourceUtils.Enum("DepotList", value);
                })));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.Sku"), "SKU"));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.PlatformQuantity"), "PLATFORMQUANTITY"));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.WarehousingQuantity"), "WAREHOUSINGQUANTITY"));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.DifferenceQuantity"), "DIFFERENCEQUANTITY"));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.DifferenceProportion"), "DIFFERENCEPROPORTION"));
                cols.Add(new ExcelGridTextColumn(Language.Get("Lang.DifferenceType"), "DIFFERENCETYPE"));
            }
            Common.Export.ExportWindow view = new Common.Export.ExportWindow();
            (view.DataContext as ExportViewModel).DataSouce = DataList;
            (view.DataContext as ExportViewModel).Columns = cols;
            (view.DataContext as ExportViewModel).Name = Language.Get("Lang.InventoryReconciliationManagement");
            // Shown without blocking and handed the same DataList table, not a copy.
            view.Show();
        }

        /// <summary>
        /// Clone copies only the schema, so the new table receives just the ticked rows' values;
        /// with 5 rows and 2 ticked, DataList becomes a 2-row table, and the unticked rows are gone
        /// until the next query or Return.
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                List<DataRow> lst = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dataTable = new DataTable();
                dataTable = DataList.Clone();
                foreach (DataRow row in lst)
                {
                    dataTable.Rows.Add(row.ItemArray);
                }
                this.DataList = dataTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Ticked rows are collected into a list first, so that deleting them does not change the
        /// row collection while it is being enumerated.
        /// </summary>
        private void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                List<DataRow> lst = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (DataRow row in lst)
                {
                    DataList.Rows.Remove(row);
                }
                // Reassigning the same table still raises DataList's change notification, because
                // the setter does not compare values.
                this.DataList = DataList;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Makes the same schema-and-ticked-rows copy as KeepSelectedItem but stores it in SaveData
        /// and leaves DataList as it is; a non-empty copy makes Visible "Visible" through the
        /// setter.
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                #region 保存选中数据
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                List<DataRow> lst = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                DataTable dataTable = new DataTable();
                dataTable = DataList.Clone();
                foreach (DataRow row in lst)
                {
                    dataTable.Rows.Add(row.ItemArray);
                }
                SaveData = dataTable;
                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// DataList then refers to the same table object as SaveData, so later row removals on the
        /// grid also change the snapshot; going through the Visible property hides the area again.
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
        #region 菜单权限配置
        /// <summary>
        /// Called once from the constructor; the CheckDifference menu stays collapsed unless the
        /// user holds that permission.
        /// </summary>
        void MenuInit()
        {
            if (UserPermition.HasPermition("CheckDifference"))
            {
                Permition.CheckDifferenceVisible = Visibility.Visible;
            }
        }
        #endregion


    }
}
