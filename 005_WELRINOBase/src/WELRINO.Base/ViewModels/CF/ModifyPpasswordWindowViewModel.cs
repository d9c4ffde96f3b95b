/*
 * Lets a user change their own password. The caller supplies a user record in Data, and Query
 * copies its ID, account and name into bindable properties. UpdateCommand, which receives the
 * hosting Window, checks the old password by posting the account and the MD5 hex hash of the old
 * password to the login endpoint. Only after that login succeeds does it post the user's id, name,
 * account and new password to the update endpoint, closing the dialog on success. Query must run
 * after Data is set, or update sends an unset ClientId.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using Common;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.CF
{
    public class ModifyPpasswordWindowViewModel : NotificationObject
    {
        #region Property
        int? _id;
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
        /// A user record keyed by upper-case column names. At least ID, ACCOUNT and NAME must be
        /// present for Query.
        /// </summary>
        Dictionary<string, object> _data;

        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }
        int _clientId;
        public int ClientId
        {
            get
            {
                return _clientId;
            }

            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }
        string _account;
        public string Account
        {
            get
            {
                return _account;
            }

            set
            {
                _account = value;
                RaisePropertyChanged("Account");
            }
        }

        string _name;
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        string _passWord;
        public string PassWord
        {
            get
            {
                return _passWord;
            }

            set
            {
                _passWord = value;
                RaisePropertyChanged("PassWord");
            }
        }

        string _oldPassWord;
        public string OldPassWord
        {
            get
            {
                return _oldPassWord;
            }

            set
            {
                _oldPassWord = value;
                RaisePropertyChanged("OldPassWord");
            }
        }

        #endregion

        #region DelegateCommand
        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand<Window> UpdateCommand { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }
        #endregion

        public ModifyPpasswordWindowViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }

        /// <summary>
        /// Does nothing when Data is null. A missing key or a null ID throws, and the error is
        /// shown in a message box.
        /// </summary>
        public void Query()
        {
            try
            {
                if (Data != null)
                {
                    ClientId = Converter.Convert<int>(Data["ID"].ToString());
                    // A null ACCOUNT or NAME becomes an empty string rather than null.
                    Account = Data["ACCOUNT"] == null ? "" : Data["ACCOUNT"].ToString();
                    Name = Data["NAME"] == null ? "" : Data["NAME"].ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Encodes the text as GB2312 bytes, hashes them with MD5, and writes each of the 16 hash
        /// bytes as two lowercase hex digits, which gives 32 characters. Because cryptLength is
        /// fixed at 32, the full string is returned.
        /// </summary>
        public static string MD5Encrypt(string password)
        {

            int cryptLength = 32;
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            Byte[] pwdByte = md5.ComputeHash(Encoding.GetEncoding("gb2312").GetBytes(password));
            StringBuilder pwdStr = new StringBuilder();
            foreach (Byte pd in pwdByte)
            {
                pwdStr.Append(pd.ToString("x2"));
            }
            if (cryptLength == 16)
            {
                return pwdStr.ToString().Substring(8, 16);
            }
            else if (cryptLength == 32)
            {
                return pwdStr.ToString();
            }
            return string.Empty;

        }

        /// <summary>
        /// Nothing happens when Data is null. Otherwise the old password is required, then it is
        /// verified through a login call, and only after that is the new password required and
        /// sent.
        /// </summary>
        public void update(Window win)
        {
            if (Data != null)
            {
                try
                {
                    if (string.IsNullOrEmpty(OldPassWord))
                    {
                        MessageBox.Show(Language.Get("Lang.InputOldPassWord"));
                        return;
                    }
                    var oldPsw = new
                    {
                        account = Account,
                        password = MD5Encrypt(OldPassWord)
                    };
                    var oldPswStr = JsonConvert.SerializeObject(oldPsw);
                    // A successful login with the stored account and hashed old password is the
                    // proof that the old password is correct. Any other status is reported as a
                    // wrong password.
                    Common.Result<Dictionary<string, object>> user = DataRequest.Post<Dictionary<string, object>>("/user/login", oldPswStr);
                    if (user.Status == "success")
                    {
                        // The new password is checked only after the old one passes, so an empty
                        // new password is reported only once the old one is known to be right.
                        if (string.IsNullOrEmpty(PassWord))
                        {
                            MessageBox.Show(Language.Get("Lang.InputPassWord"));
                            return;
                        }
                        var model = new
                        {
                            id = ClientId,
                            name = Name,
                            account = Account,
                            password = PassWord
                        };
                        var modelStr = JsonConvert.SerializeObject(model);
                        Common.Result<int?> result = DataRequest.Post<int?>("/user/update", modelStr);
                        if (result.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                            // Setting DialogResult to true closes a dialog opened with ShowDialog.
                            // A failed update leaves the window open and appends the server
                            // message.
                            win.DialogResult = true;
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.UpdateFailed") + result.Message);
                        }
                    }
                    else
                    {
                        MessageUtils.Show(Language.Get("Lang.PassWordError"));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the requests or serialization are shown here, and the window
                    // stays open.
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }
    }
}
