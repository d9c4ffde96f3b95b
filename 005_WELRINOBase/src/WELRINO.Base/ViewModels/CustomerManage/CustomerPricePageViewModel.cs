/*
 * Lists client price assignments from T_CLIENT_PRICE, joined to express model, client and price
 * names, filtered by client name and manager name. Loaded sets the SQL template and calls Query.
 * Query appends filter clauses with positional parameters, caps the result at 5000 rows, and runs
 * the query on a BackgroundWorker that sets DataList and clears IsLoading when it finishes. Menu
 * handles "Add" and "Mod" by opening CustomerPriceDetailWindow as a dialog and reloading when it
 * returns true. It handles "Del" by posting the checked ids to "/client/price/delete" after
 * confirmation. BaseSql is set only in Loaded, so Query needs Loaded to have run first.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.CustomerManage;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    class CustomerPricePageViewModel : NotificationObject
    {
        /// <summary>
        /// Format template where {0} takes the filter clauses and {1} takes the row limit. It stays
        /// null until Loaded runs.
        /// </summary>
        private string BaseSql;
        public CustomerPricePageViewModel()
        {
            ClientCommand = new DelegateCommand(Client);
            // Loaded Event Command
            LoadedCommand = new DelegateCommand(Loaded);
            // UnLoaded Event Command            
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            // Refresh 按钮
            RefreshCommand = new DelegateCommand(Refresh);
            // DataList双击
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            //PL中查询回调方法的初始化
            SearchAction = Search;
            //菜单
            MenuCommand = new DelegateCommand<string>(Menu);
            //查询
            QueryCommand = new DelegateCommand(Query);

        }
        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand ClientCommand { get; set; }

        public DelegateCommand UnLoadedCommand { get; set; }
        // 查询命令
        public DelegateCommand RefreshCommand { get; set; }
        // DataList双击事件命令
        public DelegateCommand RowDoubleClickCommand { get; set; }
        // 接收查询命令传回的参数
        public System.Action<string> SearchAction { get; set; }

        public DelegateCommand<string> MenuCommand { get; set; }
        public DelegateCommand QueryCommand { get; set; }


        /// <summary>
        /// All three menu flags start Visible, and MenuInit, being empty, never changes them.
        /// </summary>
        private MenuPermition _permition = new MenuPermition();

        public MenuPermition Permition
        {
            get
            {
                return _permition;
            }
            set
            {
                _permition = value;
                RaisePropertyChanged("Permition");
            }
        }

        /// <summary>
        /// Filter text for the client name. It is typed in or set by Client, and Query reads it.
        /// </summary>
        string _ClientName;
        public string ClientName
        {
            get
            {
                return _ClientName;
            }
            set
            {
                _ClientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        /// <summary>
        /// Filter text for the manager name, matched as a substring by Query.
        /// </summary>
        string _ManagerMent;
        public string ManagerMent
        {
            get
            {
                return _ManagerMent;
            }
            set
            {
                _ManagerMent = value;
                RaisePropertyChanged("ManagerMent");
            }
        }

        #region 数据绑定
        // DataList属性
        private DataTable _dataList;
        public DataTable DataList
        {
            get
            {
                return _dataList;
            }
            set
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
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

        /// <summary>
        /// DataList选择中行号
        /// </summary>
        private int? _selectedIndex;
        public int? SelectedIndex
        {
            get
            {
                return _selectedIndex;

            }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }

        //loading
        private bool? _isLoading = false;
        /// <summary>
        /// True from the start of a background query until its completion handler runs.
        /// </summary>
        public bool? IsLoading
        {
            get
            {
                return _isLoading;

            }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 打开客户选择界面
        /// </summary>
        public void Client()
        {
            // Only fills the ClientName filter and does not run Query itself.
            var clientWin = new ClientSelectWindow();
            if (clientWin.ShowDialog() == true)
            {
                ClientName = clientWin.ClientName;
            }
        }

        private void Menu(string aOperType)
        {
            // The operation name is compared case-sensitively with "Add", "Mod" and "Del", and any
            // other string does nothing.
            if (aOperType.Equals("Add"))
            {

                try
                {
                    var detailWindow = new CustomerPriceDetailWindow();
                    detailWindow.ShowDialog();

                    // The detail window returns true only after its Save got a "success" response,
                    // so the list reloads only then.
                    if (detailWindow.DialogResult == true)
                    {
                        Query();
                    }
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }

            }
            if (aOperType.Equals("Mod"))
            {
                // Mod needs exactly one checked row. A null DataList (no query result yet), no
                // checked row or several checked rows all show the same message.
                var selectedIds = this.DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();

                if (selectedIds == null || selectedIds.Count != 1)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }

                try
                {
                    // Only the row's client id and name are handed to the detail view model. Its
                    // Query loads rows by ClientId, so the edit covers all of that client's
                    // entries, not only this row.
                    var selectedRow = this.DataList.AsEnumerable().First(i => bool.Parse(i["IsSelected"].ToString()));
                    var detailWindow = new CustomerPriceDetailWindow();
                    (detailWindow.DataContext as CustomerPriceDetailWindowViewModel).ClientId = Converter.Convert<int?>(selectedRow["CLIENT_ID"]);
                    (detailWindow.DataContext as CustomerPriceDetailWindowViewModel).ClientName = Converter.Convert<string>(selectedRow["CLIENT_NAME"]);
                    detailWindow.ShowDialog();

                    if (detailWindow.DialogResult == true)
                    {
                        Query(); //刷新生效
                    }
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }

            }

            if (aOperType.Equals("Del"))
            {
                var selectedIds = this.DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();

                // Del accepts one or more checked rows.
                if (selectedIds == null || selectedIds.Count <= 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                // Any answer other than OK aborts before a request is sent.
                if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.CustomerSpecialPrice"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                {
                    return;
                }
                try
                {

                    // The ids were read with ToString, so the body looks like
                    // {"delList":["15","16"]}.
                    var data = JsonConvert.SerializeObject(new { delList = selectedIds });

                    // On success the list is reloaded to drop the deleted rows. On failure the
                    // server message is appended to the localized text.
                    var result = DataRequest.Post<int?>("/client/price/delete", data);
                    if(result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.DeleteSuccess"));
                        Query();
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                    }
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }

            }
        }

        private void Loaded()
        {
            MenuInit();

            // "where 1 = 1" lets every clause that Query puts into {0} begin with "and".
            BaseSql = @"select t.id,
       t.client_id,
       c.name client_name,
       t.express_model_id,
       m.name emname,
       t.price_id,
       p.name  price_name,
       t.create_user,
       t.create_date,
       t.modify_user,
       t.modify_date,
       c.manager_name,
       t.status,
       t.memo
  from T_CLIENT_PRICE t 
  left join t_express_model m 
    on t.express_model_id = m.id 
  left join t_client c 
    on t.client_id = c.id
    left join t_price p 
    on t.price_id = p.id
 where 1 = 1
 {0} {1}";

            Query();
        }

        /// <summary>
        /// 菜单初始化
        /// </summary>
        private void MenuInit()
        {
        }
        /// <summary>
        /// 页面被卸载
        /// </summary>

        private void UnLoaded()
        {
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {
            Query();
        }


        /// <summary>
        /// 供查询按钮调用
        /// </summary>
        public void Search(string str)
        {

        }


        /// <summary>
        /// datalist双击
        /// </summary>
        private void RowDoubleClick()
        {
            this.Menu("Mod");
        }

        /// <summary>
        /// 请求数据
        /// </summary>
        private void Query()
        {
            var sysVer = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
            try
            {
                var sqlBld = string.Empty;
                
                var parameters = new System.Collections.Generic.List<object>();

                // Each filter appends its clause and adds its value in the same order, because the
                // ? placeholders are bound by position. For example, ClientName "abc" and
                // ManagerMent "xyz" give two like clauses and parameters ["abc","xyz"], and the ||
                // concatenation wraps each value in % so it matches as a substring.
                if (!string.IsNullOrEmpty(ClientName))
                {
                    sqlBld += string.Format("and c.name  like '%'||?||'%'");
                    parameters.Add(ClientName);
                }
                if (!string.IsNullOrEmpty(ManagerMent))
                {
                    sqlBld += string.Format("and c.manager_name like'%'||?||'%'");
                    parameters.Add(ManagerMent);
                }

                // Users with the Q_Client permission see only rows whose manager_name equals the
                // Name stored in Application.Current.Properties, which adds one more positional
                // parameter after the filters.
                if (UserPermition.HasPermition("Q_Client"))
                {
                    sqlBld += string.Format("and c.manager_name=? ");
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                }

                //查询
                var sql = string.Format(BaseSql, sqlBld, " and rownum <= 5000");

                if (!String.IsNullOrEmpty(sql))
                {

                    BackgroundWorker bgWorker = new BackgroundWorker();
                    // DoWork runs off the UI thread, so an error is shown by invoking MessageBox
                    // on the dispatcher. e.Result then stays null, and DataList becomes null on
                    // completion.
                    bgWorker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            DataTable dataSource = DataRequest.Query(sql, parameters: parameters.ToArray(), addCheckBox: DataColumnUtils.IsSelectedDefaultFalse, loading: true);
                            e.Result = dataSource;
                        }
                        catch (Exception ex)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(ex.Message)));
                        }
                    };

                    // A BackgroundWorker started from the UI thread raises RunWorkerCompleted on
                    // that thread, so DataList and IsLoading can be set here directly.
                    bgWorker.RunWorkerCompleted += (sender, e) =>
                    {
                        DataList = (DataTable)e.Result;
                        IsLoading = false;
                    };

                    // Old rows are cleared and IsLoading is set before the worker starts, so the
                    // grid empties and shows loading while it waits.
                    DataList?.Clear();
                    IsLoading = true;
                    bgWorker.RunWorkerAsync();

                }
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion

        //菜单是否可见
        public class MenuPermition : NotificationObject
        {

            /// <summary>
            /// Each visibility starts Visible, and a change raises its own property name for bound
            /// menu items.
            /// </summary>
            private Visibility _addVisibleVisibility = Visibility.Visible;
            public Visibility AddVisible
            {
                get { return _addVisibleVisibility; }
                set
                {
                    _addVisibleVisibility = value;
                    RaisePropertyChanged("AddVisible");
                }
            }

            private Visibility _modVisibleVisibility = Visibility.Visible;
            public Visibility ModVisible
            {
                get { return _modVisibleVisibility; }
                set
                {
                    _modVisibleVisibility = value;
                    RaisePropertyChanged("ModVisible");
                }
            }
            private Visibility _delVisibleVisibility = Visibility.Visible;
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
    }
}
