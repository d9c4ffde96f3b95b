/*
 * Edits a service provider bill in a dialog. It loads a saved bill's header and items into a grid
 * table, imports provider lines picked in a details dialog and matches them against send-out
 * orders, runs per-row cost trials, and posts the whole bill to a service. DataTable is the shared
 * state: Query rebuilds its schema and fills it, AddDetails calls Query and then appends matched
 * rows, Delete and CostTrial change rows in place, and Add and Export read it. Loading runs on
 * BackgroundWorker threads that toggle IsLoading. TotalFee is recomputed as the sum of
 * SERVICEPROVIDER_COST after loading, importing and deleting.
 */
using Common.Export;
using Common.Utils;
using Common.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using NPOI.HSSF.Util;
using Smith.WPF.HtmlEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.ServiceProvider;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    /// <summary>
    /// 服务商账单导入ViewModel类
    /// </summary>
    class ServiceProviderBillImportWindowViewModel : NotificationObject
    {
        #region 命令

        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }

        /// <summary>
        /// 保存
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; private set; }

        /// <summary>
        /// 关闭
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// 添加明细
        /// </summary>
        public DelegateCommand AddDetailsCommand { get; private set; }

        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        /// 导出
        /// </summary>
        public DelegateCommand ExportCommand { get; private set; }

        /// <summary>
        /// 下载模板
        /// </summary>
        public DelegateCommand DownloadTemplateCommand { get; private set; }

        /// <summary>
        /// Date按钮点击Command
        /// </summary>
        public DelegateCommand DateClickCommand { get; private set; }

        /// <summary>
        /// 币制Command
        /// </summary>
        public DelegateCommand CurrencyCommand { get; private set; }

        /// <summary>
        /// 设置Command
        /// </summary>
        public DelegateCommand SettingCommand { get; private set; }

        /// <summary>
        /// 试算Command
        /// </summary>
        public DelegateCommand CostTrialCommand { get; private set; }

        #endregion 命令

        #region 属性

        #region 私有字段

        /// <summary>
        /// Format text exposed through SelectionFormat; no handler in this class reads or sets it.
        /// </summary>
        private string _selectionFormat;
        private int? _id;
        private string _billNum;
        private int? _serviceProviderId;
        /// <summary>
        /// Chooses the send-out order column that AddDetails matches imported numbers against: 0
        /// uses WAYBILL_NUM, 1 uses TRANSFER_NUM, and any other value, null included, uses
        /// REFER_NO.
        /// </summary>
        private int? _matchingMethod;
        private string _currency;
        /// <summary>
        /// Multiplier applied to each imported original amount to get SERVICEPROVIDER_COST. Each
        /// import overwrites it with the value from the details dialog. Add rejects null or
        /// negative values but accepts zero.
        /// </summary>
        private decimal? _exchangeRate;
        private DateTime? _createDate;
        private int? _billingStatus;
        private string _memo;
        /// <summary>
        /// The grid table holding the bill lines. Query replaces it with a new instance that has a
        /// fixed set of columns, and every other handler reads or edits that instance.
        /// </summary>
        private DataTable _dataTable;
        private bool _isLoading;
        /// <summary>
        /// Raw table returned by the details dialog in AddDetails. Its rows are converted into
        /// SomeData items and matched, but the table itself is neither shown nor saved.
        /// </summary>
        private DataTable _data;
        private DataRowView _row;

        #endregion 私有字段

        #region 公共属性

        /// <summary>
        /// SelectionFormat
        /// </summary>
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

        /// <summary>
        /// 控件默认值
        /// </summary>
        OrderInputPreSettingModel SettingValue
        {
            get
            {
                // Each access calls SerializeUtils.Get anew, and nothing is cached in this class.
                // CostTrial reads it twice per row to get WeightError and CostError.
                return SerializeUtils.Get<OrderInputPreSettingModel>();
            }
        }

        /// <summary>
        /// Id
        /// </summary>
        public int? Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// 账单编号
        /// </summary>
        public string BillNum
        {
            get
            {
                return _billNum;
            }
            set
            {
                _billNum = value;
                RaisePropertyChanged("BillNum");
            }
        }

        /// <summary>
        /// 服务商Id
        /// </summary>
        public int? ServiceProviderId
        {
            get
            {
                return _serviceProviderId;
            }
            set
            {
                _serviceProviderId = value;
                RaisePropertyChanged("ServiceProviderId");
            }
        }

        /// <summary>
        /// 匹配方式Id
        /// </summary>
        public int? MatchingMethod
        {
            get
            {
                return _matchingMethod;
            }
            set
            {
                _matchingMethod = value;
                RaisePropertyChanged("MatchingMethod");
            }
        }

        /// <summary>
        /// 币制
        /// </summary>
        public string Currency
        {
            get
            {
                return _currency;
            }
            set
            {
                _currency = value;
                RaisePropertyChanged("Currency");
            }
        }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? ExchangeRate
        {
            get
            {
                return _exchangeRate;
            }
            set
            {
                _exchangeRate = value;
                RaisePropertyChanged("ExchangeRate");
            }
        }

        /// <summary>
        /// 收款转款日期
        /// </summary>
        public DateTime? CreateDate
        {
            get
            {
                return _createDate;
            }
            set
            {
                _createDate = value;
                RaisePropertyChanged("CreateDate");
            }
        }

        /// <summary>
        /// 账单状态Id
        /// </summary>
        public int? BillingStatus
        {
            get
            {
                return _billingStatus;
            }
            set
            {
                _billingStatus = value;
                RaisePropertyChanged("BillingStatus");
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo
        {
            get
            {
                return _memo;
            }
            set
            {
                _memo = value;
                RaisePropertyChanged("Memo");
            }
        }

        /// <summary>
        /// DataTable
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
                RaisePropertyChanged("DataTable");
            }
        }

        /// <summary>
        /// IsLoading
        /// </summary>
        public bool IsLoading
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
        /// 合计
        /// </summary>
        public string TotalFee
        {
            get
            {
                return _totalFee;
            }
            set
            {
                _totalFee = value;
                RaisePropertyChanged("TotalFee");
            }
        }

        /// <summary>
        /// 从映射窗口回传的列表
        /// </summary>
        public DataTable Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        /// <summary>
        /// 选中行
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
                RaisePropertyChanged("Row");
            }
        }

        #endregion 公共属性

        /// <summary>
        /// Starts as "0" so the total shows zero before any rows exist. After Query, AddDetails or
        /// Delete it holds the text of the summed SERVICEPROVIDER_COST column.
        /// </summary>
        string _totalFee = "0";

        #endregion 属性

        #region 构造

        /// <summary>
        /// Binds the commands to their handlers. SaveCommand and CloseCommand take the hosting
        /// Window as their parameter, so Add can set its DialogResult and CloseWindown can close
        /// it.
        /// </summary>
        public ServiceProviderBillImportWindowViewModel()
        {
            SaveCommand = new DelegateCommand<Window>(Add);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            ExportCommand = new DelegateCommand(Export);
            DeleteCommand = new DelegateCommand(Delete);
            DateClickCommand = new DelegateCommand(DateClick);
            SettingCommand = new DelegateCommand(Setting);
            CostTrialCommand = new DelegateCommand(CostTrial);
            QueryCommand = new DelegateCommand(Query);
            AddDetailsCommand = new DelegateCommand(AddDetails);
        }
        #endregion

        #region 方法
        /// <summary>
        /// Rebuilds DataTable as a new empty table with the grid's columns. Only when Id is above
        /// zero does it load the bill header synchronously and then the bill's items on a
        /// BackgroundWorker. With a null or zero Id the grid simply becomes empty and the header
        /// properties keep their current values.
        /// </summary>
        void Query()
        {
            // A new instance is assigned so bindings see a fresh table. The column names here must
            // match the names used by the row copy below, the BillData properties copied in
            // AddDetails, and the columns read by Add, Export and CostTrial.
            DataTable = new DataTable();
            DataTable.Columns.Add("IsSelected", typeof(bool));
            DataTable.Columns.Add("WAYBILL_NUM", typeof(string));
            DataTable.Columns.Add("TRANSFER_NUM", typeof(string));
            DataTable.Columns.Add("REFER_NUM", typeof(string));
            DataTable.Columns.Add("WEIGHT", typeof(decimal));
            DataTable.Columns.Add("FEE", typeof(decimal));
            DataTable.Columns.Add("FORECAST_COST", typeof(decimal));
            DataTable.Columns.Add("SERVICEPROVIDER_WEIGHT", typeof(decimal));
            DataTable.Columns.Add("SERVICEPROVIDER_COST", typeof(decimal));
            DataTable.Columns.Add("SERVICEPROVIDER_FORECAST_COST", typeof(decimal));
            DataTable.Columns.Add("ORIGINAL_AMOUNT", typeof(decimal));
            DataTable.Columns.Add("DIFF_WEIGHT", typeof(decimal));
            DataTable.Columns.Add("DIFF_AMOUNT", typeof(decimal));
            DataTable.Columns.Add("HINT_INFORMATION", typeof(string));
            DataTable.Columns.Add("SERVICEPROVIDER_MEMO", typeof(string));
            DataTable.Columns.Add("MEMO", typeof(string));
            DataTable.Columns.Add("SERVICEPROVIDER_ID", typeof(long));
            DataTable.Columns.Add("ORDER_ID", typeof(long));
            DataTable.Columns.Add("CLIENT_ID", typeof(int));
            DataTable.Columns.Add("COMPARISON_RESULT", typeof(int));
            // A null Id compares false here, so a new bill skips both database reads.
            if (Id > 0)
            {
                // Header query with one positional ? parameter bound to Id; the returned
                // dictionary is read with upper-case keys.
                var sql0 = $@"
                                                select t.service_provider_id, 
                                                       t.bill_num,
                                                       t.create_date,
                                                       t.status,
                                                       t.memo,
                                                       t.currency,
                                                       t.exchange_rate
                                                  from t_service_provider_bill t
                                                 where t.id = ?";
                var dict0 = new Dictionary<string, object>();
                dict0 = DataRequest.QueryDictionary(sql0, new object[] { Id }, true);
                // The header properties are assigned only when BILL_NUM came back non-null;
                // otherwise they keep what they held.
                if (dict0["BILL_NUM"] != null)
                {
                    BillNum = Converter.Convert<string>(dict0["BILL_NUM"]);
                    ServiceProviderId = Converter.Convert<int?>(dict0["SERVICE_PROVIDER_ID"]);
                    CreateDate = Converter.Convert<DateTime?>(dict0["CREATE_DATE"]);
                    BillingStatus = Converter.Convert<int?>(dict0["STATUS"]);
                    Memo = Converter.Convert<string>(dict0["MEMO"]);
                    Currency = Converter.Convert<string>(dict0["CURRENCY"]);
                    ExchangeRate = Converter.Convert<decimal?>(dict0["EXCHANGE_RATE"]);
                }

                // Reads the bill's items by bill_id. rowid is selected alongside all columns but
                // is not copied into the grid.
                string sql = $@"select t.*, t.rowid from T_SERVICE_PROVIDER_BILL_ITEM t where t.bill_id = ?";
                if (!string.IsNullOrEmpty(sql))
                {
                    DataTable?.Clear();
                    BackgroundWorker worker = new BackgroundWorker();
                    // Runs on a worker thread. If the query throws, the message is shown and
                    // e.Result stays null, so the completion handler adds no rows.
                    worker.DoWork += (object sender, DoWorkEventArgs e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // The completion handler reads an IsSelected column from these rows,
                            // which is why this option is passed along with the query.
                            DataTable dt = DataRequest.Query(sql, new object[] { Id }, DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dt;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    // Runs after DoWork and copies each stored item into a new grid row under the
                    // grid's names: AMOUNT becomes FEE, SERVICE_PROVIDER_WEIGHT becomes
                    // SERVICEPROVIDER_WEIGHT, SERVICE_PROVIDER_AMOUNT becomes SERVICEPROVIDER_COST
                    // and DESCRIPTION becomes SERVICEPROVIDER_MEMO.
                    worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        DataTable dt = (DataTable)e.Result;
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            foreach (DataRow row in dt.Rows)
                            {
                                DataRow dok0 = DataTable.NewRow();
                                dok0["IsSelected"] = row["IsSelected"];
                                dok0["WAYBILL_NUM"] = Converter.Convert<string>(row["WAYBILL_NUM"]);
                                dok0["TRANSFER_NUM"] = Converter.Convert<string>(row["TRANSFER_NUM"]);
                                dok0["WEIGHT"] = Converter.Convert<decimal?>(row["WEIGHT"]);
                                // The ?? 0 defaults apply only to FEE, SERVICEPROVIDER_WEIGHT,
                                // SERVICEPROVIDER_COST and DIFF_AMOUNT, so these columns hold a
                                // number for the total and for later arithmetic.
                                dok0["FEE"] = Converter.Convert<decimal?>(row["AMOUNT"]) ?? 0;
                                dok0["SERVICEPROVIDER_WEIGHT"] = Converter.Convert<decimal?>(row["SERVICE_PROVIDER_WEIGHT"]) ?? 0;
                                dok0["SERVICEPROVIDER_COST"] = Converter.Convert<decimal?>(row["SERVICE_PROVIDER_AMOUNT"]) ?? 0;
                                dok0["DIFF_WEIGHT"] = Converter.Convert<decimal?>(row["DIFF_WEIGHT"]);
                                dok0["DIFF_AMOUNT"] = Converter.Convert<decimal?>(row["DIFF_AMOUNT"]) ?? 0;
                                dok0["SERVICEPROVIDER_MEMO"] = Converter.Convert<string>(row["DESCRIPTION"]);
                                dok0["MEMO"] = Converter.Convert<string>(row["MEMO"]);
                                DataTable.Rows.Add(dok0);
                            }
                        }
                        // Sums SERVICEPROVIDER_COST over every row using an always-true filter;
                        // column names in Compute are matched without regard to case by default.
                        // With no rows the sum is DBNull, whose text is empty, so TotalFee shows
                        // blank.
                        TotalFee = DataTable.Compute("sum(serviceprovider_cost)", "true").ToString();
                        IsLoading = false;
                    };
                    DataTable?.Clear();
                    // Query returns as soon as the worker starts, so callers such as AddDetails go
                    // on while the stored items are still loading.
                    worker.RunWorkerAsync();
                }
            }
        }
        /// <summary>
        /// Requires a service provider, then opens the details dialog. On OK it takes the dialog's
        /// table, exchange rate and currency and rebuilds the grid through Query. It then matches
        /// the imported provider numbers against send-out orders in batches of 200 on a
        /// BackgroundWorker. Matched pairs become BillData rows appended to DataTable on
        /// completion, and numbers with no order are gathered into a message shown in a TextWindow.
        /// </summary>
        void AddDetails()
        {
            try
            {
                // Gets one line per provider number that no order matched. It is appended to on
                // the worker thread and read in the completion handler.
                string hinCWMg = "";
                if (ServiceProviderId == null)
                {
                    System.Windows.MessageBox.Show($"{ Language.Get("Lang.ExcelError") }:{ Language.Get("Lang.Alert.Select", "Lang.ServiceProvider")}");
                    return;
                }
                ServiceProviderBillingDetailsWindow detailsWindow = new ServiceProviderBillingDetailsWindow();

                // A dialog closed without a true result leaves the grid and the header untouched.
                if (detailsWindow.ShowDialog() == true)
                {
                    this.Data = (detailsWindow.DataContext as ServiceProviderBillingDetailsViewModel).DataTable;
                    ExchangeRate = (detailsWindow.DataContext as ServiceProviderBillingDetailsViewModel).ExchangeRate;
                    Currency = (detailsWindow.DataContext as ServiceProviderBillingDetailsViewModel).Currency;
                    // Filled on the worker thread and read only in RunWorkerCompleted, which runs
                    // after DoWork has finished, so no locking is used.
                    List<BillData> SaveList = new List<BillData>();
                    if (Data.Rows.Count > 0)
                    {
                        // Resets the grid to its schema and, for a saved bill, starts reloading
                        // the stored items on its own worker; the new rows are added to this fresh
                        // table.
                        Query();
                        // Converts rows from index 0 by matching column names to SomeData property
                        // names. If a row fails to convert, the helper shows a format message and
                        // returns the items built so far.
                        List<SomeData> list = DataTableToList<SomeData>(this.Data, 0);
                        try
                        {
                            BackgroundWorker worker = new BackgroundWorker();
                            worker.DoWork += (object sender, DoWorkEventArgs e) =>
                            {
                                IsLoading = true;
                                // Integer division plus one covers a partial last batch. For
                                // example, 450 items give 450 / 200 + 1 = 3 batches of 200, 200
                                // and 50. 400 items also give 3, and the empty third batch is
                                // skipped by the re.Count check below.
                                int count = list.Count / 200 + 1;
                                for (int i = 0; i < count; i++)
                                {
                                    // re holds the numbers used as query parameters, and status
                                    // holds the same 200 items with all their fields; the
                                    // identical Skip and Take keep the two aligned.
                                    List<string> re = list.Skip(200 * i).Take(200).Select(p => p.SERVICEPROVIDER_NUMBER).ToList();
                                    List<SomeData> status = list.Skip(200 * i).Take(200).ToList();
                                    // The doubled braces leave a literal {0} in the interpolated
                                    // string, which string.Format later replaces with the IN
                                    // clause for the chosen match column.
                                    string sql = $@"select
                                                           t.id as order_id,
                                                           t.waybill_num,
                                                           t.transfer_num,
                                                           t.amount,
                                                           (select sum(o.weight*o.quantity) from t_sendout_item o where o.sendout_order_id = t.id) weight,
                                                           t.client_id,
                                                           t.refer_no
                                                         from t_sendout_order  t  where 1=1 {{0}}";

                                    string ac = null;
                                    if (MatchingMethod == 0)
                                    {
                                        ac = "T.WAYBILL_NUM";
                                    }
                                    else if (MatchingMethod == 1)
                                    {
                                        ac = "T.TRANSFER_NUM";
                                    }
                                    else
                                    {
                                        ac = "T.REFER_NO";
                                    }
                                    string bac = "";
                                    // Drops the "T." prefix so the same name reads the column from
                                    // the result rows; for example, "T.TRANSFER_NUM" becomes
                                    // "TRANSFER_NUM".
                                    string matchColumn = ac.Substring(2);
                                    if (re.Count > 0)
                                    {
                                        // Builds one ? placeholder per number, so three numbers
                                        // give "and (T.WAYBILL_NUM in (?,?,?))", and the numbers
                                        // are passed as the matching positional parameters.
                                        bac += $@"and ({ac} in ({string.Join(",", re.Select(p => "?"))}))";
                                        string sql3 = string.Format(sql, bac);
                                        var dt = DataRequest.Query(sql3, re.Cast<object>().ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);

                                        // The missing-number scan runs only when the returned row
                                        // count differs from the batch size. It compares each
                                        // number as text with the match column of every returned
                                        // row.
                                        if (dt.Rows.Count != status.Count)
                                        {
                                            foreach (var item in status)
                                            {
                                                bool hasStatus = false;
                                                foreach (DataRow row in dt.Rows)
                                                {
                                                    if (row[matchColumn].ToString() == item.SERVICEPROVIDER_NUMBER)
                                                    {
                                                        hasStatus = true;
                                                    }
                                                }
                                                if (!hasStatus)
                                                {
                                                    hinCWMg += item.SERVICEPROVIDER_NUMBER.ToString().Trim() + Language.Get("Lang.Alert.NotExist", "Lang.ServiceProviderNumber") + "\r\n";
                                                }
                                            }
                                        }
                                        // For each returned order, every imported item with the
                                        // same number fills the BillData fields. Provider values
                                        // come from the imported item and order values come from
                                        // the database row.
                                        foreach (DataRow dtItem in dt.Rows)
                                        {
                                            BillData modle = new BillData();
                                            foreach (var item in status.Where(p => p.SERVICEPROVIDER_NUMBER.ToString() == dtItem[matchColumn].ToString()).ToList())
                                            {
                                                modle.IsSelected = false;
                                                modle.SERVICEPROVIDER_ID = ServiceProviderId;
                                                decimal? weight = Converter.Convert<decimal?>(item.SERVICEPROVIDER_WEIGHT);
                                                decimal? oldAmount = Converter.Convert<decimal?>(item.SERVICEPROVIDER_COST);
                                                modle.SERVICEPROVIDER_WEIGHT = weight;
                                                // The provider cost is the original amount converted
                                                // at ExchangeRate and rounded to two places; for
                                                // example, 10.5 at a rate of 6.8 gives 71.40.
                                                // ORIGINAL_AMOUNT keeps 10.50 in the source
                                                // currency.
                                                modle.SERVICEPROVIDER_COST = Math.Round(Converter.Convert<decimal>(oldAmount * ExchangeRate), 2);
                                                modle.ORIGINAL_AMOUNT = Math.Round(Converter.Convert<decimal>(oldAmount), 2);
                                                modle.SERVICEPROVIDER_MEMO = Converter.Convert<string>(item.SERVICEPROVIDER_MEMO);
                                                modle.MEMO = Converter.Convert<string>(item.MEMO);

                                                modle.ORDER_ID = Converter.Convert<int?>(dtItem["ORDER_ID"] == null ? 0 : dtItem["ORDER_ID"]);
                                                modle.CLIENT_ID = Converter.Convert<int?>(dtItem["CLIENT_ID"] == null ? 0 : dtItem["CLIENT_ID"]);
                                                modle.WAYBILL_NUM = Converter.Convert<string>(dtItem["WAYBILL_NUM"]);
                                                modle.TRANSFER_NUM = Converter.Convert<string>(dtItem["TRANSFER_NUM"]);
                                                modle.REFER_NUM = Converter.Convert<string>(dtItem["REFER_NO"]);
                                                decimal? wei = Converter.Convert<decimal?>(dtItem["WEIGHT"] == null ? 0 : dtItem["WEIGHT"]);
                                                decimal? fee = Converter.Convert<decimal?>(dtItem["AMOUNT"] == null ? 0 : dtItem["AMOUNT"]);
                                                modle.WEIGHT = wei;
                                                modle.FEE = fee;
                                                // Here the difference is provider weight minus order
                                                // weight, so 5.4 billed against 5.0 on the order
                                                // gives 0.4. COMPARISON_RESULT starts at 0 until a
                                                // cost trial sets it.
                                                modle.DIFF_WEIGHT = weight - wei;
                                                modle.COMPARISON_RESULT = 0;
                                                SaveList.Add(modle);
                                            }
                                        }
                                    }
                                }
                            };
                            worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                            {
                                // An exception thrown inside DoWork arrives here as e.Error; its
                                // message is shown, IsLoading is cleared and no rows are added.
                                if (e.Error != null)
                                {
                                    MessageBox.Show(e.Error.Message);
                                    IsLoading = false;
                                    return;
                                }
                                // Numbers with no matching order are listed in one modal text
                                // window before the matched rows are added.
                                if (!string.IsNullOrEmpty(hinCWMg))
                                {
                                    TextWindow tip = new TextWindow
                                    {
                                        Text = hinCWMg,
                                    };
                                    tip.ShowDialog();
                                }
                                // Copies each BillData into a new grid row by reflection. It
                                // writes only the properties whose name is also a column and turns
                                // null into DBNull.Value.
                                PropertyInfo[] propertys = typeof(BillData).GetProperties();
                                foreach (var item in SaveList)
                                {
                                    DataRow dok = DataTable.NewRow();
                                    foreach (var p in propertys)
                                    {
                                        if (DataTable.Columns.Contains(p.Name))
                                        {
                                            dok[p.Name] = p.GetValue(item) == null ? DBNull.Value : p.GetValue(item);
                                        }
                                    }
                                    DataTable.Rows.Add(dok);
                                }
                                // The total is recomputed only when the grid has rows; otherwise
                                // TotalFee keeps its previous text.
                                if (DataTable.Rows.Count > 0)
                                {
                                    TotalFee = DataTable.Compute("sum(SERVICEPROVIDER_COST)", "true").ToString();
                                }
                                IsLoading = false;
                            };
                            worker.RunWorkerAsync();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Closes the window passed as the command parameter.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.Close();
        }

        /// <summary>
        /// Validates the header and then each row. It builds a dictionary with the header fields,
        /// the totals and one item object per row, serializes it to JSON with Newtonsoft.Json, and
        /// posts it to /serviceProviderBill/add. The first failing check shows a message and
        /// returns before anything is sent, and a successful save sets the dialog result to true.
        /// </summary>
        public void Add(Window win)
        {
            try
            {
                // The checks run in this order and stop at the first failure: rows, service
                // provider, bill number, currency, exchange rate (null or negative), billing
                // status.
                if (DataTable == null || DataTable.Rows.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + Language.Get("Lang.Data") + Language.Get("Lang.IsRequired"));
                    return;
                }
                if (ServiceProviderId == null)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.ServiceProvider") + Language.Get("Lang.IsRequired"));
                    return;
                }
                if (string.IsNullOrEmpty(BillNum))
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.BillName") + Language.Get("Lang.IsRequired"));
                    return;
                }
                if (string.IsNullOrEmpty(Currency))
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.Currency") + Language.Get("Lang.IsRequired"));
                    return;
                }
                if (ExchangeRate == null || ExchangeRate < 0)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.ExchangeRate") + Language.Get("Lang.IsRequired"));
                    return;
                }
                if (BillingStatus == null)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.BillingStatus") + Language.Get("Lang.IsRequired"));
                    return;
                }
                Dictionary<string, Object> dt = new Dictionary<string, Object>();
                // Id is sent as it is, so a new bill sends null and a saved one sends its key.
                dt.Add("id", Id);
                dt.Add("serviceProviderId", ServiceProviderId);
                dt.Add("billNum", BillNum);
                dt.Add("currency", Currency);
                dt.Add("exchangeRate", ExchangeRate);
                dt.Add("status", BillingStatus);
                dt.Add("memo", Memo);
                dt.Add("orderCount", DataTable.Rows.Count);
                var detailsData = new List<object>();
                decimal? amount = 0, oldAmount = 0;
                // Each row is checked and converted in turn; a negative provider weight or cost on
                // any row aborts the whole save.
                for (int i = 0; i < DataTable.Rows.Count; i++)
                {
                    System.Data.DataRow row = DataTable.Rows[i];
                    string WAYBILL_NUM = Converter.Convert<string>(row["WAYBILL_NUM"] == null ? "" : row["WAYBILL_NUM"]);
                    string TRANSFER_NUM = Converter.Convert<string>(row["TRANSFER_NUM"] == null ? "" : row["TRANSFER_NUM"]);
                    decimal SERVICEPROVIDER_WEIGHT = Converter.Convert<decimal>(row["SERVICEPROVIDER_WEIGHT"] == null ? 0 : row["SERVICEPROVIDER_WEIGHT"]);
                    decimal SERVICEPROVIDER_COST = Converter.Convert<decimal>(row["SERVICEPROVIDER_COST"] == null ? 0 : row["SERVICEPROVIDER_COST"]);
                    // oldAmount sums ORIGINAL_AMOUNT in the source currency, while amount sums
                    // SERVICEPROVIDER_COST. Nullable addition yields null, so one row whose value
                    // converts to null makes the running sum null.
                    oldAmount = oldAmount + Converter.Convert<decimal?>(row["ORIGINAL_AMOUNT"] == null ? 0 : row["ORIGINAL_AMOUNT"]);
                    if (SERVICEPROVIDER_WEIGHT < 0)
                    {
                        MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.ServiceProviderWeight") + Language.Get("Lang.IsRequired"));
                        return;
                    }
                    if (SERVICEPROVIDER_COST < 0)
                    {
                        MessageBox.Show(Language.Get("Lang.ExcelError") + ":" + Language.Get("Lang.CostOfServiceProviders") + Language.Get("Lang.IsRequired"));
                        return;
                    }
                    decimal? WEIGHT = Converter.Convert<decimal?>(row["WEIGHT"] == null ? 0 : row["WEIGHT"]);
                    decimal? FEE = Converter.Convert<decimal?>(row["FEE"] == null ? 0 : row["FEE"]);
                    int? clientId = Converter.Convert<int?>(row["CLIENT_ID"] == null ? null : row["CLIENT_ID"]);

                    amount = amount + SERVICEPROVIDER_COST;
                    var t = new
                    {
                        CLIENT_ID = clientId,
                        WAYBILL_NUM = WAYBILL_NUM,
                        TRANSFER_NUM = TRANSFER_NUM,
                        WEIGHT = WEIGHT,
                        FEE = FEE,
                        SERVICEPROVIDER_WEIGHT = SERVICEPROVIDER_WEIGHT,
                        SERVICEPROVIDER_COST = SERVICEPROVIDER_COST,
                        DIFF_WEIGHT = WEIGHT - SERVICEPROVIDER_WEIGHT,
                        DIFF_AMOUNT = FEE - SERVICEPROVIDER_COST,
                        SERVICEPROVIDER_MEMO = Converter.Convert<string>(row["SERVICEPROVIDER_MEMO"] == null ? null : row["SERVICEPROVIDER_MEMO"]),
                        MEMO = Converter.Convert<string>(row["MEMO"] == null ? null : row["MEMO"])
                    };
                    detailsData.Add(t);
                }
                dt.Add("originalAmount", oldAmount);
                dt.Add("amount", amount);
                dt.Add("itemsList", detailsData);
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(dt);
                // Only a Status of "success" counts as saved; any other status shows the returned
                // message and keeps the dialog open.
                var result = DataRequest.Post<int?>("/serviceProviderBill/add", json, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult on a window shown with ShowDialog closes it and returns
                    // true to whoever opened it.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + ":" + result.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens a non-modal export window over the whole DataTable with twelve localized column
        /// headers. The check requires only columns, so an empty grid built by Query can still be
        /// exported.
        /// </summary>
        void Export()
        {
            if (DataTable == null || DataTable.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            List<ExcelGridTextColumn> excelGridTextColumns = new List<ExcelGridTextColumn>();
            excelGridTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
            excelGridTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TransportNumber"), "TRANSFER_NUM"));
            excelGridTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Receipt"), "FEE"));
            excelGridTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Weight"), "WEIGHT"));
            // FORECAST_COST and SERVICEPROVIDER_FORECAST_COST both use the Lang.TryCalc header
            // text.
            excelGridTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TryCalc"), "FORECAST_COST"));
            excelGridTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ServiceProviderWeight"), "SERVICEPROVIDER_WEIGHT"));
            excelGridTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TryCalc"), "SERVICEPROVIDER_FORECAST_COST"));
            excelGridTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ActualCosts"), "SERVICEPROVIDER_COST"));
            excelGridTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.DiffWeight"), "DIFF_WEIGHT"));
            excelGridTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.DiffAmount"), "DIFF_AMOUNT"));
            excelGridTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
            excelGridTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.HintInformation"), "HINT_INFORMATION"));
            ExportWindow exportWindow = new ExportWindow();
            (exportWindow.DataContext as ExportViewModel).DataSouce = DataTable;
            (exportWindow.DataContext as ExportViewModel).Columns = excelGridTextColumns;
            (exportWindow.DataContext as ExportViewModel).Name = Language.Get("Lang.BillDetail");
            exportWindow.Show();
        }


        /// <summary>
        /// Removes every row whose IsSelected parses as true, then recomputes the total. The rows
        /// are first collected into a list so that removing them does not change the collection
        /// being enumerated.
        /// </summary>
        void Delete()
        {
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                foreach (DataRow dr in DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList())
                {
                    DataTable.Rows.Remove(dr);
                }
                TotalFee = DataTable.Compute("sum(serviceprovider_cost)", "true").ToString();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sets CreateDate to the current local time, time of day included.
        /// </summary>
        void DateClick()
        {
            CreateDate = DateTime.Now;
        }

        /// <summary>
        /// Opens the settings dialog modally without reading its result; SettingValue reads the
        /// settings again on its next access.
        /// </summary>
        void Setting()
        {
            ServiceProviderBillSettingWindow setting = new ServiceProviderBillSettingWindow();
            setting.ShowDialog();
        }

        /// <summary>
        /// Handles each selected row on a thread-pool work item started from a separate thread.
        /// Each item posts the row's waybill number and provider weight to
        /// /serviceProviderBill/calculateCost, then writes the forecast costs, the amount
        /// difference, a match result and a hint back into the row. Rows are updated under a lock
        /// on DataTable, and a CountdownEvent sized to the row count keeps the sending thread
        /// waiting until every item has signalled.
        /// </summary>
        void CostTrial()
        {
            // Only rows ticked in the grid are sent; with no table or nothing ticked, a message is
            // shown and nothing starts.
            List<System.Data.DataRow> list = DataTable?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
            if (list == null || list.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            try
            {
                Thread _threadSend = new Thread(() =>
                {
                    // These calls change the limits of the process-wide thread pool, not only of
                    // this loop.
                    ThreadPool.SetMinThreads(1, 1);
                    ThreadPool.SetMaxThreads(3, 3);
                    // The initial count equals the number of selected rows, and each work item
                    // signals once in its finally block, so Wait returns only after every request
                    // has ended, successfully or not.
                    CountdownEvent handler = new CountdownEvent(list.Count);
                    foreach (DataRow row in list)
                    {
                        // The waybill number is passed as the work item's state, while the body
                        // reads the row through the captured foreach variable, which is a separate
                        // variable on each iteration.
                        string content = Converter.Convert<string>(row["WAYBILL_NUM"]);
                        ThreadPool.QueueUserWorkItem(state =>
                        {
                            try
                            {
                                var body = new
                                {
                                    waybillNum = Converter.Convert<string>(row["WAYBILL_NUM"]),
                                    weight = Converter.Convert<decimal?>(row["SERVICEPROVIDER_WEIGHT"])
                                };
                                string json = Newtonsoft.Json.JsonConvert.SerializeObject(body);
                                Common.Result<Dictionary<string, object>> result = DataRequest.Post<Dictionary<string, object>>("/serviceProviderBill/calculateCost", json, 300000);
                                if (result.Status == "success")
                                {
                                    // Rows of one DataTable are changed from several pool threads,
                                    // so every update takes the same lock.
                                    lock (DataTable)
                                    {
                                        row["FORECAST_COST"] = Common.Utils.Converter.Convert<decimal?>(result.Data["forecastCost"]);
                                        row["SERVICEPROVIDER_FORECAST_COST"] = Common.Utils.Converter.Convert<decimal?>(result.Data["serviceProviderCost"]);
                                        // DIFF_AMOUNT becomes provider cost minus the returned
                                        // forecast cost, so 25.00 against a forecast of 23.50
                                        // gives 1.50.
                                        row["DIFF_AMOUNT"] = Converter.Convert<decimal?>(row["SERVICEPROVIDER_COST"]) - Converter.Convert<decimal?>(row["FORECAST_COST"]);
                                        // On success the row is marked Match or NotMatch by
                                        // comparing DIFF_WEIGHT and DIFF_AMOUNT with the
                                        // configured WeightError and CostError.
                                        if (SettingValue.WeightError == Converter.Convert<decimal?>(row["DIFF_WEIGHT"]) && SettingValue.CostError == Converter.Convert<decimal?>(row["DIFF_AMOUNT"]))
                                        {
                                            row["COMPARISON_RESULT"] = (int)ComparisonResultEnum.Match;
                                        }
                                        else
                                        {
                                            row["COMPARISON_RESULT"] = (int)ComparisonResultEnum.NotMatch;
                                        }
                                        row["HINT_INFORMATION"] = Language.Get("Lang.RunSuccess");
                                    }
                                }
                                else
                                {
                                    lock (DataTable)
                                    {
                                        // On a failed request the forecast columns keep their old
                                        // values, and DIFF_AMOUNT falls back to 0 when either
                                        // operand is null. The row is Match only if both
                                        // differences lie within their tolerance by absolute
                                        // value.
                                        row["DIFF_AMOUNT"] = Converter.Convert<decimal?>(row["SERVICEPROVIDER_COST"]) - Converter.Convert<decimal?>(row["FORECAST_COST"]) ?? 0;
                                        if (!WithinTolerance(Converter.Convert<decimal?>(row["DIFF_WEIGHT"]), SettingValue.WeightError) || !WithinTolerance(Converter.Convert<decimal?>(row["DIFF_AMOUNT"]), SettingValue.CostError))
                                        {
                                            row["COMPARISON_RESULT"] = (int)ComparisonResultEnum.NotMatch;
                                        }
                                        else
                                        {
                                            row["COMPARISON_RESULT"] = (int)ComparisonResultEnum.Match;
                                        }
                                        // The hint holds the failure text followed directly by the
                                        // server's message.
                                        row["HINT_INFORMATION"] = Language.Get("Lang.RunFailed") + result.Message;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                                return;
                            }
                            finally
                            {
                                // Signalling in finally keeps the countdown in step even when the
                                // request or the row update throws.
                                handler.Signal();
                            }
                        }, content);
                    }
                    handler.Wait();
                });
                _threadSend.Start();
                // The toast appears right after the sending thread starts, not when the requests
                // finish; each row's results appear as its own request completes.
                Toast.Show(Language.Get("Lang.SendCompleted"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// True only when both values exist and the absolute difference is at most the tolerance. A
        /// diff of -0.3 with a tolerance of 0.5 is within, and a null on either side is never
        /// within.
        /// </summary>
        private static bool WithinTolerance(decimal? diff, decimal? tolerance)
        {
            return diff.HasValue && tolerance.HasValue && Math.Abs(diff.Value) <= tolerance.Value;
        }
        #endregion
        /// <summary>
        /// Builds one T per row from rowStart onward, setting each writable public property whose
        /// name matches a column. Returns null when the table has no rows.
        /// </summary>
        public static List<T> DataTableToList<T>(DataTable dt, int rowStart) where T : new()
        {
            List<T> list = null;
            try
            {
                if (dt.Rows.Count > 0)
                {
                    list = new List<T>();
                    string propertyName = string.Empty;
                    for (int i = rowStart; i < dt.Rows.Count; i++)
                    {
                        System.Data.DataRow dr = dt.Rows[i];
                        T t = new T();
                        PropertyInfo[] propertys = t.GetType().GetProperties();// 获得此模型的公共属性
                        foreach (PropertyInfo p in propertys)
                        {
                            propertyName = p.Name;
                            if (dt.Columns.Contains(propertyName) && p.CanWrite)
                            {
                                // Non-generic properties are converted straight to their own type,
                                // and generic ones such as Nullable are converted to their
                                // underlying type. A property named Guid gets the parsed cell
                                // text, or a new random Guid when the text does not parse.
                                if (!p.PropertyType.IsGenericType)
                                {
                                    if (p.Name == "Guid")
                                    {
                                        Guid g = Guid.Empty;
                                        if (!Guid.TryParse(dr[propertyName].ToString(), out g))
                                        {
                                            g = Guid.NewGuid();
                                        }

                                        p.SetValue(t, Convert.ChangeType(g, p.PropertyType), null);
                                    }
                                    else
                                    {
                                        p.SetValue(t, Convert.ChangeType(dr[propertyName], p.PropertyType), null);
                                    }
                                }
                                else
                                {
                                    p.SetValue(t, Convert.ChangeType(dr[propertyName], Nullable.GetUnderlyingType(p.PropertyType)), null);
                                }
                            }
                        }
                        list.Add(t);
                    }
                }
                return list;
            }
            catch (Exception)
            {
                MessageBox.Show(Language.Get("Lang.IncorrectFormat"));
                return list;
            }
        }
    }
}
