/*
 * Backs a WPF customer list screen. It builds a filtered Oracle query from the Data dictionary and
 * the date properties, loads the result into DataTable on a background worker, and lets the user
 * add, edit, delete, export and prune rows. Query appends AND clauses with positional ?
 * placeholders into the {0} slot of BaseSql, and collects the matching values in a parallel list
 * whose order must follow the placeholders. An edit refreshes one row through UpdateRow. Delete
 * posts the selected IDs to the server and removes those rows locally only after success. Row
 * selection lives in an IsSelected column of the table itself.
 */
using Client.Data;
using Client.Utils;
using WELRINO.Base.Include;
using Client.View;
using Common;
using Common.Export;
using Common.Model;
using Common.Utils;
using DataAccess;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;

namespace Client.ViewModel
{
    /// <summary>
    /// 客户列表数据
    /// </summary>
    public class CustomerDataManagementListViewModel : NotificationObject
    {
        //删除选中项
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        //保留选中项
        public DelegateCommand KeepSelectedItemCommand { get; private set; }

        //客户管理职能组:ClientManageAuth
        private string _clientManageAuth;

        /// <summary>
        /// Busy flag for binding. Query sets it to true inside the worker's DoWork and back to
        /// false in RunWorkerCompleted.
        /// </summary>
        private bool _isLoading = false;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }
        /// <summary>
        /// 客户数据
        /// </summary>
        private DataTable _dataTable;
        /// <summary>
        /// Query completion, Delete and KeepSelectedItem replace the whole table through this
        /// setter, which raises the change. RemoveSelectedItem only mutates the current table in
        /// place.
        /// </summary>
        public DataTable DataTable { get => _dataTable; set { _dataTable = value; RaisePropertyChanged("DataTable"); } }
        /// <summary>
        /// 操作数据行
        /// </summary>
        private DataRowView _row;
        /// <summary>
        /// The current grid row. update reads its ID and PAY_ACCOUNT columns, and a null value
        /// means nothing is chosen.
        /// </summary>
        public DataRowView Row { get => _row; set { _row = value; RaisePropertyChanged("Row"); } }

        private bool? _IsSelectAll = false;
        public bool? IsSelectAll
        {
            get => _IsSelectAll;
            set
            {
                _IsSelectAll = value;
                // A null value (indeterminate) leaves the row flags alone. True or false is
                // written to the IsSelected column of every row, the same column that Delete,
                // RemoveSelectedItem and KeepSelectedItem read.
                if (_IsSelectAll.HasValue && DataTable != null)
                {
                    foreach (DataRow r in DataTable.Rows)
                    {
                        r["IsSelected"] = value;
                    }
                }
                this.RaisePropertyChanged("IsSelectAll");
            }
        }

        /// <summary>
        /// 服务器传参Data
        /// </summary>
        private Dictionary<string, object> _data = new Dictionary<string, object>();

        /// <summary>
        /// Query reads every seeded key through the indexer, so a replacement dictionary missing a
        /// key throws KeyNotFoundException. The text filters must also stay non-null, because Query
        /// calls ToString on them.
        /// </summary>
        public Dictionary<string, object> Data
        {
            get => _data;
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }


        private int _pageCount;
        /// <summary>
        /// Becomes PageArgument.RowsStart when Query is called with type "1".
        /// </summary>
        public int PageCount
        {
            get
            {
                return _pageCount;
            }
            set
            {
                _pageCount = value;
                RaisePropertyChanged("PageCount");
            }
        }

        /// <summary>
        /// 客户-批量更新
        /// </summary>
        public DelegateCommand UpdateBatchMultipleCommand { get; private set; }

        /// <summary>
        /// 新增命令
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }

        /// <summary>
        /// 修改命令
        /// </summary>
        public DelegateCommand UpdateCommand { get; private set; }

        /// <summary>
        /// 删除命令
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; private set; }

        /// <summary>
        /// 导出命令
        /// </summary>
        public DelegateCommand ExportCommand { get; private set; }

        /// <summary>
        /// Built once in the constructor and reused by both Query and UpdateRow, so a refreshed row
        /// has the same columns in the same order as the loaded table.
        /// </summary>
        private string BaseSql { get; set; }


        private bool _isDisplayM;
        public bool IsDisplayM
        {
            get
            {
                return _isDisplayM;
            }
            set
            {
                _isDisplayM = value;
                RaisePropertyChanged("IsDisplayM");
            }
        }

        private DateTime? _businessStartTime;
        private DateTime? _businessEndTime;
        private DateTime? _startTime;
        private DateTime? _endTime;


        public string ClientManageAuth
        {
            get
            {
                return _clientManageAuth;
            }

            set
            {
                _clientManageAuth = value;
                RaisePropertyChanged("ClientManageAuth");
            }
        }

        public DateTime? BusinessStartTime
        {
            get => _businessStartTime;set
            {
                _businessStartTime = value;
                this.RaisePropertyChanged("BusinessStartTime");
            }
        }

        public DateTime? BusinessEndTime
        {
            get => _businessEndTime;
            set
            {
                _businessEndTime = value;
                this.RaisePropertyChanged("BusinessEndTime");
            }
        }

        public DateTime? StartTime
        {
            get => _startTime;
            set
            {
                _startTime = value;
                this.RaisePropertyChanged("StartTime");
            }
        }

        public DateTime? EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value;
                this.RaisePropertyChanged("EndTime");
            }
        }

        /// <summary>
        /// Seeds each filter key. Text filters get empty strings so Query can call ToString on
        /// them. STATUS, AUTO_PAY and BUSINESS_RECORD start as null, because Query tests those for
        /// null to mean "not chosen".
        /// </summary>
        public CustomerDataManagementListViewModel()
        {
            #region Data 初始化
            //初始化服务器参数
            Data.Add("PAY_ACCOUNT", "");
            Data.Add("MOBILE_PHONE", "");
            Data.Add("EMAIL", "");
            Data.Add("MANAGENAME", "");
            Data.Add("SETTLER_NAME", "");
            Data.Add("CLIENT_NAME", "");
            Data.Add("NAME", "");
            Data.Add("ID", "");
            Data.Add("BUSINESS_RECORD", null);
            Data.Add("SERVICE_USER_NAME", "");
            Data.Add("STATUS", null);
            Data.Add("AUTO_PAY", null);
            #endregion



            #region Command
            // QueryCommand passes a string that selects the paging mode in Query ("1" or "2").
            QueryCommand = new DelegateCommand<string>(Query);
            AddCommand = new DelegateCommand(Add);
            UpdateCommand = new DelegateCommand(update);
            DeleteCommand = new DelegateCommand(Delete);
            UpdateBatchMultipleCommand = new DelegateCommand(UpdateBatchMultiple);
            ExportCommand = new DelegateCommand(Export);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            #endregion

            // Format template whose {0} receives Query's WhereStr after "where 1=1", so every
            // appended clause must begin with AND. The outer alias i wraps the inner select.
            // pay_account and auto_pay are comma-joined per client by wm_concat, with auto_pay
            // decoded to 是/否. The inner rows are ordered by pinyin through nlssort.
            BaseSql = @"
                                            select * from
                                            (
                                                select
                                                    t.id,
                                                    t.auth_id,
                                                    t.telephone,
                                                    t.mobile_phone,
                                                    t.email,
                                                    t.name,
                                                    Concat(t.feature,t.name) client_name,
                                                    t.service_user_name,
                                                    t.manager_name,
                                                    t.SETTLER_NAME,
                                                    t.modify_user,
                                                    t.modify_date,
                                                    t.create_user,
                                                    t.create_date,
                                                    t.status,
                                                    t.memo,
                                                    t.settlement_mode,
                                                    t.paydays,
                                                   (select wm_concat(p.pay_account) from t_client_payment p where p.client_id=t.id) pay_account,
                                                   (select wm_concat(decode( p.auto_pay,0,'否',1,'是')) from t_client_payment p where p.client_id=t.id) auto_pay
                                                from
                                                    t_client t
                                              where 1 = 1  order by nlssort(t.name,'NLS_SORT=SCHINESE_PINYIN_M')
                                            )i where 1=1 {0}";
        }

        /// <summary>
        /// 查询客户数据
        /// </summary>
        /// <param name="type"></param>
        public void Query(string type)
        {
            // WhereStr and parameters grow together. Every ? appended to WhereStr must be followed
            // by adding its value to parameters at the same point, because the placeholders are
            // bound by position.
            var WhereStr = "";
            List<object> parameters = new List<object>();
            // With no status chosen, clients with STATUS 1 are hidden by a clause that takes no
            // parameter. A chosen status becomes an exact-match parameter instead.
            if (Data["STATUS"]==null)
            {
                WhereStr += $@" AND i .STATUS!=1";
            }
            //状态
            if (Data["STATUS"] !=null)
                {
                WhereStr += $@" AND i .STATUS=? ";
                parameters.Add(Data["STATUS"].ToString());
            }
            //是否自动支付
            if (Data["AUTO_PAY"] != null)
            {
                // Maps "1" to 是 and "0" to 否, the same text the decode in BaseSql produces. LIKE
                // is used because auto_pay can be a joined list such as "是,否" for a client with
                // several payment rows, so searching 是 matches any client with at least one
                // auto-paying account.
                switch (Data["AUTO_PAY"].ToString())
                {
                    case "1":
                        parameters.Add("是");
                        break;
                    case "0":
                        parameters.Add("否");
                        break;
                }
               
                WhereStr += "  and upper(i.auto_pay) like upper('%'||?||'%')";
            }
            //客户ID
            List<string> cids = new List<string>();
            if (!string.IsNullOrEmpty(Data["ID"].ToString()))
            {
              
                // The ID box may hold one value per line. Each piece is trimmed, which also drops
                // a trailing \r from CRLF text, and blank lines are skipped. The values are
                // matched against auth_id, not id.
                string[] insArray = Data["ID"].ToString().Split('\n');
                foreach (var i in insArray)
                {
                    if (i.ToString().Trim().Equals(""))
                    {
                        continue;
                    }
                    string IStr = i.ToString().Trim();
                    cids.Add(IStr);

                }

                if (cids.Count != 0)
                {

                    List<string> inClauses = new List<string>();
                    // Splits the IDs into IN lists of at most 1000, the Oracle limit for one list,
                    // and ORs them inside one parenthesized group. For example, 2500 IDs give
                    // three lists of 1000, 1000 and 500 placeholders. Values are appended chunk by
                    // chunk in the same order.
                    for (int k = 0; k < cids.Count; k += 1000)
                    {
                        List<string> chunk = cids.Skip(k).Take(1000).ToList();
                        inClauses.Add("i.auth_id in (" + string.Join(",", chunk.Select(c => "?")) + ")");
                        parameters.AddRange(chunk);
                    }
                    WhereStr = WhereStr + String.Format("and ({0})", string.Join(" or ", inClauses));
                }


            }
            //手机号
            if (!string.IsNullOrEmpty(Data["MOBILE_PHONE"].ToString()))
            {
                // Phone, email, manager and service user are exact matches. Only the name filter
                // below is a case-insensitive contains search.
                WhereStr += $@" AND i.MOBILE_PHONE=? ";
                parameters.Add(Data["MOBILE_PHONE"].ToString());
            }
            //邮箱
            if (!string.IsNullOrEmpty(Data["EMAIL"].ToString()))
            {
                WhereStr += $@" AND i.EMAIL=? ";
                parameters.Add(Data["EMAIL"].ToString());
            }
            //客户经理
            if (!string.IsNullOrEmpty(Data["MANAGENAME"].ToString()))
            {
                WhereStr += $@" AND i .MANAGER_NAME=? " ;
                parameters.Add(Data["MANAGENAME"].ToString());
            }
            //SERVICE_USER_NAME
            if (!string.IsNullOrEmpty(Data["SERVICE_USER_NAME"].ToString()))
            {
                WhereStr += $@" AND i .SERVICE_USER_NAME=? ";
                parameters.Add(Data["SERVICE_USER_NAME"].ToString());
            }

            //客户名称
            if (!string.IsNullOrEmpty(Data["NAME"].ToString()))
            {
                // The database concatenates the % wildcards around the bound value, so the raw
                // text is passed as the parameter. upper on both sides makes the match ignore
                // case.
                WhereStr += $@" AND upper(i .NAME) like upper('%'||?||'%')";
                parameters.Add(Data["NAME"].ToString());
            }
            //创建日期--开始日期
            if (StartTime.HasValue)
            {
                // The date is formatted with the invariant culture into a TO_DATE literal rather
                // than bound as a parameter. Comparing against trunc(CREATE_DATE) makes the bound
                // inclusive of the whole day, whatever time of day was picked.
                string openTime = StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                string startTime = "TO_DATE('" + openTime + "','yyyy-mm-dd')";
                WhereStr += String.Format(@"AND trunc(i .CREATE_DATE)>={0}", startTime);
            }
            //创建日期--结束日期
            if (EndTime.HasValue)
            {
                string openTime = EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                string endTime = "TO_DATE('" + openTime + "','yyyy-mm-dd')";
                WhereStr += String.Format(" AND trunc(i .CREATE_DATE)<={0}", endTime);
            }
            //业务录入日期--开始日期
            if (BusinessStartTime.HasValue)
            {
                string openTime = BusinessStartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                string startTime = "TO_DATE('" + openTime + "','yyyy-mm-dd')";

                // Keeps clients with at least one order created on or after the start day. The end
                // bound below is a separate subquery, so the two bounds may be satisfied by
                // different orders of the same client.
                WhereStr += String.Format(" and i.id in (select distinct(o.client_id)  from t_order o where trunc(o .CREATE_DATE)>={0})", startTime);
            }
            //业务录入日期--结束日期
            if (BusinessEndTime.HasValue)
            {
                string openTime = BusinessEndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                string endTime = "TO_DATE('" + openTime + "','yyyy-mm-dd')";
                WhereStr += String.Format(" and i.id in (select distinct(o.client_id)  from t_order o where trunc(o.CREATE_DATE)<={0})", endTime);
            }
            //是否有业务 
            string BusinessRecord = Data["BUSINESS_RECORD"] as string;

            // The value is read with as string. "Record" keeps clients with any order and
            // "NoRecord" keeps clients with none. Null or any other value adds no clause.
            if (BusinessRecord == "Record")
            {
                WhereStr += $@" and  EXISTS (select 1 from t_order o where o.client_id=i.id)";
            }

            if (BusinessRecord == "NoRecord")
            {
                WhereStr += $@" and  NOT EXISTS (select 1 from t_order o where o.client_id=i.id)";
            }


            // When UserPermition reports "Q_Client", results are restricted to rows whose
            // MANAGER_NAME equals the Name held in Application.Current.Properties. This is
            // appended last, so its value is the last parameter.
            bool hasPermition = UserPermition.HasPermition("Q_Client");

            if(hasPermition)
            {
                WhereStr += $@" AND i .MANAGER_NAME=? " ;
                parameters.Add( Application.Current.Properties["Name"].ToString());
            }
            //从哪里开始加载
            if (type == "1")
            {
                // Type "1" starts from PageCount with RowsEnd 0. Type "2" shifts the window
                // forward: RowsStart 5000 becomes RowsEnd 5000 and RowsStart 10000. Any other type
                // reuses the current PageArgument values.
                PageArgument.RowsStart = PageCount;
                PageArgument.RowsEnd = 0;
            }
            //加载数据
            if (type == "2")
            {
                PageArgument.RowsEnd = PageArgument.RowsStart;
                PageArgument.RowsStart = PageArgument.RowsStart + 5000;
            }
            string sql = String.Format(BaseSql, WhereStr);
            var sqlStr = SqlUtils.ConvertSql(sql, PageArgument.RowsStart, PageArgument.RowsEnd);
            // The load runs only when ConvertSql returns a non-empty statement.
            if (!string.IsNullOrEmpty(sqlStr))
            {
                var worker = new BackgroundWorker();
                // Empties the current rows before loading starts, so the grid shows nothing while
                // waiting. The table object itself is replaced on completion.
                DataTable?.Clear();
                // DoWork runs on a thread-pool thread, so the database query stays off the UI
                // thread. The result comes back through e.Result.
                worker.DoWork += (sender, e) => {

                    IsLoading = true;
                    var table = DataRequest.Query(sqlStr,parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse);
                    e.Result = table;

                };
                // When the worker is started from the UI thread, RunWorkerCompleted is raised back
                // on that thread, so the DataTable and IsLoading bindings update there.
                worker.RunWorkerCompleted += (sender, e) => {
                    DataTable = e.Result as DataTable;
                    IsLoading = false;


                };
                worker.RunWorkerAsync();
            }


        }

        /// <summary>
        /// 新增
        /// </summary>
        public void Add()
        {
            // Id 0 tells the input window this is a new customer. On OK the list reloads from
            // PageCount, which discards any in-memory pruning.
            var win = new CustomerDataManagementInputWindow();
            (win.DataContext as CustomerDataManagementInputViewModel).Id = 0;
            if (win.ShowDialog() == true)
            {
                Query("1");
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        public void update()
        {

            int? id = null;
            string payAccount = null;
            if (Row != null)
            {
                // The row's ID and payment accounts are handed to the input window's view model
                // before it opens.
                id = Row["ID"].Convert<int?>();
                payAccount = Row["PAY_ACCOUNT"].Convert<string>();

                var win = new CustomerDataManagementInputWindow();
                (win.DataContext as CustomerDataManagementInputViewModel).Id = id;
                (win.DataContext as CustomerDataManagementInputViewModel).Payaccount = payAccount;
                if (win.ShowDialog() == true)
                {
                    // After a successful edit only this row is re-read, rather than the whole list
                    // being reloaded.
                    UpdateRow(id);
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
            }
        }

        /// <summary>
        /// 更新行数据
        /// </summary>
        /// <param name="id"></param>
        public void UpdateRow(int? id)
        {
            // Re-runs BaseSql filtered by i.id with bounds 10 and 0. The first result row's
            // ItemArray is copied by position onto every row matching [ID], which relies on the
            // shared column order. Its IsSelected value comes from the new result, built with
            // IsSelectedDefaultTrue rather than the DefaultFalse helper Query uses.
            if (!id.HasValue) return;
            string whereStr = string.Format("and i.id={0}", id);
            string sql = string.Format(BaseSql, whereStr);
            var sqlStr = SqlUtils.ConvertSql(sql, 10, 0);
            DataTable table = DataTable.Clone();
            table = DataRequest.Query(sqlStr, DataColumnUtils.IsSelectedDefaultTrue);
            var newRow = table?.Rows[0];
            DataTable.Select($"[ID]={id}").ToList().ForEach(r => r.ItemArray = newRow.ItemArray);
        }

        /// <summary>
        /// 批量修改
        /// </summary>
        public void UpdateBatchMultiple()
        {
        }


        /// <summary>
        /// 删除多行数据
        /// </summary>
        public void Delete()
        {
            // Selection is taken by parsing each row's IsSelected text. A null DataTable yields
            // null, which falls through to the "please check the data" message.
            var rows = DataTable?.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
            if (rows != null && rows.Count > 0)
            {
                var result = MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.CustomerData"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.OK)
                {
                    List<object> data = new List<object>();

                    List<DataRow> temp = new List<DataRow>();
                    foreach (DataRow row in rows)
                    {
                        // Serializes to an array of single-key objects. For example, selected rows
                        // with IDs 12 and 15 give [{"id":12},{"id":15}].
                        Dictionary<string, long> m = new Dictionary<string, long>();
                        m.Add("id", long.Parse(row["ID"].ToString()));
                        data.Add(m);
                        temp.Add(row);
                    }

                    var json = JsonConvert.SerializeObject(data);

                    // Sends the JSON to /client/delete with 300000 as the third argument. Success
                    // is judged by the returned Status equalling "success".
                    var res = DataRequest.Post<int?>("/client/delete", json,300000);

                    if (res.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.DeleteSuccess"));
                        // Rows are removed locally only after the server succeeds. ToTable then
                        // builds a new table instance, so the setter raises the DataTable change
                        // and the grid rebinds.
                        foreach (var dt in temp)
                        {
                            DataTable.Rows.Remove(dt);
                        }
                        DataTable = DataTable.DefaultView.ToTable();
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
        /// 导出
        /// </summary>
        public void Export()
        {
            // Refuses to open the export window when nothing is loaded.
            if (DataTable == null || DataTable.Rows.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
            }
            else
            {
                // Each column pairs a localized header with a DataTable field name. STATUS and
                // SETTLEMENT_MODE also get converters that turn the raw value into display text
                // through ResourceUtils.
                List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();

                //姓名
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Name"), "NAME"));
                //支付账号
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.PayAccount"), "PAY_ACCOUNT"));
                //手机
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.MobliePhone"), "TELEPHONE"));
                //email
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Email"), "EMAIL"));
                //经办人
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                //结算人
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Settler"), "SETTLER_NAME"));
                //取件人
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Picker"), "PICKUP_USER_NAME"));
                //客服
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerService1"), "SERVICE_USER_NAME"));
                //状态
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", value => Utils.ResourceUtils.Status("Client", value)));
                //备注
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
                //创建人
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Created"), "CREATE_USER"));
                //创建时间
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CreateDate"), "CREATE_DATE"));
                //最后修改人
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LastModifiedPerson"), "MODIFY_USER"));
                //最新修改时间
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LastModified"), "MODIFY_DATE"));
                //是否扣款
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.IsChargeback"), "AUTO_PAY"));
                //结算方式
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.SettlementMode"), "SETTLEMENT_MODE", value => Utils.ResourceUtils.Enum("BillingMode", value)));
                //结算日期
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.PayDays"), "PAYDAYS"));

                // Opens a non-modal window on the live DataTable, so the export includes only the
                // rows currently kept in memory.
                var win = new ExportWindow();
                (win.DataContext as ExportViewModel).DataSouce = DataTable;
                (win.DataContext as ExportViewModel).Columns = columns;
                (win.DataContext as ExportViewModel).Name = Language.Get("Lang.Client");

                win.Show();
            }
        }


        /// <summary>
        /// 内存中 删除表格中的选中项
        /// </summary>
        public void RemoveSelectedItem()
        {
            // Removes rows only in memory, with no server call, so the next Query brings them
            // back.
            if (DataTable == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
            }
            else
            {
                // The selected rows are first collected into a list, because removing from Rows
                // while enumerating it would break the enumeration.
                List<DataRow> rows = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                foreach (DataRow row in rows)
                {
                    // Mutates the table in place. The DataTable property is not reassigned, so no
                    // "DataTable" change is raised.
                    DataTable.Rows.Remove(row);
                }
            }
        }

        /// <summary>
        /// 只保留选中的项，删除未选中的项
        /// </summary>
        public void KeepSelectedItem()
        {
            if (DataTable == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
            }
            else
            {
                List<DataRow> rows = DataTable.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dataTable = new DataTable();
                // Clone copies only the schema. Selected rows are added by value, keep their true
                // IsSelected flag, and the new table is assigned so bindings refresh.
                dataTable = DataTable.Clone();
                foreach (DataRow row in rows)
                {
                    dataTable.Rows.Add(row.ItemArray);
                }
                DataTable = dataTable;
            }
        }
    }
}
