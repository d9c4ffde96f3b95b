/*
 * Backs a WPF contract-list screen. It loads rows from t_contract into DataList, narrows that
 * table to the rows whose IsSelected value is true, exports it through ExportWindow, and opens
 * dialogs to add or view a contract or to pick a client. The commands created in the constructor
 * are the entry points the view binds to, and each one replaces or edits DataList, whose change
 * notice refreshes the grid. SaveSelected stores a copy of the checked rows in SaveData and shows
 * the return control through Visible. Return later puts SaveData back as DataList and hides that
 * control, so it only restores rows after SaveSelected has run. The add and detail dialogs reload
 * the full table through Query when they close with a true result.
 */
using Common;
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.MarketingActivityManagement;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.MarketingActivityManagement
{
    /// <summary>
    /// Holds the grid state (DataList, Row, SaveData), the filter fields and the commands as
    /// bindable properties. Each setter stores its value and then raises PropertyChanged under the
    /// property's own name, so bound controls refresh.
    /// </summary>
    public class ContractManagementViewModel : NotificationObject
    {
        private int _pageCount;
        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                _pageCount = value;
                this.RaisePropertyChanged("PageCount");
            }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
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
        private DataTable _goodsData;
        private string _groupBuyingManageName;
        /// <summary>
        /// 团购名称
        /// </summary>
        public string GroupBuyingManageName
        {
            get { return _groupBuyingManageName; }
            set
            {
                _groupBuyingManageName = value;
                this.RaisePropertyChanged("GroupBuyingManageName");
            }
        }
        private int? _groupBuyingStatus;
        /// <summary>
        /// 进行状态
        /// </summary>
        public int? GroupBuyingStatus
        {
            get { return _groupBuyingStatus; }
            set
            {
                _groupBuyingStatus = value;
                this.RaisePropertyChanged("GroupBuyingStatus");
            }
        }
        /// <summary>
        /// 时间类型
        /// </summary>
        private string _timeText = Language.Get("Lang.CreationTime");
        /// <summary>
        /// Starts as the localized creation-time label, which is read once when the view model is
        /// constructed.
        /// </summary>
        public string TimeText
        {
            get { return _timeText; }
            set
            {
                _timeText = value;
                this.RaisePropertyChanged("TimeText");
            }
        }

        /// <summary>
        /// Holds a Visibility name as text rather than the enum. It starts as "Collapsed", becomes
        /// "Visible" when SaveData receives a non-empty table, and Return sets it back to
        /// "Collapsed".
        /// </summary>
        private string _visible = "Collapsed";
        public string Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                this.RaisePropertyChanged("Visible");
            }
        }

        /// <summary>
        /// Selects every column and row of t_contract with no filter or order, and Query runs it
        /// exactly as written.
        /// </summary>
        private string BaseSql = "select * from t_contract";
        private string BaseSqlOrder;
        /// <summary>
        /// 拷贝数据的表
        /// </summary>
        private DataTable _saveData;
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                // Only a table with at least one row shows the return control. A null or empty
                // table leaves Visible as it was. Because the backing field is written directly,
                // the Visible change notice has to be raised here by hand.
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    this.RaisePropertyChanged("Visible");
                }
                this.RaisePropertyChanged("SaveData");
            }
        }

        private DataTable _dataList;
        /// <summary>
        /// 数据列表
        /// </summary>
        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                this.RaisePropertyChanged("DataList");
            }
        }
        /// <summary>
        /// 数据集合行
        /// </summary>
        private DataRowView _row;
        /// <summary>
        /// 数据集合行
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        private int? _selectedIndex;
        /// <summary>
        /// 当前选中的索引
        /// </summary>
        public int? SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                this.RaisePropertyChanged("SelectedIndex");
            }
        }

        private bool? _isLoading = false;
        /// <summary>
        /// 读取数据
        /// </summary>
        public bool? IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        #region 属性字段
        private string _contractPlanName;
        //名称
        public string ContractPlanName
        {
            get { return _contractPlanName; }
            set
            {
                _contractPlanName = value;
                this.RaisePropertyChanged("ContractPlanName");
            }
        }
        private string _clientName;
        //客户名称
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }
        private int? _clientId;
        //客户ID
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }
        private string _handlePerson;
        //经办人
        public string HandlePerson
        {
            get { return _handlePerson; }
            set
            {
                _handlePerson = value;
                this.RaisePropertyChanged("HandlePerson");
            }
        }
        #endregion
        /// <summary>
        /// Wires each command to its handler. In this class the command properties are assigned
        /// only here, so they exist as soon as the view binds.
        /// </summary>
        public ContractManagementViewModel()
        {
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);
            ExportCommand = new DelegateCommand(Export);
            QueryCommand = new DelegateCommand<string>(this.Query);
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            MenuCommand = new DelegateCommand<string>(this.Menu);
        }
        /// <summary>
        /// 保留选择的项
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
                // Keeps the rows whose IsSelected text parses as true. A value that bool.Parse
                // cannot read, such as the empty string a DBNull gives, throws FormatException,
                // and the catch shows that as a message.
                List<DataRow> list = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dt = new DataTable();
                // Clone copies only the schema. Adding ItemArray then creates fresh rows holding
                // copied values, because a row that still belongs to DataList cannot be added to a
                // second table.
                dt = DataList.Clone();
                foreach (DataRow item in list)
                {
                    dt.Rows.Add(item.ItemArray);
                }
                // Assigning a new table raises the DataList notice, so the grid rebinds to just
                // the kept rows. If nothing is checked, the grid shows an empty table with the
                // same columns.
                DataList = dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 移除选中的项
        /// </summary>
        private void RemoveSelectedItem()
        {
            try
            {
                if(DataList==null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // ToList gathers the matches first, because removing rows while the query still
                // enumerates the table would change the collection mid-loop. Rows are removed in
                // place, so DataList keeps the same table object and the grid learns of the
                // removals through the table's own row events.
                foreach (var item in DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList())
                {
                    DataList.Rows.Remove(item);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 保留勾选的行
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
                // Uses the same selection and copy as KeepSelectedItem, but the result goes to
                // SaveData and DataList is left unchanged.
                List<DataRow> list = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dt = new DataTable();
                dt = DataList.Clone();
                foreach (DataRow item in list)
                {
                    dt.Rows.Add(item.ItemArray);
                }
                // Passing through the SaveData setter also shows the return control when the copy
                // has rows. For example, three checked rows out of ten give a three-row SaveData
                // while the grid still lists all ten.
                SaveData = dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 返回和撤销
        /// </summary>
        public void Return()
        {
            try
            {
                // DataList receives the same table object as SaveData, not a copy, so later
                // in-place removals on DataList also change SaveData. If nothing was saved,
                // DataList becomes null.
                DataList = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        ///  导出
        /// </summary>
        private void Export()
        {
            // A missing table, or one with no columns, stops before any window opens. A table that
            // has columns but no rows still goes on to export.
            if (DataList == null || DataList.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // Each entry pairs a localized header with a DataList column name, in the order
            // listed, so a renamed column in the query result has to be renamed here too.
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CreateTime"), "CREATE_DATE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.EntryIntoForceTime"), "BEGIN_TIME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.RechargeAmount"), "AMOUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.PrincipalPhone"), "TELEPHONE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CliendId"), "AUTH_ID"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Client"), "CLIENTNAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ContractName"), "CONTRACTNAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.InvalidDate"), "END_TIME"));
            var win = new ExportWindow();
            (win.DataContext as ExportViewModel).DataSouce = DataList;
            (win.DataContext as ExportViewModel).Columns = columns;
            (win.DataContext as ExportViewModel).Name = Language.Get("Lang.ContractPlanManagement");
            // Show is modeless, so this method returns at once while the export window keeps the
            // DataList table it was handed.
            win.Show();
        }
        /// <summary>
        /// 客户
        /// </summary>
        public void Client()
        {
            ClientSelectWindow win = new ClientSelectWindow();
            // ShowDialog returns a nullable bool, and only an explicit true copies the chosen name
            // and ID. Closing or cancelling the dialog leaves both values unchanged.
            var res = win.ShowDialog();
            if (res == true)
            {
                ClientName = win.ClientName;
                ClientId = win.ClientId;
            }
        }
        private void Query(string type)
        {
            try
            {
                // Replaces DataList with the full result of BaseSql, passing
                // DataColumnUtils.IsSelectedDefaultFalse. If the request throws, the message is
                // shown and DataList keeps its previous table.
                DataList = DataRequest.Query(BaseSql, DataColumnUtils.IsSelectedDefaultFalse);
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
        /// 菜单
        /// </summary>
        /// <param name="aOperType">Add,Delete,Details（明细）</param>
        private void Menu(string aOperType)
        {
            // Equals is called on aOperType itself, so the command parameter must not be null. An
            // unmatched value such as "Edit" does nothing.
            if (aOperType.Equals("Delete"))
            {
                #region 删除
                try
                {
                    
                    // Collects the ID text of every checked row. The null-conditional yields null
                    // when DataList has no table.
                    List<string> listInfo = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                    List<string> dScope = listInfo;
                    // When at least one row is checked, the EnableNotDelete message is shown and
                    // the method returns here. With no checked rows, control goes to the
                    // PleaseCheckTheData message at the end.
                    if (dScope.Count > 0)
                    {
                        MessageBox.Show(Language.Get("Lang.EnableNotDelete"));
                        return;
                    } 
                    if (dScope.Count > 0)
                    {
                        if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.User"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                        {
                            // Each ID becomes its own one-key object, so checked IDs 7 and 9
                            // serialize to [{"id":7},{"id":9}]. long.Parse throws on non-numeric
                            // text.
                            List<object> list = new List<object>();
                            foreach (var str in dScope)
                            {
                                Dictionary<string, long> info = new Dictionary<string, long>();
                                info.Add("id", long.Parse(str.ToString()));
                                list.Add(info);
                            }
                            try
                            {
                                string s = JsonConvert.SerializeObject(list);
                                // Posts the JSON to /contract/delete with 300000 as the third
                                // argument. A "success" status shows a toast and reloads through
                                // Query, and any other status shows the returned message after the
                                // failure text.
                                var res = DataRequest.Post<int?>("/contract/delete", s, 300000);
                                if (res.Status == "success")
                                {
                                    Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                    Query("1");
                                }
                                else
                                {
                                    MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + res.Message);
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
                        MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    }
                }
                catch (Exception)
                {
                }
                #endregion
            }
            else if (aOperType.Equals("Add"))
            {
                #region 新增
                try
                {
                    // The edit window opened without an Id is the add path. A true dialog result
                    // reloads the list so the new contract appears.
                    var win = new ContractEditWindow();
                    var res = win.ShowDialog();
                    if (res == true)
                    {
                        this.Query("1");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
                #endregion
            }
            else if (aOperType.Equals("Details"))
            {
                #region 查看明细
                try
                {
                    // Row is the grid's current row, and its ID is parsed as int before the dialog
                    // opens. With no row selected, indexing Row throws, and the catch shows the
                    // message with the "Exception:" prefix.
                    var win = new ContractEditWindow();
                    (win.DataContext as ContractEditViewModel).Id = int.Parse(Row["ID"].ToString());
                    var res = win.ShowDialog();
                    if (res == true)
                    {
                        this.Query("1");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
                #endregion
            }
        }

        /// <summary>
        /// Reloads through Query, the same call made after a successful add, detail edit or delete.
        /// </summary>
        private void Refresh()
        {
            this.Query("1");
        }
        #region 权限
        /// <summary>
        /// Holds three Visibility flags for menu actions, each starting Collapsed. Each setter
        /// raises its own change notice so the bound menu items show or hide.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            private Visibility _modPackVisible = Visibility.Collapsed;
            public Visibility ModPackVisible
            {
                get { return _modPackVisible; }
                set
                {
                    _modPackVisible = value;
                    this.RaisePropertyChanged("ModPackVisible");
                }
            }
            private Visibility _forwardToVisible = Visibility.Collapsed;
            /// <summary>
            /// 转交权限
            /// </summary>
            public Visibility ForwardToVisible
            {
                get { return _forwardToVisible; }
                set
                {
                    _forwardToVisible = value;
                    this.RaisePropertyChanged("ForwardToVisible");
                }
            }
            private Visibility _modVisibility= Visibility.Collapsed;
            /// <summary>
            /// 修改权限
            /// </summary>
            public Visibility ModVisible
            {
                get { return _modVisibility; }
                set
                {
                    _modVisibility = value;
                    this.RaisePropertyChanged("ModVisible");
                }
            }
        }
        #endregion
        /// <summary>
        /// 双击事件
        /// </summary>
        private void RowDoubleClick()
        {
            // A double-click opens the same detail dialog as the Details menu item, so it depends
            // on Row already pointing at the clicked row.
            this.Menu("Details");
        }
        private void RefreshRow(int? id)
        {
            // A null id returns before any query is built or run.
            if(!id.HasValue)
            {
                return;
            }
            string whereStr = string.Format("where id={0} ", id);
            DataTable dataList = DataList.Clone();
            QuerySql = string.Format(string.Format(BaseSql, whereStr, BaseSqlOrder));
            // Fetches with IsSelectedDefaultTrue and true as the third argument. The ?. on the
            // result guards only against a null table, so Rows[0] still needs at least one
            // returned row.
            dataList = DataRequest.Query(QuerySql, DataColumnUtils.IsSelectedDefaultTrue, true);
            var dRow = dataList?.Rows[0];
            // DataTable.Select finds every row whose ID equals id and overwrites all of its values
            // with the fetched row's values. The row objects stay in place in the grid while their
            // contents change.
            DataList.Select(string.Format("[ID] = {0}", id)).ToList().ForEach(r => r.ItemArray = dRow.ItemArray);
        }

        /// <summary>
        /// These four commands have private setters, so only this class can replace them. The
        /// constructor creates each one once.
        /// </summary>
        public DelegateCommand SaveSelectedCommand { get; private set; }
        public DelegateCommand ReturnCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand ExportCommand { get; set; }
        public DelegateCommand<string> QueryCommand { get; set; }
        public DelegateCommand RowDoubleClickCommand { get; set; }
        public DelegateCommand<string> MenuCommand { get; set; }

        private List<object> parameters;
        private int _totalCount;
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                this.RaisePropertyChanged("TotalCount");
            }
        }
        private string _querySql;
        /// <summary>
        /// Holds the last SQL text built by RefreshRow and raises a change notice whenever it is
        /// set.
        /// </summary>
        public string QuerySql
        {
            get { return _querySql; }
            set
            {
                _querySql = value;
                this.RaisePropertyChanged("QuerySql");
            }
        }
    }
}
