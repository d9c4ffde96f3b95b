/*
 * Backs a dialog that posts a withholding of a bill's amount from a client's payment account to
 * /fm/withhold. The caller must set Row to a grid row before running QueryCommand. Query copies
 * the bill's id, client and amount out of that row, asks the server for the client's balance as
 * text, and fills WalletData with the per-wallet breakdown returned for the bill number. Update
 * then checks that balance and the bill fields, asks the user to confirm, and posts the
 * withholding, taking the pay account from Row's PAY_ACCOUNT column. A successful post sets the
 * window's DialogResult to true; CloseCommand closes without it.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    class AddChargebackViewModel : NotificationObject
    {
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand DateClickCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        private long? _id;
        private int? _clientId;
        private string _clientName;
        private decimal? _accountBalance = 0;
        private decimal? _deductionAmount;
        private DateTime? _deductionDate;
        private string _managerName;
        private string _billNumber;
        private string _deductionInstructions;
        private string _memo;
        private string _damages = "0";
        private string _mainWallet = "0";
        private List<LongEntity> _payAccountList;
        private long _selectAccountID;
        private long? _billId;
        private List<LongEntity> _billNumberList;
        private string _isShowC = "Collapsed";
        private int myVar;
        /// <summary>
        /// The balance from the server, kept as text because QueryBalance can also return a message
        /// or error string. Update converts it to a number before it allows the post.
        /// </summary>
        private string _balance;
        public DataTable _walletData;
        private double? _billAmount;
        private DataRowView _row;
        private string _payAccount;

        public string Damages
        {
            get { return _damages; }
            set
            {
                _damages = value;
                RaisePropertyChanged("Damages");
            }
        }
        public string MainWallet
        {
            get { return _mainWallet; }
            set
            {
                _mainWallet = value;
                RaisePropertyChanged("MainWallet");
            }
        }
        public List<LongEntity> PayAccountList
        {
            get { return _payAccountList; }
            set
            {
                _payAccountList = value;
                RaisePropertyChanged("PayAccountList");
            }
        }
        public long SelectAccountID
        {
            get { return _selectAccountID; }
            set
            {
                _selectAccountID = value;
                RaisePropertyChanged("SelectAccountID");
            }
        }
        public long? BillId
        {
            get { return _billId; }
            set
            {
                _billId = value;
                RaisePropertyChanged("BillId");
            }
        }
        public List<LongEntity> BillNumberList
        {
            get { return _billNumberList; }
            set
            {
                _billNumberList = value;
                RaisePropertyChanged("BillNumberList");
            }
        }
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        public decimal? AccountBalance
        {
            get { return _accountBalance; }
            set
            {
                _accountBalance = value;
                RaisePropertyChanged("AccountBalance");
            }
        }
        public decimal? DeductionAmount
        {
            get { return _deductionAmount; }
            set
            {
                _deductionAmount = value;
                RaisePropertyChanged("DeductionAmount");
            }
        }
        public DateTime? DeductionDate
        {
            get { return _deductionDate; }
            set
            {
                _deductionDate = value;
                RaisePropertyChanged("DeductionDate");
            }
        }
        public string ManagerName
        {
            get { return _managerName; }
            set
            {
                _managerName = value;
                RaisePropertyChanged("ManagerName");
            }
        }
        public string BillNumber
        {
            get { return _billNumber; }
            set
            {
                _billNumber = value;
                RaisePropertyChanged("BillNumber");
            }
        }
        public string DeductionInstructions
        {
            get { return _deductionInstructions; }
            set
            {
                _deductionInstructions = value;
                RaisePropertyChanged("DeductionInstructions");
            }
        }
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                RaisePropertyChanged("Memo");
            }
        }
        public string IsShowC
        {
            get { return _isShowC; }
            set
            {
                _isShowC = value;
                RaisePropertyChanged("IsShowC");
            }
        }
        public int MyProperty
        {
            get { return myVar; }
            set
            {
                myVar = value;
                RaisePropertyChanged("MyProperty");
            }
        }
        public string Balance
        {
            get { return _balance;}
            set
            {
                _balance = value;
                RaisePropertyChanged("Balance");
            }
        }

        /// <summary>
        /// Built by Query with three string columns, TYPE, AMOUNT and BALANCE, holding one row per
        /// element of the getFunds response. Each successful Query replaces the table rather than
        /// appending to it.
        /// </summary>
        public DataTable WalletData
        {
            get { return _walletData; }
            set
            {
                _walletData = value;
                RaisePropertyChanged("WalletData");
            }
        }

        public double? BillAmount
        {
            get { return _billAmount; }
            set
            {
                _billAmount = value;
                RaisePropertyChanged("BillAmount");
            }
        }

        /// <summary>
        /// Must be set before Query or Update runs, since both index it directly: Query reads ID,
        /// CLIENT_ID, CLIENT_NAME, BILL_NUM and BILL_AMOUNT, and Update reads PAY_ACCOUNT.
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }

        /// <summary>
        /// Passed to QueryBalance for the balance lookup; the withholding post itself uses Row's
        /// PAY_ACCOUNT value instead.
        /// </summary>
        public string PayAccount
        {
            get { return _payAccount; }
            set
            {
                _payAccount = value;
                RaisePropertyChanged("PayAccount");
            }
        }
        public AddChargebackViewModel()
        {
            UpdateCommand = new DelegateCommand<Window>(Update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            DateClickCommand = new DelegateCommand(DateClick);
            QueryCommand = new DelegateCommand(Query);
        }

        public  void Query()
        {  
            // The fields are copied from Row first because QueryBalance below needs ClientId.
            Id = (long)Row["ID"].Convert<int>();
            ClientId = Row["CLIENT_ID"].Convert<int>();
            ClientName = Row["CLIENT_NAME"].Convert<string>();
            BillNumber = Row["BILL_NUM"].Convert<string>();
            BillAmount = Row["BILL_AMOUNT"].Convert<double?>();
            // Called with the PayAccount property, which Query itself never sets. The returned
            // text may be a number or a message, and Update checks which.
            Balance = QueryBalance(ClientId, PayAccount);

            var filter = new { id = BillNumber };
            // Only a null bill number stops here; an empty string is still posted to getFunds.
            if (filter.id == null) {
                MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.NumIsNull"));
                return;
            }
            string writeData = JsonConvert.SerializeObject(filter);
            // The response Data is expected to be a JSON array of objects with TYPE, AMOUNT and
            // BALANCE keys. On any other status nothing is shown and WalletData keeps its previous
            // value.
            var result = DataRequest.Post<object>("/fm/clientBill/getFunds"
                   , writeData, 300000);
            if (result.Status == "success")
            {
                // A fresh table is built each time, so rows from an earlier Query are not mixed
                // in.
                WalletData = new DataTable();
                WalletData.Columns.Add("TYPE", typeof(string));
                WalletData.Columns.Add("AMOUNT", typeof(string));
                WalletData.Columns.Add("BALANCE", typeof(string));
                // Values are stored with ToString, so a number such as 12.5 lands in the grid as
                // the text "12.5".
                foreach (var obj in JArray.Parse(result.Data.ToString()))
                {
                    DataRow row = WalletData.NewRow();
                    row["TYPE"] = obj["TYPE"].ToString();
                    row["AMOUNT"] = obj["AMOUNT"].ToString();
                    row["BALANCE"] = obj["BALANCE"].ToString();
                    WalletData.Rows.Add(row);
                }
            }
        }
        private string sql(string type)
        {
            string sql = string.Format(@"SELECT p.PAY_ACCOUNT FROM t_client_payment p
                                               where p.client_id = {0} and bill_type='{1}'", ClientId, type?.Replace("'", "''"));
            return sql;
        }

        /// <summary>
        /// Returns text in every case: the server's Data on success, the server's Message
        /// otherwise, or an "error" string when clientId is null or the post throws. Callers must
        /// not assume the result is a number.
        /// </summary>
        private string QueryBalance(int? clientId, string payaccount)
        {
            if (!clientId.HasValue)
                return "error，ClientId is null";
                try
            {
                // The body uses the ClientId property rather than the clientId argument; Query
                // passes that same property, so the two agree there.
                string ClientData = JsonConvert.SerializeObject(new { clientId = ClientId, payAccount = payaccount });
                Common.Result<string> result = DataRequest.Post<string>("/fm/findPayAccount", ClientData, 300000);
                if (result.Status == "success")
                {
                    return result.Data;
                }
                return result.Message;
            }
            catch (Exception e)
            {

                Console.WriteLine(e);
                return "error，exception:"+e.Message;
            }
           
            
        }
        public void DateClick()
        {
            // Fills the deduction date with the current local date and time on demand.
            DeductionDate = DateTime.Now;
        }
        public void CloseWindown(Window win)
        {
            win.Close();
        }

        public void Update(Window win)
        {          
            // Balance is text; when Convert yields no number the save stops with
            // Lang.BalanceException.
            double? balance = Balance.Convert<double?>();
            if (!balance.HasValue)
            {
                Utils.MessageUtils.Show("Lang.BalanceException");
                return;
            }
            // Zero passes this check; only a missing or negative bill amount is refused. For
            // example, -5 is rejected while 0 is posted.
            if (!BillAmount.HasValue || BillAmount < 0)
            {
                Utils.MessageUtils.Show("Lang.BillAmountException");
                return;
            }

            // The checks run in the order balance, bill amount, client, bill number. Each failure
            // shows its own message and returns before the confirmation prompt.
            if (!ClientId.HasValue)
            {
                Utils.MessageUtils.NotNull("Lang.Client");
                return;
            }
            if (string.IsNullOrEmpty(BillNumber))
            {
                Utils.MessageUtils.NotNull("Lang.BillNumber");
                return;
            }
            
            // Nothing is sent unless the user confirms with OK.
            if (!Utils.MessageUtils.ConfirmWithOkCancel(WELRINO.Base.Data.Language.Get("Lang.ChageBackConfirm")))
            {
                return;
            }


            // Only the bill number, client, pay account, amount and memo are sent, and the money
            // is the full BillAmount converted to decimal.
            string writeData = JsonConvert.SerializeObject(new
            {
                billNo = BillNumber.Convert<string>(),
                clientId = ClientId.Convert<int?>(),
                paycount = Row["PAY_ACCOUNT"].Convert<string>(),
                money = BillAmount.Convert<decimal?>(),
                memo = Memo.Convert<string>()
            });
            var result = DataRequest.Post<int?>("/fm/withhold"
                    , writeData, 300000);
            if (result.Status == "success")
            {
                Common.Utils.Toast.Show(WELRINO.Base.Data.Language.Get("Lang.SaveSuccess"));
                // DialogResult true closes the dialog and tells the opener that the withholding
                // went through.
                win.DialogResult = true;
            }
            else
            {
                // The server's message is appended, after a colon, to the localized failure text.
                string message = result.Message;
                MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.SaveFailed") + ":" + message);
            }
        }
    }
}
