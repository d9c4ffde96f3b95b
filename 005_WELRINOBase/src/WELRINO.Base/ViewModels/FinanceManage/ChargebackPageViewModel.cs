/*
 * Lists transfer records, optionally narrowed to one client's payment accounts and a creation-date
 * range, in a grid whose rows carry an IsSelected checkbox column. The selection and client-filter
 * behaviour matches the bill inquiry page: IsSelectAll writes that column, and Delete and Detailed
 * read it. Delete sends the selected IDs to the server and reloads on success. Detailed requires a
 * selection, then opens the client picker and reloads the grid when the picker closes.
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
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.FinanceManage;
using WELRINO.Base.Views.WIN;


namespace WELRINO.Base.ViewModels.FinanceManage
{
    class ChargebackPageViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }    
        
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }

        public  DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand DetailedCommand { get; private set; }

        #region
        private Visibility _isLoading = Visibility.Collapsed;
        /// <summary>
        /// Tri-state header checkbox; a null value leaves the rows untouched.
        /// </summary>
        private bool? _IsSelectAll= false;
        private int? _clientId;
        private string _clientName;
        private DateTime? _beginDate;
        private DateTime? _endDate;
        private string _billNumber;
        private string _memo1;
        private string _memo2;
        private DataTable _dataList;
        #endregion
        public ChargebackPageViewModel()
        {
            AddCommand = new DelegateCommand(Add);
          QueryCommand = new DelegateCommand(Query);
            ClientCommand = new DelegateCommand(Client);
            DeleteCommand = new DelegateCommand(Delete);
            DetailedCommand = new DelegateCommand(Detailed);
        }

        public Visibility IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }
        public bool? IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            {
                
                    _IsSelectAll = value;

                    // Before the first query DataList is null, so nothing is written and only the
                    // notification is raised.
                    if (_IsSelectAll.HasValue && this.DataList != null)
                    {
                        foreach (DataRow dr in DataList.Rows)
                        {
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
                // An empty client text clears ClientId, which removes the client filter from the
                // next Query; null leaves the id in place.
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
        public string BillNumber
        {
            get { return _billNumber; }
            set
            {
                _billNumber = value;
                this.RaisePropertyChanged("BillNumber");
            }
        }
        public string Memo1
        {
            get { return _memo1; }
            set
            {
                _memo1 = value;
                this.RaisePropertyChanged("Memo1");
            }
        }
        public string Memo2
        {
            get { return _memo2; }
            set
            {
                _memo2 = value;
                this.RaisePropertyChanged("Memo2");
            }
        }
        public  void Query()
        {
            var where = "";
            if (ClientId.HasValue)
            {
                where += $"and t.pay_account in (select p.pay_account from t_client_payment p where p.client_id = {ClientId}) ";
            }
            // Clauses start with "and" so they can follow the fixed "WHERE 1=1".
            if (BeginDate.HasValue)
            {
                where += $"and t.create_date >= to_date('{BeginDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}','yyyy-MM-dd') ";
            }
            // The end day is inclusive: EndDate D becomes create_date < D+1. The invariant-culture
            // text matches the to_date mask.
            if (EndDate.HasValue)
            {
                where += $"and t.create_date < to_date('{EndDate.Value.AddDays(1).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}','yyyy-MM-dd') ";
            }

            // There is no ORDER BY, so the row order is whatever the database returns.
            string sql = $@"
                                select t.id,
       t.tno,
       t.pay_account,
       t.amount,
       t.request,
       t.status,
       t.create_user,
       t.create_date,
       t.modify_user,
       t.modify_date,
       t.memo from T_TRANSFER_RECORD t
                                        WHERE 1=1
                                        {where}
                                    ";

            // Replaces the table and discards earlier checkbox state. The IsSelected column must
            // be present for the selection code.
            this.DataList = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);

            if (DataList == null || DataList.Rows.Count == 0)
            {
                // Unlike the bill page this is a modal box, so the user has to dismiss it.
                MessageBox.Show(Language.Get("Lang.QueryEmpty"));
            }
            Console.WriteLine(DataList);
        }
        public  void Client()
        {
            var win = new ClientSelectWindow();
            if (win.ShowDialog() == true)
            {
                ClientId = win.ClientId;
                ClientName = win.ClientName;
            }
        }

        public void Add()
        {
            var aWin = new AddChargebackWindow();
            // Nothing refreshes the grid when this dialog closes; new records appear only after
            // the next Query.
            aWin.ShowDialog();
        }


        public  void Delete()
        {
            // ToList takes one snapshot, so the count check and the loop below see the same rows.
            // A null DataList gives an empty list and the "please check" message.
            var tnoList =
                (DataList?.AsEnumerable() ?? Enumerable.Empty<DataRow>())
                .Where(i => bool.Parse(i["IsSelected"].ToString()))
                .Select(i => i["ID"].ToString())
                .ToList();
            if (tnoList.Count > 0)
            {
                if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Order"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question)
                  == MessageBoxResult.OK)
                {
                    List<object> ids = new List<object>();
                    foreach (var i in tnoList)
                    {
                        Dictionary<string, long> id = new Dictionary<string, long>();
                        // The IDs are already strings; each is parsed to long and wrapped, so IDs
                        // 3 and 5 give [{"id":3},{"id":5}].
                        id.Add("id", long.Parse(i.ToString()));
                        ids.Add(id);
                    }
                    try
                    {
                        var jsonString = JsonConvert.SerializeObject(ids);

                        var result = DataRequest.Post<int?>("/generateBills/delete", jsonString, 300000);
                        // Only the status "success" triggers the success message and the reload;
                        // other statuses show the failure text along with the server message.
                        if (result.Status == "success")
                        {

                            MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                            this.Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + EH.Parse(result.Message));
                        }

                    }
                    catch (Exception ex)
                    {
                        // Exceptions from serializing or posting are shown as raw text, and the
                        // grid is left unchanged.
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

            // The selected IDs are only counted here; none of them is passed to the dialog below.
            var tnoList =
                (this.DataList?.AsEnumerable() ?? Enumerable.Empty<DataRow>())
                .Where(i => bool.Parse(i["IsSelected"].ToString()))
                .Select(i => i["ID"].ToString())
                .ToList();

            if (tnoList.Count==0)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;

            }

            // The Closed handler reruns Query when the picker closes. The client is copied
            // afterwards, and only when the dialog returns true.
            var win = new ClientSelectWindow();
            win.Closed += (object sender, EventArgs e) => { this.Query(); };
            if (win.ShowDialog() == true)
            {
                ClientId = win.ClientId;
                ClientName = win.ClientName;
            }
                
        }
}
}
