/*
 * Backs a dialog that edits one client's registration record. The caller sets Id and runs Query,
 * which fills the Data dictionary with the client's contact fields and a payment account; the save
 * handlers later read these back through upper-case keys such as NAME and MOBILE_PHONE. update and
 * updateAndsave both serialize those fields to JSON, post them to /client/update and set
 * DialogResult true on success. They differ in the status value they send and in how many fields
 * they require. IsDisplayM reflects the W_ClientAuditing permission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Client.Data;
using Common;
using Common.Utils;
using DataAccess;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;

namespace Client.ViewModel
{
    public class CustomerRegistrationInputViewModel : NotificationObject
    {
        private bool _isDisplayM;
        private string _clientAuditingAuth;
        private int? _id;
        /// <summary>
        /// Holds the loaded record. It stays null until Query assigns it, and while it is null both
        /// save handlers return without doing anything.
        /// </summary>
        private Dictionary<string, object> _data;

        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// Each save command takes the dialog Window so it can set DialogResult on success.
        /// </summary>
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        public DelegateCommand<Window> UpdateAndSaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set
            {
                _isDisplayM = value;
                RaisePropertyChanged("IsDisplayM");
            }
        }

        public string ClientAuditingAuth
        {
            get { return _clientAuditingAuth; }
            set
            {
                _clientAuditingAuth = value;
                RaisePropertyChanged("ClientAuditingAuth");
            }
        }

        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }
        /// <summary>
        /// The permission is checked once here and each command is wired to its handler. No query
        /// runs automatically, so the caller must set Id and then call Query or execute
        /// QueryCommand.
        /// </summary>
        public CustomerRegistrationInputViewModel()
        {
            this.IsDisplayM = UserPermition.HasPermition("W_ClientAuditing");//权限判断
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(this.update);
            UpdateAndSaveCommand = new DelegateCommand<Window>(this.updateAndsave);
            CloseCommand = new DelegateCommand<Window>(this.Close);
        }
        public void Query()
        {
            if (Id == null)
                return;
            // The WHERE test p.bill_type is null, applied after a left join, keeps a client that
            // has no payment row (its joined columns are null) or has a payment row with no bill
            // type. A client whose every payment row has a bill type returns no row. The Id is
            // bound through the ? placeholder instead of being written into the text.
            string sql = $@" 
                                            select t.id,
                                                    t.mobile_phone,
                                                    t.telephone,
                                                    t.email,
                                                    t.name,
                                                    t.manager_name,
                                                    t.qq,
                                                    t.wechat,
                                                    t.msn,
                                                    t.skype,
                                                    t.fax,
                                                    t.country,
                                                    t.province,
                                                    t.city,
                                                    t.address,
                                                    p.pay_account
                                                from t_client t left join t_client_payment p
                                                        on t.id = p.client_id where  p.bill_type is null and t.id=?";
            //t_client_payment表有多个账号，但只能取一个
            Data = DataAccess.DataAccess.QueryDictionary(sql, new object[] { Id }, true);
        }
        /// <summary>
        /// Posts the edited fields with status 1 and requires only a non-empty name.
        /// </summary>
        public void update(Window win)//只更新
        {
            if (Data != null)
            {
                // An empty name stops the save and shows a required-field message for Lang.Name,
                // and the window stays open.
                if (Data["NAME"].ToString() == "") { MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Name")); return; }
                // A null field is sent as an empty string, and DBNull already gives empty text
                // from ToString, so these text properties never serialize as null. The id goes
                // through Converter.Convert to int?.
                var updateParam = new
                {
                    id = Common.Utils.Converter.Convert<int?>(Data["ID"]), name = Data["NAME"] == null ? "" : Data["NAME"].ToString(),
                    telephone = Data["TELEPHONE"] == null ? "" : Data["TELEPHONE"].ToString(),
                    mobilePhone = Data["MOBILE_PHONE"] == null ? "" : Data["MOBILE_PHONE"].ToString(),
                    email = Data["EMAIL"] == null ? "" : Data["EMAIL"].ToString(),
                    managerName = Data["MANAGER_NAME"] == null ? "" : Data["MANAGER_NAME"].ToString(),
                    country = Data["COUNTRY"] == null ? "" : Data["COUNTRY"].ToString(),
                    province = Data["PROVINCE"] == null ? "" : Data["PROVINCE"].ToString(),
                    city = Data["CITY"] == null ? "" : Data["CITY"].ToString(),
                    address = Data["ADDRESS"] == null ? "" : Data["ADDRESS"].ToString(),
                    qq = Data["QQ"] == null ? "" : Data["QQ"].ToString(),
                    wechat = Data["WECHAT"] == null ? "" : Data["WECHAT"].ToString(),
                    msn = Data["MSN"] == null ? "" : Data["MSN"].ToString(),
                    skype = Data["SKYPE"] == null ? "" : Data["SKYPE"].ToString(),
                    fax = Data["FAX"] == null ? "" : Data["FAX"].ToString(),
                    status = 1
                };
                // The anonymous type's camel-case property names, such as mobilePhone and
                // managerName, become the JSON keys posted to /client/update.
                string param = Newtonsoft.Json.JsonConvert.SerializeObject(updateParam);
                var result = DataAccess.DataAccess.Post<int?>("/client/update", param);
                // Only the exact status text success counts. Any other result shows
                // Lang.UpdateFailed and leaves the dialog open for another try.
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    // Setting DialogResult closes a window that was opened with ShowDialog and
                    // hands true back to the opener.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed"));
                }
            }
        }
        /// <summary>
        /// Sends the same request as update but with status 2, and it also requires mobile phone
        /// and email.
        /// </summary>
        public void updateAndsave(Window win)//更新并通过
        {
            if (Data != null)
            {
                if (Data["NAME"].ToString() == "") { MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Name")); return; }
                // The checks run on ToString text, so a DBNull mobile phone or email gives empty
                // text and fails just like an empty string.
                if (string.IsNullOrEmpty(Data["MOBILE_PHONE"].ToString())) { MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.MobliePhone")); return; }
                if (string.IsNullOrEmpty(Data["EMAIL"].ToString())) { MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Email")); return; }
                // With every field filled, the JSON matches what update posts except that status
                // is 2. The review list query selects only status = 1, so a client saved this way
                // leaves that list.
                var updateParam = new
                {
                    id = Common.Utils.Converter.Convert<int?>(Data["ID"]),
                    name = Data["NAME"] == null ? "" : Data["NAME"].ToString(),
                    telephone = Data["TELEPHONE"] == null ? "" : Data["TELEPHONE"].ToString(),
                    mobilePhone = Data["MOBILE_PHONE"] == null ? "" : Data["MOBILE_PHONE"].ToString(),
                    email = Data["EMAIL"] == null ? "" : Data["EMAIL"].ToString(),
                    managerName = Data["MANAGER_NAME"] == null ? "" : Data["MANAGER_NAME"].ToString(),
                    country = Data["COUNTRY"] == null ? "" : Data["COUNTRY"].ToString(),
                    province = Data["PROVINCE"] == null ? "" : Data["PROVINCE"].ToString(),
                    city = Data["CITY"] == null ? "" : Data["CITY"].ToString(),
                    address = Data["ADDRESS"] == null ? "" : Data["ADDRESS"].ToString(),
                    qq = Data["QQ"] == null ? "" : Data["QQ"].ToString(),
                    wechat = Data["WECHAT"] == null ? "" : Data["WECHAT"].ToString(),
                    msn = Data["MSN"] == null ? "" : Data["MSN"].ToString(),
                    skype = Data["SKYPE"] == null ? "" : Data["SKYPE"].ToString(),
                    fax = Data["FAX"] == null ? "" : Data["FAX"].ToString(),
                    status = 2
                };
                string param = Newtonsoft.Json.JsonConvert.SerializeObject(updateParam);
                var result = DataAccess.DataAccess.Post<int?>("/client/update", param);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed"));
                }
            }
        }
        /// <summary>
        /// Closes the window without setting DialogResult, unlike the two save handlers.
        /// </summary>
        public void Close(Window win)
        {
            win.Close();
        }
    }
}
