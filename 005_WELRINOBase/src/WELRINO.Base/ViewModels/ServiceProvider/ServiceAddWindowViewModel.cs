/*
 * Backs a dialog that builds and posts a transaction record for a service provider. LostFocus
 * recomputes AfterAmount as BeforeAmount plus TatalAmount when its command runs. Save checks the
 * required fields and posts them as JSON to /serviceProvider/transaction, and Close dismisses the
 * dialog. Payer is filled from the current application's Account property when the view model is
 * built.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    class ServiceAddWindowViewModel : NotificationObject
    {
        public DelegateCommand<string> OperateCommand { get; set; }
        public DelegateCommand QueryCommand { get; set; }
        public DelegateCommand LostFocusCommand { get; set; }
        public DelegateCommand<Window> SaveCommand { get; set; }
        public DelegateCommand<Window> CloseCommand { get; set; }
        public DelegateCommand SelectionChangedCommand { get; set; }

        private Visibility _editVisible;
        public Visibility EditVisible
        {
            get { return _editVisible; }
            set
            {
                _editVisible = value;
                RaisePropertyChanged("EditVisible");
            }
        }

        /// <summary>
        /// Sent as amount by Save and must be non-null to save.
        /// </summary>
        private double? _tatalAmount = 0;
        public double? TatalAmount
        {
            get { return _tatalAmount; }
            set
            {
                _tatalAmount = value;
                RaisePropertyChanged("TatalAmount");
            }
        }
        private Dictionary<string, object> _data = new Dictionary<string, object>();
        public Dictionary<string, object> Data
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
        private DataRowView _row;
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
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        private int? _payMethod = 2;
        public int? PayMethod
        {
            get { return _payMethod; }
            set
            {
                _payMethod = value;
                RaisePropertyChanged("PayMethod");
            }
        }

        private Visibility _menuVisible;
        public Visibility MenuVisible
        {
            get
            {
                return _menuVisible;
            }
            set
            {
                _menuVisible = value;
                RaisePropertyChanged("MenuVisible");
            }
        }

        private int? _id;
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        private int? _serviceProviderId;
        public int? ServiceProviderId
        {
            get { return _serviceProviderId; }
            set
            {
                _serviceProviderId = value;
                RaisePropertyChanged("ServiceProviderId");
            }
        }

        /// <summary>
        /// Sent as transferDate and required by Save.
        /// </summary>
        private DateTime? _paymentDate;
        public DateTime? PaymentDate
        {
            get { return _paymentDate; }
            set
            {
                _paymentDate = value;
                RaisePropertyChanged("PaymentDate");
            }
        }

      

        /// <summary>
        /// Sent as systemAccount and required by Save to be non-empty.
        /// </summary>
        private string _aymentAccountName;
        public string PaymentAccountName
        {
            get { return _aymentAccountName; }
            set
            {
                _aymentAccountName = value;
                RaisePropertyChanged("PaymentAccountName");
            }
        }

        /// <summary>
        /// Sent as otherAccount and optional.
        /// </summary>
        private string _otherAccounts;
        public string OtherAccounts
        {
            get { return _otherAccounts; }
            set
            {
                _otherAccounts = value;
                RaisePropertyChanged("OtherAccounts");
            }
        }
        /// <summary>
        /// Read once at construction. Application.Current.Properties must already hold an Account
        /// entry, otherwise ToString on the missing value throws.
        /// </summary>
        private string _Payer = Application.Current.Properties["Account"].ToString();
        public string Payer
        {
            get { return _Payer; }
            set
            {
                _Payer = value;
                RaisePropertyChanged("Payer");
            }
        }

        private string _ReferenceNo;
        public string ReferenceNo
        {
            get { return _ReferenceNo; }
            set
            {
                _ReferenceNo = value;
                RaisePropertyChanged("ReferenceNo");
            }
        }

        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                RaisePropertyChanged("Memo");
            }
        }

        private int? _paymentId;
        public int? PamentId
        {
            get { return _paymentId; }
            set
            {
                _paymentId = value;
                RaisePropertyChanged("PamentId");
            }
        }
        /// <summary>
        /// Derived only by LostFocus; Save does not send it.
        /// </summary>
        private double? _afterAmount = 0;
        public double? AfterAmount
        {
            get { return _afterAmount; }
            set
            {
                _afterAmount = value;
                RaisePropertyChanged("AfterAmount");
            }
        }
        private double? _beforeAmount = 0;
        public double? BeforeAmount
        {
            get { return _beforeAmount; }
            set
            {
                _beforeAmount = value;
                RaisePropertyChanged("BeforeAmount");
            }
        }
        public ServiceAddWindowViewModel()
        {
            SaveCommand = new DelegateCommand<Window>(Save);
            CloseCommand = new DelegateCommand<Window>(Close);
            LostFocusCommand = new DelegateCommand(LostFocus);
        }

        /// <summary>
        /// Nullable addition gives null rather than throwing when either operand is null. Example:
        /// BeforeAmount 120.5 and TatalAmount 30 give 150.5, and a null TatalAmount gives null.
        /// </summary>
        private void LostFocus()
        {
            try
            {
                AfterAmount = BeforeAmount + TatalAmount;
            }
            catch (Exception)
            {
                return;
            }
           
        }

        /// <summary>
        /// win must not be null. Nothing is saved.
        /// </summary>
        private void Close(Window win)
        {
            win.Close();
        }

        /// <summary>
        /// Memo, ReferenceNo and OtherAccounts may be empty. Provider id, account name, amount and
        /// date must be present, and a zero amount passes because only presence is checked.
        /// </summary>
        private void Save(Window win)
        {
            var serviceBill = new
            {
                serviceProviderId = ServiceProviderId,
                amount = TatalAmount,
                memo = Memo,
                referenceNo = ReferenceNo,
                systemAccount = PaymentAccountName,
                otherAccount = OtherAccounts,
                transferDate = PaymentDate
            };
            if (!serviceBill.serviceProviderId.HasValue || string.IsNullOrEmpty(serviceBill.systemAccount) || !serviceBill.amount.HasValue || !serviceBill.serviceProviderId.HasValue || !serviceBill.transferDate.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.PleasePerfectInfo"));
                return;
            }
            string data = JsonConvert.SerializeObject(serviceBill);
           var result= DataRequest.Post<int?>("/serviceProvider/transaction", data, timeout: 300000);
            // On success a toast is shown and DialogResult true closes the modal window. On
            // failure a generic failure message is shown, not the server's, and the entered values
            // stay for another try.
            if (result.Status == "success")
            {
                Common.Utils.Toast.Show(Language.Get("Lang.AddSuccess"));
                win.DialogResult = true;
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.AddFailed"));
            }
        }
    }
}
