/*
 * Backs the dialog that creates a user account. The fields are bound into Data, while the role is
 * picked in a separate SelectRoleWindow whose chosen name and id are copied into RoleName and
 * RoleId. Saving checks the required fields, queries t_user for an existing row with the same
 * account or name, and only then posts the converted fields plus RoleId as JSON to the user add
 * endpoint. On success it closes the dialog with a true result. QueryCommand can instead fill Data
 * from t_user by Id.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.CF;

namespace WELRINO.Base.ViewModels.CF
{
    public class UserManagementAddViewModel : NotificationObject
    {
        #region Properties

        public DelegateCommand QueryCommand { get; private set; }

        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        private string _roleName = null;
        /// <summary>
        /// Blanking the role name also blanks the id: setting RoleName to "" or "  " sets RoleId to
        /// "". Clearing the name therefore leaves no earlier role id to be sent.
        /// </summary>
        public string RoleName { get { return _roleName; } set { _roleName = value; if (string.IsNullOrWhiteSpace(_roleName)) RoleId = string.Empty; RaisePropertyChanged("RoleName"); } }
        private string _roleId = null;
        public string RoleId { get { return _roleId; } set { _roleId = value; RaisePropertyChanged("RoleId"); } }

        public DelegateCommand SelectRoleCommand { get; private set; }

        private int? _id = null;
        public int? Id { get { return _id; } set { _id = value; RaisePropertyChanged("Id"); } }

        /// <summary>
        /// Starts as an empty dictionary. Add reads its entries by upper-case keys such as ACCOUNT,
        /// NAME and PASSWORD.
        /// </summary>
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

        public UserManagementAddViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            SaveCommand = new DelegateCommand<Window>(Add);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            SelectRoleCommand = new DelegateCommand(SelectRole);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the lookup whatever Id holds, passing it as the single query parameter, and
        /// replaces Data with the result. Errors are only shown, and Data is left unchanged.
        /// </summary>
        public void Query()
        {
            try
            {
                var sql =
                @"
                                select
	                                s.id,
	                                s.name,
                                    s.password,
                                    s.account,
	                                s.organization_id,
                                    s.departmant,
	                                s.kind,
	                                s.status,
                                    s.gender,
                                    s.birthday,
                                    s.phone,
                                    s.email,
                                    s.qq,
                                    s.wechat,
                                    s.skype,
                                    s.msn,
                                    s.memo
                                from
	                                 t_user s where s.id=?";
                Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void Add(Window win)
        {
            if (Data == null)
            {
                return;
            }
            try
            {
                // These null checks come before the duplicate query because the lines below call
                // ToString on both values.
                if (Data["ACCOUNT"] == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Account"));
                    return;
                }
                if (Data["NAME"] == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Name"));
                    return;
                }
                var reqCheckuser = new List<object>();
                reqCheckuser.Add(Data["ACCOUNT"].ToString());
                reqCheckuser.Add(Data["NAME"].ToString());
                // A match on either column blocks the save. For example, a new user with an unused
                // account but the name of an existing user is still refused with the
                // account-or-name message.
                var sql = "select * from t_user t where  t.account=? or t.name=? ";
                var dt = DataRequest.Query(sql, reqCheckuser.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                if (dt.Rows.Count > 0)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Existed", "Lang.AccountOrName"));
                    return;
                }
                // The role comes from RoleId, not from Data. A user saved without picking a role
                // sends whatever RoleId holds: null at first, or "" after the role name was
                // cleared.
                var req = new
                {
                    account = Converter.Convert<string>(Data["ACCOUNT"]),
                    name = Converter.Convert<string>(Data["NAME"]),
                    password = Converter.Convert<string>(Data["PASSWORD"]),
                    organization_id = Converter.Convert<short?>(Data["ORGANIZATION_ID"]),
                    role_id = Converter.Convert<string>(RoleId),
                    kind = Converter.Convert<string>(Data["KIND"]),
                    gender = Converter.Convert<short?>(Data["GENDER"]),
                    birthday = Converter.Convert<DateTime?>(Data["BIRTHDAY"]),
                    phone = Converter.Convert<string>(Data["PHONE"]),
                    email = Converter.Convert<string>(Data["EMAIL"]),
                    departmant = Converter.Convert<string>(Data["DEPARTMANT"]),
                    memo = Converter.Convert<string>(Data["MEMO"]),
                    wechat = Converter.Convert<string>(Data["WECHAT"]),
                    qq = Converter.Convert<string>(Data["QQ"]),
                    msn = Converter.Convert<string>(Data["MSN"]),
                    skype = Converter.Convert<string>(Data["SKYPE"]),
                };
                // Repeats the required checks on the converted strings to catch whitespace-only
                // values, which pass the null checks above. An ACCOUNT of "  " gets through the
                // duplicate query and is stopped here. Password is required only in this add path.
                if (string.IsNullOrWhiteSpace(req.account))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Account"));
                    return;
                }
                if (string.IsNullOrWhiteSpace(req.name))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Name"));
                    return;
                }
                if (string.IsNullOrWhiteSpace(req.password))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.PassWord"));
                    return;
                }
                var jsonData = JsonConvert.SerializeObject(req);
                var ret = DataRequest.Post<int?>("/user/add", jsonData, 300000);
                // Only the exact status "success" counts. Success is announced with a toast and
                // the dialog closes with a true result. Failure shows the server message after a
                // colon and keeps the dialog open.
                if (ret.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.AddSuccess"));
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + ret.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void SelectRole()
        {
            // Opens the role picker modally. RoleName and RoleId change only when it returns true.
            var dlg = new SelectRoleWindow();
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    // The as cast gives null when the dialog's DataContext is not a
                    // SelectRoleViewModel. The property access then throws, and the catch below
                    // shows that message.
                    var role_name = (dlg.DataContext as Base.ViewModels.RPT.SelectRoleViewModel).RoleName;
                    var role_id = (dlg.DataContext as Base.ViewModels.RPT.SelectRoleViewModel).RoleId;
                    // RoleName is set before RoleId because its setter clears RoleId when the name
                    // is blank. In the other order, a blank picked name would wipe the id just
                    // chosen.
                    RoleName = role_name;
                    RoleId = role_id;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }
        #endregion
    }
}
