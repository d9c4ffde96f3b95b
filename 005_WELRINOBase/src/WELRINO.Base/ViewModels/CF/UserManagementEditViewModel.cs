/*
 * Backs the dialog that edits an existing user. The caller sets Id, and QueryCommand loads that
 * user's row together with the names and ids of every role linked through t_user_role, copying the
 * role values into RoleName and RoleId. The role can be replaced through SelectRoleWindow.
 * UpdateCommand checks id, account and name, then posts the converted fields plus RoleId as JSON
 * to the user update endpoint and closes the dialog with a true result on success. Data stays null
 * until Query succeeds, so update does nothing before that.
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
    public class UserManagementEditViewModel : NotificationObject
    {
        #region Properties
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<Window> UpdateCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand SelectRoleCommand { get; private set; }
        private bool _isDisplayM = false;
        public bool IsDisplayM { get { return _isDisplayM; } set { _isDisplayM = value; RaisePropertyChanged("IsDisplayM"); } }
        private string _userAuth = null;
        public string UserAuth { get { return _userAuth; } set { _userAuth = value; RaisePropertyChanged("UserAuth"); } }
        private string _roleName = null;
        /// <summary>
        /// As in the add dialog, a blank role name clears RoleId to "", so the view cannot keep an
        /// id without a name.
        /// </summary>
        public string RoleName { get { return _roleName; } set { _roleName = value; if (string.IsNullOrWhiteSpace(_roleName)) RoleId = string.Empty; RaisePropertyChanged("RoleName"); } }
        private string _roleId = null;
        public string RoleId { get { return _roleId; } set { _roleId = value; RaisePropertyChanged("RoleId"); } }

        private int? _id = null;
        public int? Id { get { return _id; } set { _id = value; RaisePropertyChanged("Id"); } }

        /// <summary>
        /// Null until Query assigns a result. The update step returns silently while it is null.
        /// </summary>
        private Dictionary<string, object> _data = null;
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

        public UserManagementEditViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            UpdateCommand = new DelegateCommand<Window>(update);
            CloseCommand = new DelegateCommand<Window>(CloseWindown);
            SelectRoleCommand = new DelegateCommand(SelectRole);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the role picker modally and copies its choice only when it returns true. The name
        /// is set before the id, so the name setter's clearing rule cannot wipe the chosen id.
        /// </summary>
        public void SelectRole()
        {
            var dlg = new SelectRoleWindow();
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    var role_name = (dlg.DataContext as Base.ViewModels.RPT.SelectRoleViewModel).RoleName;
                    var role_id = (dlg.DataContext as Base.ViewModels.RPT.SelectRoleViewModel).RoleId;
                    RoleName = role_name;
                    RoleId = role_id;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public void Query()
        {
            try
            {
                // The inner query builds one row per user. Oracle's (+) outer-join markers keep
                // users without roles, and wmsys.wm_concat joins their role names and ids into
                // comma-separated strings. The left join then attaches that row to the selected
                // user, so a user holding two roles yields a ROLE_NAME like "A,B" and a ROLE_ID
                // like "1,2". The password column is not selected, and update does not send one.
                var sql =
                @"
                               select s.id,
                                    s.name,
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
                                    s.memo,
                                    t.role_name,
                                    t.role_id
                               from t_user s
                               left join (select u.id, wmsys.wm_concat(r.name) role_name,wmsys.wm_concat(r.id) role_id
                                            from t_user u, t_user_role ur, t_role r
                                           where u.id = ur.user_id(+)
                                             and ur.role_id = r.id(+)
                                           group by u.id) t
                                 on s.id = t.id where s.id=?";
                Data = DataRequest.QueryDictionary(sql, new object[] { Id }, true);
                // RoleName is set first. When the user has no roles, its setter blanks RoleId, and
                // the next line then sets RoleId from the row anyway.
                RoleName = Converter.Convert<string>(Data["ROLE_NAME"]);
                RoleId = Converter.Convert<string>(Data["ROLE_ID"]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void update(Window win)
        {
            if (Data == null)
            {
                return;
            }
            try
            {
                // role_id is taken from RoleId rather than Data. It may hold the comma-separated
                // ids loaded by Query or a single id from the role picker, and it is sent as that
                // one string. gender and organization_id are converted to int?, while status is
                // converted to string.
                var req = new
                {
                    id = Converter.Convert<int?>(Data["ID"]),
                    account = Converter.Convert<string>(Data["ACCOUNT"]),
                    name = Converter.Convert<string>(Data["NAME"]),
                    organization_id = Converter.Convert<int?>(Data["ORGANIZATION_ID"]),
                    role_id = Converter.Convert<string>(RoleId),
                    kind = Converter.Convert<string>(Data["KIND"]),
                    gender = Converter.Convert<int?>(Data["GENDER"]),
                    birthday = Converter.Convert<DateTime?>(Data["BIRTHDAY"]),
                    phone = Converter.Convert<string>(Data["PHONE"]),
                    email = Converter.Convert<string>(Data["EMAIL"]),
                    departmant = Converter.Convert<string>(Data["DEPARTMANT"]),
                    memo = Converter.Convert<string>(Data["MEMO"]),
                    wechat = Converter.Convert<string>(Data["WECHAT"]),
                    qq = Converter.Convert<string>(Data["QQ"]),
                    msn = Converter.Convert<string>(Data["MSN"]),
                    status = Converter.Convert<string>(Data["STATUS"]),
                    skype = Converter.Convert<string>(Data["SKYPE"])
                };
                // Checks run in the order id, account, name, and only the first failing one is
                // reported before returning.
                if (!req.id.HasValue)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.UserId"));
                    return;
                }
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
                var jsonData = JsonConvert.SerializeObject(req);
                var result = DataRequest.Post<int?>("/user/update", jsonData, 300000);
                // Only the exact status "success" counts. Success shows a toast and closes the
                // dialog with a true result. Any other status shows just the generic update-failed
                // text and keeps the dialog open.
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
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void CloseWindown(Window win)
        {
            win.Close();
        }
        #endregion
    }
}
