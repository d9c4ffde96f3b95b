/*
 * View model for a set-password dialog. The caller assigns Data with the user's record, and Query
 * copies its ID, ACCOUNT and NAME into ClientId, Account and Name. update then posts those fields
 * with the typed password to /user/update. On success it sets the window's DialogResult to true,
 * which closes the dialog and tells the caller to reload; on failure the dialog stays open. Data
 * must be set and Query run before update, otherwise the post carries ClientId 0 and null account
 * and name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using Common;
using Common.Utils;
using Newtonsoft.Json;
using WELRINO.Base.Utils;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.CF
{
    public class UserSettingPpasswordViewModel : NotificationObject
    {
        private Nullable<int> _id;
        private Dictionary<string, object> _data;
        private int _clientId;
        private string _account;
        private string _name;
        private string _passWord;

        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        public Nullable<int> Id
        {
            get
            {
                return _id;
            }
            set
            {
                this._id = value;
                RaisePropertyChanged("Id");
            }
        }

        public Dictionary<string, object> Data
        {
            get
            {
                return _data;
            }
            set
            {
                this._data = value;
                RaisePropertyChanged("Data");
            }
        }

        public int ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }

        public string Account
        {
            get { return _account; }
            set
            {
                _account = value;
                this.RaisePropertyChanged("Account");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        public string PassWord
        {
            get { return _passWord; }
            set
            {
                _passWord = value;
                this.RaisePropertyChanged("PassWord");
            }
        }

        public UserSettingPpasswordViewModel()
        {
            QueryCommand = new DelegateCommand(this.Query);
            UpdateCommand = new DelegateCommand<Window>(this.update);
            CloseCommand = new DelegateCommand<Window>(this.CloseWindown);
        }

        public void Query()
        {
            try
            {
                if (Data != null)
                {
                    // Converter.Convert turns the ID text into an int; a dictionary without an ID
                    // key throws KeyNotFoundException, which the catch shows.
                    ClientId = Converter.Convert<int>(Data["ID"].ToString());
                    // A null value becomes an empty string so the fields show blank text rather
                    // than nothing bound.
                    Account = Data["ACCOUNT"] == null ? "" : Data["ACCOUNT"].ToString();
                    Name = Data["NAME"] == null ? "" : Data["NAME"].ToString();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }


        /// <summary>
        /// Does nothing when Data is null, for example when SetPassword's lookup returned no
        /// record.
        /// </summary>
        public void update(Window win)
        {

            if (Data != null)
            {
                try
                {
                    // An empty password stops here with a prompt and leaves the dialog open for
                    // another try.
                    if (string.IsNullOrEmpty(PassWord))
                    {
                        MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.InputPassWord"));
                        return;
                    }

                    // The anonymous object serializes to a JSON object such as
                    // {"id":12,"name":"...","account":"...","password":"..."} with ClientId 12.
                    string postJson = JsonConvert.SerializeObject(new { id = ClientId, name=Name, account = Account, password = PassWord });


                    Result<Nullable<int>> ret = DataRequest.Post<Nullable<int>>("/user/update", postJson, 300000);
                    if (ret.Status == "success")
                    {
                        MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.UpdateSuccess"));
                        // Setting DialogResult on a window opened with ShowDialog closes it and
                        // makes ShowDialog return true, which triggers the list reload.
                        win.DialogResult = true;

                    }
                    else
                    {
                        // The server message is appended directly to the localized failure text.
                        MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.UpdateFailed") + ret.Message);
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        public void CloseWindown(Window win)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so the caller
            // does not reload the list.
            win.Close();
        }

    }
}
