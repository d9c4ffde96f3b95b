/*
 * Lists client contract records for a WPF screen and runs actions on the rows the user has ticked.
 * Query builds a parameterised SQL filter from the bound filter properties, runs it on a
 * BackgroundWorker and then replaces or extends DataList. The keep, remove, save, delete, modify
 * and detail actions all pick rows whose IsSelected column parses as true, so they only work once
 * a query has filled DataList. SaveSelected stores a copy of the ticked rows in SaveData, and
 * Return later puts that copy back into DataList.
 */
using Common;
using Common.Export;
using Common.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.MarketingActivityManagement;
using WELRINO.Base.Views.WIN;
using MessageBox = System.Windows.MessageBox;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using DataTable = System.Data.DataTable;
using WELRINO.Base.Data;


namespace WELRINO.Base.ViewModels.MarketingActivityManagement
{
    /// <summary>
    /// 客户合同计划管理
    /// </summary>
    public class ContractPlanManagementViewModel : NotificationObject
    {
        /// <summary>
        /// Set after each query to the number of rows that query fetched, as text, not to the size
        /// of DataList after rows are appended.
        /// </summary>
        private string _totalCount;
        public string TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                this.RaisePropertyChanged("TotalCount");
            }
        }
        private DateTime? _endTime;
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                this.RaisePropertyChanged("EndTime");
            }
        }
        private DateTime? _startTime;
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                this.RaisePropertyChanged("StartTime");
            }
        }
        /// <summary>
        /// Query and TimeTextClick compare this text with the localized labels to pick CREATE_DATE
        /// or BEGIN_TIME, so it must equal one of those two labels exactly.
        /// </summary>
        private String _timeText = Language.Get("Lang.CreationTime");
        public String TimeText
        {
            get { return _timeText; }
            set
            {
                _timeText = value;
                this.RaisePropertyChanged("TimeText");
            }
        }
        /// <summary>
        /// Visibility is held as a string; the SaveData setter switches it to "Visible" and Return
        /// sets it back to "Collapsed".
        /// </summary>
        private String _visible = "Collapsed";
        public String Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                this.RaisePropertyChanged("Visible");
            }
        }
        //SQL查询
        string BaseSql = @"SELECT t.*, tc.name, c.name clientname, c.auth_id, c.mobile_phone TELEPHONE, c.manager_name
                              FROM t_client_contract t
                              left join t_client c
                                on t.client_id = c.id
                              left join t_contract tc
                                on t.contract_id = tc.id
                             where 1=1 {0} order by t.create_date";
        /// <summary>
        /// Passed as an extra argument to string.Format, but BaseSql only has the {0} placeholder,
        /// so this value never reaches the SQL; rows are ordered by the ORDER BY written in
        /// BaseSql.
        /// </summary>
        string BaseSqlOrder = null;

        private DataTable _saveData;
        /// <summary>
        /// Holds a snapshot of ticked rows for Return. A non-empty table writes the backing field
        /// and raises Visible directly; a null or empty table leaves Visible as it was.
        /// </summary>
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                this.RaisePropertyChanged("SaveData");
            }
        }
        public DelegateCommand SaveSelectedCommand { get; private set; }


        /// <summary>
        /// client
        /// </summary>
        public DelegateCommand ClientCommand { get; private set; }
        /// <summary>
        /// 选择创建时间或生效时间
        /// </summary>
        public DelegateCommand TimeTextCommand { get; private set; }

        /// <summary>
        /// 返回
        /// </summary>
        public DelegateCommand ReturnCommand { get; private set; }
        /// <summary>
        /// 保留选中数据
        /// </summary>
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        /// <summary>
        /// 删除选中数据
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        //生成表
        private DataTable _dataList;
        private string _contractPlanName;
        private string _clientName;
        private int? _clientId;
        private string _handlePerson;
        private DataRowView _row;
        private int? _selectedIndex;
        /// <summary>
        /// Positional values for the "?" placeholders, created anew on each Query; values must be
        /// added in the same order as their SQL fragments.
        /// </summary>
        private List<object> parameters;
        private bool? _isLoading = false;

        /// <summary>
        /// 导出文件
        /// </summary>
        public DelegateCommand ExportCommand { get; set; }
        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; set; }
        public DelegateCommand RowDoubleClickCommand { get; set; }
        public DelegateCommand<string> MenuCommand { get; set; }
        /// <summary>
        /// Only assigning a new table raises a DataList change; adding or removing rows in place
        /// (appending queries, RemoveSelectedItem) does not.
        /// </summary>
        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
            }
        }


        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }
        public int? SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                this.RaisePropertyChanged("SelectedIndex");
            }
        }
        //loading动画
        public bool? IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }
        /// <summary>
        /// 合同名称
        /// </summary>
        public string ContractPlanName
        {
            get { return _contractPlanName; }
            set
            {
                _contractPlanName = value;
                this.RaisePropertyChanged("ContractPlanName");
            }
        }
        /// <summary>
        /// 客户名
        /// </summary>
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }
        /// <summary>
        /// 客户编号
        /// </summary>
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }
        /// <summary>
        /// 处理人
        /// </summary>
        public string HandlePerson
        {
            get { return _handlePerson; }
            set
            {
                _handlePerson = value;
                this.RaisePropertyChanged("HandlePerson");
            }
        }
        /// <summary>
        /// Only wires commands to handlers; nothing is loaded until QueryCommand runs.
        /// </summary>
        public ContractPlanManagementViewModel()
        {
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ClientCommand = new DelegateCommand(Client);
            TimeTextCommand = new DelegateCommand(TimeTextClick);

            ReturnCommand = new DelegateCommand(Return);
            ExportCommand = new DelegateCommand(Export);
            QueryCommand = new DelegateCommand<string>(Query);
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            MenuCommand = new DelegateCommand<string>(Menu);

        }
        /// <summary>
        /// Keeps only the ticked rows. Clone copies the schema without rows, each ticked row is
        /// copied in through ItemArray, and the new table replaces DataList. An IsSelected value
        /// that bool.Parse cannot read throws and ends up in the message box.
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                var a = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dtA = new DataTable();
                dtA = DataList.Clone();
                foreach (DataRow pRow in a)
                {
                    dtA.Rows.Add(pRow.ItemArray);
                }
                DataList = dtA;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        private void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // ToList takes the matches first, because removing rows while enumerating the
                // table would change the collection during enumeration and throw.
                var a = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                foreach (DataRow pRow in a)
                {
                    DataList.Rows.Remove(pRow);
                }

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Copies the ticked rows the same way KeepSelectedItem does, but stores the copy in
        /// SaveData and leaves DataList unchanged. With nothing ticked, SaveData becomes an empty
        /// table and Visible stays as it was.
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                //选中的数据
                var a = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dtA = new DataTable();
                dtA = DataList.Clone();
                foreach (DataRow pRow in a)
                {
                    dtA.Rows.Add(pRow.ItemArray);
                }
                SaveData = dtA;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Swaps the saved snapshot back in as the whole list; if SaveSelected never ran, DataList
        /// becomes null.
        /// </summary>
        public void Return()
        {
            try
            {
                DataList = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Needs a table with columns, though it may have no rows. Each export column pairs a
        /// localized header with a result column name; TELEPHONE and CLIENTNAME are aliases from
        /// BaseSql. The export window gets the same DataList reference and opens without blocking.
        /// </summary>
        private void Export()
        {
            if (this.DataList == null || this.DataList.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            List<ExcelGridTextColumn> eList = new List<ExcelGridTextColumn> { };
            eList.Add(new ExcelGridTextColumn(Language.Get("Lang.CreateTime"), "CREATE_DATE"));
            eList.Add(new ExcelGridTextColumn(Language.Get("Lang.EntryIntoForceTime"), "BEGIN_TIME"));
            eList.Add(new ExcelGridTextColumn(Language.Get("Lang.RechargeAmount"), "AMOUNT"));
            eList.Add(new ExcelGridTextColumn(Language.Get("Lang.PrincipalPhone"), "TELEPHONE"));
            eList.Add(new ExcelGridTextColumn(Language.Get("Lang.CliendId"), "AUTH_ID"));
            eList.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENTNAME"));
            eList.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
            eList.Add(new ExcelGridTextColumn(Language.Get("Lang.ContractName"), "NAME"));
            eList.Add(new ExcelGridTextColumn(Language.Get("Lang.InvalidDate"), "END_TIME"));
            var export = new ExportWindow();
            (export.DataContext as ExportViewModel).DataSouce = this.DataList;
            (export.DataContext as ExportViewModel).Columns = eList;
            (export.DataContext as ExportViewModel).Name = Language.Get("Lang.ContractPlanManagement");
            export.Show();
        }
        /// <summary>
        /// 选择创建时间或生效时间
        /// </summary>
        public void TimeTextClick()
        {
            if (TimeText == (Language.Get("Lang.CreationTime")))
            {
                TimeText = Language.Get("Lang.EntryIntoForceTime");
            }
            else if (TimeText == (Language.Get("Lang.EntryIntoForceTime")))
            {
                TimeText = Language.Get("Lang.CreationTime");
            }
        }
        /// <summary>
        /// 调用client
        /// </summary>
        public void Client()
        {
            ClientSelectWindow window = new ClientSelectWindow();
            bool? result = window.ShowDialog();
            if (result == true)
            {
                ClientName = window.ClientName;
                ClientId = window.ClientId;
            }
        }
        /// <summary>
        /// Type "1" replaces the list and "2" appends to it. Any other type replaces the list only
        /// when DataList is null. Example: with ClientName and ContractPlanName set and no dates,
        /// the fragment is " and c.id=? and tc.name like '%'||?||'%' " and parameters hold
        /// [ClientId, ContractPlanName].
        /// </summary>
        private void Query(string type)
        {
            try
            {
                string sqlParams = "";
                parameters = new List<object>();
                // The check is on ClientName, but the value bound is ClientId, which only Client()
                // sets.
                if (!string.IsNullOrEmpty(ClientName))
                {
                    sqlParams += " and c.id=?";
                    parameters.Add(ClientId);
                }
                if (!string.IsNullOrEmpty(ContractPlanName))
                {
                    // The wildcards are joined in SQL with ||, so the typed text is sent as a
                    // bound value and not spliced into the statement.
                    sqlParams += $" and tc.name like '%'||?||'%' ";
                    parameters.Add(ContractPlanName);
                }
                // Only null is tested here, so an empty HandlePerson still adds this clause.
                if (HandlePerson != null)
                {
                    sqlParams += $" and c.manager_name like '%'||?||'%' ";
                    parameters.Add(HandlePerson);
                }
                // With both dates set, both ends are inclusive whole days. Dates on both sides are
                // formatted as yyyy-MM-dd text, and for that format text order equals date order.
                if(((StartTime)!=null) && ((EndTime) != null))
                {
                    if (TimeText == Language.Get("Lang.CreationTime"))
                    {
                        string StartTime_ = StartTime?.ToString("yyyy-MM-dd");
                        parameters.Add(StartTime_);
                        sqlParams += $" and to_char(t.CREATE_DATE,'yyyy-MM-dd') >= ?";
                        string EndTime_ = EndTime?.ToString("yyyy-MM-dd");
                        parameters.Add(EndTime_);
                        sqlParams += $" and to_char(t.CREATE_DATE,'yyyy-MM-dd') <= ?";

                    }
                    else
                    {
                        string StartTime_ = StartTime?.ToString("yyyy-MM-dd");
                        parameters.Add(StartTime_);
                        sqlParams += $" and to_char(t.BEGIN_TIME,'yyyy-MM-dd') >= ?";
                        string EndTime_ = EndTime?.ToString("yyyy-MM-dd");
                        parameters.Add(EndTime_);
                        sqlParams += $" and to_char(t.BEGIN_TIME,'yyyy-MM-dd') <= ?";
                    }
                }
                else
                {
                    // With only one date set, the filter matches that single day exactly; EndTime
                    // is used when it is the one that is set.
                    if ((EndTime ?? StartTime) != null)
                    {
                        if (TimeText == Language.Get("Lang.CreationTime"))
                        {
                            string dateTime_ = (EndTime ?? StartTime)?.ToString("yyyy-MM-dd");
                            parameters.Add(dateTime_);
                            sqlParams += $" and to_char(t.CREATE_DATE,'yyyy-MM-dd') = ? ";
                        }
                        else
                        {
                            string dateTime_ = (EndTime ?? StartTime)?.ToString("yyyy-MM-dd");
                            parameters.Add(dateTime_);
                            sqlParams += $" and to_char(t.BEGIN_TIME,'yyyy-MM-dd') = ? ";
                        }

                    }
                }

                // The inner Format puts the fragments after "where 1=1". The outer call reformats
                // that result with no arguments, so the result must not contain braces; none of
                // the fragments do.
                string sql = string.Format(string.Format(BaseSql, sqlParams, BaseSqlOrder));
                if (!string.IsNullOrEmpty(sql))
                {
                    if (type == "1")
                    {
                        // Clears the rows right away, so the grid is empty while the new query
                        // runs.
                        DataList?.Clear();
                    }
                    // DoWork runs on a pool thread. RunWorkerCompleted is raised on the thread
                    // that started the worker, here the UI thread, so DataList is assigned there.
                    BackgroundWorker bg = new BackgroundWorker();
                    bg.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // Reads the parameters field when the worker runs and passes its
                            // values in placeholder order.
                            DataTable dt = DataRequest.Query(sql, this.parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dt;
                        }
                        catch (Exception ex)
                        {
                            // After a failure e.Result stays null, so the completion handler
                            // assigns nothing.
                            MessageBox.Show(ex.Message);
                        }
                    };
                    bg.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable dt = (DataTable)e.Result;
                        if (dt != null)
                        {
                            if (type == "1" || DataList == null)
                            {
                                DataList = dt;
                            }
                            else if (type == "2")
                            {
                                // Appends copies by ItemArray, which needs the same column layout
                                // as the current table; rows already in the list are not checked
                                // for duplicates.
                                foreach (DataRow pRow in dt.Rows)
                                {
                                    DataList.Rows.Add(pRow.ItemArray);
                                }
                            }
                            // Counts only this batch, so after an append it is smaller than the
                            // list.
                            TotalCount = dt.Rows.Count.ToString();
                        }
                        // Also reached when the query failed and DataList is still null or empty.
                        if (this.DataList == null || this.DataList.Rows.Count == 0)
                        {
                            Toast.Show(Language.Get("Lang.QueryEmpty"));
                        }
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
        private void Export(string aOperType)
        {

        }
        /// <summary>
        /// 右键单击
        /// </summary>
        /// <param name="aOperType"></param>
        private void Menu(string aOperType)
        {
            #region 合同管理
            if (aOperType.Equals("ContractManagement"))
            {
                try
                {
                    ContractManagementWindow window = new ContractManagementWindow();
                    window.ShowDialog();
                }
                catch (Exception)
                {

                }
            }
            #endregion
            #region 删除
            if (aOperType.Equals("Delete"))
            {
                try
                {
                    // Collects the ID column of every ticked row; null when no query has run yet.
                    List<string> IdList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                    if (IdList != null && IdList.Count > 0)
                    {
                        if (System.Windows.MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.User"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                        {
                            // Builds the request body as a JSON array of objects; for IDs "7" and
                            // "9" it serializes to [{"id":7},{"id":9}].
                            List<object> idList = new List<object>();
                            foreach (var id in IdList)
                            {
                                // 创建一个字典
                                Dictionary<string, long> dict = new Dictionary<string, long>();
                                // 将id添加到字典中
                                dict.Add("id", long.Parse(id.ToString()));
                                // 将字典添加到列表中
                                idList.Add(dict);
                            }
                            try
                            {

                                // 将列表转换为JSON字符串
                                string storeGoodId = JsonConvert.SerializeObject(idList);


                                // Only a Status of exactly "success" counts as deleted; the list
                                // is then reloaded in replace mode.
                                var requestResult = DataRequest.Post<int?>("/contract/client/delete", storeGoodId, 300000);
                                if (requestResult.Status == "success")
                                {
                                    Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                    Query("1");
                                }
                                else
                                {
                                    MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + requestResult.Message);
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
                        MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    }
                }
                catch (Exception)
                {

                }
            }
            #endregion
            #region  批量添加
            // Reloads the list only when the batch-add dialog returns true.
            if (aOperType.Equals("BatchAdd"))
            {
                try
                {
                    ClinetContractBatchAddWindow we = new ClinetContractBatchAddWindow();
                    bool? result = we.ShowDialog();
                    if (result == true)
                    {
                        Query("1");
                    }
                }
                catch (Exception er)
                {
                    MessageBox.Show("Exception:" + er.Message);
                }
            }
            #endregion
            #region 修改
            // Needs exactly one ticked row; the loop body runs once and ends with break. A true
            // dialog result reloads the list in replace mode.
            if (aOperType.Equals("Mod"))
            {
                try
                {
                    List<string> IdList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                    if (IdList != null && IdList.Count == 1)
                    {
                        try
                        {
                            foreach (var id in IdList)
                            {
                                AddGroupPurchaseWindow we = new AddGroupPurchaseWindow();
                                (we.DataContext as AddGroupPurchaseViewModel).Id = Common.Utils.Converter.Convert<long?>(id.ToString());
                                (we.DataContext as AddGroupPurchaseViewModel).Titile = "修改";
                                bool? result = we.ShowDialog();
                                if (result == true)
                                {
                                    Query("1");
                                }
                                break;
                            }
                        }
                        catch (Exception er)
                        {
                            MessageBox.Show("Exception:" + er.Message);
                        }
                    }
                    else
                    {
                        MessageUtils.OnlyOneCanBeSelected();
                    }
                }
                catch (Exception er)
                {
                    MessageBox.Show("Exception:" + er.Message);
                }

            }
            #endregion
            #region 详情
            // Uses the same one-row rule as modify, but shows the dialog without reloading
            // afterwards.
            if (aOperType.Equals("Details"))
            {
                try
                {
                    List<string> IdList = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                    if (IdList != null && IdList.Count == 1)
                    {
                        try
                        {
                            foreach (var id in IdList)
                            {
                                ClinetContractUpdateWindow we = new ClinetContractUpdateWindow();
                                (we.DataContext as ClinetContractUpdateViewModel).Id = Common.Utils.Converter.Convert<long?>(id.ToString());
                                we.ShowDialog();
                                break;
                            }
                        }
                        catch (Exception er)
                        {
                            MessageBox.Show("Exception:" + er.Message);
                        }
                    }
                    else
                    {
                        MessageUtils.OnlyOneCanBeSelected();
                    }
                }
                catch (Exception er)
                {
                    MessageBox.Show("Exception:" + er.Message);
                }

            }
            #endregion
        }
        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {
            Query("1");
        }
        /// <summary>
        /// Opens details through the Menu path, so it acts on the single ticked row and not on Row
        /// or SelectedIndex.
        /// </summary>
        private void RowDoubleClick()
        {
            Menu("Details");
        }
    }
}
