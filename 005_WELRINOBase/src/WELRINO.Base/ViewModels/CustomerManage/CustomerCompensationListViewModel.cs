/*
 * Shows compensation records for client goods in a WPF grid and lets the user filter, import,
 * edit, trim and export them. Query builds a filter from the bound properties, with one positional
 * value per ? placeholder, runs the SQL on a BackgroundWorker, and then publishes the rows as
 * DataTable along with TotalCount. Import reads an Excel sheet, resolves client names and SKUs to
 * ids, posts the valid rows as JSON to "/goodsCompensation/update", and then calls Query. update
 * opens an edit dialog seeded from the selected Row and calls Query again only when that dialog
 * returns true. Export takes its columns from saved grid settings or falls back to a fixed list,
 * while RemoveSelectedItem and KeepSelectedItem filter the loaded table in memory by its
 * IsSelected column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Export;
using Common.Ext;
using Common.Ext.Models;
using Common.Models;
using Common.Utils;
using Common.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Views.CustomerManage;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class CustomerCompensationListViewModel : NotificationObject
    {
        private int _totalCount;
        /// <summary>
        /// 数量
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }

            set
            {
                this._totalCount = value;
                this.RaisePropertyChanged("TotalCount");
            }
        }
        private string _selectionFormat;
        public string SelectionFormat
        {
            get { return _selectionFormat; }

            set
            {
                this._selectionFormat = value;
                this.RaisePropertyChanged("SelectionFormat");
            }
        }
        /// <summary>
        /// Query filter on the customer-service user; it matches any service_user_name that
        /// contains this text, so "li" matches "Alice".
        /// </summary>
        private string _customerService1;
        public string CustomerService1
        {
            get { return _customerService1; }

            set
            {
                this._customerService1 = value;
                this.RaisePropertyChanged("CustomerService1");
            }
        }

        /// <summary>
        /// Client list cache, loaded on the first SelectIdByName call and reused for every later
        /// lookup by this instance, so clients added after that are not seen until a new view model
        /// is created.
        /// </summary>
        IList<ClientModel> ClientData;
        private int? _isAgree;
        /// <summary>
        /// Exact-match query filter on is_agree, and null means no filter. The SQL shows 0 as
        /// disagree and 1 as agree.
        /// </summary>
        public int? IsAgree
        {
            get { return _isAgree; }

            set
            {
                this._isAgree = value;
                this.RaisePropertyChanged("IsAgree");
            }
        }

        private string _skc;
        /// <summary>
        /// Multi-line SKU filter: each non-blank line is trimmed and becomes one value of an
        /// OR/IN-style condition on g.sku.
        /// </summary>
        public string SKU
        {
            get { return _skc; }

            set
            {
                this._skc = value;
                this.RaisePropertyChanged("SKU");
            }
        }
        private string _name;
        /// <summary>
        /// Display name of the client chosen in Client(); Query filters on ClientId only and does
        /// not read this text.
        /// </summary>
        public string Name
        {
            get { return _name; }

            set
            {
                this._name = value;
                this.RaisePropertyChanged("Name");
            }
        }
        private int? _clientId;
        /// <summary>
        /// Exact-match query filter on the client id (t.id). It is set together with Name by
        /// Client().
        /// </summary>
        public int? ClientId
        {
            get { return _clientId; }

            set
            {
                this._clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }
        private string _managename;
        /// <summary>
        /// Query filter on the handling manager, matched as a substring of manager_name.
        /// </summary>
        public string Managename
        {
            get { return _managename; }

            set
            {
                this._managename = value;
                this.RaisePropertyChanged("Managename");
            }
        }

        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }

        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }
        private bool _isLoading;
        /// <summary>
        /// Set to true on the worker thread when the query starts and set back to false in the
        /// completion handler, including when the query failed.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }

            set
            {
                this._isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        private DataTable _dataTable;
        /// <summary>
        /// Rows shown in the grid. Query and KeepSelectedItem replace the whole table, and
        /// RemoveSelectedItem deletes rows in place. The selection methods parse an IsSelected
        /// column with bool.Parse, so every row needs a "True" or "False" value there.
        /// </summary>
        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
            set
            {
                _dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }

        private DataRowView _row;
        /// <summary>
        /// Grid row the user has selected, read by update. When it is null, update shows a prompt
        /// instead of the edit window.
        /// </summary>
        public DataRowView Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        /// <summary>
        /// Positional values for the ? placeholders in Query's filter, in the same order that the
        /// clauses are appended. Query replaces the list on every call, and the background worker
        /// reads it through this field.
        /// </summary>
        List<object> parameters = new List<object>();
        /// <summary>
        /// Wires each command to its handler method.
        /// </summary>
        public CustomerCompensationListViewModel()
        {
            this.UpdateCommand = new DelegateCommand(this.update);
            this.ImportCommand = new DelegateCommand(this.Import);
            this.QueryCommand = new DelegateCommand(this.Query);
            this.ExportCommand = new DelegateCommand<DataGrid>(this.Export);
            this.DownloadTemplateCommand = new DelegateCommand(this.DownloadTemplate);
            this.RemoveSelectedItemCommand = new DelegateCommand(this.RemoveSelectedItem);
            this.KeepSelectedItemCommand = new DelegateCommand(this.KeepSelectedItem);
            this.ClientCommand = new DelegateCommand(this.Client);
        }

        /// <summary>
        /// Asks for an .xls or .xlsx file and a confirmation, then imports the sheet row by row.
        /// Rows that fail a check are reported and skipped, and the rest are saved in one batch.
        /// </summary>
        public void Import()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Excel文件|*.xls;*.xlsx";
            if (openFileDialog.ShowDialog() == true)
            {
                if (MessageBox.Show(Language.Get("Lang.Alert.AreYouSure", "Lang.ImportData"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    // Maps localized header text to column names, so the sheet's headers must
                    // match the current language's texts, which are the same ones DownloadTemplate
                    // writes.
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add(Language.Get("Lang.ClientName"), "NAME");
                    dictionary.Add(Language.Get("Lang.SKU"), "SKU");
                    dictionary.Add(Language.Get("Lang.AssessedValue"), "DECLARE_VALUE");
                    dictionary.Add(Language.Get("Lang.EvaluationBasis"), "MEMO");

                    DataTable dt = new DataTable();
                    dt = Common.Utils.ExcelHelper.ExcelToTable(openFileDialog.FileName, dictionary);
                    string str = "";
                    // Local list of rows to post; it hides the parameters field and has nothing to
                    // do with the query placeholders.
                    List<object> parameters = new List<object>();

                    foreach (DataRow item in dt.Rows)
                    {
                        // For each row, the client id is found by exact name in the cached list
                        // and the goods id by a database lookup on the trimmed SKU, which means
                        // one query per row.
                        var tuple = new
                        {
                            clientId = SelectIdByName(item["NAME"].ToString()),
                            goodsId = SelectGoodsId(item["SKU"].ToString().Trim()),
                            renvorioDeclareValue = item["DECLARE_VALUE"].ToString().Convert<decimal>(),
                            memo = item["MEMO"].ToString(),
                        };
                        // Checks run in this order and a row reports only its first failure. For
                        // example, a row with an unknown client and an empty memo adds just the
                        // client message.
                        if (!tuple.clientId.HasValue)
                        {
                            str += Language.Get("Lang.Alert.NotExist", "Lang.ClientName");
                            str += "\r\n";
                        }
                        else if (string.IsNullOrWhiteSpace(tuple.goodsId.Convert<string>()))
                        {
                            str += Language.Get("Lang.Alert.NotExist", "Lang.SKU");
                            str += "\r\n";
                        }
                        else if (string.IsNullOrWhiteSpace(item["DECLARE_VALUE"].ToString()))
                        {
                            str += Language.Get("Lang.Alert.Required", "Lang.Damages");
                            str += "\r\n";
                        }
                        else if (string.IsNullOrWhiteSpace(tuple.memo.Convert<string>()))
                        {
                            str += Language.Get("Lang.Alert.Required", "Lang.Compensation");
                            str += "\r\n";
                        }
                        else
                        {
                            parameters.Add(tuple);
                        }
                    }
                    // The rows that passed are posted in one request even if other rows failed,
                    // and the request is sent even when no row passed.
                    string json = JsonConvert.SerializeObject(parameters);
                    var result = DataRequest.Post<int?>("/goodsCompensation/update", json, 300000);
                    // A save failure is appended to the same text as the row errors, so the user
                    // sees both in one window.
                    if (!(result.Status == "success"))
                    {
                        str += Language.Get("Lang.SaveFailed") + result.Message;
                    }
                    // Any collected message opens a modal text window; only an import with no
                    // message at all shows the success toast.
                    if (!string.IsNullOrEmpty(str))
                    {
                        var win = new TextWindow();
                        win.Text = str;
                        win.ShowDialog();
                    }
                    else
                    {
                        Toast.Show(Language.Get("Lang.ImportSuccess"));
                    }

                    // Reloads the grid whatever the outcome, so rows saved before an error still
                    // appear.
                    Query();
                }
            }
        }

        /// <summary>
        /// Writes an empty Excel template whose four headers match Import's mapping, so a filled-in
        /// copy can be imported directly.
        /// </summary>
        private void DownloadTemplate()
        {
            ExportUtils.DownloadTemplate(new List<ExcelGridTextColumn>{
                new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "NAME"),
                new ExcelGridTextColumn(Language.Get("Lang.SKU"), "SKU"),
                new ExcelGridTextColumn(Language.Get("Lang.AssessedValue"), "DECLARE_VALUE"),
                new ExcelGridTextColumn(Language.Get("Lang.EvaluationBasis"), "MEMO"),
            }, Language.Get("Lang.InventoryDataCompensationListTemplate"));
        }

        /// <summary>
        /// Rebuilds the WHERE tail and its parameter list from the filter properties, then runs the
        /// query off the UI thread. Errors raised while building the query are shown in a message
        /// box.
        /// </summary>
        public void Query()
        {
            try
            {
                string sqlWhere = "";
                parameters = new List<object>();
                // Users who have this permission only see rows whose MANAGER_NAME equals the
                // application's "Name" property.
                if (UserPermition.HasPermition("CurstorInfoManagementData"))
                {
                    // Each clause begins with "and" and is appended after the fixed join
                    // conditions. string.Format without arguments returns the text unchanged.
                    sqlWhere += string.Format("and t .MANAGER_NAME =?");
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                }
                if (!string.IsNullOrEmpty(CustomerService1))
                {
                    // The '%'||?||'%' pattern wraps the bound value in wildcards to make a
                    // substring match.
                    sqlWhere += string.Format("and t .service_user_name like '%'||?||'%'");
                    parameters.Add(CustomerService1.ToString());
                }
                if (ClientId != null)
                {
                    sqlWhere += string.Format("and t.id=?");
                    parameters.Add(ClientId.ToString());
                }
                if (!string.IsNullOrEmpty(Managename))
                {
                    sqlWhere += string.Format("and t .manager_name like '%'||?||'%'");
                    parameters.Add(Managename.ToString());
                }
                if (IsAgree != null)
                {
                    sqlWhere += string.Format("and is_agree=?");
                    parameters.Add(IsAgree);
                }


                List<string> skus = new List<string>();
                if (!string.IsNullOrWhiteSpace(SKU))
                {
                    // Splits on CRLF or CR and keeps trimmed non-empty pieces. For example,
                    // "A1\r\n\r\n B2 " gives A1 and B2.
                    string[] skuStrs = System.Text.RegularExpressions.Regex.Split(SKU, "\r\n|\r", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    foreach (var item in skuStrs)
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            string temp = item.ToString().Trim();
                            skus.Add(temp);
                        }
                    }
                    // The helper's condition over g.sku is wrapped in parentheses and joined to
                    // the filter with "and".
                    sqlWhere += string.Format("and ({0})", WELRINO.Base.Include.SqlUtils.getOracleSQLIn(skus, " g.sku"));
                }
                // Joins client, goods, compensation, inventory and payment rows, limited to depot
                // R02 and to payments with no bill_type, then adds the filter tail. Later code
                // reads these columns by their upper-case names, such as ID, GOODS_ID and MEMO.
                string sql = string.Format(@"
                                            select t.id,
                                            t.name, --客户名称,
                                            p.pay_account, --客户账户,
                                            t.mobile_phone, -- 客户联系方式,
                                            t.manager_name, --经办人,
                                            t.service_user_name, --客服,
                                            t.settler_name, --结算,
                                            g.sku, --sku,
                                            g.weight,
                                            g.goods_cn_name, -- 品名,
                                            c.goods_id,
                                            c.declare_value, --评定价值
                                            c.memo, --评定依据
                                            decode(c.is_agree, 0, '不同意', 1, '同意') is_agree, --客户是否同意
                                            i.quantity jnetquantity, -- 仓库库存数量,
                                            c.store_id, --店铺id,
                                            c.store_name, -- 店铺名,
                                            c.product_id, --商品id,
                                            c.quantity, -- 客户提交数量,
                                            c.renvorio_declare_value, --货值,
                                            c.product_link, --商品链接,
                                            c.price_min, --最低价格,
                                            c.price_max, --最高价格,
                                            c.category, --大类,
                                            good_pic --图片链接
                                       from t_client t, t_goods g, tt_goods_compensation c, t_inventory i
                                      ,t_client_payment p
                                      where g.client_id = t.id
                                        and c.goods_id = g.id
                                        and g.id = i.goods_id
                                        and t.id = p.client_id  and depot_code='R02'  and p.bill_type is null {0} ", sqlWhere);

                if (!string.IsNullOrEmpty(sql))
                {
                    // Clears the old rows right away so the grid empties while the new query runs.
                    DataTable?.Clear();
                    BackgroundWorker backgroundWorker = new BackgroundWorker();
                    backgroundWorker.DoWork += (object sender, DoWorkEventArgs e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // Runs on the worker thread. If the query throws, e.Result stays null
                            // and the completion handler sees no table.
                            DataTable temp = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse);
                            e.Result = temp;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    backgroundWorker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        // A null result (failed query) or an empty one shows the empty-result
                        // toast. TotalCount is updated only when a table came back, so after a
                        // failure it keeps its previous value.
                        DataTable = (DataTable)e.Result;
                        if (DataTable == null || DataTable.Rows.Count == 0)
                        {
                            Toast.Show(Language.Get("Lang.QueryEmpty"));
                        }
                        if (DataTable != null)
                        {
                            TotalCount = DataTable.Rows.Count;
                        }
                        IsLoading = false;
                    };
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("查询失败\r\n" + ex.Message);
            }
        }


        /// <summary>
        /// Opens the edit dialog for the selected row, passing its ID column (the client id) and
        /// GOODS_ID as the record key along with display fields taken from the row.
        /// </summary>
        public void update()
        {
            int? clientId = null;
            int? goodsID = null;
            if (Row != null)
            {
                clientId = Row["ID"].Convert<int?>();
                goodsID = Row["GOODS_ID"].Convert<int?>();
                string htmlEditor = Row["MEMO"].ToString();
                CustomerCompensationUpdateWindow customerCompensationUpdateWindow = new CustomerCompensationUpdateWindow();
                (customerCompensationUpdateWindow.DataContext as CustomerCompensationUpdateViewModel).ClientId = clientId;
                (customerCompensationUpdateWindow.DataContext as CustomerCompensationUpdateViewModel).ClientName = Row["NAME"].ToString();
                (customerCompensationUpdateWindow.DataContext as CustomerCompensationUpdateViewModel).SKU = Row["SKU"].ToString();
                (customerCompensationUpdateWindow.DataContext as CustomerCompensationUpdateViewModel).InventoryQuantity = Row["JNETQUANTITY"].ToString();
                (customerCompensationUpdateWindow.DataContext as CustomerCompensationUpdateViewModel).TotalDeclarePrice = Row["DECLARE_VALUE"].ToString();
                (customerCompensationUpdateWindow.DataContext as CustomerCompensationUpdateViewModel).GoodsUrl = Row["PRODUCT_LINK"].ToString();
                (customerCompensationUpdateWindow.DataContext as CustomerCompensationUpdateViewModel).GoodsId = goodsID;
                (customerCompensationUpdateWindow.DataContext as CustomerCompensationUpdateViewModel).HtmlEditor = htmlEditor;
                // The grid is reloaded only when the dialog returns true.
                if (customerCompensationUpdateWindow.ShowDialog() == true)
                {
                    Query();
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata") );
            }
        }


        /// <summary>
        /// Deletes every row whose IsSelected is true from the current table. The ToList snapshot
        /// is taken first so that removing rows does not disturb the enumeration.
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata")); return;
                }
                foreach (DataRow item in DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList())
                {
                    DataTable.Rows.Remove(item);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the table with a copy that holds only the selected rows. Clone copies the
        /// schema without data, and ItemArray copies each row's values. TotalCount is left
        /// unchanged.
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                List<DataRow> datalist = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dt = new DataTable();
                dt = DataTable.Clone();
                foreach (var item in datalist)
                {
                    dt.Rows.Add(item.ItemArray);
                }
                DataTable = dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Looks up a goods id by exact SKU. It returns null for a null sku or when no row matches,
        /// and if several rows match, the id of the last one wins.
        /// </summary>
        public int? SelectGoodsId(string sku)
        {
            int? id = null;
            if (sku == null) return null;
            string sql = @"SELECT t.id FROM t_goods t where t.sku=?";
            var data = DataRequest.Query(sql, new object[] { sku }, DataColumnUtils.IsSelectedDefaultFalse);
            if (data != null)
            {
                foreach (DataRow item in data.Rows)
                {
                    id = item["ID"].ToString().Convert<int>();
                }
                return id;
            }
            return null;
        }

        /// <summary>
        /// Returns the Id of the first cached client whose Name equals name exactly
        /// (case-sensitive), or null when none does.
        /// </summary>
        public int? SelectIdByName(string name)
        {
            if (ClientData == null)
            {
                ClientData = new WELRINO.Base.Data.Client().ProvideValue();
            }
            var ClientDataTest = ClientData?.Where(i => i.Name == (name ?? "")).ToArray();
            if (ClientDataTest.Length < 0)
            {
                return null;
            }
            ClientModel[] clientModels = ClientData.Where(i => i.Name == name).ToArray();
            if (clientModels.Count() > 0)
            {
                return clientModels[0].Id.Convert<int?>();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The grid's ColumnManager id keys the saved column settings. When settings exist for that
        /// id, the exported headers and paths follow them, and otherwise a fixed default list is
        /// used.
        /// </summary>
        private void Export(DataGrid grid)
        {
            string id = (string)grid.GetValue(ColumnManager.IdProperty);

            ColumnSettingModel liftedSettings = SerializeUtils.Deserialize<ColumnSettingModel>();
            List<Column> columns = new List<Column>();
            if (liftedSettings != null && id != null && liftedSettings.Setting.ContainsKey(id))
            {
                columns = liftedSettings.Setting[id];
            }
            List<ExcelGridTextColumn> exportColumns = new List<ExcelGridTextColumn>();

            foreach (Column column in columns)
            {
                exportColumns.Add(new ExcelGridTextColumn(column.Header, column.Path));
            }
            if (exportColumns.Count.Equals(0))
            {
                // The loaded-data check applies only on the default-column path; with saved
                // settings the export window opens even if DataTable is null.
                if (DataTable == null || DataTable.Columns.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                    return;
                }
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "name"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientAccount"), "PAY_ACCOUNT"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.MobliePhone"), "MOBILE_PHONE"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Settler"), "SETTLER_NAME"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerService1"), "SERVICE_USER_NAME"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.SKU"), "SKU"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Weight"), "WEIGHT"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.GoodsName"), "GOODS_CN_NAME"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ShopName"), "STORE_NAME"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.InventoryQuantity"), "JNETQUANTITY"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.GoodsID"), "PRODUCT_ID"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerSubmissionQuantity"), "QUANTITY"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.GoodsValue"), "RENVORIO_DECLARE_VALUE"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.GoodsUrl"), "PRODUCT_LINK"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.MinPrice"), "PRICE_MIN"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.MaxPrice"), "PRICE_MAX"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.LargeClass"), "CATEGORY"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.GoodsImgUrl"), "GOOD_PIC"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.AssessedValue"), "DECLARE_VALUE"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.EvaluationBasis"), "MEMO"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.IsAgree"), "IS_AGREE"));
            }
            // Opens the export window non-modally with the current table, the chosen columns and a
            // localized file name.
            ExportWindow exportWindow = new ExportWindow();
            (exportWindow.DataContext as ExportViewModel).DataSouce = DataTable;
            (exportWindow.DataContext as ExportViewModel).Columns = exportColumns;
            (exportWindow.DataContext as ExportViewModel).Name = Language.Get("Lang.InventoryDataCompensationList");
            exportWindow.Show();
        }


        /// <summary>
        /// Sets Name and ClientId only when the client picker returns true, so cancelling keeps the
        /// previous filter. The new ClientId takes effect on the next Query.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow window = new ClientSelectWindow();
            if (window.ShowDialog() == true)
            {
                Name = window.ClientName;
                ClientId = window.ClientId;
            }
        }
    }
}
