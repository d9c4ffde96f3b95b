/*
 * Filters client bills joined with their items and client names, loads the result into a DataTable
 * grid, and drives dialogs for picking a client, adding, deleting and viewing details. The filter
 * properties are read only when Query builds its SQL, so setting them does not reload the grid.
 * DataList is the shared state: IsSelectAll writes its IsSelected column, while Delete and
 * Detailed read that column to find the chosen rows. Query runs again after the add window closes,
 * after a successful delete and after the detail window closes.
 */
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.FinanceManage;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    class BillInquiryPageViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }

        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }

        public  DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand DetailedCommand { get; private set; }

        #region
        /// <summary>
        /// Tri-state value for the header checkbox; the setter treats null as "leave rows as they
        /// are".
        /// </summary>
        private bool? _IsSelectAll= false;
        private int? _clientId;
        private string _clientName;
        private DateTime? _beginDate;
        private DateTime? _endDate;
        private string _billNum;
        private string _waybillNum;
        private string _transferNum;
        private int? _paymentStatus;
        private int? _status;
        private DataTable _dataList;
        private int? feeType;
        #endregion
        public BillInquiryPageViewModel()
        {
            AddCommand = new DelegateCommand(Add);
            QueryCommand = new DelegateCommand(Query);
            ClientCommand = new DelegateCommand(Client);
            DeleteCommand = new DelegateCommand(Delete);
            DetailedCommand = new DelegateCommand(Detailed);
        }
        public bool? IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            { 
                _IsSelectAll = value;
                // A null value leaves the rows untouched. DataList is null before the first query,
                // so a click then only raises the notification.
                if (_IsSelectAll.HasValue && this.DataList != null)
                {
                    foreach (DataRow dr in DataList.Rows)
                    {
                        // Writes into the IsSelected column that Query asks for when loading rows;
                        // the grid's checkboxes and the Delete and Detailed filters read the same
                        // column.
                        dr["IsSelected"] = value;
                    }
                }
                this.RaisePropertyChanged("IsSelectAll");
            }
        }
        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                this.RaisePropertyChanged("DataList");
            }
        }
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                // Clearing the client text also drops ClientId, so the next Query has no client
                // filter. A null name does not clear it.
                if (value == "")
                {
                    ClientId = (int?)null;
                }

                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }

        public DateTime? BeginDate
        {
            get { return _beginDate; }
            set
            {

                _beginDate = value;

                this.RaisePropertyChanged("BeginDate");
            }
        }
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;

                this.RaisePropertyChanged("EndDate");
            }
        }
        public string BillNum
        {
            get { return _billNum; }
            set
            {
                _billNum = value;
                this.RaisePropertyChanged("BillNum");
            }
        }

        public string WaybillNum
        {
            get { return _waybillNum; }
            set
            {
                _waybillNum = value;
                this.RaisePropertyChanged("WaybillNum");
            }
        }
        public string TransferNum
        {
            get { return _transferNum; }
            set
            {
                _transferNum = value;
                this.RaisePropertyChanged("TransferNum");
            }
        }
        public int? PaymentStatus
        {
            get { return _paymentStatus; }
            set
            {
                _paymentStatus = value;
                this.RaisePropertyChanged("PaymentStatus");
            }
        }
        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
            }
        }
        public int? FeeType
        {
            get { return feeType; }
            set
            {
                feeType = value;
                this.RaisePropertyChanged("FeeType");
            }
        }
        private Visibility _isLoading = Visibility.Collapsed;
        public Visibility IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }
        public  void Query()
        {
            // Every clause starts with AND so it can follow the "1=1" in the fixed WHERE. The
            // ORDER BY is appended after all conditions, so any new filter must be added before
            // it.
            var where = "";
            if (ClientId.HasValue)
            {
                where += $@"AND   ( b.client_id = '{ClientId}') ";
            }
            if (!string.IsNullOrEmpty(WaybillNum))
            {
                where += $@" and i.waybill_num = '{WaybillNum.Replace("'", "''")}'  ";
            }
            // Unlike WaybillNum, only null skips this filter; an empty string still adds a clause
            // that compares bill_num with ''.
            if (BillNum!=null)
            {
                where += $@"and b.bill_num =  '{BillNum.Replace("'", "''")}' ";
            }
            if (PaymentStatus.HasValue)
            {
                where += $@"and b.payment_status =  '{PaymentStatus}' ";
            }
            if (Status.HasValue)
            {
                where += $@"and b.status =  '{Status}' ";
            }
            if (FeeType.HasValue)
            {
                where += $@"and b.bill_type = '{FeeType}' ";
            }
            // Invariant culture keeps the text in the exact form the 'yyyy-MM-dd' mask of to_date
            // expects, whatever the UI culture is.
            if (BeginDate.HasValue)
            {
                where += $"and b.bill_date >= to_date('{BeginDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}','yyyy-MM-dd') ";
            }
            // Adding one day and using "<" makes the end date inclusive. For an EndDate of day D
            // the clause is bill_date < D+1, so bills stamped at any time on day D are kept.
            if (EndDate.HasValue)
            {
                where += $"and b.bill_date < to_date('{EndDate.Value.AddDays(1).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}','yyyy-MM-dd') ";
            }
            where += "  order by b.id desc";

           
            // The joins are written in the WHERE clause, so they are inner joins: bills with no
            // items or no matching client are left out. There is one row per bill item, so a bill
            // with three items shows up three times with the same b.id.
            string sql = $@"
                                SELECT b.id,
                                       b.client_id,
                                       b.bill_num,
                                       b.bill_date,
                                       b.bill_amount,
                                       b.payment_status,
                                       b.create_user,
                                       b.create_date,
                                       b.modify_user,
                                       b.modify_date,
                                       b.status,
                                       b.memo,
                                       b.bill_type,
                                       c.name,
                                       i.amount
                                  FROM T_CLIENT_BILL b, T_CLIENT_BILL_ITEM i,t_client c
                                 where b.id = i.bill_id
                                       and b.client_id = c.id
                                       and 1=1
                                    {where}
                                    ";

            // Replaces the whole table. Earlier checkbox state is lost and IsSelectAll is not
            // reset. The rows must carry the IsSelected column that the selection code reads.
            this.DataList = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);

            if (DataList == null || DataList.Rows.Count == 0)
            {
                // An empty result still replaces DataList; the toast is only a notice.
                Toast.Show(Language.Get("Lang.QueryEmpty"));
            }
            Console.WriteLine(DataList);
        }
        public  void Client()
        {
            var win = new ClientSelectWindow();
            if (win.ShowDialog() == true)
            {
                // ClientId is set first. If the dialog returns an empty name, the ClientName
                // setter then clears that id again.
                ClientId = win.ClientId;
                ClientName = win.ClientName;
            }
        }
        public void Add()
        {
            var aWin = new AddChargebackWindow();
            // Refreshes on every close, whether or not a bill was saved.
            aWin.Closed += (object sender, EventArgs e) => { this.Query(); };
            aWin.ShowDialog();
        }
        public void Delete()
        {
            // A null DataList becomes an empty sequence, which falls through to the "please check"
            // message. The query is deferred, so Count and foreach each scan the rows again.
            var currentList = (DataList?.AsEnumerable() ?? Enumerable.Empty<DataRow>()).Where(i => bool.Parse(i["IsSelected"].ToString()));
            if (currentList.Count() > 0)
            {
                if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Order"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question)
                  == MessageBoxResult.OK)
                {
                    List<object> ids = new List<object>();
                    foreach (var i in currentList)
                    {
                        // Each id becomes its own object, so selected IDs 7 and 9 serialize as
                        // [{"id":7},{"id":9}].
                        Dictionary<string, long> id = new Dictionary<string, long>();
                        id.Add("id", long.Parse(i["ID"].ToString()));
                        ids.Add(id);
                    }
                    try
                    {
                        var jsonString = JsonConvert.SerializeObject(ids);

                        var result = DataRequest.Post<int?>("/fm/clientBill/delete", jsonString, 300000);
                        // Only the literal status "success" counts. Any other status shows the
                        // failure text along with the server message.
                        if (result.Status == "success")
                        {
                          
                            MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                            
                            // The grid is reloaded only on success, so after a failure it still
                            // shows the rows that were sent.
                            this.Query();
                        }
                        else
                        {
                           MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + EH.Parse(result.Message));
                        }

                    }
                    catch (Exception ex)
                    {
                        // Serialization or request exceptions are shown as raw text, and the grid
                        // is left unchanged.
                        MessageBox.Show(ex.Message);
                    }

                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        public void Detailed()
        {
            try
            {
                // With DataList null this throws, and the catch below turns that into the "please
                // check" message.
                var currentList = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(    i => i["ID"].ToString()).ToList();
                if (currentList.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                // Exactly one row must be selected, because the detail window takes a single Id.
                if (currentList.Count > 1)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
                // Converts the ID text from the row into the int Id that the detail view model
                // expects.
                var id = Common.Utils.Converter.Convert<int>(currentList[0] == null ? null : currentList[0]);
                var win = new DetailedBillInquiryWindow();
                (win.DataContext as DetailedBillInquiryViewModel).Id = id;
                win.Closed += (object sender, EventArgs e) => { this.Query(); };
                // Show is non-modal, so this method returns at once and the Closed handler reloads
                // the grid later, when the user closes the window.
                win.Show();
            }
            catch (Exception)
            {
                // Any exception in this block, including one from creating the window, is reported
                // as a selection problem.
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
        }

    }
}
