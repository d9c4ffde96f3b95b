/*
 * Drives a list of client registrations awaiting review. The filter properties become WHERE
 * conditions, and Query loads up to 5000 matching clients on a BackgroundWorker into DataTable,
 * which gains an IsSelected column. Delete and Activate act on the rows whose IsSelected is true,
 * post to the server, and rerun Query after a change so the table shows the new state. IsLoading
 * is true while a query runs, and IsDisplayM reflects the W_ClientAuditing permission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess;
using System.Data;
using Newtonsoft.Json;
using Common;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.ComponentModel;
using Client.Data;
using Client.Views;
using Common.Utils;

namespace Client.ViewModel
{
    public class CustomerRegistrationReviewListViewModel : NotificationObject
    {
        #region 字段
        private string sqlWhere;
        private bool _isDisplayM;
        private string _clientAuditingAuth;
        /// <summary>
        /// 待审核客户信息表
        /// </summary>
        private DataTable _dataTable;
        /// <summary>
        /// 待审核客户信息
        /// </summary>
        private DataRowView _row;
        /// <summary>
        /// Filter values used by Query. A null or empty value adds no condition.
        /// </summary>
        private string _mobilePhone;
        private string email;
        private string manageName;
        private string name;
        /// <summary>
        /// Inclusive date bounds, compared with the day part of CREATE_DATE.
        /// </summary>
        private DateTime? sdate;
        private DateTime? edate;
        #endregion

        #region 属性
        //检索按钮
        public DelegateCommand ActivateCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }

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

        public bool IsLoading { get => _isLoading; set { _isLoading = value; RaisePropertyChanged("IsLoading"); } }


        /// <summary>
        /// Replaced as a whole each time a query finishes. Delete and Activate read its IsSelected
        /// and ID columns.
        /// </summary>
        public DataTable DataTable
        {
            get { return this._dataTable; }
            set
            {
                this._dataTable = value;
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
        /// 检索条件-手机；
        /// </summary>
        public string MobilePhone
        {
            get { return _mobilePhone; }
            set
            {
                _mobilePhone = value;
                RaisePropertyChanged("MobilePhone");
            }
        }

        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                RaisePropertyChanged("Email");
            }
        }

        public string ManageName
        {
            get { return manageName; }
            set
            {
                manageName = value;
                RaisePropertyChanged("ManageName");
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        public DateTime? Sdate
        {
            get { return sdate; }
            set
            {
                sdate = value;
                RaisePropertyChanged("Sdate");
            }
        }

        public DateTime? Edate
        {
            get { return edate; }
            set
            {
                edate = value;
                RaisePropertyChanged("Edate");
            }
        }
        #endregion

        /// <summary>
        /// Set to true when a query starts and back to false when its worker completes.
        /// </summary>
        private bool _isLoading = false;//标记执行的等待图标
        public CustomerRegistrationReviewListViewModel()
        {
            this.IsDisplayM = UserPermition.HasPermition("W_ClientAuditing");//权限判断
            QueryCommand = new DelegateCommand(this.Query);
            DeleteCommand = new DelegateCommand(this.Delete);
            ActivateCommand = new DelegateCommand(this.Activate);
            UpdateCommand = new DelegateCommand(this.Update);
            ExportCommand = new DelegateCommand(this.Export);
        }

        /// <summary>
        /// The text filters add ? placeholders in the same order their values go into parameters,
        /// so any new condition must keep the two in step. Phone, email and manager name must match
        /// exactly.
        /// </summary>
        public void Query()
        {
            string sql = "";
            var parameters = new List<object>();
            if (!string.IsNullOrEmpty(MobilePhone)) { sql += string.Format("AND T .MOBILE_PHONE=? "); parameters.Add(MobilePhone); }
            if (!string.IsNullOrEmpty(Email)) { sql += String.Format("AND T .EMAIL=? "); parameters.Add(Email); }
            if (!string.IsNullOrEmpty(ManageName)) { sql += String.Format("AND T .MANAGER_NAME=? "); parameters.Add(ManageName); }
            // Name is a substring match built with || concatenation, so the input abc becomes the
            // pattern %abc% at run time.
            if (!string.IsNullOrEmpty(Name)) { sql += String.Format("AND (T .NAME like '%'||?||'%')"); parameters.Add(Name); }
            if (Sdate.HasValue)
            {
                // Dates are written into the SQL text, not passed as parameters. The invariant
                // culture keeps the yyyy-MM-dd text matching the TO_DATE mask whatever the user's
                // locale.
                var csdate = Sdate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                var s = string.Format("{0}{1}{2}", "TO_DATE('", csdate, "','yyyy-MM-dd')");
                // trunc drops the time of day from CREATE_DATE, so each bound covers its whole
                // day. Picking the same start and end date returns every row created on that day.
                sql += String.Format(" AND trunc(T .CREATE_DATE)>={0}", s);
            }
            if (Edate.HasValue)
            {
                var cedate = Edate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                string e = string.Format("{0}{1}{2}", "TO_DATE('", cedate, "','yyyy-MM-dd')");
                sql += String.Format("AND trunc(T .CREATE_DATE)<={0}", e);
            }
            // rownum is assigned before ORDER BY at the same query level, so the sort sits in a
            // subquery and the outer rownum keeps the 5000 newest rows. status = 1 keeps only
            // records with the status that update sends.
            string sqlselect = $@"
                                    select * from
                                            (
                                            select t.id,
                                                   t.mobile_phone,
                                                   t.email,
                                                   t.name,
                                                   t.manager_name,
                                                   t.create_date,
                                                   p.pay_account
                                              from t_client t
                                              left join t_client_payment p
                                                        on t.id = p.client_id 
                                             where 1 = 1 and t.status = 1 and p.bill_type is null {sql}
                                                   order by t.create_date desc
                                            ) where rownum <= 5000 ";
            if (!string.IsNullOrEmpty(sqlselect))
            {
                // The old rows are cleared at once, so stale results are not shown while the new
                // query runs.
                if (DataTable != null)
                    DataTable.Clear();
                IsLoading = true;
                var worker = new BackgroundWorker();
                // The query runs on a worker thread, so the window stays responsive during a long
                // search.
                worker.DoWork += (sender, e) =>
                {
                    var dt = DataRequest.Query(sqlselect, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);//查询后加选中列
                    e.Result = dt;
                };
                // RunWorkerCompleted is raised on the thread that called RunWorkerAsync, here the
                // UI thread, so the bound properties are set there.
                worker.RunWorkerCompleted += (sender, e) =>
                {
                    DataTable = (DataTable)e.Result;
                    IsLoading = false;
                };
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Collects the IDs of rows with IsSelected true. If DataTable is null, the ?. chain yields
        /// null and the please-check message is shown instead.
        /// </summary>
        public void Delete()
        {
            var selectedRows = DataTable?.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString()))
                                          .Select(i => i["ID"].ToString()).ToList();
            if (selectedRows != null && selectedRows.Count > 0)
            {
                var result = MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.Client"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.OK)
                {
                    // Each ID becomes a one-key object, so selected rows 7 and 9 serialize to
                    // [{"id":7},{"id":9}] and go out in one request.
                    List<object> items = new List<object>();
                    foreach (string key in selectedRows)
                    {
                        Dictionary<string, long> item = new Dictionary<string, long>();
                        item.Add("id", long.Parse(key.ToString()));
                        items.Add(item);
                    }
                    var param = Newtonsoft.Json.JsonConvert.SerializeObject(items);
                    var res = DataRequest.Post<int?>("/client/delete", param, 300000);//设置超时时间
                    if (res.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.DeleteSuccess"));
                        // Query runs again so the deleted clients drop out of the list.
                        Query();
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + res.Message);
                    }
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
            }
        }

        /// <summary>
        /// Sends status 2 for each selected row, one request per row.
        /// </summary>
        public void Activate()
        {
            if (DataTable == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }
            var selectedRows = DataTable?.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
            if (selectedRows.Count <= 0)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }
            bool updated = false;
            // Validation runs row by row inside the loop. A missing field in a later row returns
            // after earlier rows were already posted, and that return also skips the refresh at
            // the end.
            foreach (var itemrow in selectedRows)
            {
                // DataRow column lookup ignores case here, so mobile_phone and NAME find the
                // columns the query returned.
                if (string.IsNullOrEmpty(itemrow["NAME"].ToString())) { MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Name")); return; }
                if (string.IsNullOrEmpty(itemrow["mobile_phone"].ToString())) { MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.MobliePhone")); return; }
                if (string.IsNullOrEmpty(itemrow["email"].ToString())) { MessageBox.Show(Language.Get("Lang.Alert.Required", "Lang.Email")); return; }
                // Only the id, as text, and the status are posted.
                var updateParam = new
                {
                    id = itemrow["ID"] == null ? "" : itemrow["ID"].ToString(),
                    status = 2
                };
                string param = Newtonsoft.Json.JsonConvert.SerializeObject(updateParam);
                var result = DataRequest.Post<int?>("/client/update", param, 300000);
                // A failed row shows the server's message, and the loop goes on to the next row.
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    updated = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed") + ":" + result.Message);
                }
            }
            // One refresh after the loop covers every row that succeeded.
            if (updated)
                Query();
        }

        public void Update()
        {
            if (Row == null) { MessageBox.Show(Language.Get("Lang.PleaseCheckTheData")); return; }
        }

        public void Export()
        {
        }
    }
}
