/*
 * Backs the dialog that creates or edits one row of t_fund_account. When Id is set, Query copies
 * that record into the bound properties. Save checks the properties and posts them as JSON, to the
 * add endpoint when Id is null and to the update endpoint otherwise. GetParamter is the one place
 * that both checks the required fields and builds the payload, so Save calls it first as a check
 * and then again for the body. A successful save sets the window's DialogResult to true, which
 * AccountsReceivableViewModel tests after ShowDialog before it refreshes; CloseCommand closes
 * without setting it.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.FinanceManage;
using Common;
using Common.Utils;
using System.Data;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    class AccountReceivableInputViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand<AccountReceivableInputWindow> SaveCommand { get; private set; }
        /// <summary>
        /// Null means the dialog is creating a new account; a value picks the existing row to load
        /// and later update.
        /// </summary>
        private int? _id;
        /// <summary>
        /// Bound visibility: Collapsed for users who hold the AccountEdit permission and Visible
        /// for everyone else. It is set once, in the constructor.
        /// </summary>
        private Visibility _isVisi;
        private string _name;
        private string _alias;
        private string _bankName;
        private string _account;
        private string _accountRemark;
        private string _remark;
        private string _description;
        /// <summary>
        /// Starts at 1, so a new record passes the status check in GetParamter without the user
        /// choosing a status.
        /// </summary>
        private int? _status = 1;
        private string _type;
        private string _memo;

        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        public Visibility IsVisi
        {
            get { return _isVisi; }
            set
            {
                _isVisi = value;
                RaisePropertyChanged("IsVisi");
            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        public string Alias
        {
            get { return _alias; }
            set
            {
                _alias = value;
                RaisePropertyChanged("Alias");
            }
        }
        public string BankName
        {
            get { return _bankName; }
            set
            {
                _bankName = value;
                RaisePropertyChanged("BankName");
            }
        }
        public string Account
        {
            get { return _account; }
            set
            {
                _account = value;
                RaisePropertyChanged("Account");
            }
        }
        public string AccountRemark
        {
            get { return _accountRemark; }
            set
            {
                _accountRemark = value;
                RaisePropertyChanged("AccountRemark");
            }
        }
        public string Remark
        {
            get { return _remark; }
            set
            {
                _remark = value;
                RaisePropertyChanged("Remark");
            }
        }
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }
        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                RaisePropertyChanged("Type");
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


        public AccountReceivableInputViewModel()
        {
            // The permission is read only here, so a change of rights takes effect the next time
            // the dialog is built.
            if (UserPermition.HasPermition("AccountEdit"))
            {
                IsVisi = Visibility.Collapsed;
            }
            else
            {
                IsVisi = Visibility.Visible;
            }
            QueryCommand = new DelegateCommand(Query);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            SaveCommand = new DelegateCommand<AccountReceivableInputWindow>(Save);
        }

        public void Query()
        {
            // Reset before loading so that a new record (no Id) shows status 1. For an existing
            // record the STATUS column below overwrites it, and a null STATUS leaves Status null,
            // which GetParamter then rejects.
            Status = 1;
            if (Id.HasValue)
            {
                // Id is an int, so formatting it straight into the SQL gives for example where
                // t.id=42.
                string sql = string.Format(@"select * from t_fund_account t where t.id={0}", Id);
                var data = DataRequest.Query(sql,true);
                if (data.Rows.Count > 0)
                {
                    // Each row overwrites every property, so if more than one row came back, the
                    // last row's values would remain.
                    foreach (DataRow row in data.Rows)
                    {
                        Name = row["NAME"].Convert<string>();
                        Alias = row["ALIAS"].Convert<string>();
                        BankName = row["BANK_NAME"].Convert<string>();
                        Account = row["ACCOUNT"].Convert<string>();
                        AccountRemark = row["ACCOUNT_REMARK"].Convert<string>();
                        Remark = row["REMARK"].Convert<string>();
                        Description = row["DESCRIPTION"].Convert<string>();
                        Type = row["TYPE"].Convert<string>();
                        Status = row["STATUS"].Convert<int?>();
                        Memo = row["MEMO"].Convert<string>();
                    }
                }
            }
        }

        public void Save(AccountReceivableInputWindow win)
        {
            // With no Id the record is new and goes to the add endpoint; otherwise the same
            // payload, which then carries the id, goes to update.
            if (!Id.HasValue)
            {
                //新增
                if (GetParamter() == "")
                {
                    return;
                }

                // GetParamter runs a second time to build the body; on valid input it shows
                // nothing and returns the JSON.
                var result = DataRequest.Post<int?>("/fundaccount/add", GetParamter(), 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    // Setting DialogResult closes the modal window and makes ShowDialog return
                    // true in the caller.
                    win.DialogResult = true;
                }
                else
                {
                    // The add path appends the server's message to the failure text; the update
                    // path below shows only the localized text.
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + result.Message);
                }
            }
            else
            {
                if (GetParamter() == "")
                {
                    return;
                }

                if (DataRequest.Post<int?>("/fundaccount/update", GetParamter(), 300000).Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed"));
                }
            }
        }

        public string GetParamter()
        {
            // An anonymous type with camelCase member names, so Json.NET writes keys such as
            // bankName and accountRemark. Null members are still written, as null.
            var filter = new
            {
                id = Id,
                name = Name,
                alias = Alias,
                bankName = BankName,
                account = Account,
                accountRemark = AccountRemark,
                remark = Remark,
                description = Description,
                type = Type,
                status = Status,
                memo = Memo
            };
            // The checks stop at the first failure, in the order name, bank name, account, status.
            // For example, Name "Cash" with an empty BankName shows the Lang.Bank required message
            // and returns "" without checking Account.
            if (string.IsNullOrEmpty(filter.name))
            {
                MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.AccountName"));
                return "";
            }
            if (string.IsNullOrEmpty(filter.bankName))
            {
                MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Bank"));
                return "";
            }
            if (string.IsNullOrEmpty(filter.account))
            {
                MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Account"));
                return "";
            }
            if (!filter.status.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.State"));
                return "";
            }
           
            return JsonConvert.SerializeObject(filter);
        }
        public void CloseWindown(Window win)
        {
            // Closing without setting DialogResult makes the caller's ShowDialog return false, so
            // the caller does no refresh.
            win.Close();
        }

    }
}
