/*
 * Lists service provider refunds for a filter form and manages them through dialogs and a delete
 * call. Query builds a select over T_SERVICE_PROVIDER_REFUND from the filled-in filters, appending
 * each positional ? clause and its value together. Multi-line waybill and transport numbers become
 * IN conditions on refund items, split into groups of 1000 by BuildInCondition. The query runs on
 * a BackgroundWorker and its result replaces DataTable. Add and Modify open the refund window,
 * Modify handing it the selected Row, and both re-query after a confirmed dialog. Delete posts the
 * selected id and re-queries on success. The constructor runs an unfiltered Query at once.
 */
using System.Text.RegularExpressions;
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
    using System.Globalization;
    using WELRINO.Base.Data;
    using WELRINO.Base.Include;
    using WELRINO.Base.Include.DataAccess;
    using WELRINO.Base.Views.ServiceProvider;
    using MessageBox = System.Windows.MessageBox;


    #endregion

    /// <summary>
    /// Implements the <see cref="NotificationObject" />
    /// </summary>
    /// <seealso cref="Microsoft.Practices.Prism.ViewModel.NotificationObject" />
    internal class ServiceProviderRefundPageViewModel : NotificationObject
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

        private int? _refundState;

        private string _waybillNumber;

        private string _transportNumber;

        private string _batchNumber;

        private DataRowView _row;

        private Visibility _menuVisible;


        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand AddCommand { get; private set; }

        public DelegateCommand ModifyCommand { get; private set; }

        public DelegateCommand DeleteCommand { get; private set; }


        #endregion Public Properties

        #region Public Constructors

        public ServiceProviderRefundPageViewModel()
        {
            AddCommand = new DelegateCommand(Add);
            QueryCommand = new DelegateCommand(Query);
            ModifyCommand = new DelegateCommand(Modify);
            DeleteCommand = new DelegateCommand(Delete);

            Query();
        }

        #endregion Public Constructors
        public bool IsLoading
        {
            get  => _isLoading; 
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

        public int? ServiceProviderId
        {
            get => _serviceProviderId; 
            set
            {
                _serviceProviderId = value;
                RaisePropertyChanged("ServiceProviderId");
            }
        }

        public int? RefundState
        {
            get => _refundState; 
            set
            {
                _refundState = value;
                RaisePropertyChanged("RefundState");
            }
        }

        /// <summary>
        /// Free text with one number per line; Query splits it on CR or CRLF and turns each
        /// non-blank line into a refund-item filter.
        /// </summary>
        public string WaybillNumber
        {
            get => _waybillNumber; 
            set
            {
                _waybillNumber = value;
                RaisePropertyChanged("WaybillNumber");
            }
        }

        /// <summary>
        /// Same line-per-number text as WaybillNumber, matched against the items' transfer numbers
        /// instead.
        /// </summary>
        public string TransportNumber
        {
            get => _transportNumber; 
            set
            {
                _transportNumber = value;
                RaisePropertyChanged("TransportNumber");
            }
        }

        public string BatchNumber
        {
            get => _batchNumber; 
            set
            {
                _batchNumber = value;
                RaisePropertyChanged("BatchNumber");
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
                // Placeholders are positional: every branch, and BuildInCondition, appends to
                // parameters at the point it adds its ? marks. This way values bind in the order
                // they appear in the text.
                string sqlWhere = "";
                if (BeginDate != null)
                {
                    // The quoted dashes are literal separators, giving yyyy-MM-dd text for the
                    // to_date mask. trunc removes the time of modify_date, so the range covers
                    // whole days and filters by last modification rather than refund_date.
                    string BeginDateStr = BeginDate.Value.ToString("yyyy'-'MM'-'dd", CultureInfo.InvariantCulture);
                    parameters.Add(BeginDateStr);
                    sqlWhere += " and trunc(t.modify_date)>=to_date(?,'yyyy-MM-dd')";
                }
                if (EndDate != null)
                {
                    string EndDateStr = EndDate.Value.ToString("yyyy'-'MM'-'dd", CultureInfo.InvariantCulture);
                    parameters.Add(EndDateStr);
                    sqlWhere += " and trunc(t.modify_date)<=to_date(?,'yyyy-MM-dd')";
                }
                if (RefundState != null)
                {
                    parameters.Add(RefundState);
                    sqlWhere += string.Format(@"AND t.status = ? ");
                }
                if (!string.IsNullOrEmpty(BatchNumber))
                {
                    parameters.Add(BatchNumber);
                    sqlWhere += string.Format(@"AND t.batch_num = ? ");
                }
                // Each line is trimmed and skipped if blank, and a lone \n is not a separator, so
                // text using only LF stays one entry. Example: "A1\r\n\r\n B2 " yields "A1" and
                // "B2" before normalization.
                var waybillNumberStrList = new List<string>();
                if (!string.IsNullOrWhiteSpace(WaybillNumber))
                {
                    foreach (string varStr in Regex.Split(WaybillNumber, "\r\n|\r",RegexOptions.IgnoreCase))
                    {
                        if (!varStr.ToString().Trim().Equals(""))
                        {
                            string waybillNum = varStr.ToString().Trim();
                            // When WaybillNumberRule.ReturnNo returns a non-empty string, that
                            // string replaces the typed value; otherwise the trimmed text is used
                            // as entered.
                            string waybillNo = WaybillNumberRule.ReturnNo(waybillNum);
                            if (!string.IsNullOrEmpty(waybillNo))
                            {
                                waybillNum = waybillNo;
                            }
                            waybillNumberStrList.Add(waybillNum);
                        }
                    }
                    // A refund matches when any of its items has one of the listed numbers in
                    // i.waybill_num.
                    sqlWhere += string.Format("and t.id in (select i.refund_id from t_service_provider_refund_item i where ({0})) ", BuildInCondition(waybillNumberStrList, "i.waybill_num ", parameters));
                }

                if (!string.IsNullOrWhiteSpace(TransportNumber))
                {
                    foreach (string varStr in Regex.Split(TransportNumber, "\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!varStr.ToString().Trim().Equals(""))
                        {
                            string transportNum = varStr.ToString().Trim();
                            string transportNo = WaybillNumberRule.ReturnNo(transportNum);
                            if (!string.IsNullOrEmpty(transportNo))
                            {
                                transportNum = transportNo;
                            }
                            // Entries go into waybillNumberStrList. When both text boxes are
                            // filled, the list passed for i.transfer_num also holds the waybill
                            // entries added above, and their values are appended to parameters
                            // again.
                            waybillNumberStrList.Add(transportNum);
                        }
                    }
                    // A refund matches when any of its items has one of the listed numbers in
                    // i.transfer_num.
                    sqlWhere += string.Format("and t.id in (select i.refund_id from t_service_provider_refund_item i where ({0})) ", BuildInCondition(waybillNumberStrList, "i.transfer_num ", parameters));
                }
                if (ServiceProviderId != null)
                {
                    parameters.Add(ServiceProviderId);
                    sqlWhere += " and t.service_provider_id = ?";
                }
                // ORDER BY is appended last and lands inside the inline view, so filters must be
                // added above it; the outer rownum<=100 then keeps the first 100 ordered rows.
                sqlWhere += "   order by t.service_provider_id desc";

                //构造查询SQL
                var sql = string.Format(@"
                       select * from (select t.id,
                       sp.name provider_name,
                       t.service_provider_id,
                       t.batch_num, 
                       to_char(t.refund_date, 'yyyy-mm-dd hh24:mi') as refund_date,
                       t.amount,
                       t.refund_amount,
                       t.create_user, 
                        to_char(t.create_date, 'yyyy-mm-dd hh24:mi') as create_date,
                       t.modify_user, 
                       to_char(t.modify_date, 'yyyy-mm-dd hh24:mi') as modify_date,
                       t.status,
                       t.memo,
                      (t.amount - t.refund_amount) remainamount
                  from T_SERVICE_PROVIDER_REFUND t left join t_service_provider sp
                       on t.service_provider_id = sp.id
                        where 1=1  {0}) where rownum<=100  ", sqlWhere);


                // The select built above adds remainamount as amount minus refund_amount for each
                // refund, and uses where 1=1 so every fragment can start with and.
                if (!string.IsNullOrEmpty(sql))
                {
                    // Clears the current rows so the grid empties while the new query loads.
                    DataTable?.Clear();
                    var backgroundWorker = new BackgroundWorker();
                    //执行查询操作
                    backgroundWorker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // If this throws, the message is shown, e.Result stays null and the
                            // completed handler sets DataTable to null.
                            var result = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = result;
                        }
                        catch (Exception exception) { MessageBox.Show(exception.Message); }
                    };
                    //查询操作完成
                    backgroundWorker.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    //开始异步查询
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Builds an IN condition with placeholders, in groups of at most 1000 values.
        /// </summary>
        private static string BuildInCondition(List<string> values, string column, List<object> parameters)
        {
            // Oracle rejects IN lists of more than 1000 expressions, so values are cut into chunks
            // joined by or. Example: 2500 values give three clauses of 1000, 1000 and 500 marks,
            // and all 2500 values are appended to parameters in order. An empty list yields 1=0,
            // which matches no row.
            var clauses = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                var marks = new List<string>();
                for (int j = i; j < Math.Min(i + 1000, values.Count); j++)
                {
                    marks.Add("?");
                    parameters.Add(values[j]);
                }
                clauses.Add(column + " in (" + string.Join(",", marks) + ")");
            }
            return clauses.Count == 0 ? "1=0" : string.Join(" or ", clauses);
        }

        /// <summary>
        /// Adds a refund.
        /// </summary>
        public void Add()
        {
            try
            {
                // Opens the refund window with no row; a true dialog result reloads the list with
                // the current filters.
                var waiting = new ServiceProviderBillAddRefundWindow();
                if (waiting.ShowDialog() == true)
                    // 执行查询操作
                    Query();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Removes the selected refund.
        /// </summary>
        private void Delete()
        {
            // Delete and Modify both need a selected row; without one they show a prompt and do
            // nothing else.
            if (this.Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            // The raw Row["id"] value is serialized into a one-element JSON array, for example
            // [{"id":12}].
            var jsonStr = JsonConvert.SerializeObject(new List<object>()
                {
                    new
                    {
                      id=Row["id"],
                    }
                });

            var response = DataRequest.Post<int?>("/serviceProviderBill/refund/delete"
                         , jsonStr, 300000);

            // Only a Status of exactly "success" counts as deleted, giving a toast and a reload;
            // otherwise a failure message appears and the list is kept.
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


        /// <summary>
        /// Modifies this instance.
        /// </summary>
        private void Modify()
        {
            if (this.Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }

            try
            {
                // RefundRow tells the window which existing refund to edit; after a true dialog
                // result the list reloads.
                var waiting = new ServiceProviderBillAddRefundWindow();
                (waiting.DataContext as ServiceProviderBillAddRefundWindowViewModel).RefundRow = this.Row;
                if (waiting.ShowDialog() == true)
                    // 执行查询操作
                    Query();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion Event Handle
    }
}
