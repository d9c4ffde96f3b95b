/*
 * Backs the organization list screen. The constructor first shows or hides the add, delete and
 * update buttons through the nested `MenuPermition` holder, based on the current user's permission
 * checks. It then wires the three commands and starts a query. `Query` loads organizations on a
 * `BackgroundWorker`, sets `IsLoading` true for the duration of the load, and replaces `DataTable`
 * when the worker completes. `Add` and `Update` open an `OrganizationInputWindow` dialog and
 * re-query only when it returns true; `Update` also hands the focused row's ID to the dialog's
 * view model. `Delete` collects the checked rows, asks for confirmation, posts their ids as JSON,
 * and re-queries on success.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.CF;

namespace WELRINO.Base.ViewModels.CF
{
    public class OrganizationListViewModel : NotificationObject
    {
        /// <summary>
        /// Three-state select-all flag that starts at false. Assigning null stores the value
        /// without touching any row.
        /// </summary>
        private bool? _IsSelectAll = false;

        public DelegateCommand AddCommand { get; private set; }

        public DelegateCommand DeleteCommand { get; private set; }

        public DelegateCommand UpdateCommand { get; private set; }

        /// <summary>
        /// Set true inside the worker just before the database call and false in the completion
        /// handler, so a binding can show a busy state while rows load.
        /// </summary>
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

        private DataTable _dataTable;
        /// <summary>
        /// Holds the latest query result, or null while a load runs or after a failed load.
        /// `IsSelectAll` writes an `IsSelected` column on these rows and `Delete` reads it.
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        private DataRowView _row;
        /// <summary>
        /// The focused grid row, used only by `Update` to choose the record to edit. It is
        /// independent of the checkbox selection that `Delete` uses.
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
        /// Assigning true or false writes that value into every row's `IsSelected` cell. Null, or a
        /// null `DataTable` during a load, only updates the flag and raises the notification.
        /// </summary>
        public bool? IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            {
                _IsSelectAll = value;
                if (_IsSelectAll.HasValue && DataTable != null)
                {
                    foreach (DataRow row in DataTable.Rows)
                    {
                        row["IsSelected"] = value;
                    }
                }
                RaisePropertyChanged("IsSelectAll");
            }
        }

        /// <summary>
        /// Starts with all three buttons collapsed; `MenuInit` switches on the ones the user may
        /// use.
        /// </summary>
        private MenuPermition _permition = new MenuPermition();
        public MenuPermition Permition
        {
            get { return _permition; }
            set
            {
                _permition = value;
                RaisePropertyChanged("Permition");
            }
        }

        /// <summary>
        /// 菜单权限
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            /// <summary>
            /// Each visibility starts as `Collapsed`, so a button stays hidden unless its
            /// permission check in `MenuInit` passes.
            /// </summary>
            private Visibility _addVisibleVisibility = Visibility.Collapsed;
            public Visibility AddVisible
            {
                get { return _addVisibleVisibility; }
                set
                {
                    _addVisibleVisibility = value;
                    RaisePropertyChanged("AddVisible");
                }
            }

            private Visibility _modVisibleVisibility = Visibility.Collapsed;
            public Visibility ModVisible
            {
                get { return _modVisibleVisibility; }
                set
                {
                    _modVisibleVisibility = value;
                    RaisePropertyChanged("ModVisible");
                }
            }

            private Visibility _delVisibleVisibility = Visibility.Collapsed;
            public Visibility DelVisible
            {
                get { return _delVisibleVisibility; }
                set
                {
                    _delVisibleVisibility = value;
                    RaisePropertyChanged("DelVisible");
                }
            }

        }

        /// <summary>
        /// Permissions are applied before anything else. `Query` only starts the background load,
        /// so the constructor returns before any rows arrive.
        /// </summary>
        public OrganizationListViewModel()
        {

            MenuInit();//菜单初始化

            AddCommand = new DelegateCommand(Add);
            DeleteCommand = new DelegateCommand(Delete);
            UpdateCommand = new DelegateCommand(Update);
            Query();
        }

        public void Query()
        {
            try
            {
                // Reads at most 5000 organization rows, ordered by `create_date` with the newest
                // first.
                var sql = $@"
                                select
	                                o.id,
	                                o.name,
	                                o.alias,
	                                o.type,
	                                o.address,
	                                o.contact,
	                                o.phone,
                                    o.status,
	                                o.memo
                                from
	                                t_organization o   
                                   where rownum <= 5000
                                   order by o.create_date desc                       
                            ";
                if (!String.IsNullOrEmpty(sql))
                {
                    // `DoWork` runs on a pool thread. `RunWorkerCompleted` is raised through the
                    // synchronization context that was current when `RunWorkerAsync` was called.
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // Clearing the table first blanks the grid while the new query runs.
                            DataTable = null;
                            IsLoading = true;
                            var dataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                            // The table travels to the completion handler through `e.Result`. If
                            // the query throws, the message is shown and `Result` stays null, so
                            // the handler sets `DataTable` to null.
                            e.Result = dataTable;
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    };
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable = (DataTable)e.Result;
                        // Reset after every load, successful or not, because the completion
                        // handler always runs.
                        IsLoading = false;
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // This outer catch only covers creating and starting the worker; errors during the
                // query itself are caught inside `DoWork`.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 新增机构管理
        /// </summary>
        public void Add()
        {
            try
            {
                OrganizationInputWindow win = new OrganizationInputWindow();
                // `ShowDialog` blocks until the window closes and returns a nullable bool. Only an
                // explicit true triggers a reload, so cancelling leaves the list as it is.
                var result = win.ShowDialog();
                if (result == true)
                {
                    Query();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 修改机构管理
        /// </summary>
        public void Update()
        {
            int? id = null;
            if (Row != null)
            {
                // Reads the `ID` column of the focused row and turns it into a nullable int with
                // the `Convert` extension.
                id = Row["ID"].Convert<int?>();
                try
                {
                    // The id is assigned to the dialog's view model, reached through its
                    // `DataContext`, before `ShowDialog`. That way it is already set when the
                    // dialog opens.
                    OrganizationInputWindow win = new OrganizationInputWindow();
                    (win.DataContext as OrganizationInputViewModel).Id = id;
                    var result = win.ShowDialog();
                    if (result == true)
                    {
                        Query();
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
            else
            {
                // With no focused row, a prompt is shown instead of the dialog.
                System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }

        }


        /// <summary>
        /// 删除机构管理
        /// </summary>
        public void Delete()
        {
            try
            {
                // Collects the ID text of every row whose `IsSelected` value parses as true.
                // Example: rows with IDs 7, 8, 9 checked true, false, true give ["7","9"].
                var ids = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (ids.Count > 0)
                {
                    if (System.Windows.MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Organization"),
                        Language.Get("Lang.Title.Hint"),
                        MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        // Each id becomes its own one-entry dictionary, so the posted body is an
                        // array such as `[{"id":7},{"id":9}]`.
                        List<Object> deleteParams = new List<object>();
                        foreach (var id in ids)
                        {
                            Dictionary<string, long> parm = new Dictionary<string, long>();

                            parm.Add("id", long.Parse(id));
                            deleteParams.Add(parm);
                        }
                        try
                        {
                            var strPostData = Newtonsoft.Json.JsonConvert.SerializeObject(deleteParams);
                            // Only a `Status` of exactly "success" counts as deleted. Any other
                            // status shows the failure text followed by the result's `Message`
                            // passed through `EH.Parse`.
                            var result = DataRequest.Post<int?>("/organization/delete", strPostData, 300 * 1000);
                            if (result.Status == "success")
                            {
                                System.Windows.MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                                // Reloading after a successful delete drops the removed rows and
                                // starts every row unchecked again.
                                Query();
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + EH.Parse(result.Message));
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                            return;
                        }
                    }
                }
                else
                {
                    // Shown when no row is checked; nothing is posted.
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }

        }

       

        /// <summary>
        /// 菜单初始化
        /// </summary>
        private void MenuInit()
        {

            // The three permission keys are checked independently, so a user can end up with any
            // combination of the buttons.
            if (Common.UserPermition.HasPermition("OrganizationManagementAdd"))//新增
            {
                Permition.AddVisible = Visibility.Visible;

            }
            if (Common.UserPermition.HasPermition("OrganizationManagementDelete"))//删除
            {
                Permition.DelVisible = Visibility.Visible;
            }
            if (Common.UserPermition.HasPermition("OrganizationManagementUpdate"))//修改
            {
                Permition.ModVisible = Visibility.Visible;
            }

        }

    }
}
