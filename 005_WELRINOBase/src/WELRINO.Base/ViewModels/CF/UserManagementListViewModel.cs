/*
 * View model for a user list screen. It loads up to 5000 active users, with their organization
 * name and joined role names, from the database into a DataTable. It exposes add, edit,
 * set-password and delete commands plus a search action. The constructor sets button visibility
 * from the current user's permissions, starts a background query, and then creates the commands.
 * Every query runs on a BackgroundWorker that toggles IsLoading and replaces DataTable when it
 * completes, and any dialog that closes with true triggers a fresh Query. Row holds the grid's
 * current row for edit and password changes; select-all and delete work on each row's IsSelected
 * column.
 */
using System;
using System.Windows;
using System.Data;
using Common.Utils;
using System.ComponentModel;
using System.Linq;
using WELRINO.Base.Utils;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;
using WELRINO.Base.Include.DataAccess;
using Newtonsoft.Json;
using WELRINO.Base.Views.CF;
using WELRINO.Base.Data;
using Common;

namespace WELRINO.Base.ViewModels.CF
{
    public class UserManagementListViewModel : NotificationObject
    {

        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand SetPasswordCommand { get; private set; }

        /// <summary>
        /// Receives the search text from the view and runs Search; it is a plain Action rather than
        /// a command.
        /// </summary>
        public Action<string> SearchAction { get; private set; }

        /// <summary>
        /// Holds the single-user record that SetPassword loads and hands to the password dialog.
        /// </summary>
        private Dictionary<string, object> _data;
        public Dictionary<string, object> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }
        }

        /// <summary>
        /// Set to true inside the worker and back to false in RunWorkerCompleted, whether or not
        /// the query succeeded.
        /// </summary>
        private bool _isLoading = false;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Replaced with a new table after each query rather than filled in place, so bindings to
        /// DataTable see the change.
        /// </summary>
        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }


        /// <summary>
        /// The grid's current row; update and SetPassword read its ID column and show a check-data
        /// message when it is null.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        /// <summary>
        /// Three-state: null leaves the rows as they are, while true or false is written to every
        /// row's IsSelected.
        /// </summary>
        private bool? _IsSelectAll = false;

        public bool? IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            {
                _IsSelectAll = value;
                // Skipped for null, the indeterminate state a three-state checkbox reports, and
                // when no query has produced a table yet.
                if (_IsSelectAll != null && this.DataTable != null)
                {
                    foreach (DataRow row in this.DataTable.Rows)
                    {
                        row["IsSelected"] = value;
                    }
                }
                this.RaisePropertyChanged("IsSelectAll");
            }
        }

        /// <summary>
        /// Created up front so MenuInit can set its flags from within the constructor.
        /// </summary>
        private MenuPermition _permition = new MenuPermition();
        public UserManagementListViewModel()
        {
            // Permissions are set first; Query only starts the worker, so the commands below exist
            // before any result arrives.
            MenuInit();
            Query();
            AddCommand = new DelegateCommand(this.Add);
            DeleteCommand = new DelegateCommand(this.Delete);
            UpdateCommand = new DelegateCommand(this.update);
            SetPasswordCommand = new DelegateCommand(this.SetPassword);
            SearchAction = new Action<string>(this.Search);
        }

        public void Query()
        {
            String version = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
            try
            {
                // Empty filter, so this query lists every active user, newest first.
                String whereSql = "";
                // Oracle SQL: (+) marks outer joins so users without roles still appear with a
                // null role list, wm_concat joins each user's role names, status=1 keeps active
                // users, and the outer rownum<=5000 keeps the first 5000 rows after ordering by
                // create_date.
                String sql = String.Format(@"
                             select * from
                              (                                
                                 select    s.         id,
                                           s.         name,
                                           s.         account,
                                           o.         name as organizationname,
                                           t.         role_name as rolename,
                                           s.kind,
                                           s.status,
                                           s.gender,
                                           s.birthday,
                                           s.phone,
                                           s.email,
                                           s.qq,
                                           s.wechat,
                                           s.skype,
                                           s.msn
                                      from t_user s
                                      left join (select u.id, wmsys.wm_concat(r.name) role_name
                                                   from t_user u, t_user_role ur, t_role r
                                                  where u.id = ur.user_id(+)
                                                    and ur.role_id = r.id(+)
                                                    group by u.id) t
                                        on s.id = t.id
                                      left join t_organization o
                                        on o. id = s.organization_id
                                     where 1 = 1 and s.status=1 {0} order by s.create_date desc) where rownum<=5000", whereSql);

                if (!string.IsNullOrEmpty(sql))
                {
                    var bw = new BackgroundWorker();
                    // If the query throws, the message is shown and e.Result stays null, so the
                    // completed handler leaves DataTable null and the grid empty.
                    bw.DoWork += (sender, e) => { try {this.DataTable = null; this.IsLoading = true; var dt = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse); e.Result = dt; } catch (Exception ex) { MessageBox.Show(ex.Message); } };
                    // RunWorkerCompleted runs on the thread that started the worker, here the UI
                    // thread, so the new table is assigned there.
                    bw.RunWorkerCompleted += (sender, e) => { this.DataTable = e.Result as DataTable; this.IsLoading = false; };
                    bw.RunWorkerAsync();
                }

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        public void Add()
        {
            try
            {
                // The dialog's view model gets Id 0 before it opens, and the list reloads only if
                // the dialog closes with DialogResult true.
                UserManagementAddWindow win = new UserManagementAddWindow();
                UserManagementAddViewModel viewModel = win.DataContext as UserManagementAddViewModel;
                viewModel.Id = 0;
                bool? dialogResult = win.ShowDialog();
                if (dialogResult == true)
                {
                    this.Query();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        public void Search(string str)
        {
            try
            {
                String whereSql = "";

                // Single quotes are doubled so the text stays inside the SQL string literal;
                // O'Neil becomes O''Neil. A null search text yields '%%', which matches every
                // non-null name or account.
                string safeStr = str?.Replace("'", "''");

                whereSql += string.Format(@" and (s. name  like '%{0}%'   
                 or s. account  like '%{0}%') "
                 , safeStr, safeStr);


                String sql = String.Format(@"
                             select * from
                              (                                
                                 select
                                  s. id,
                                  s. name,
                                  s. account,
                                  o. name as organizationname,
                                  t. role_name as rolename,
                                  s.kind,
                                  s.status,
                                  s.gender,
                                  s.birthday,
                                  s.phone,
                                  s.email,
                                  s.qq,
                                  s.wechat,
                                  s.skype,
                                  s.msn
                                   from t_user s
                                      left join (select u.id, wmsys.wm_concat(r.name) role_name
                                                   from t_user u, t_user_role ur, t_role r
                                                  where u.id = ur.user_id(+)
                                                    and ur.role_id = r.id(+)
                                                    group by u.id) t
                                        on s.id = t.id
                                left join t_organization o on o. id = s.organization_id 
                                where 1 = 1 and s.status=1 {0} order by s.create_date desc 
                                            ) where rownum<=5000", whereSql);



                if (!string.IsNullOrEmpty(sql))
                {
                    // Clears the current rows right away so old results disappear while the new
                    // query runs; the table object itself is replaced on completion.
                    this.DataTable?.Clear();
                    var bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) => { try { this.IsLoading = true; var dt = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse, true); e.Result = dt; } catch (Exception ex) { MessageBox.Show(ex.Message); } };
                    bw.RunWorkerCompleted += (sender, e) => { this.DataTable = e.Result as DataTable; this.IsLoading = false; };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }


        public void update()
        {
            Nullable<int> id = null;
            if (Row != null)
            {
                id = Converter.Convert<Nullable<int>>(Row["ID"]);

                // The edit dialog receives the row's id, and the list reloads only if it closes
                // with DialogResult true.
                UserManagementEditWindow win = new UserManagementEditWindow();
                UserManagementEditViewModel viewModel = win.DataContext as UserManagementEditViewModel;
                viewModel.Id = id;
                bool? dialogResult = win.ShowDialog();
                if (dialogResult == true)
                {
                    this.Query();
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        public void SetPassword()
        {
            Nullable<int> id = null;
            if (Row != null)
            {
                id = Converter.Convert<Nullable<int>>(Row["ID"]);

                // The ? is a positional parameter filled from the object array passed with the
                // query.
                string sSql = " select s.id, s.account, s.name from t_user s where s.id=?";

                // The result is kept in Data; if it is null, the dialog opens without a record and
                // its update does nothing.
                Data = DataRequest.QueryDictionary(sSql, new object[] { id }, true);

                UserSettingPpasswordWindow win = new UserSettingPpasswordWindow();

                if (Data != null)
                {
                    // The password view model's Query later reads ID, ACCOUNT and NAME from this
                    // dictionary, which match the upper-case names Oracle gives to unquoted
                    // columns.
                    UserSettingPpasswordViewModel viewModel = win.DataContext as UserSettingPpasswordViewModel;
                    viewModel.Data = Data;
                }

                bool? dialogResult = win.ShowDialog();
                if (dialogResult == true)
                {
                    this.Query();
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        public void Delete()
        {
            try
            {
                // Collects the ID of every row whose IsSelected text parses as true; if no query
                // has completed, DataTable is null and this throws into the outer catch.
                List<string> ids = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();

                if (ids.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected","Lang.User"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        // Builds a JSON array with one object per id; for example, IDs 3 and 7
                        // become [{"id":3},{"id":7}].
                        List<object> data = new List<object>();

                        foreach (string id in ids)
                        {
                            Dictionary<string, long> map = new Dictionary<string, long>();
                            map.Add("id", long.Parse(id.ToString()));
                            data.Add(map);
                        }

                        try
                        {
                            string postJson = JsonConvert.SerializeObject(data);

                            // Only the exact status string "success" counts as done; the list then
                            // reloads.
                            Result<Nullable<int>> ret = DataRequest.Post<Nullable<int>>("/user/delete", postJson, 300000);
                            if (ret.Status == "success")
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                                this.Query();
                            }
                            else
                            {
                                // The server message goes through EH.Parse so that known error
                                // codes show as localized text.
                                MessageBox.Show(Language.Get("Lang.DeleteFailed")+" " + EH.Parse(ret.Message));
                            }
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(e.Message);
                            return;
                        }
                    }
                }
                else
                {
                    // No row has IsSelected true, so nothing is sent.
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The view binds button visibility to these flags; all of them start as Collapsed.
        /// </summary>
        public MenuPermition Permition
        {
            get { return _permition; }
            set
            {
                _permition = value;
                this.RaisePropertyChanged("Permition");
            }
        }

        /// <summary>
        /// Each granted permission code makes one button visible; MenuInit only sets flags to
        /// Visible and runs once, from the constructor.
        /// </summary>
        private void MenuInit()
        {
            if (UserPermition.HasPermition("UserManagementAdd"))
            {
                this.Permition.AddVisible = Visibility.Visible;
            }
            if (UserPermition.HasPermition("UserManagementDelete"))
            {
                this.Permition.DelVisible = Visibility.Visible;
            }
            if (UserPermition.HasPermition("UserManagementUpdate"))
            {
                this.Permition.ModVisible = Visibility.Visible;
            }
            if (UserPermition.HasPermition("UserManagementUpdatePassword"))
            {
                this.Permition.SetPasswordVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// Holds one visibility flag each for the add, delete, edit and set-password buttons, each
        /// raising change notification; every flag stays Collapsed until MenuInit grants it.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            private Visibility _setPasswordVisible = Visibility.Collapsed;
            public Visibility SetPasswordVisible
            {
                get { return _setPasswordVisible; }
                set
                {
                    _setPasswordVisible = value;
                    this.RaisePropertyChanged("SetPasswordVisible");
                }
            }
            private Visibility _addVisibleVisibility = Visibility.Collapsed;
            public Visibility AddVisible
            {
                get { return _addVisibleVisibility; }
                set
                {
                    _addVisibleVisibility = value;
                    this.RaisePropertyChanged("AddVisible");
                }
            }
            private Visibility _modVisibleVisibility = Visibility.Collapsed;
            public Visibility ModVisible
            {
                get { return _modVisibleVisibility; }
                set
                {
                    _modVisibleVisibility = value;
                    this.RaisePropertyChanged("ModVisible");
                }
            }
            private Visibility _delVisibleVisibility = Visibility.Collapsed;
            public Visibility DelVisible
            {
                get { return _delVisibleVisibility; }
                set
                {
                    _delVisibleVisibility = value;
                    this.RaisePropertyChanged("DelVisible");
                }
            }
        }

    }
}
