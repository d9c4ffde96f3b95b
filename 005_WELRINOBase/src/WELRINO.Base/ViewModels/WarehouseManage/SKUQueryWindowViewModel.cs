/*
 * Backs a WPF inventory query page: it builds a filtered SQL SELECT over inventory rows joined to
 * goods and clients, runs it on a BackgroundWorker, and binds the result to DataList. Query turns
 * the filter properties into a WHERE fragment plus a positional parameter list, then formats both
 * into BaseSql together with the ORDER BY clause. Type "1" replaces the result set, and type "2"
 * appends the next window of rows. Refresh, Loaded and the double-click command all lead into
 * Query or Menu. Menu acts on rows whose IsSelected column is true: it either opens an inventory
 * record dialog for one SKU or posts the selected SKU and depot pairs to a sync endpoint.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Views.WarehouseManage;
using Common.Utils;
using WELRINO.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Common;
using System.Windows.Documents;
using Common.Model;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    class SKUQueryWindowViewModel : NotificationObject
    {
        /// <summary>
        /// Query template with two slots: {0} receives the generated "and" conditions and {1}
        /// receives BaseSqlOrder.
        /// </summary>
        private string BaseSql;
        private string BaseSqlOrder;

        public DelegateCommand<Page> LoadedCommand { get; set; }
        public DelegateCommand UnLoadedCommand { get; set; }
        
        public DelegateCommand RefreshCommand { get; set; }
        
        public DelegateCommand<string> QueryCommand { get; set; }
        
        public DelegateCommand ClientCommand { get; set; }
        
        /// <summary>
        /// 行双击事件
        /// </summary>
        public DelegateCommand RowDoubleClickCommand { get; set; }
        /// <summary>
        /// 按KeyEnter事件
        /// </summary>
        public Action<string> SearchAction { get; set; }

        //菜单项===============================================================

        public DelegateCommand<string> MenuCommand { get; set; }

        //=====================================================================

        private int _pageCount;
        /// <summary>
        /// Seeds PageArgument.RowsStart whenever a first query (type "1") runs.
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            set { _pageCount = value; RaisePropertyChanged("PageCount"); }
        }

        private int _totalCount;
        /// <summary>
        /// Counts the rows currently held in DataList and is recounted after each load or append,
        /// so it is not a server-side total.
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; RaisePropertyChanged("TotalCount"); }
        }

        private DataTable _dataList;
        public DataTable DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }

        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }

        private int? _selectedIndex;
        public int? SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; RaisePropertyChanged("SelectedIndex"); }
        }

        /// <summary>
        /// While this stays "SELF", the Loaded command runs no query, so the page starts empty
        /// until Refresh is used.
        /// </summary>
        public string Parentframe = "SELF";

        /// <summary>
        /// Set to true inside each background job and back to false when the job completes; it is
        /// nullable but only ever assigned true or false here.
        /// </summary>
        private bool? _isLoading = false;

        public bool? IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }

        private MenuPermition _permition  = new MenuPermition();
        public MenuPermition Permition
        {
            get { return _permition; }
            set { _permition = value; RaisePropertyChanged("Permition"); }
        }

        private string _clientName ;
        public string ClientName
        {
            get { return _clientName; }
            set { _clientName = value; RaisePropertyChanged("ClientName"); }
        }
        private string _querySql ;
        public string QuerySql
        {
            get { return _querySql; }
            set { _querySql = value; RaisePropertyChanged("QuerySql"); }
        }
        private string _sKU;
        public string SKU
        {
            get { return _sKU; }
            set { _sKU = value; RaisePropertyChanged("SKU"); }
        }
        private string _Depot;
        public string Depot
        {
            get { return _Depot; }
            set { _Depot = value; RaisePropertyChanged("Depot"); }
        }
        private int? _status;
        public int? Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }
        private string _goodsName ;
        public string GoodsName
        {
            get { return _goodsName; }
            set { _goodsName = value; RaisePropertyChanged("GoodsName"); }
        }
        /// <summary>
        /// Holds per-menu-item visibility for binding; only the inventory record entry exists, and
        /// it keeps the enum default (Visible) because MenuInit sets nothing.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            
            private Visibility _inventoryRecVisible ;
            public Visibility InventoryRecVisible
            {
                get { return _inventoryRecVisible; }
                set { _inventoryRecVisible = value; RaisePropertyChanged("InventoryRecVisible"); }
            }
        }
        // 查询条件参数
        private string Parameter;
        /// <summary>
        /// Parameter and Parameters are rebuilt on every Query. Because the "?" markers are
        /// positional, each condition's placeholder and its value must be appended in the same
        /// order.
        /// </summary>
        private List<object> Parameters;
        public SKUQueryWindowViewModel()
        {
            LoadedCommand = new DelegateCommand<Page>(Loaded);
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            RefreshCommand = new DelegateCommand(Refresh);
            ClientCommand = new DelegateCommand(Client);
            QueryCommand = new DelegateCommand<string>(Query);
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            SearchAction = new Action<string>(Search);

            MenuCommand = new DelegateCommand<string>(Menu);
            MenuInit();
            

            // ZT uses DECODE on inbound minus outbound: a null difference gives '', a difference
            // equal to QUANTITY gives 'NORMAL', and anything else gives 'ABNORMAL'. For example,
            // inbound 10 and outbound 3 with quantity 7 gives NORMAL, while quantity 6 gives
            // ABNORMAL. QTY exposes that difference. "WHERE 1 = 1" lets every generated condition
            // start with "and".
            BaseSql = @"
                        SELECT i.ID,
                               i.GOODS_ID,
                               i.DEPOT_CODE,
                               i.WEIGHT,
                               i.QUANTITY,
                               i.INFERIOR_QTY,
                               i.WARNING_UPPER,
                               i.WARNING_LOWER,
                               i.CREATE_USER,
                               i.CREATE_DATE,
                               i.MODIFY_USER,
                               i.MODIFY_DATE,
                               i.PRE_QUANTITY,
                               i.INBOUND_QTY,
                               i.OUTBOUND_QTY,
                               i.LENGTH,
                               i.WIDTH,
                               i.HEIGHT,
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
                               g.WEIGHT        G_WEIGHT,
                               g.CHARGED,
                               g.STATUS,
                               g.MEMO,
                               g.MARK,
                               g.PARAM,
                               g.CREATE_USER   G_CREATE_USER,
                               g.CREATE_DATE   G_CREATE_DATE,
                               g.MODIFY_USER   G_MODIFY_USER,
                               g.MODIFY_DATE   G_MODIFY_DATE,
                               g.LENGTH        G_LENGTH,
                               g.WIDTH         G_WIDTH,
                               g.HEIGHT        G_HEIGHT,
                               Cli.NAME C_NAME, 
                               decode((i.inbound_qty - i.outbound_qty),
                                      null,
                                      '',
                                      QUANTITY,
                                      'NORMAL',
                                      'ABNORMAL') ZT,
                               (inbound_qty - outbound_qty) QTY
                          FROM t_Inventory i
                          LEFT JOIN T_GOODS g
                            ON i.GOODS_ID = g.ID
                          LEFT JOIN t_Client cli
                            ON g.client_id = cli.id
                         WHERE 1 = 1 {0} {1}
                            ";
            // Sorts by quantity, then inbound, then outbound, all descending, so rows holding the
            // most stock come first.
            BaseSqlOrder = @" ORDER BY i.QUANTITY DESC, i.INBOUND_QTY DESC, i.outbound_qty DESC";
        }
        private void Loaded(Page page)
        {
            if (!Parentframe.Equals("SELF"))
            {
                Query("1");
            }
        }
        /// <summary>
        /// 查询
        ///type=1,第一次查询
        ///type=2,滑动查询
        /// </summary>
        private void Query(string type)
        {
            try
            {
                Parameter = "";
                Parameters = new List<object>();
                if (!string.IsNullOrEmpty(ClientName))
                {
                    // '%'||?||'%' wraps the bound value in wildcards by string concatenation,
                    // giving a contains match while the user's text stays a bound parameter.
                    Parameter += " and Cli.NAME like '%'||?||'%'";
                    Parameters.Add(ClientName);
                }
                if (!string.IsNullOrEmpty(GoodsName))
                {
                    Parameter += " and g.GOODS_CN_NAME like '%'||?||'%'";
                    Parameters.Add(GoodsName);
                }
                if (!string.IsNullOrEmpty(Depot))
                {
                    // Depot is an exact match, unlike the client and goods name filters.
                    Parameter += " and i.DEPOT_CODE = ? ";
                    Parameters.Add(Depot);
                }
                List<string> skulist = new List<string>();
                // The SKU box takes one SKU per line. Each line is trimmed and blank lines are
                // dropped: "A1\r\n\r\nB2" splits into "A1\r", "\r" and "B2", which yields A1 and
                // B2.
                if (!string.IsNullOrWhiteSpace(SKU))
                {
                    foreach (string item in Regex.Split(SKU, @"\n", RegexOptions.IgnoreCase))
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            string tmp1 = item.ToString().Trim();
                            skulist.Add(tmp1);
                        }
                    }
                    // BuildInCondition adds the SKU values to Parameters itself, so this step must
                    // come after the client, name and depot values and before the status value.
                    // Because SKU passed the whitespace check, skulist has at least one entry and
                    // the parentheses are never empty.
                    Parameter += string.Format("and ({0})", BuildInCondition(skulist, " g.SKU ", Parameters));
                }

                if (Status.HasValue)
                {
                    Parameter += " and g.STATUS =?";
                    Parameters.Add(Status);
                }
                // Type "1" restarts at PageCount with RowsEnd 0. Type "2" slides the window
                // forward by 5000, so RowsStart 5000 becomes RowsEnd 5000 with RowsStart 10000.
                // Any other type leaves PageArgument as it was.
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
                }
                // The filled template and the row window go through SqlUtils.ConvertSql, and the
                // result is stored in QuerySql, which the worker reads.
                QuerySql = string.Format(SqlUtils.ConvertSql(string.Format(BaseSql, Parameter, BaseSqlOrder), PageArgument.RowsStart, PageArgument.RowsEnd));
                if (!string.IsNullOrEmpty(QuerySql))
                {
                    // A fresh query empties the current table before the worker starts, so old
                    // rows are not shown next to new ones; an append keeps them.
                    if (type == "1")
                    {
                        DataList?.Clear();
                    }
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (object sender, DoWorkEventArgs e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // Runs on the worker thread. An exception here is shown and leaves
                            // e.Result null, which the completion handler treats as no data.
                            DataTable dt = DataRequest.Query(QuerySql, Parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dt;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        DataTable dt = (DataTable)e.Result;
                        if (dt != null)
                        {
                            // A first load, or an append when no table exists yet, replaces
                            // DataList. An append copies values through ItemArray because a
                            // DataRow cannot belong to two tables.
                            if (type == "1" || DataList == null)
                            {
                                DataList = dt;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow r in dt.Rows)
                                {
                                    DataList.Rows.Add(r.ItemArray);
                                }
                            }
                            TotalCount = DataList.Rows.Count;

                        }
                        // The empty notice checks DataList, not dt, so an append that returns
                        // nothing shows no notice while earlier rows remain.
                        if (DataList == null || DataList.Rows.Count == 0)
                        {
                            Toast.Show(Language.Get("Lang.QueryEmpty"));
                        }
                        IsLoading = false;
                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 菜单点击，处理菜单项
        /// </summary>
        private void Menu(string aOperType)
        {
            // InventoryRec needs exactly one row with IsSelected true. Zero or several selected
            // rows, or no table at all, show a prompt and stop.
            if (aOperType.Equals("InventoryRec"))
            {
                List<string> ids = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (ids == null || ids.Count != 1)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
                InventoryRecWindow win = new InventoryRecWindow();
                (win.DataContext as InventoryRecWindowViewModel).SKU = DataList.AsEnumerable().First(i => bool.Parse(i["IsSelected"].ToString()))["SKU"].ToString();
                win.ShowDialog();
            }
            if (aOperType.Equals("Sync"))
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (object sender, DoWorkEventArgs e) =>
                {
                    try
                    {
                        IsLoading = true;
                        List<DataRow> ids = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                        List<object> items = new List<object>();
                        foreach (DataRow dr in ids)
                        {
                            // Rows missing either SKU or depot are skipped. The remaining pairs go
                            // out in one POST as a JSON array of {"sku":…, "depot":…} objects.
                            if (!string.IsNullOrEmpty(dr["SKU"].ToString()) && !string.IsNullOrEmpty(dr["DEPOT_CODE"].ToString()))
                            {
                                Dictionary<string, object> dic = new Dictionary<string, object>();
                                dic.Add("sku", dr["SKU"].ToString());
                                dic.Add("depot", dr["DEPOT_CODE"].ToString());
                                items.Add(dic);
                            }
                        }
                        string list = JsonConvert.SerializeObject(items);
                        var result = DataRequest.Post<int?>("/inventory/sync", list, 300000);
                        // Only a Status of "success" counts as success; any other status shows the
                        // server message passed through EH.Parse.
                        if (result.Status.Equals("success"))
                        {
                            MessageBox.Show(Language.Get("Lang.SyncSuccess"));
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.SyncFailed") + ":" + WELRINO.Base.Utils.EH.Parse(result.Message));
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Exception:" + ex.Message);
                    }
                };
                worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                {
                    IsLoading = false;
                };
                worker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// 获取选择的客户
        /// </summary>
        public void Client()
        {
            // Opens the client picker modally. ClientName changes only when the dialog returns
            // true, and the new name applies from the next Query.
            ClientSelectWindow win = new ClientSelectWindow();
            var result = win.ShowDialog();
            if (result == true)
            {
                ClientName = win.ClientName;
            }
        }
        /// <summary>
        /// 页面卸载
        /// </summary>
        private void UnLoaded()
        {
        }
        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {
            // Reruns a first-page query with the current filters, replacing the loaded rows.
            Query("1");
        }

        public void Search(string str)
        {
        }

        /// <summary>
        /// 行双击事件
        /// </summary>
        private void RowDoubleClick()
        {
            // A double-click goes through the same single-selection check as the menu item.
            Menu("InventoryRec");
        }
        /// <summary>
        /// 重新查询刷新单行
        /// </summary>
        private void RefreshRow(int? id)
        {
            // Re-runs BaseSql as a subquery filtered to one ID, then copies the first returned
            // row's values into every DataList row with that ID. A null id does nothing.
            if (!id.HasValue)
            {
                return;
            }
            string sql = string.Format(@"select * from
                                            ( {0} ) where id={1} ", BaseSql, id);
            DataTable RefreshRowDataTable = DataList.Clone();
            RefreshRowDataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultTrue);
            DataRow dRow = RefreshRowDataTable?.Rows[0];
            DataList.Select(string.Format("[ID] = {0}", id)).ToList().ForEach(r =>
            {
                r.ItemArray = dRow.ItemArray;
            });
        }

        /// <summary>
        /// 生成绑定参数的IN条件（每组最多1000项）
        /// </summary>
        private static string BuildInCondition(List<string> values, string column, List<object> parameters)
        {
            // Splits the values into groups of at most 1000 "?" markers joined by "or" and appends
            // the values to parameters in the same order. For example, 2500 SKUs give three groups
            // of 1000, 1000 and 500; an empty list returns an empty string.
            List<string> groups = new List<string>();
            for (int start = 0; start < values.Count; start += 1000)
            {
                List<string> chunk = values.Skip(start).Take(1000).ToList();
                groups.Add(column + " in (" + string.Join(",", chunk.Select(v => "?")) + ")");
                parameters.AddRange(chunk);
            }
            return string.Join(" or ", groups);
        }

        /// <summary>
        /// 菜单初始化
        /// </summary>
        private void MenuInit()
        {
        }
    }
}
