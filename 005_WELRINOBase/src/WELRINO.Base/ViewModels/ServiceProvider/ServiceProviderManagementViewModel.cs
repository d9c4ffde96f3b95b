/*
 * Lists, searches, edits, adds and deletes service-provider records in a WPF view model. Grid rows
 * are read straight from the database through SQL that also works out each provider's prepaid,
 * refundable, balance and to-pay amounts. Adds, updates and deletes are posted as JSON through
 * DataRequest.Post, and every success reloads the grid through Query. The selected row (Row) feeds
 * the editable properties through SelectionChange, and Save decides between add and update from
 * the Id those properties hold. Query and Search each replace Data, then reset the selection and
 * run SelectionChange.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    /// <summary>
    /// Each bindable property raises a change notification under its own name. Commands are built
    /// once in the constructor and call the public methods below.
    /// </summary>
    public class ServiceProviderManagementViewModel : NotificationObject
    {
        #region Variables
        /// <summary>
        /// Set once in the constructor from the menu-permission check; ServiceProviderAuth is
        /// derived from it at the same time.
        /// </summary>
        private bool _isDisplayM;
        private string _serviceProviderAuth;                                   //菜单权限 
        private DataTable _data;                                                //服务商
        private DataRowView _row;                                               //Grid当前选中的行  
        private int? _selectedIndex;                                          //当前选中行的索引
      

        private int? _id;                                                       //ID 
        private string _name;                                                   //名称
        private string _address;                                                //地址
        private string _contact;                                                //联系人
        private string _phone;                                                  //联系电话
        private string _account;                                                //登录账号
        private string _password;                                               //密码
        private string _website;                                                //网站
        public string _cooperationstate;                                               //协作状态
        private decimal? _discount;                                             //预存折扣率
        private string _memo;                                                   //备注
        #endregion

        #region Properties
        public DelegateCommand ImportCommand { get; private set; }              //导入服务商
        public DelegateCommand AddCommand { get; private set; }                 //添加
        public DelegateCommand DeleteCommand { get; private set; }              //删除
        public DelegateCommand BalanceDetailCommand { get; private set; }       //余额明细
        public DelegateCommand QueryCommand { get; private set; }               //查询
        public DelegateCommand SaveCommand { get; private set; }                //保存
        public DelegateCommand SelectionChangeCommand { get; private set; }     //选择行
        /// <summary>
        /// Points to Search after construction, so a caller holding only this delegate can run the
        /// name filter with the typed text.
        /// </summary>
        public Action<String> SearchAction { get; set; }                        //动态查询服务商
       
        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set
            {
                _isDisplayM = value;
                RaisePropertyChanged("IsDisplayM");
            }
        }
        /// <summary>
        /// Holds "Visible" or "Collapsed", the names of WPF Visibility values, so it can drive an
        /// element's visibility.
        /// </summary>
        public String ServiceProviderAuth
        {
            get { return _serviceProviderAuth; }
            set
            {
                _serviceProviderAuth = value;
                RaisePropertyChanged("ServiceProviderAuth");
            }
        }

        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        /// <summary>
        /// No code in this class assigns Row; its value comes from outside the class.
        /// SelectionChange, BalanceDetail and the copies made after a reload all read whatever row
        /// it holds then.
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
        /// Query, Search and Add set this to 0 so the first grid row is selected; the grid row at
        /// index 0 is the one Add inserts.
        /// </summary>
        public int? SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// A null or 0 Id makes Save send an add request; any other value makes it send an update
        /// for that id.
        /// </summary>
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                RaisePropertyChanged("Address");
            }
        }

        public string Contact
        {
            get { return _contact; }
            set
            {
                _contact = value;
                RaisePropertyChanged("Contact");
            }
        }

        public string Phone
        {
            get { return _phone; }
            set
            {
                _phone = value;
                RaisePropertyChanged("Phone");
            }
        }

        public string Account
        {
            get { return _account; }
            set
            {
                _account = value;
                RaisePropertyChanged("Account");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
            }
        }

        public string WebSite
        {
            get { return _website; }
            set
            {
                _website = value;
                RaisePropertyChanged("WebSite");
            }
        }

        public string CooperationState
        {
            get { return _cooperationstate; }
            set
            {
                _cooperationstate = value;
                RaisePropertyChanged("CooperationState");
            }
        }

        public decimal? Discount
        {
            get { return _discount; }
            set
            {
                _discount = value;
                RaisePropertyChanged("Discount");
            }
        }

        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                RaisePropertyChanged("Memo");
            }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Commands are created here and never replaced; their setters are private.
        /// </summary>
        public ServiceProviderManagementViewModel()
        {
            //菜单权限
            IsDisplayM = UserPermition.HasPermition("W_ServiceProvider"); ;
            // Permission true gives "Visible", false gives "Collapsed".
            if (IsDisplayM) { ServiceProviderAuth = "Visible"; }
            else { ServiceProviderAuth = "Collapsed"; }
            ImportCommand = new DelegateCommand(Import);
            AddCommand = new DelegateCommand(Add);
            DeleteCommand = new DelegateCommand(Delete);
            QueryCommand = new DelegateCommand(Query);
            BalanceDetailCommand = new DelegateCommand(BalanceDetail);
            SaveCommand = new DelegateCommand(Save);
            SelectionChangeCommand = new DelegateCommand(SelectionChange);
            SearchAction = Search;
        }
        #endregion
        #region Functions
        //导入服务商
        public void Import()
        {
            // Nothing reloads Data after this dialog closes, unlike BalanceDetail, so imported
            // providers show only after a later Query or Search.
            Views.ServiceProvider.ServiceProviderImportWindow window = new Views.ServiceProvider.ServiceProviderImportWindow();
            window.ShowDialog();
        }
        //查询服务商
        public void Query()
        {
            try
            {
                // Each provider gets: prechage = sum of its transaction amounts; torefund = sum of
                // (amount - refund_amount) over its refunds; BALANCE = prechage + torefund; topay
                // = bill-item amounts minus payment-item amounts. Example: transactions 1000 and a
                // refund of 300 with 100 already returned give torefund 200 and BALANCE 1200.
                // Bills of 500 with payments of 200 give topay 300. Because of the outer join (+)
                // with nvl, bills with no payments give topay 500. A provider with no rows in a
                // table gets 0 from nvl. Search carries the same SQL, so the two must change
                // together.
                var sql = @"SELECT t.id,
        t.name,
        t.address,
        t.contact,
        t.phone,
        t.account,
        t.memo,
        t.discount,
        t.prechage,
        t.password,
        t.website,
        t.cooperation_Status,
        t.torefund,
        (t.prechage + t.torefund) BALANCE,
        t.topay
   FROM (select t.id,
                t.name,
                t.address,
                t.contact,
                t.phone,
                t.account,
                t.password,
                t.website,
                t.cooperation_Status,
                t.memo,
                t.discount,
                nvl((SELECT sum(AMOUNT)
                      FROM T_SERVICE_PROVIDER_TRANSACTION
                     WHERE SERVICE_PROVIDER_ID = t.id),
                    0) prechage,
                nvl((select sum(r.amount - r.refund_amount)
                      from T_SERVICE_PROVIDER_REFUND r
                      left join t_service_provider sp
                        on r.service_provider_id = sp.id
                     where 1 = 1
                       and r.service_provider_id = t.id),
                    0) torefund,
                nvl((SELECT m.cc - nvl(n.dd, 0)
                     FROM (SELECT B.SERVICE_PROVIDER_ID,
                                  SUM(I.SERVICE_PROVIDER_AMOUNT) CC
                             FROM T_SERVICE_PROVIDER_BILL_ITEM I,
                                  T_SERVICE_PROVIDER_BILL      B
                            WHERE I.BILL_ID = B.ID
                            GROUP BY B.SERVICE_PROVIDER_ID) M,
                          (SELECT P.SERVICE_PROVIDER_ID,
                                  SUM(J.PAYMENT_AMOUNT) DD
                             FROM T_SERVICE_PROVIDER_PAY_ITEM J,
                                  T_SERVICE_PROVIDER_PAYMENT  P
                            WHERE J.PAYMENT_ID = P.ID
                            GROUP BY P.SERVICE_PROVIDER_ID) N
                    WHERE M.SERVICE_PROVIDER_ID = N.SERVICE_PROVIDER_ID(+)
                      AND M.SERVICE_PROVIDER_ID = t.id),
                    0) topay
           from t_service_provider t) t
                        ";
                // Data is replaced with a new table rather than refilled. Add and Delete use an
                // IsSelected column that this SQL does not return. The IsSelectedDefaultFalse
                // argument is passed on both load paths.
                Data = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                // SelectionChange reads Row, not SelectedIndex. The edit fields take whatever Row
                // holds when this call runs.
                SelectedIndex = 0;
                SelectionChange();
            }
            catch (Exception ex)
            {
                // Any failure in the query is shown as a message, and Data keeps its previous
                // table.
                MessageBox.Show(ex.Message);
            }
        }
        //余额明细
        public void BalanceDetail()
        {
            // Without a selected row, the detail window has no provider ID or amounts to show.
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            // The provider's ID, torefund, topay and name are copied from the selected row into
            // the window's view model before it opens.
            Views.ServiceProvider.ServiceProviderPayDetail window = new Views.ServiceProvider.ServiceProviderPayDetail();
            (window.DataContext as ServiceProviderPayDetailViewModel).ServiceId = Converter.Convert<int?>(Row["ID"]);
            (window.DataContext as ServiceProviderPayDetailViewModel).ToRefund = Converter.Convert<double?>(Row["TOREFUND"]);
            (window.DataContext as ServiceProviderPayDetailViewModel).ToPay = Converter.Convert<double?>(Row["TOPAY"]);
            (window.DataContext as ServiceProviderPayDetailViewModel).ServiceName = Converter.Convert<string>(Row["NAME"]);
            window.ShowDialog();
            // Reloads after the modal dialog closes, so balances changed in the detail window show
            // up in the grid.
            this.Query();
        }
        //服务商管理
        public void Add()
        {
            // Adds a local placeholder only; nothing reaches the server until Save. DataTable
            // column lookup falls back to case-insensitive matching, so "Name" and "ID" find the
            // NAME and ID columns the query returns.
            DataRow dataRow = Data.NewRow();
            dataRow["Name"] = Language.Get("Lang.NewItem");
            // ID 0 matches the add branch of Save once SelectionChange copies this row into Id.
            dataRow["ID"] = "0";
            dataRow["IsSelected"] = "False";
            // Inserting at 0 puts the new row where SelectedIndex = 0 points.
            Data.Rows.InsertAt(dataRow, 0);
            SelectedIndex = 0;
        }
        public void Delete()
        {
            try
            {
                // Keeps the ID of each row whose IsSelected text parses as true. A value
                // bool.Parse can't read throws, and the outer catch shows the error.
                var list = Data.AsEnumerable().Where(i => { return bool.Parse(i["IsSelected"].ToString()); }).Select(i => i["ID"].ToString()).ToList();
                if (list.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.ServiceProvider"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        // Builds one {"id": n} object per checked row. For example, checked IDs 5
                        // and 9 serialize to [{"id":5},{"id":9}], all sent in one request.
                        List<object> param = new List<object>();
                        foreach (string item in list)
                        {
                            Dictionary<string, long> p = new Dictionary<string, long>();
                            p.Add("id", long.Parse(item.ToString()));
                            param.Add(p);
                        }
                        try
                        {
                            String postBody = JsonConvert.SerializeObject(param);
                            // The call waits for the result with the same 300000 third argument
                            // used by the Save calls. Only a Status of exactly "success" counts as
                            // success.
                            var result = Include.DataAccess.DataRequest.Post<int?>("/serviceProvider/delete", postBody, 300000);
                            if (result.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                // Reloading clears the checked state, because Query builds a fresh
                                // table.
                                Query();
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                            return;
                        }
                    }
                }
                else
                {
                    // Shown when no row is checked, so nothing is posted.
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void Save()
        {
            // Add or update is chosen only from Id, which SelectionChange sets from the selected
            // row. Unlike Query and Delete, this method has no try/catch, so an exception from
            // Post leaves Save.
            if (Id == null || Id == 0)
            {
                //提交服务商
                var postData = new
                {
                    name = Converter.Convert<string>(Name),
                    address = Converter.Convert<string>(Address),
                    contact = Converter.Convert<string>(Contact),
                    phone = Converter.Convert<string>(Phone),
                    account = Converter.Convert<string>(Account),
                    website = Converter.Convert<string>(WebSite),
                    password = Converter.Convert<string>(Password),
                    cooperation_Status = Converter.Convert<string>(CooperationState),
                    discount = Converter.Convert<decimal?>(Discount),
                    memo = Converter.Convert<string>(Memo)
                };
                // Name is the only field required for an add. An empty or whitespace name stops
                // here before any request.
                if (String.IsNullOrWhiteSpace(postData.name))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.ServiceProvider"));
                    return;
                }
                String postBody = JsonConvert.SerializeObject(postData);
                // The add body has no id field; the id comes from the server side, and Query
                // reloads it into the grid.
                var result = Include.DataAccess.DataRequest.Post<int?>("/serviceProvider/add", postBody, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                }
            }
            else
            {
                //修改服务商
                var postData = new
                {
                    id = Converter.Convert<int?>(Id),
                    status=1,
                    name = Converter.Convert<string>(Name),
                    address = Converter.Convert<string>(Address),
                    contact = Converter.Convert<string>(Contact),
                    phone = Converter.Convert<string>(Phone),
                    account = Converter.Convert<string>(Account),
                    website = Converter.Convert<string>(WebSite),
                    password = Converter.Convert<string>(Password),
                    cooperation_Status = Converter.Convert<string>(CooperationState),
                    discount = Converter.Convert<decimal?>(Discount),
                    memo = Converter.Convert<string>(Memo)
                };
                // Id is non-null and non-zero in this branch, so Converter.Convert<int?> is the
                // only way this check could be hit. The update body carries the id, a fixed status
                // of 1 and every editable field.
                if (postData.id == null)
                {
                    MessageBox.Show(Language.Get("Lang.Alert.Select", "Lang.ServiceProvider"));
                    return;
                }
                String postBody = JsonConvert.SerializeObject(postData);
                // Every field is sent on update, so a field cleared in the form is posted as null
                // or empty, not left out.
                var result = Include.DataAccess.DataRequest.Post<int?>("/serviceProvider/update", postBody, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.SaveSuccess"));
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.SaveFailed") + " " + result.Message);
                }
            }
        }
        /// <summary>
        /// Copies the row's columns into the editable properties. With no row, every property is
        /// set to null, so a later Save takes the add branch.
        /// </summary>
        public void SelectionChange()
        {
            if (Row != null)
            {
                Id = Converter.Convert<int?>(Row["ID"]);
                Name = Converter.Convert<string>(Row["NAME"]);
                Address = Converter.Convert<string>(Row["ADDRESS"]);
                Contact = Converter.Convert<string>(Row["CONTACT"]);
                Phone = Converter.Convert<string>(Row["PHONE"]);
                Account = Converter.Convert<string>(Row["ACCOUNT"]);
                WebSite= Converter.Convert<string>(Row["WEBSITE"]);
                Password = Converter.Convert<string>(Row["PASSWORD"]);
                CooperationState = Converter.Convert<string>(Row["COOPERATION_STATUS"]);
                Discount= Converter.Convert<decimal?>(Row["DISCOUNT"]);
                Memo = Converter.Convert<string>(Row["MEMO"]);
            }
            else
            {
                // Clearing Id as well as the text fields keeps Save from updating a provider that
                // is no longer selected.
                Id = null;
                Name = null;
                Address = null;
                Contact = null;
                Phone = null;
                Account = null;
                WebSite= null;
                Password= null;
                CooperationState= null;
                Discount= null;
                Memo = null;
            }
        }
        //查询服务商
        public void Search(String str) 
        {
            // An empty or null search text keeps every provider. Otherwise the name is matched as
            // a substring.
            string strwhere = "";
            if (string.IsNullOrEmpty(str))
            {
                strwhere = "where 1=1";
            }
            else
            {
                // Single quotes are doubled so the text stays inside the SQL literal. For example,
                // O'Neil becomes where t.name like '%O''Neil%'.
                strwhere = string.Format("where t.name like '%{0}%'", str.Replace("'", "''"));
            }
    
            try
            {
                // Same SQL as Query, plus a trailing {0}. The WHERE clause goes after the outer
                // alias t, so it filters on the computed view's columns. The SQL text has no other
                // braces, so string.Format inserts only the filter.
                var sql = @"
                       SELECT t.id,
        t.name,
        t.address,
        t.contact,
        t.phone,
        t.account,
        t.memo,
        t.discount,
        t.prechage,
        t.password,
        t.website,
        t.cooperation_Status,
        t.torefund,
        (t.prechage + t.torefund) BALANCE,
        t.topay
   FROM (select t.id,
                t.name,
                t.address,
                t.contact,
                t.phone,
                t.account,
                t.password,
                t.website,
                t.cooperation_Status,
                t.memo,
                t.discount,
                nvl((SELECT sum(AMOUNT)
                      FROM T_SERVICE_PROVIDER_TRANSACTION
                     WHERE SERVICE_PROVIDER_ID = t.id),
                    0) prechage,
                nvl((select sum(r.amount - r.refund_amount)
                      from T_SERVICE_PROVIDER_REFUND r
                      left join t_service_provider sp
                        on r.service_provider_id = sp.id
                     where 1 = 1
                       and r.service_provider_id = t.id),
                    0) torefund,
                nvl((SELECT m.cc - nvl(n.dd, 0)
                     FROM (SELECT B.SERVICE_PROVIDER_ID,
                                  SUM(I.SERVICE_PROVIDER_AMOUNT) CC
                             FROM T_SERVICE_PROVIDER_BILL_ITEM I,
                                  T_SERVICE_PROVIDER_BILL      B
                            WHERE I.BILL_ID = B.ID
                            GROUP BY B.SERVICE_PROVIDER_ID) M,
                          (SELECT P.SERVICE_PROVIDER_ID,
                                  SUM(J.PAYMENT_AMOUNT) DD
                             FROM T_SERVICE_PROVIDER_PAY_ITEM J,
                                  T_SERVICE_PROVIDER_PAYMENT  P
                            WHERE J.PAYMENT_ID = P.ID
                            GROUP BY P.SERVICE_PROVIDER_ID) N
                    WHERE M.SERVICE_PROVIDER_ID = N.SERVICE_PROVIDER_ID(+)
                      AND M.SERVICE_PROVIDER_ID = t.id),
                    0) topay
           from t_service_provider t) t {0}";
                string myCount = string.Format(sql, strwhere);
                Data = DataRequest.Query(myCount, DataColumnUtils.IsSelectedDefaultFalse);
                // Same reset as Query: select the first row, then reload the edit fields from Row.
                SelectedIndex = 0;
                SelectionChange();
            }
            catch (Exception ex)
            {
                // A failed search keeps the previous Data and shows the error text.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
