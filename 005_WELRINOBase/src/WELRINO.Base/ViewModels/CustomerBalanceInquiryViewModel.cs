/*
 * Backs a customer balance screen: Query builds a filtered SQL statement over clients, their
 * unpaid bills, unpaid outbound orders and cached account amounts, runs it on a BackgroundWorker
 * and publishes the rows through DataTable, which the view binds to along with Row for the current
 * selection. The filter properties are read only when Query runs, and Client fills ClientId and
 * ClientName from a picker dialog. AccountBalance and CreditLine open dialogs for the selected Row
 * and rerun Query when the dialog returns true, as Delete does after a successful post of the
 * checked rows. IsSelectAll and Delete both work through the IsSelected column of the loaded rows,
 * and Export hands the loaded table to an export window.
 */
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.ViewModels.CustomerManage;
using WELRINO.Base.Views.CustomerManage;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels
{
    public class CustomerBalanceInquiryViewModel : NotificationObject
    {
        /// <summary>
        /// Each command is bound in the constructor to its method with no CanExecute delegate, so
        /// each method does its own guard on Row or DataTable.
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand AccountBalanceCommand { get; private set; }
        public DelegateCommand CreditLineCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        //导出
        public DelegateCommand ExportCommand { get; private set; }
        private string _selectionFormat = "";
        private bool _isArrears = false;
        /// <summary>
        /// Set from the picker and reset to null by Query when ClientName is empty; the query
        /// itself filters by the name text, not by this id.
        /// </summary>
        private int? _clientId;
        private string _clientName = "";
        private string _managerMent = "";
        private string _settlerName;
        public string SettlerName
        {
            get { return _settlerName; }
            set
            {
                _settlerName = value;
                this.RaisePropertyChanged("SettlerName");
            }
        }
        public string ManagerMent
        {
            get => _managerMent;
            set
            {
                _managerMent = value;
                this.RaisePropertyChanged("ManagerMent");
            }
        }
        public string SelectionFormat
        {
            get => _selectionFormat;
            set
            {
                _selectionFormat = value;
                this.RaisePropertyChanged("SelectionFormat");
            }
        }
        public bool IsArrears
        {
            get => _isArrears;
            set
            {
                _isArrears = value;
                this.RaisePropertyChanged("IsArrears");
            }
        }
        public int? ClientId
        {
            get => _clientId;
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }
        public string ClientName
        {
            get => _clientName;
            set
            {
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }
        bool _isLoading;
        /// <summary>
        /// True from the start of the background query until RunWorkerCompleted, so the view can
        /// show a busy state.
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
                this.RaisePropertyChanged("IsLoading");
            }
        }
        DataTable _dataTable;
        /// <summary>
        /// Replaced wholesale by each finished query; the query inner-joins t_client_payment rows
        /// with null bill_type, so there is one row per client and such account, and a client with
        /// two of them shows twice.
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
        DataRowView _row;
        /// <summary>
        /// The grid's current row; AccountBalance and CreditLine read CLIENT_ID, PAY_ACCOUNT and
        /// ADDRESS from it, using the upper-case column names the query returns.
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
        private bool? _IsSelectAll = false;
        public bool? IsSelectAll
        {
            get { return _IsSelectAll; }
            // True or false is written into every loaded row's IsSelected cell; null, the
            // tri-state middle value, only stores the value and leaves rows as they are, for
            // example after some rows were checked by hand.
            set
            {
                _IsSelectAll = value;
                if (_IsSelectAll.HasValue && DataTable != null)
                {
                    foreach (DataRow i in DataTable.Rows)
                    {
                        i["IsSelected"] = value;
                    }
                }
                this.RaisePropertyChanged("IsSelectAll");
            }
        }
        public CustomerBalanceInquiryViewModel()
        {
            this.QueryCommand = new DelegateCommand(Query);
            this.DeleteCommand = new DelegateCommand(Delete);
            this.AccountBalanceCommand = new DelegateCommand(AccountBalance);
            this.ExportCommand = new DelegateCommand(Export);
            this.ClientCommand = new DelegateCommand(Client);
            this.CreditLineCommand = new DelegateCommand(CreditLine);

        }
        /// <summary>
        /// 客户选择
        /// </summary>
        public void Client()
        {
            // Modal picker; on cancel or close the result is false or null and the current client
            // filter stays as it was.
            var win = new ClientSelectWindow();
            bool? result = win.ShowDialog();
            if (result == true)
            {
                ClientId = win.ClientId;
                ClientName = win.ClientName;
            }
        }
        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            string name = System.Reflection.Assembly.GetEntryAssembly().Location;
            FileVersionInfo fileInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(name);
            string productVersion = fileInfo.ProductVersion;
            // An emptied name box also drops any id picked earlier, so the two stay consistent.
            if (string.IsNullOrEmpty(ClientName)) ClientId = null;
            try
            {
                // Placeholders are positional, so values must be added to parameters in the same
                // order as their ? markers are appended to where.
                var parameters = new List<object>();
                var where = "";
                // Both the column and the input are upper-cased, so the client match ignores case:
                // 'abc' becomes 'ABC' and matches 'Abc Trading'. The manager and settler matches
                // below compare as typed.
                if (!String.IsNullOrEmpty(ClientName))
                {
                    where += $" and upper(client_name) like '%'||?||'%'";
                    parameters.Add(ClientName.ToUpper());
                }
                if (!String.IsNullOrEmpty(ManagerMent))
                {
                    where += $"and manager_name like '%'||?||'%'";
                    parameters.Add(ManagerMent);
                }
                if (!String.IsNullOrEmpty(SettlerName))
                {
                    where += $"and settler_name like '%'||?||'%'";
                    parameters.Add(SettlerName);
                }
                // Holders of the Q_Client permission are limited to clients whose manager_name
                // contains the logged-in user's name from the Name application property; this adds
                // to any ManagerMent filter.
                if (UserPermition.HasPermition("Q_Client"))
                {
                    where += $"and manager_name like '%'||?||'%'";
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                }
                // total_arrears is bill_amount plus total_amount minus the cached amount, clamped
                // at zero: 300 + 200 - 600 = -100 is reported as 0, while 300 + 200 - 400 = 100
                // passes this filter. total_arrears_two stays 500 in both cases.
                if (IsArrears)
                {
                    where += $"and total_arrears>0 ";
                }
                // bi sums item amounts of bills with payment_status other than 1 and status other
                // than 0; ob sums outbound orders with status_payment 0; remaining_amount is
                // credit_limit minus that order sum, so 1000 - 200 = 800. pay_account, amount and
                // update_date are per-client wm_concat lists across all payment accounts. Rows are
                // ordered by the pinyin of the client name, and the filters go on the outer select
                // so they can refer to computed columns such as total_arrears.
                string sql =
                    $@"
                                           select *
                        from (select *
                        from (select c. id as client_id,
                       c.address,
                       c. name as client_name,
                       c.status,
                       c. type,
                        (select wm_concat(p.pay_account) from t_client_payment p where p.client_id=c.id) pay_account,
                       (select wm_concat(nvl(ca.amount,0)) from t_client_payment p left join t_cache_amount ca  on p.pay_account = ca.pay_account where  p.client_id=c.id) amount,
                       (select wm_concat( to_char(ca.update_date,'yyyy-mm-dd hh24:mi:ss')) from t_client_payment p left join t_cache_amount ca  on p.pay_account = ca.pay_account where  p.client_id=c.id) update_date,
                       c.settlement_mode,
                       c.create_date,
                       c.credit_limit,
                       c.manager_name,
                       c.settler_name,
                       c.paydays,
                       nvl(bi.bill_amount, 0) bill_amount,
                       nvl(ob.total_amount, 0) total_amount,
                       nvl(c.credit_limit, 0) - nvl(ob.total_amount, 0) remaining_amount,
                       nvl(bi.bill_amount, 0) + nvl(ob.total_amount, 0) total_arrears_two,
                       (case
                         when nvl(bi.bill_amount, 0) + nvl(ob.total_amount, 0) -
                              nvl(ca.amount, 0) < 0 then
                          0
                         else
                          nvl(bi.bill_amount, 0) + nvl(ob.total_amount, 0) -
                          nvl(ca.amount, 0)
                       end) total_arrears
                  from t_client c
                 inner join t_client_payment p
                    on c.id = p.client_id
                  left join t_cache_amount ca
                    on p.pay_account = ca.pay_account
                  left join (select nvl(sum(i.amount), 0) bill_amount,
                                   t.client_id
                              from t_client_bill t, t_client_bill_item i
                             where t.id = i.bill_id
                               and t.payment_status <> 1
                               and t.status <> 0
                             group by t.client_id) bi
                    on bi.client_id = c. id
                  left join (select sum(o.amount) total_amount, o.client_id
                              from t_sendout_order o
                             where o.status_payment = 0
                               and o.status_payment <> 4
                             group by o.client_id) ob
                    on ob.client_id = c. id
                 where 1 = 1 and p.bill_type is null
                 order by nlssort(c. name, 'NLS_SORT=SCHINESE_PINYIN_M'))
         where 1 = 1 {where})
                                            ";
                if (!string.IsNullOrEmpty(sql))
                {
                    // Clearing the old rows first empties the grid while the new query runs.
                    DataTable?.Clear();
                    BackgroundWorker bw = new BackgroundWorker();
                    // Runs off the UI thread; the loaded table is passed to the completed handler
                    // through e.Result.
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            var dataTable = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dataTable;
                        }
                        catch (Exception ex)
                        {
                            // A failed query leaves e.Result null, so the completed handler sets
                            // DataTable to null and the grid shows nothing.
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    };
                    // Runs after DoWork whether the query succeeded or not, so IsLoading is reset
                    // in both cases.
                    bw.RunWorkerCompleted += (sender, e) => { DataTable = (DataTable)e.Result; IsLoading = false; };
                    DataTable?.Clear();
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Catches failures while preparing the request, such as reading the entry
                // assembly's version info; query errors are handled inside DoWork.
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 账户余额
        /// </summary>
        public void AccountBalance()
        {
            // This local shadows the ClientId property, so the client filter chosen through Client
            // is not overwritten here.
            int? ClientId = null;
            var PaymentAccount = "";
            if (Row != null)
            {
                ClientId = Common.Utils.Converter.Convert<int?>(Row["CLIENT_ID"]);
                // PAY_ACCOUNT holds the client's payment accounts joined by wm_concat, so the
                // dialog may receive several accounts in one string.
                PaymentAccount = Common.Utils.Converter.Convert<string>(Row["PAY_ACCOUNT"]);
                var win = new AccountBalanceWindow();
                (win.DataContext as AccountBalanceViewModel).ClientId = ClientId;
                (win.DataContext as AccountBalanceViewModel).PaymentAccount = PaymentAccount;
                (win.DataContext as AccountBalanceViewModel).ClientAddress = Common.Utils.Converter.Convert<string>(Row["ADDRESS"]);
                // Only a true dialog result triggers a reload, which reuses the current filter
                // values.
                bool? result = win.ShowDialog();
                if (result == true)
                {
                    this.Query();
                };
            }
            else
            {
                // Shown when no row is selected.
                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        /// <summary>
        /// 授信额度
        /// </summary>
        public void CreditLine()
        {
            int? Id = null;
            if (Row != null)
            {
                Id = Common.Utils.Converter.Convert<int?>(Row["CLIENT_ID"]);
                // Only the client id is handed to the dialog; a true result reloads the list so
                // credit_limit and remaining_amount are recomputed.
                var win = new SetCreditLineWindow();
                (win.DataContext as SetCreditLineViewModel).Id = Id;
                bool? result = win.ShowDialog();
                if (result == true)
                {
                    this.Query();
                };
            }
            else
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        /// <summary>
        /// 导出
        /// </summary>
        public void Export()
        {
            // Stops an export before any query has loaded; a table with columns but zero rows
            // still goes through.
            if (DataTable == null || DataTable.Columns.Count == 0)
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // Each entry pairs a localized header with a result column name in upper case; the
            // three with converters turn the stored STATUS, TYPE and SETTLEMENT_MODE values into
            // display text through ResourceUtils lookups.
            List<Common.Export.ExcelGridTextColumn> columns = new List<Common.Export.ExcelGridTextColumn>() {
            new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENT_NAME"),
                 new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ClientState"), "STATUS"
                 ,new Common.Export.ExcelGridConverter((value) =>{
                     return Utils.ResourceUtils.Status("Client", value);})),
            new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ClientType"), "TYPE"
                 ,new Common.Export.ExcelGridConverter((value) =>{
                return Utils.ResourceUtils.Enum("ClientType", value);})),
            new Common.Export.ExcelGridTextColumn(Language.Get("Lang.SettlementMode"), "SETTLEMENT_MODE"
                 ,new Common.Export.ExcelGridConverter((value) =>{
                return Utils.ResourceUtils.Enum("BillingMode", value);})),
            new Common.Export.ExcelGridTextColumn(Language.Get("Lang.AccountPeriod"), "PAYDAYS"),
            new Common.Export.ExcelGridTextColumn(Language.Get("Lang.LineOfCredit"), "CREDIT_LIMIT"),
            new Common.Export.ExcelGridTextColumn(Language.Get("Lang.TotalArrearageFee"), "TOTAL_AMOUNT"),
            new Common.Export.ExcelGridTextColumn(Language.Get("Lang.TotalAmountOfNoPayBill"), "BILL_AMOUNT"),
            new Common.Export.ExcelGridTextColumn(Language.Get("Lang.TotalArrearsTwo"), "TOTAL_ARREARS_TWO"),
             new Common.Export.ExcelGridTextColumn(Language.Get("Lang.TotalArrears"), "TOTAL_ARREARS"),
            new Common.Export.ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"),
             new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Settler"), "SETTLER_NAME"),
            new Common.Export.ExcelGridTextColumn(Language.Get("Lang.CustomerBalance"), "AMOUNT"),
            new Common.Export.ExcelGridTextColumn(Language.Get("Lang.UpdateTime"), "UPDATE_DATE"),
            };
            var dlg = new Common.Export.ExportWindow();
            (dlg.DataContext as Common.Export.ExportViewModel).DataSouce = DataTable;
            (dlg.DataContext as Common.Export.ExportViewModel).Columns = columns;
            (dlg.DataContext as Common.Export.ExportViewModel).Name = Language.Get("Lang.ClientAmount");
            // Show opens the export window without blocking, unlike the other dialogs here, so no
            // result is awaited.
            dlg.Show();
        }
        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            try
            {
                // Collects CLIENT_ID from rows whose IsSelected cell reads true. bool.Parse
                // accepts only true/false text, so any other cell value throws into the outer
                // catch, as does a null DataTable before the first query. A client listed on two
                // rows and checked on both yields its id twice.
                var ids = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["CLIENT_ID"].ToString()).ToList();
                if (ids.Count > 0)
                {
                    // Cancel ends the method with nothing sent.
                    if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.Client"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        var deleteParams = new List<object>();
                        // Builds a JSON array of id objects, so ids 12 and 15 serialize as
                        // [{"id":12},{"id":15}].
                        foreach (var id in ids)
                        {
                            var deleteParameters = new Dictionary<String, Int64>();
                            deleteParameters.Add("id", Int64.Parse(id.ToString()));
                            deleteParams.Add(deleteParameters);
                        }
                        try
                        {
                            var postBody = JsonConvert.SerializeObject(deleteParams);
                            // The response's Status text is compared with "success"; any other
                            // status shows the returned Message next to the failure text.
                            var result = DataRequest.Post<int?>("/client/delete", postBody, 300000);
                            if (result.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                // Reload so deleted clients drop out of the grid.
                                Query();
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Request or serialization errors end here without reloading the list.
                            System.Windows.MessageBox.Show(ex.Message);
                            return;
                        }
                    }
                }
                else
                {
                    // Shown when no row is checked.
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
