/*
 * Backs a WPF dialog that adds or edits one replenishment charge and sends it to the server as
 * JSON. When the view loads, DataInit fills the type list from t_charge and, if Row was set,
 * copies that record into the bindable properties. The client can come from three places: a
 * database lookup run by the WaybillNum setter, the lost-focus command, or the client selection
 * dialog. Save checks the fields, serializes them and posts to the add or update endpoint chosen
 * by OperType, then sets the window's DialogResult. OperType and Row must be assigned before
 * Loaded fires and before any command runs.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels
{
    /// <summary>
    /// View model for the replenishment add/edit window; every bindable property raises change
    /// notification under its own name.
    /// </summary>
    class ReplenishmentAddOfWelrinoWindowViewModel : NotificationObject
    {
        /// <summary>
        /// Charge types offered in the type list; replaced by a new list each time DataInit gets a
        /// non-null result.
        /// </summary>
        private List<string> _repayType;
        public DelegateCommand<string> WaybillNumLostFocusCommand { get; set; }
        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand ClientCommand { get; set; }
        public DelegateCommand<Window> SaveCommand { get; set; }
        public DelegateCommand<Window> CancelCommand { get; set; }
        public DelegateCommand<string> MenuCommand { get; set; }

        /// <summary>
        /// Compared with "Add" and "Mod". Any other value lets Save validate the fields but post
        /// nothing, so the dialog stays open.
        /// </summary>
        public string OperType { get; set; }

        public List<string> RepayType
        {
            get => _repayType;
            set
            {
                _repayType = value;
                RaisePropertyChanged("RepayType");
            }
        }

        private DataTable _clientData;
        public DataTable ClientData
        {
            get => _clientData;
            set
            {
                _clientData = value;
                RaisePropertyChanged("ClientData");
            }
        }

        /// <summary>
        /// Visibility of the OK and Cancel buttons, with change notification so bound buttons
        /// update when a value is set.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            private Visibility _okVisibility;
            private Visibility _cancelVisibility;

            public Visibility OkVisibility
            {
                get => _okVisibility;
                set
                {
                    _okVisibility = value;
                    RaisePropertyChanged("OkVisibility");
                }
            }

            public Visibility CancelVisibility
            {
                get => _cancelVisibility;
                set
                {
                    _cancelVisibility = value;
                    RaisePropertyChanged("CancelVisibility");
                }
            }

        }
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
        /// Null for a new record; filled from Row when editing, and sent as "Id" in the JSON body.
        /// </summary>
        private int? _Id;
        public int? Id
        {
            get => _Id;
            set
            {
                _Id = value;
                RaisePropertyChanged("Id");
            }
        }

        private int? _ClientId;
        public int? ClientId
        {
            get => _ClientId;
            set
            {
                _ClientId = value;
                RaisePropertyChanged("ClientId");
            }
        }

        private string _ClientName;
        public string ClientName
        {
            get => _ClientName;
            set
            {
                _ClientName = value;
                RaisePropertyChanged("ClientName");
            }
        }

        private string _WaybillNum;
        public string WaybillNum
        {
            get => _WaybillNum;
            set
            {
                // Every non-empty assignment runs a query. Single quotes are doubled, so O'1 goes
                // into the literal as O''1. The subquery keeps clients whose feature is null as
                // well as those not equal to 'test' in any case, because a plain != on a null
                // feature would drop them. If the lookup returns null, ClientName and ClientId
                // keep their earlier values.
                _WaybillNum = value;
                if (!string.IsNullOrEmpty(_WaybillNum))
                {
                    string sql =
                        string.Format(@"select c.name, c.id, o.waybill_num
                                                    from (select *
                                                            from t_client c
                                                           where upper(c.feature) != upper('test')
                                                              or c.feature is null) c,
                                                         t_sendout_order o
                                                   where c.id = o.client_id
                                                     and o.waybill_num = '{0}'", _WaybillNum.Replace("'", "''"));

                    var item = DataRequest.QueryDictionary(sql);
                    if (item != null)
                    {
                        ClientName = item["NAME"].Convert<string>();
                        ClientId = item["ID"].Convert<int?>();
                    }
                }
                // Raised after the lookup, so the ClientName and ClientId notifications fire
                // before this one.
                RaisePropertyChanged("WaybillNum");
            }
        }

        private double? _Amount;
        public double? Amount
        {
            get => _Amount;
            set
            {
                _Amount = value;
                RaisePropertyChanged("Amount");
            }
        }

        private string _Description;
        public string Description
        {
            get => _Description;
            set
            {
                _Description = value;
                RaisePropertyChanged("Description");
            }
        }

        private string _Type;
        public string Type
        {
            get => _Type;
            set
            {
                _Type = value;
                RaisePropertyChanged("Type");
            }
        }

        private string _ManagerName;
        public string ManagerName
        {
            get => _ManagerName;
            set
            {
                _ManagerName = value;
                RaisePropertyChanged("ManagerName");
            }
        }

        /// <summary>
        /// The record being edited; DataInit copies it only if it is set before the Loaded command
        /// runs.
        /// </summary>
        private DataRow _row;

        public DataRow Row
        {
            get => _row;
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }


        public ReplenishmentAddOfWelrinoWindowViewModel()
        {
            WaybillNumLostFocusCommand = new DelegateCommand<string>(WaybillNumLostFocus);
            LoadedCommand = new DelegateCommand(DataInit);
            ClientCommand = new DelegateCommand(Client);
            SaveCommand = new DelegateCommand<Window>(Save);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }

        /// <summary>
        /// 客户单号 失去焦点事件
        /// </summary>
        /// <param name="waybillNum"></param>
        private void WaybillNumLostFocus(string waybillNum)
        {
            // Reads the bound WaybillNum property, not the argument. A null WaybillNum becomes an
            // empty literal, so the query compares waybill_num with ''.
            string sql =
                   string.Format(@"SELECT id,name,MANAGER_NAME FROM t_client 
                           where id = (select client_id from t_sendout_order 
                           where waybill_num = '{0}')", WaybillNum?.Replace("'", "''"));

            ClientData = DataRequest.Query(sql);

            if (ClientData == null)
            {
                return;
            }

            // Each row overwrites the fields, so the last row wins; zero rows leave them
            // unchanged.
            foreach (DataRow row in ClientData.Rows)
            {
                ClientName = row["NAME"].ToString();
                ClientId = row["ID"].Convert<int?>();
                ManagerName = row["MANAGER_NAME"].ToString();
            }
        }

        /// <summary>
        /// 初始化加载数据
        /// </summary>
        private void DataInit()
        {
            // If the query returns null, RepayType keeps whatever list it held before.
            var data = DataRequest.Query("SELECT distinct(type) TYPE FROM t_charge");
            if (data != null)
            {
                RepayType = new List<string>();
                foreach (DataRow row in data.Rows)
                {
                    // Types that convert to an empty string are left out of the list.
                    if (row["TYPE"].Convert<string>() != "")
                    {
                        RepayType.Add(row["TYPE"].Convert<string>());
                    }
                }
            }

            if (Row != null)
            {
                ClientId = Row["CLIENT_ID"].Convert<int?>();
                ClientName = Row["CLIENT_NAME"].Convert<string>();
                // Assigning WaybillNum triggers its lookup, which can replace the ClientId and
                // ClientName copied just above with database values; ManagerName is assigned
                // afterwards and so comes from Row.
                WaybillNum = Row["WAYBILL_NUM"].Convert<string>();
                Amount = Row["AMOUNT"].Convert<double?>();
                Description = Row["DESCRIPTION"].Convert<string>();
                Type = Row["TYPE"].Convert<string>();
                ManagerName = Row["MANAGER_NAME"].Convert<string>();
                Id = Row["ID"].Convert<int?>();
            }
        }

        /// <summary>
        /// 选择客户
        /// </summary>
        private void Client()
        {
            // In edit mode the client cannot be changed, so the picker is never opened.
            if (OperType.Equals("Mod"))
            {
                return;
            }

            try
            {
                // Offers only clients with status 2 that have both a name and an id, ordered by
                // Oracle nlssort on the name.
                string sql = @" select u.id, u.name, u.manager_name, u.create_date
   from t_client u
  where u.status = 2
    and u.name is not null
		and u.id is not null
  order by nlssort(u.name, 'NLS_SORT=SCHINESE_PINYIN_M')";
                // BaseSql must be set on the picker's view model before ShowDialog, because it
                // defines the list the user chooses from.
                var window = new ClientSelectWindow();
                (window.DataContext as ClientSelectWindowViewModel).BaseSql = sql;
                bool? win = window.ShowDialog();
                // ShowDialog returns a nullable bool; only true copies the selection, including
                // MANAGER_NAME from the returned row.
                if (win == true)
                {
                    ClientName = window.ClientName;
                    ClientId = window.ClientId;
                    ManagerName = window.ReturnRow["MANAGER_NAME"].ToString();
                }
            }
            catch (System.Exception e)
            {
                // Any failure while opening or reading the picker is written to the console, and
                // the fields keep their earlier values.
                System.Console.WriteLine(e);
            }
        }

        private void Save(Window win)
        {
            // Anonymous object whose member names become the JSON property names, for example Id,
            // clientId and waybillNum; source is always 1.
            var tmp = new
            {
                Id,
                clientId = ClientId,
                waybillNum = WaybillNum,
                amount = Amount,
                type = Type,
                managerName = ManagerName,
                description = Description,
                source = 1
            };

            // Checks run in order (client or waybill, then type, then amount), and the first
            // failure shows a message and leaves the dialog open. Example: ClientId null with
            // WaybillNum "A1" passes this check.
            if (!tmp.clientId.HasValue && string.IsNullOrEmpty(tmp.waybillNum))
            {
                MessageBox.Show(Language.Get("Lang.NeedClientorWaybillNum"));
                return;
            }

            // Only null is rejected here, so an empty string type passes.
            if (tmp.type == null)
            {
                MessageBox.Show(Language.Get("Lang.ReplenishmentType") + Language.Get("Lang.IsRequired"));
                return;
            }

            if (!tmp.amount.HasValue)
            {
                MessageBox.Show(Language.Get("Lang.ReplenishmentAmount") + Language.Get("Lang.IsRequired"));
                return;
            }

            var sendStr = Newtonsoft.Json.JsonConvert.SerializeObject(tmp);

            try
            {
                if (OperType.Equals("Add"))
                {
                    // The add and update calls pass the same third argument, 5 * 60 * 1000 =
                    // 300000.
                    var data = DataRequest.Post<string>("/charge/add", sendStr, 5 * 60 * 1000);
                    if (data.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.AddSuccess"));
                        // Setting DialogResult on a window opened with ShowDialog closes it. The
                        // caller gets true on success and false on a server-reported failure.
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.AddFailed") + ":" + data.Message);
                        win.DialogResult = false;
                    }
                }
                else if (OperType.Equals("Mod"))
                {
                    var data = DataRequest.Post<string>("/charge/update", sendStr, 5 * 60 * 1000);
                    if (data.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));
                        win.DialogResult = true;
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + data.Message);
                        win.DialogResult = false;
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Closing without setting DialogResult makes the caller's ShowDialog return false, with
        /// nothing sent.
        /// </summary>
        private void Cancel(Window win)
        {
            win.Close();
        }
    }
}
