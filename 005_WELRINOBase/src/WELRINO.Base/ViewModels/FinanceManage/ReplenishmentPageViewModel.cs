/*
 * Backs a finance page that lists charge records joined with their client, the creating user's
 * organization and any client bill item that names the same waybill. Query and Search put a WHERE
 * fragment with positional ? parameters into BaseSql's {0} slot, run it on a BackgroundWorker, and
 * then replace or extend DataList when it completes. Row actions read the IsSelected column that
 * comes back with each query result. They either trim DataList locally, post to the server to
 * generate bills or delete charges, or open dialogs, and UpdateRow then reloads the affected rows
 * one id at a time. PageArgument carries the paging window from one Query call to the next.
 */
namespace WELRINO.Base.ViewModels.FinanceManage
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using Common;
    using Common.Utils;
    using Common.Views;
    using Data;
    using Include;
    using Include.DataAccess;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using Newtonsoft.Json;
    using Views.FinanceManage;
    using Views.WIN;

    class ReplenishmentPageViewModel : NotificationObject
    {
        private string _settlementMode;
        /// <summary>
        /// Composite format string with a single {0} slot after the join conditions, so callers
        /// must pass an empty string or a fragment starting with "and". The (+) makes tc an Oracle
        /// outer join, so charges with no bill item still appear, with a null tc.status.
        /// </summary>
        private string BaseSql;
        private string _clientName;
        private Visibility _menuVisible;
        private string _createUser;
        private string _managerment;
        private string _customerServicel;
        private string _setterName;
        private string _replenishmentType;
        /// <summary>
        /// Null applies no bill filter. Query treats 100 as "tc.status is null" and binds any other
        /// value against tc.status.
        /// </summary>
        private int? _billStatus;
        private string _waybillNumber;
        private DateTime? _beginDate;
        private DateTime? _endDate;
        private int _totalCount;
        /// <summary>
        /// Query type "1" uses this as the starting RowsStart passed to SqlUtils.ConvertSql.
        /// </summary>
        private int _pageCount;
        private DataTable _dataList;
        private DataRowView _row;

        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand RefreshCommand { get; set; }
        /// <summary>
        /// A plain delegate rather than a command, so a view can call Search directly with the text
        /// it holds; the constructor assigns it.
        /// </summary>
        public Action<string> SearchAction { get; set; }
        public DelegateCommand<string> MenuCommand { get; set; }
        public DelegateCommand<string> QueryCommand { get; set; }
        public DelegateCommand ClientCommand { get; set; }

        public string SettlementMode
        {
            get => _settlementMode;
            set
            {
                _settlementMode = value;
                RaisePropertyChanged(() => SettlementMode);
            }
        }
        public string ClientName
        {
            get => _clientName;
            set
            {
                _clientName = value;
                RaisePropertyChanged(() => ClientName);
            }
        }
        public Visibility MenuVisible
        {
            get { return _menuVisible; }
            set
            {
                _menuVisible = value;
                RaisePropertyChanged(() => MenuVisible);
            }
        }
        public string CreateUser
        {
            get => _createUser;
            set
            {
                _createUser = value;
                RaisePropertyChanged(() => CreateUser);
            }
        }
        public string Managerment
        {
            get => _managerment;
            set
            {
                _managerment = value;
                RaisePropertyChanged(() => Managerment);
            }
        }
        public string CustomerServicel
        {
            get => _customerServicel;
            set
            {
                _customerServicel = value;
                RaisePropertyChanged(() => CustomerServicel);
            }
        }
        public string SetterName
        {
            get => _setterName;
            set
            {
                _setterName = value;
                RaisePropertyChanged(() => SetterName);
            }
        }
        public string ReplenishmentType
        {
            get => _replenishmentType;
            set
            {
                _replenishmentType = value;
                RaisePropertyChanged(() => ReplenishmentType);
            }
        }
        public int? BillStatus
        {
            get => _billStatus;
            set
            {
                _billStatus = value;
                RaisePropertyChanged(() => BillStatus);
            }
        }
        public string WaybillNumber
        {
            get => _waybillNumber;
            set
            {
                _waybillNumber = value;
                RaisePropertyChanged(() => WaybillNumber);
            }
        }
        public DateTime? BeginDate
        {
            get => _beginDate;
            set
            {
                _beginDate = value;
                RaisePropertyChanged(() => BeginDate);
            }
        }
        public DateTime? EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                RaisePropertyChanged(() => EndDate);
            }
        }

        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                RaisePropertyChanged(() => TotalCount);
            }
        }

        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                _pageCount = value;
                RaisePropertyChanged(() => PageCount);
            }
        }
        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                RaisePropertyChanged(() => DataList);
            }
        }
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged(() => Row);
            }
        }

        /// <summary>
        /// Written from BackgroundWorker threads as well as the UI thread, and raises
        /// PropertyChanged each time.
        /// </summary>
        private bool? _isLoading = false;
        public bool? IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        public ReplenishmentPageViewModel()
        {
            // The menu is shown only to users holding the W_ClientBill permission; everything else
            // on the page is wired up either way.
            if (UserPermition.HasPermition("W_ClientBill"))
            {
                MenuVisible = Visibility.Visible;
            }
            else
            {
                MenuVisible = Visibility.Collapsed;
            }
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            RefreshCommand = new DelegateCommand(Refresh);
            SearchAction = Search;
            MenuCommand = new DelegateCommand<string>(Menu);
            QueryCommand = new DelegateCommand<string>(Query);
            ClientCommand = new DelegateCommand(Client);
            AddCommand = new DelegateCommand(Add);
            // decode turns the bill status into the BILL label column: a null status (no matching
            // bill item) and the values 1 and 2 each map to a fixed text. Add compares rows
            // against the label for 2.
            BaseSql = @"select t.id,
                                   t.client_id,
                                   c.name         client_name,
                                   t.waybill_num,
                                   t.weight,
                                   t.amount,
                                   t.type,
                                   t.manager_name,
                                   c.service_user_name,
                                   c.settlement_mode,
                                   c.settler_name,
                                   t.description,
                                   t.status,
                                   t.create_user,
                                   t.create_date,
                                   t.modify_user,
                                   t.modify_date,
                                   s.name sitename,
                                   decode(tc.status,null,'未生成',1,'新建',2,'已发布') bill
                              from t_charge t,
                                   t_client c,
                                   (select b.status, bt.waybill_num
                                      from t_client_bill b, t_client_bill_item bt
                                     where b.id = bt.bill_id and bt.type=2) tc,
                                  (select o.name,u.account,u.name user_name from t_user u,
                                     t_organization o where u.organization_id=o.id) s
                             where t.client_id = c.id
                               and t.create_user=s.user_name
                               and t.waybill_num = tc.waybill_num(+) {0}
                             order by t.create_date desc";
        }
        /// <summary>
        /// Removes the checked rows from the in-memory table only and makes no server call. ToList
        /// captures the selection first, because removing rows while still enumerating DataList
        /// would change the collection being iterated.
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                var dataRows = DataList.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString() ?? "False")).ToList();
                foreach (var rows in dataRows)
                {
                    DataList.Rows.Remove(rows);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Keeps only the checked rows. Clone copies the schema without rows, and the checked rows'
        /// values are copied into it. Assigning the new table to DataList raises the change so the
        /// grid rebinds.
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata")); 
                    return;
                }

                var dataRows = DataList.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString() ?? "False")).ToList();
                var lastDataRows = new DataTable();
                lastDataRows = DataList.Clone();
                foreach (var rows in dataRows)
                {
                    lastDataRows.Rows.Add(rows.ItemArray);
                }

                DataList = lastDataRows;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Generates one client bill from the checked rows. At least one row must be checked and
        /// all checked rows must share a CLIENT_ID. If any row already carries the label for status
        /// 2, nothing is posted and the offending waybills are listed in a TextWindow. On success,
        /// every checked row is reloaded so its BILL column shows the new state.
        /// </summary>
        public void Add()
        {
            var temp = "";
            try
            {
                var dataRows = DataList.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString() ?? "False")).ToList();
                if (dataRows.Count > 0)
                {
                    // Grouping by CLIENT_ID gives more than one group when the selection mixes
                    // clients, and in that case the bill is refused.
                    if (dataRows.GroupBy(c => c["CLIENT_ID"].ToString()).Count() > 1)
                    {
                        MessageBox.Show(Language.Get("Lang.PleaseCheckTheOneUser"));

                        return;
                    }
                    if (MessageBox.Show(Language.Get("Lang.AddBillSelected", "Lang.Order"), Language.Get("Lang.Title.Alert"),
                        MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        // Taking the first row's client is sound because the group check above
                        // guarantees all rows share it.
                        var clientId = dataRows[0]["CLIENT_ID"];
                        var addData = "";
                        foreach (var r in dataRows)
                        {
                            if (r["BILL"].ToString() == "已发布")
                            {
                                temp += Language.Get("Lang.GenerateBillFail") + ":" + r["WAYBILL_NUM"] + r["BILL"] + "\r\n";
                            }
                            else
                            {
                                // Builds a comma-led id list: rows with IDs 7 and 9 give ",7,9",
                                // which the Substring below trims to "7,9".
                                addData += "," + r["ID"];
                            }
                        }

                        // A single already-bound row aborts the whole request, so a partial bill
                        // is never created.
                        if (string.IsNullOrEmpty(temp) == false)
                        {
                            var t = new TextWindow(){Text=temp};
                            t.ShowDialog();
                            return;
                        }

                        if (string.IsNullOrEmpty(addData) == false)
                        {
                            addData = addData.Substring(1);
                        }

                        // StartDate and EndDate both carry the current local time in yyyy-MM-dd
                        // HH:mm:ss form, and billType is sent as 1.
                        var json = JsonConvert.SerializeObject(new
                        {
                            ClientID = clientId,
                            StartDate = GetTimeStamp(),
                            EndDate = GetTimeStamp(),
                            billType = 1,
                            Ids = addData
                        });

                        var result = DataRequest.Post<int?>("/fm/clientBill", json, 300000);


                        if (result.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.GenerateBillSuccess"));
                            // Reloads each row from the database instead of requerying the page,
                            // so the user's other rows and selections stay in place.
                            foreach (var r in dataRows)
                            {
                                UpdateRow(int.Parse(r["ID"].ToString()));
                            }
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.GenerateBillFail") +" "+ result.Message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Reruns BaseSql filtered to one charge id and copies the first result row's values into
        /// every DataList row with that ID. The copy is positional through ItemArray, so it relies
        /// on DataList's columns lining up with BaseSql's select list. A null id does nothing.
        /// </summary>
        private void UpdateRow(int? id)
        {
            if (!id.HasValue)
            {
                return;
            }
            // id is an int, so the value formatted into the SQL text is purely numeric.
            var whereSql = string.Format(" and t.id = {0}", id);
            var sql = string.Format(BaseSql, whereSql);
            var data = DataRequest.Query(sql, true);
            var dataRow = data?.Rows[0];
            object[] newRow = new object[dataRow.ItemArray.Length];
            for (int i = 0; i < dataRow.ItemArray.Length; i++)
            {
                newRow[i] = dataRow.ItemArray[i];
            }

            // DataTable.Select takes a filter expression, for example "[ID] = 7", and ToList
            // materialises the matches before their values are replaced.
            DataList.Select($"[ID] = {id}").ToList().ForEach(r => r.ItemArray = newRow);
        }

        /// <summary>
        /// Local time on a 24-hour clock, formatted with the current culture's calendar and
        /// separators.
        /// </summary>
        private static string GetTimeStamp()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// Dispatches on operType: "Add", "Mod", "Del" and "Import". Each branch is a separate if,
        /// so any other string does nothing. Add and Import reload the first page afterwards, while
        /// Mod reloads only the edited row.
        /// </summary>
        void Menu(string operType)
        {
            if (operType.Equals("Add"))
            {
                try
                {
                    // The dialog's view model is told it is adding. A true DialogResult triggers a
                    // fresh first-page query so the new record appears.
                    ReplenishmentAddWindow win = new ReplenishmentAddWindow();
                    (win.DataContext as ReplenishmentAddWindowViewModel).OperType = "Add";

                    win.ShowDialog();
                    bool? result = win.DialogResult;
                    if (result == true)
                    {
                        Query("1");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
            #region Edit
            if (operType.Equals("Mod"))
            {
                // Collects the IDs of checked rows, and editing requires exactly one. A null
                // DataList also shows the prompt.
                var dataRows = DataList?.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString() ?? "False"))
                    .AsEnumerable().Select(i => i["ID"].ToString()).ToList();
                if (dataRows == null || dataRows.Count != 1)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
                try
                {
                    // Hands the dialog the checked DataRow itself along with OperType "Mod", so
                    // the edit window starts from the row's current values.
                    var win = new ReplenishmentAddWindow();
                    (win.DataContext as ReplenishmentAddWindowViewModel).Row = DataList.AsEnumerable().First(i => i["ID"].ToString() == dataRows[0]);
                    (win.DataContext as ReplenishmentAddWindowViewModel).OperType = "Mod";
                    win.ShowDialog();
                    bool? result = win.DialogResult;
                    if (result == true)
                    {
                        // Refreshes only the edited row from the database, so the rest of the grid
                        // and its selections are kept.
                        UpdateRow(dataRows[0].ToString()
                            .Convert<int?>()
                            .Convert<int?>());
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
            #endregion
            #region Delete
            if (operType.Equals("Del"))
            {
                // dataRows is a lazy query, so Count() and the foreach below each re-run the
                // IsSelected filter. Rows are collected into delRows so they are removed only
                // after the server confirms.
                var dataRows = DataList?.AsEnumerable()
                    .Where(i => bool.Parse(i["IsSelected"].ToString() ?? "False"));
                if (dataRows != null && dataRows.Count() > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.Tips.ConfirmDelete"), Language.Get("Lang.Title.Alert"),
                                              MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        try
                        {
                            List<object> lops = new List<object>();
                            var delRows = new List<DataRow>();
                            foreach (var row in dataRows)
                            {
                                var dict = new Dictionary<string, int>();
                                dict.Add("id", int.Parse(row["ID"].ToString()));
                                lops.Add(dict);
                                delRows.Add(row);
                            }
                            // Serialises to an array of single-key objects, for example IDs 7 and
                            // 9 become [{"id":7},{"id":9}].
                            var json = JsonConvert.SerializeObject(lops);

                            var rs = DataRequest.Post<int?>("/charge/delete", json, 300000);

                            if (rs.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                foreach (var row in delRows)
                                {
                                    DataList.Rows.Remove(row);
                                }

                                // DefaultView.ToTable builds a new table instance, and assigning
                                // it to DataList raises the change the grid listens for.
                                DataList = DataList.DefaultView.ToTable();
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed")+" "+ rs.Message);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Exception:" + ex.Message);
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            #endregion

            #region Import
            // Reloads the first page after the import dialog closes, whatever its result.
            // Exceptions are written to the console and rethrown to the caller.
            if (operType.Equals("Import"))
            {
                try
                {
                    ReplenshImportWindow win = new ReplenshImportWindow();

                    win.ShowDialog();
                    Query("1");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
            }
            #endregion
        }

        void Refresh()
        {
            Query("1");
        }
        /// <summary>
        /// An empty string falls back to a full first-page Query. Otherwise rows are matched
        /// exactly on one waybill number bound as a parameter, and the SQL is not passed through
        /// SqlUtils.ConvertSql, so no paging applies.
        /// </summary>
        public void Search(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                Query("1");
                return;
            }
            try
            {
                string strsql;
                string wheresql = "and t.waybill_num=?";
                List<object> parameters = new List<object>();
                parameters.Add(str);
                strsql = string.Format(BaseSql, wheresql);
                if (!string.IsNullOrEmpty(strsql))
                {
                    BackgroundWorker bg = new BackgroundWorker();
                    bg.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // DoWork runs on a pool thread while DataList is bound to the UI, so
                            // clearing it is marshalled through the dispatcher.
                            Application.Current.Dispatcher.Invoke(new Action(() => DataList?.Clear()));

                            IsLoading = true;
                            var dt = DataRequest.Query(strsql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);

                            e.Result = dt;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    bg.RunWorkerCompleted += (sender, e) =>
                    {
                        // If DoWork failed, e.Result stays null and the previous DataList is kept,
                        // although it may already have been cleared above.
                        DataList = e.Result as DataTable ?? DataList;
                        TotalCount = DataList?.Rows.Count ?? 0;
                        IsLoading = false;
                    };
                    bg.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Sets only the ClientName filter from the chosen client. Query must run afterwards for
        /// the filter to take effect.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow win = new ClientSelectWindow();
            bool? result = win.ShowDialog();
            if (result == true)
            {
                ClientName = win.ClientName;
            }
        }

        /// <summary>
        /// Builds the filter from every non-empty criterion and runs it in the background. Type "1"
        /// starts a fresh load that replaces DataList, and type "2" fetches the next window and
        /// appends it. The ? markers are positional, so each parameters.Add must happen in the same
        /// order its marker is appended to str.
        /// </summary>
        void Query(string type)
        {
            List<object> parameters = new List<object>();
            string str = "";
            if (!string.IsNullOrEmpty(ClientName))
            {
                // Both sides are upper-cased, so the client match is a case-insensitive contains.
                // The user, manager, service and settler filters below are case-sensitive
                // contains.
                parameters.Add("%" + ClientName.ToUpper() + "%");
                str += "and upper(c.name) like ?";
            }
            if (!string.IsNullOrEmpty(CreateUser))
            {
                parameters.Add("%" + CreateUser + "%");
                str += "and  t.create_user like ?";
            }
            if (!string.IsNullOrEmpty(Managerment))
            {
                parameters.Add("%" + Managerment + "%");
                str += " and t.manager_name like ?";
            }
            if (!string.IsNullOrEmpty(CustomerServicel))
            {
                parameters.Add("%" + CustomerServicel + "%");
                str += " and c.service_user_name like ?";
            }
            if (!string.IsNullOrEmpty(SetterName))
            {
                parameters.Add("%" + SetterName + "%");
                str += " and c.settler_name like ?";
            }
            if (!string.IsNullOrEmpty(SettlementMode))
            {
                parameters.Add(SettlementMode);
                str += string.Format(" and c.settlement_mode=?");
            }
            // The type filter is skipped only when the value equals the localized "Lang.None"
            // text. A null type is bound as an empty string.
            if (ReplenishmentType != Language.Get("Lang.None"))
            {
                parameters.Add(ReplenishmentType ?? "");
                str += " and t.type = ?";
            }

            if (BillStatus != null)
            {
                if (BillStatus == 100)
                {
                    str += " and tc.status is null";
                }
                else
                {
                    parameters.Add(BillStatus);
                    str += " and tc.status = ?";
                }
            }
            if (!string.IsNullOrWhiteSpace(WaybillNumber))
            {
                // Splits on runs of whitespace, so "A1  B2\nC3" adds three parameters. str2
                // becomes ",?,?,?", and Substring trims it to "?,?,?" inside the IN list.
                var nums = Regex.Split(WaybillNumber.Trim(), @"[\s]+");
                string str2 = "";
                foreach (var num in nums)
                {
                    parameters.Add(num);
                    str2 += ",?";
                }
                str += string.Format(" and t.waybill_num in ({0})", str2.Substring(1));
            }
            // trunc drops the time part, so both date bounds are inclusive whole days. The
            // invariant culture keeps the yyyy-MM-dd text independent of the user's locale,
            // matching the to_date mask.
            if (BeginDate != null)
            {
                string sTemP = BeginDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                parameters.Add(sTemP);
                str += " and trunc(t .create_date)>=to_date(?,'yyyy-MM-dd')";
            }
            if (EndDate != null)
            {
                string sTemP = EndDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                parameters.Add(sTemP);
                str += " and trunc(t .create_date)<=to_date(?,'yyyy-MM-dd')";
            }
            //分页
            if (type == "1")
            {
                // A fresh load starts the window at RowsStart = PageCount and RowsEnd = 0. Each
                // type "2" call then moves the old start to the end and adds 5000: with PageCount
                // 5000 the windows go (5000,0), then (10000,5000), then (15000,10000).
                PageArgument.RowsStart = PageCount;
                PageArgument.RowsEnd = 0;
            }
            if (type == "2")
            {
                PageArgument.RowsEnd = PageArgument.RowsStart;
                PageArgument.RowsStart += 5000;
            }

            string sql = string.Format(BaseSql, str);
            sql = SqlUtils.ConvertSql(sql, PageArgument.RowsStart, PageArgument.RowsEnd);
            if (!string.IsNullOrEmpty(sql))
            {
                BackgroundWorker bg = new BackgroundWorker();
                bg.DoWork += (sender, e) =>
                {
                    try
                    {
                        // Only a fresh load clears the grid first. A next-page load leaves the
                        // rows already shown in place.
                        if (type == "1")
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() => DataList?.Clear()));
                        }
                        IsLoading = true;
                        var dt = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);

                        e.Result = dt;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                };
                bg.RunWorkerCompleted += (sender, e) =>
                {
                    DataTable dt = e.Result as DataTable;
                    if (dt != null)
                    {
                        // A next-page result is added row by row through ItemArray so the rows
                        // join the existing bound table. If DataList is still null, the result
                        // simply becomes the table.
                        if (type == "1" || DataList == null)
                        {
                            DataList = dt;
                        }
                        else if (type == "2")
                        {
                            foreach (DataRow row in dt.Rows)
                            {
                                DataList.Rows.Add(row.ItemArray);
                            }
                        }
                    }
                    // Counts the rows currently loaded into DataList, not the total number of
                    // matches in the database.
                    TotalCount = DataList?.Rows.Count ?? 0;
                    IsLoading = false;
                };
                bg.RunWorkerAsync();
            }
        }
    }
}
