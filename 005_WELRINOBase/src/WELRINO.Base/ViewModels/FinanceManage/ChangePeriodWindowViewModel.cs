/*
 * Drives a dialog that changes a bill's date in one of two ways. When Isbool is false, it adds
 * PayDays to BillDate through DateUtils.AddWeekdays; when Isbool is true, it sends BillDate as it
 * is. Save posts the change first and posts a processing log record of type 1 only if that
 * succeeds; success on both closes the window with DialogResult true. Num only swaps the
 * NumberType label and the IsVisible1 and IsVisible2 pair, and the branch Save takes depends on
 * Isbool alone.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    class ChangePeriodWindowViewModel : NotificationObject
    {
        public DelegateCommand<Window> SaveCommand { get; private set; }

        #region
        /// <summary>
        /// Also sets VisilP to the text "Collapsed" when true and "Visible" when false, so anything
        /// bound to VisilP follows the mode Save will use.
        /// </summary>
        private bool  _isbool;
        public bool Isbool
        {
            get { return _isbool; }
            set
            {
                _isbool = value;
                if(_isbool== true)
                {
                    this.VisilP = "Collapsed";
                }
                else
                {
                    this.VisilP = "Visible";
                }
                this.RaisePropertyChanged("Isbool"); 
            }
        }
        /// <summary>
        /// Both visibility fields start at the enum default, Visible, until Num runs for the first
        /// time.
        /// </summary>
        private Visibility _isVisible2;
        public Visibility IsVisible2
        {
            get { return _isVisible2; }
            set
            {
                _isVisible2 = value;

                this.RaisePropertyChanged("IsVisible2");
            }
        }
        private Visibility _isVisible1;
        public Visibility IsVisible1
        {
            get { return _isVisible1; }
            set
            {
                _isVisible1 = value;

                this.RaisePropertyChanged("IsVisible1");
            }
        }
        private string _visilP;
        public string VisilP
        {
            get { return _visilP; }
            set
            {
                _visilP = value;
                this.RaisePropertyChanged("VisilP"); 
            }
        }



        private string _billId;
        public string BillId
        {
            get { return _billId; }
            set
            {
                _billId = value;
                this.RaisePropertyChanged("BillId");
            }
        }
        private DataTable _dataLog;
        public DataTable DataLog
        {
            get { return _dataLog; }
            set
            {
                _dataLog = value;
                this.RaisePropertyChanged("DataLog");
            }
        }

        /// <summary>
        /// The localized label also serves as Num's mode state. Num compares it with the current
        /// ReceiptDate text, and any other value sends it back to ReceiptDate on the next call.
        /// </summary>
        private string _numberType=Language.Get("Lang.ReceiptDate");
        public string NumberType
        {
            get { return _numberType; }
            set
            {
                _numberType = value;
                this.RaisePropertyChanged("NumberType");
            }
        }
        private Visibility _visilLog;
        public Visibility VisilLog
        {
            get { return _visilLog; }
            set
            {
                _visilLog = value;
                this.RaisePropertyChanged("VisilLog");
            }
        }
        private string _billNum;
        public string BillNum
        {
            get { return _billNum; }
            set
            {
                _billNum = value;
                this.RaisePropertyChanged("BillNum");
            }
        }
        private DateTime? _billDate;
        public DateTime? BillDate
        {
            get { return _billDate; }
            set
            {
                _billDate = value;
                this.RaisePropertyChanged("BillDate");
            }
        }
        /// <summary>
        /// Whole days that Save passes to AddWeekdays together with BillDate in the Isbool false
        /// branch.
        /// </summary>
        private int  _payDays;
        public int PayDays
        {
            get { return _payDays; }
            set
            {
                _payDays = value;
                this.RaisePropertyChanged("PayDays");
            }
        }

        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }


        #endregion
        public ChangePeriodWindowViewModel()
        {
            SaveCommand = new DelegateCommand<Window>(Save);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            NumCommand = new DelegateCommand(Num);
        }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        public DelegateCommand NumCommand { get; private set; }

        public void Num()
        {
            
            if (NumberType == Language.Get("Lang.ReceiptDate"))
            {
                this.IsVisible1 = Visibility.Collapsed;
                this.IsVisible2 = Visibility.Visible;
                this.NumberType = Language.Get("Lang.AccountPeriod");
            }
            else
            {
                this.IsVisible1 = Visibility.Visible;
                this.IsVisible2= Visibility.Collapsed;
                this.NumberType = Language.Get("Lang.ReceiptDate");
            }
        }



        public   void Save(Window win)
        {
            try
            {
                if (this.Isbool==false)
                {
                    // The nullable BillDate is converted to a plain DateTime before the days are
                    // applied. The result becomes both the new bill date and the log's
                    // operate_date.
                    var billDate = Common.Utils.DateUtils.AddWeekdays(Common.Utils.Converter.Convert<DateTime>(BillDate), PayDays);
                    // BillId is a string, so the posted JSON carries it as one, for example
                    // {"id":"42","billDate":...,"memo":...}.
                    var date = new { id = BillId, billDate = billDate,memo=Memo };
                    var log = new { id = BillId, type = 1, operate_date = billDate,memo=Memo };
                    var jsonString = JsonConvert.SerializeObject(date);
                    var result = DataRequest.Post<object>("/fm/clientBill/update", jsonString, 300000);
                    // Returning here means no log record is posted when the update itself fails.
                    if (result.Status != "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + result.Message);
                        return;
                    }
                    var result1 = JsonConvert.SerializeObject(log);
                    var  result2 = DataRequest.Post<object>("/fm/clientBill/addBillProcessing", result1, 300000);

                    // result has already reported success by this point, so only the log post
                    // decides between closing the dialog and showing both messages.
                    if ((result.Status == "success")&&(result2.Status== "success"))
                    {
                        Common.Utils.Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + result.Message + result2.Message);
                    }
                }
                else
                {
                    // This branch sends no memo and checks BillDate for null before posting; the
                    // log record reuses BillDate as its operate_date.
                    var date = new { id = BillId, billDate = this.BillDate };
                    var log = new { id = BillId, type = 1, operate_date = this.BillDate };
                    if (date.billDate==null)
                    {
                        MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.Status.PaymentMethod.2"));
                        return;
                    }
                    var jsonString = JsonConvert.SerializeObject(date);
                    var result = DataRequest.Post<object>("/fm/clientBill/updateBillDate", jsonString, 300000);
                    if (result.Status != "success")
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + result.Message);
                        return;
                    }
                    var result1 = JsonConvert.SerializeObject(log);
                    var result2 = DataRequest.Post<object>("/fm/clientBill/addBillProcessing", result1, 300000);

                    if ((result.Status == "success") && (result2.Status == "success"))
                    {
                        Common.Utils.Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + result.Message + result2.Message);
                    }
                }





            }
            catch (Exception ex)
            {
                // Any exception from conversion, serialization or the posts shows the message and
                // leaves the dialog open for another try.
                MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + ex.Message);
                return;

            }
        }

        /// <summary>
        /// Setting DialogResult closes the window and makes its ShowDialog call return false.
        /// </summary>
        public  void Cancel(Window win)
        {
            win.DialogResult = false;
        }
    }
}
