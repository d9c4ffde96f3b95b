/*
 * Lists client discount rows for a management screen and launches per-row actions. Query builds an
 * optional filter from the client name, the manager text and, for holders of the Q_Client
 * permission, the Name stored in the application properties. It runs the capped query on a
 * BackgroundWorker, sets IsLoading around the run and replaces DataTable when the worker
 * completes. IsSelectAll writes every row's IsSelected column, which Delete reads to collect the
 * IDs it posts to /client/discount/delete before querying again. AccountBalance opens a balance
 * dialog for the selected row and requeries when that dialog is confirmed, and the constructor
 * runs the first query immediately.
 */
using Common;
using Common.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Views.CustomerManage;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows;
using System.Diagnostics;
using System.Linq;
using WELRINO.Base.Views.WIN;



namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class CustomerDiscountManagementViewModel : NotificationObject
    {
        private bool _isDisplayM;

        private string _clientDiscountAuth;
        /// <summary>
        /// Starts false; a null value is stored by IsSelectAll without touching any row.
        /// </summary>
        private bool? _IsSelectAll = false;
        private bool _isArrears;
        private int? _clientId;
        private string _clientName;
        private string _managerMent;
        /// <summary>
        /// 结算人名
        /// </summary>
        private string _settlerName;
        private bool _isLoading;
        /// <summary>
        /// 数据集
        /// </summary>
        private DataTable _dataTable;
        private DataRowView _row;

        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }

        /// <summary>
        /// 添加命令
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }

        /// <summary>
        /// 删除命令
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        /// 修改命令
        /// </summary>
        public DelegateCommand UpdateCommand { get; private set; }
        /// <summary>
        /// 查询客户命令
        /// </summary>
        public DelegateCommand ClientCommand { get; private set; }

        public DelegateCommand AccountBalanceCommand { get; private set; }




        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set
            {
                _isDisplayM = value;
                RaisePropertyChanged("IsDisplayM");
            }
        }

        public string ClientDiscountAuth
        {
            get { return _clientDiscountAuth; }
            set
            {
                _clientDiscountAuth = value;
                RaisePropertyChanged("ClientDiscountAuth");
            }
        }


        public bool IsArrears
        {
            get { return _isArrears; }
            set
            {
                _isArrears = value;
                RaisePropertyChanged("IsArrears");
            }
        }


        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }

        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        /// <summary>
        /// Free text matched as a substring of c.manager_name in Query.
        /// </summary>
        public string ManagerMent
        {
            get { return _managerMent; }
            set
            {
                _managerMent = value;
                RaisePropertyChanged("ManagerMent");
            }
        }
        public string SettlerName
        {
            get { return _settlerName; }
            set
            {
                _settlerName = value;
                RaisePropertyChanged("SettlerName");
            }
        }
        /// <summary>
        /// True from the moment Query starts its worker until the worker completes.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }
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
        /// True or false is written into every row's IsSelected column; null changes no rows.
        /// Writing row values raises no notification from this setter, only the grid's own row
        /// updates.
        /// </summary>
        public bool? IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            {
                _IsSelectAll = value;
                // Nothing is written before a query has produced a table.
                if (_IsSelectAll.HasValue && DataTable != null)
                {
                    foreach (var row in DataTable.Rows)
                    {
                        ((DataRow)row)["IsSelected"] = value;
                    }
                }
                RaisePropertyChanged("IsSelectAll");
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public CustomerDiscountManagementViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            DeleteCommand = new DelegateCommand(Delete);
            AddCommand = new DelegateCommand(Add);
            UpdateCommand = new DelegateCommand(Update);
            ClientCommand = new DelegateCommand(Client);
            AccountBalanceCommand = new DelegateCommand(AccountBalance);
            // The first query starts during construction, so loading begins as soon as the view
            // model is created; with no filters set only the Q_Client permission filter and the
            // 5000-row cap limit it.
            QueryCommand.Execute();
            
        }
        /// <summary>
        /// Picking a client only fills the filter fields; the list is not reloaded until
        /// QueryCommand runs.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow clientSelectWindow = new ClientSelectWindow();
            if ((bool)clientSelectWindow.ShowDialog())
            {
                ClientId = clientSelectWindow.ClientId;
                ClientName = clientSelectWindow.ClientName;
            }
        }
        /// <summary>
        /// 账户余额 
        /// </summary>
        public void AccountBalance()
        {
            // The selected row supplies client_id, PAY_ACCOUNT and ADDRESS, which come from
            // c.address and p.pay_account in this screen's query.
            int? clientId = null;
            if (Row != null)
            {
                clientId = Converter.Convert<int?>(Row["client_id"]);
                AccountBalanceWindow win = new AccountBalanceWindow();
                (win.DataContext as AccountBalanceViewModel).ClientId = clientId;
                (win.DataContext as AccountBalanceViewModel).PaymentAccount = Converter.Convert<string>(Row["PAY_ACCOUNT"]);
                (win.DataContext as AccountBalanceViewModel).ClientAddress = Converter.Convert<string>(Row["ADDRESS"]);
                // Only a confirmed balance dialog triggers a reload.
                if ((bool)win.ShowDialog())
                {
                    Query();
                }
            }
            else
            {
                // Reached when no row is selected; nothing is opened.
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }


        /// <summary>
        /// 查询
        /// </summary>
        public void Query()
        {
            string version = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
            // A cleared name also clears ClientId, so the client filter depends on the name alone.
            if (string.IsNullOrEmpty(ClientName))
                ClientId = null;
            try
            {
                var sql_extra = "";
                List<object> parameters = new List<object>();
                // After the previous step ClientId is non-null only when ClientName is non-empty,
                // so this adds the filter exactly when a name is present; the name is matched as a
                // substring and the id itself is never sent.
                if (ClientId != null || !string.IsNullOrEmpty(ClientName))
                {
                    // Each fragment starts with and, to follow where 1 = 1, and holds one ? whose
                    // value is appended to parameters in the same order as the fragment, keeping
                    // placeholders and values aligned.
                    sql_extra += string.Format($"and c.name  like '%'||?||'%'");
                    parameters.Add(ClientName);
                }
                if (!string.IsNullOrEmpty(ManagerMent))
                {
                    sql_extra += string.Format($"and c.manager_name like'%'||?||'%'");
                    parameters.Add(ManagerMent);
                }
                // This condition is added on top of any ManagerMent filter, so with both set a row
                // must match the text and equal the stored Name.
                if (UserPermition.HasPermition("Q_Client"))
                {
                    sql_extra += string.Format($"and c.manager_name=? ");
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                }
                // The inner query sorts newest first by create_date and the outer rownum test
                // keeps at most 5000 of those; {0} receives the filter fragments, and discounts
                // are returned as percentages, 0.85 as 85.
                string sql = string.Format(@" select *
                                          from (select t.id,
                                                       t.client_id,
                                                       t.express_model_id,
                                                       t.discount0 * 100 as discount0,
                                                       t.discount1 * 100 as discount1,
                                                       t.discount2 * 100 as discount2,
                                                       t.create_user,
                                                       t.create_date,
                                                       t.modify_user,
                                                       t.modify_date,
                                                       t.status,
                                                       t.memo,
                                                       m.name express_model_name,
                                                       c.name client_name,
                                                       c.manager_name,
                                                       c.address,
                                                       p.pay_account
                                                  from t_client_discount t
                                                  left join t_express_model m
                                                    on t.express_model_id = m.id
                                                  left join t_client c
                                                 inner join t_client_payment p
                                                    on c.id = p.client_id
        
                                                 on t.client_id = c.id
                                                 where 1 = 1{0} order by t.create_date desc)
                                      where rownum <= 5000", sql_extra);



                if (!string.IsNullOrEmpty(sql))
                {
                    // Clearing first empties the grid while the worker runs.
                    DataTable?.Clear();
                    IsLoading = true;
                    BackgroundWorker bgWorker = new BackgroundWorker();
                    // DoWork runs on a worker thread, so the query does not block the UI thread;
                    // sql and parameters are captured by the closure.
                    bgWorker.DoWork += (object sender, DoWorkEventArgs e) => {
                        try
                        {
                            DataTable result = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            // If the query throws, e.Result stays null and the completed handler
                            // sets DataTable to null.
                            e.Result = result;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            return;
                        }
                    };
                    // RunWorkerCompleted is raised through the synchronization context of the
                    // starting thread, which in WPF is the UI thread, so the bound properties are
                    // set there.
                    bgWorker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) => {
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    bgWorker.RunWorkerAsync();

                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
        }
        /// <summary>
        /// 添加
        /// </summary>
        public void Add()
        {
         
        }

        /// <summary>
        /// 修改
        /// </summary>
        public void Update()
        {
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.PleaseCheckTheSata"));
                return;
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            // IDs of rows whose IsSelected text parses as true, in either letter case; with no
            // table the list is empty and the no-selection message is shown.
            List<string> arr = DataTable?
                .AsEnumerable()
                .Where(i => bool.Parse(i["IsSelected"].ToString()))
                .Select(i => i["ID"].ToString()).ToList<string>() ?? new List<string>();

            // 删除选中数据
            if (arr.Count > 0)
            {
                // Nothing is sent unless the user answers OK.
                if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.Discount"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {

                    try
                    {
                        // The IDs are sent as strings under deleteArray.
                        var data = new
                        {
                            deleteArray = arr
                        };
                        string body = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                        Result<int?> result = DataRequest.Post<int?>("/client/discount/delete", body, 300000);
                        if (result.Status == "success")
                        {

                            Toast.Show(Language.Get("Lang.DeleteSuccess"));
                            // Requerying reloads with the current filters, so the deleted rows
                            // leave the grid.
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Request exceptions are shown and the list is left as it was.
                        MessageBox.Show(ex.Message);
                        return;
                    }

                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

    }
}
