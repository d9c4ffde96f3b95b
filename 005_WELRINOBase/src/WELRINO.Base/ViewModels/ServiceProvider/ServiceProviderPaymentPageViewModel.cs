/*
 * Lists service provider payments for a filter form and manages them through dialogs and a delete
 * call. Query turns each filled-in filter property into a clause with a positional ? placeholder
 * plus a matching entry in a parameter list. It wraps the clauses in a select over
 * T_SERVICE_PROVIDER_PAYMENT joined to t_service_provider, and runs it on a BackgroundWorker whose
 * result replaces DataTable. Add and Detail open the payment window, Detail handing it the
 * selected Row, and both re-query after a confirmed dialog; Delete posts the selected id and
 * re-queries on success. The constructor calls Query, so the page first shows up to 100 payments
 * with no filters applied.
 */
using System.Windows;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    #region

    using Common.Utils;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using WELRINO.Base.Data;
    using WELRINO.Base.Include.DataAccess;
    using WELRINO.Base.Views.ServiceProvider;
    using MessageBox = System.Windows.MessageBox;

    #endregion

    /// <summary>
    /// Implements the <see cref="NotificationObject" />
    /// </summary>
    /// <seealso cref="Microsoft.Practices.Prism.ViewModel.NotificationObject" />
    internal class ServiceProviderPaymentPageViewModel : NotificationObject
    {
        private DataTable _dataTable;
        #region Public Properties

        private DateTime? _beginDate;

        private DateTime? _endDate;

        private int? _serviceProviderId;

        /// <summary>
        /// Bound busy flag, true while the background query is running.
        /// </summary>
        private bool _isLoading;

        private int? _payMethod;

        private string _paymentNumber;

        private string _paymentAccountName;

        private string _payer;

        private DataRowView _row;

        private Visibility _menuVisible;



        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand AddCommand { get; private set; }

        public DelegateCommand DetailCommand { get; private set; }

        public DelegateCommand DeleteCommand { get; private set; }

        #endregion Public Properties

        #region Public Constructors

        public ServiceProviderPaymentPageViewModel()
        {
            AddCommand = new DelegateCommand(Add);
            QueryCommand = new DelegateCommand(Query);
            DetailCommand = new DelegateCommand(Detail);
            DeleteCommand = new DelegateCommand(Delete);

            // This first Query runs with every filter unset, so only the service_provider_id
            // ordering and the 100-row limit apply.
            Query();
        }

        #endregion Public Constructors
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public DataTable DataTable
        {
            get => _dataTable;
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        public DateTime? BeginDate
        {
            get => _beginDate;
            set
            {
                _beginDate = value;
                RaisePropertyChanged("BeginDate");
            }
        }

        public DateTime? EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                RaisePropertyChanged("EndDate");
            }
        }

        /// <summary>
        /// When set, restricts Query to one provider through t.service_provider_id.
        /// </summary>
        public int? ServiceProviderId
        {
            get => _serviceProviderId;
            set
            {
                _serviceProviderId = value;
                RaisePropertyChanged("ServiceProviderId");
            }
        }

        public int? PayMethod
        {
            get => _payMethod;
            set
            {
                _payMethod = value;
                RaisePropertyChanged("PayMethod");
            }
        }

        public string PaymentNumber
        {
            get => _paymentNumber;
            set
            {
                _paymentNumber = value;
                RaisePropertyChanged("PaymentNumber");
            }
        }

        public string PaymentAccountName
        {
            get => _paymentAccountName;
            set
            {
                _paymentAccountName = value;
                RaisePropertyChanged("PaymentAccountName");
            }
        }

        public string Payer
        {
            get => _payer;
            set
            {
                _payer = value;
                RaisePropertyChanged("Payer");
            }
        }

        public DataRowView Row
        {
            get => _row;
            set
            {
                _row = value;
                RaisePropertyChanged("Row");//Row属性发生变化推送
            }
        }

        public Visibility MenuVisible
        {
            get => _menuVisible;
            set
            {
                _menuVisible = value;
                RaisePropertyChanged("MenuVisible");
            }
        }

        #region Event Handle

        /// <summary>
        /// Querys this instance.
        /// </summary>
        public void Query()
        {
            try
            {

                //构建查询条件集合
                var parameters = new List<object>();
                // Placeholders are positional, so each branch below appends its value to
                // parameters in the same order its ? appears in sqlWhere. Moving a clause without
                // its parameter would bind values to the wrong columns.
                string sqlWhere = "";
                if (BeginDate != null)
                {
                    // The invariant-culture yyyy-MM-dd text matches the to_date mask, and trunc
                    // strips the time of payment_date. So equal begin and end dates return every
                    // payment on that day.
                    string BeginDateStr = BeginDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(BeginDateStr);
                    sqlWhere += " and trunc(payment_date)>=to_date(?,'yyyy-MM-dd')";
                }
                if (EndDate != null)
                {
                    string EndDateStr = EndDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(EndDateStr);
                    sqlWhere += " and trunc(payment_date)<=to_date(?,'yyyy-MM-dd')";
                }
                if (PayMethod != null)
                {
                    // PayMethod is bound as the integer itself, not as text.
                    parameters.Add(PayMethod);
                    sqlWhere += string.Format(@"AND t.PAYMENT_METHOD = ? ");
                }
                // Empty text counts as no filter, the same as null; a given value must match
                // PAYMENT_NUM exactly, with no wildcard.
                if (!string.IsNullOrEmpty(PaymentNumber))
                {
                    parameters.Add(PaymentNumber);
                    sqlWhere += string.Format(@"AND t.PAYMENT_NUM = ? ");
                }
                if (!string.IsNullOrEmpty(PaymentAccountName))
                {
                    parameters.Add(PaymentAccountName);
                    sqlWhere += string.Format(@"AND t.PAYMENT_ACCOUNT = ? ");
                }
                if (!string.IsNullOrEmpty(Payer))
                {
                    parameters.Add(Payer);
                    sqlWhere += string.Format(@"AND t.PAYMENT_USER = ? ");
                }
                if (ServiceProviderId != null)
                {
                    parameters.Add(ServiceProviderId);
                    sqlWhere += " and t.service_provider_id = ?";
                }
                // The ordering goes at the end of sqlWhere and so sits inside the inline view. Any
                // new filter must be appended above this line, or it would follow ORDER BY.
                sqlWhere += "   order by t.service_provider_id desc";

                //构造查询SQL
                var sql = string.Format(@"
                                select * from (select t.id,
                                t.service_provider_id,
                                sp.name provider_name,
                                t.payment_num,
                                to_char(t.payment_date,'yyyy-mm-dd hh24:mi:ss') as payment_date,
                                (SELECT nvl(sum(payment_amount),0) FROM T_SERVICE_PROVIDER_PAY_ITEM i where i.payment_id = t.id)  amount,
                                t.description,
                                t.create_user, 
                                to_char(t.create_date,'yyyy-mm-dd hh24:mi:ss') as create_date,
                                t.modify_user,
                                to_char(t.modify_date,'yyyy-mm-dd hh24:mi:ss') as modify_date,
                                t.status,
                                t.memo,
                                t.payment_method, 
                                t.payment_user,
                                t.payment_account
                           from T_SERVICE_PROVIDER_PAYMENT t
                           left join t_service_provider sp
                             on t.service_provider_id = sp.id
                            where 1=1  {0}) where rownum<=100
                                    ", sqlWhere);

                // In the select built above, where 1=1 lets every fragment start with and. The
                // amount column is the sum of the payment's T_SERVICE_PROVIDER_PAY_ITEM rows, or 0
                // when it has none. The outer rownum<=100 keeps the first 100 rows of the ordered
                // inner result.
                if (!string.IsNullOrEmpty(sql))
                {
                    // The worker runs the query off the UI thread. Its completed handler assigns
                    // DataTable, which raises the change notification the grid is bound to.
                    var backgroundWorker = new BackgroundWorker();
                    //执行查询操作
                    backgroundWorker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // parameters.ToArray() is evaluated when the work runs, after every
                            // clause has been added.
                            var result = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = result;
                        }
                        catch (Exception exception) { MessageBox.Show(exception.Message); }
                    };
                    //查询操作完成
                    backgroundWorker.RunWorkerCompleted += (sender, e) =>
                    {
                        // If the query threw inside DoWork, e.Result stays null and DataTable
                        // becomes null.
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    //开始异步查询
                    DataTable?.Clear();
                    // The current table was cleared just above, so the grid is empty while the new
                    // result loads.
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Adds a payment.
        /// </summary>
        public void Add()
        {
            try
            {
                // Opens a new payment window with no row passed in; a true dialog result reloads
                // the list with the current filters.
                var waiting = new ServiceProviderBillAddPaymentWindow();
                if (waiting.ShowDialog() == true)
                    // 执行查询操作
                    Query();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Detail()
        {
            // Detail and Delete both need a selected row; without one they show a prompt and do
            // nothing else.
            if (this.Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }

            try
            {
                // Handing the selected row to the window's view model lets it work on that
                // existing payment rather than a new one.
                var waiting = new ServiceProviderBillAddPaymentWindow();
                (waiting.DataContext as ServiceProviderBillAddPaymentWindowViewModel).PaymentRow = this.Row;
                if (waiting.ShowDialog() == true)
                    // 执行查询操作
                    Query();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Delete()
        {
            if (this.Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            if (Row["id"] != null)
            {
                // The id is sent as a one-element JSON array, for example [{"id":12}], with
                // Row["id"] converted to a nullable int.
                var jsonStr = JsonConvert.SerializeObject(new List<object>()
                {
                    new
                    {
                      id=Row["id"].Convert<int?>(),
                    }
                });

                var response = DataRequest.Post<int?>("/serviceProviderBill/payment/delete"
                             , jsonStr, 300000);

                // Only a Status of exactly "success" counts as deleted; then a toast is shown and
                // the list reloads. Otherwise a failure message appears and the list is left as it
                // was.
                if (response.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.DeleteSuccess"));
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.DeleteFailed"));
                }

            }
        }
        #endregion Event Handle
    }
}
