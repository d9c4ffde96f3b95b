/*
 * Backs a WPF screen that lists group-buying activities from an Oracle query, lets the user
 * filter, check, export and save rows, and opens add, edit, view and delete actions. The
 * constructor wires each command to its handler. Query builds a parameterised WHERE fragment from
 * the bound filter properties, puts it into BaseSql and loads the result on a BackgroundWorker
 * into DataList. DataList is the table the grid and every other handler share, and each handler
 * reads the row's IsSelected column to find checked rows. SaveSelected copies the checked rows
 * into SaveData, which makes Visible show a second view, and Return puts that table back into
 * DataList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.MarketingActivityManagement;
using System.Text.RegularExpressions;
using WELRINO.Base.Include;
namespace WELRINO.Base.ViewModels.MarketingActivityManagement
{
    public class GroupBuyingActivityManagementViewModel : NotificationObject
    {
        public DelegateCommand SaveSelectedCommand { get; private set; }
        public DelegateCommand ReturnCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand ExportCommand { get; set; }
        /// <summary>
        /// The string argument picks the load mode: "1" replaces DataList with the result, and "2"
        /// appends the result rows to it.
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; set; }
        public DelegateCommand RowDoubleClickCommand { get; set; }
        /// <summary>
        /// The string argument names the action: "Delete", "Add", "Mod" or "Details".
        /// </summary>
        public DelegateCommand<string> MenuCommand { get; set; }
        private int _pageCount;
        private DateTime? _endTime;
        private DateTime? _startTime;
        private DataTable _goodsData;
        private string _groupBuyingManageName;
        private int? _groupBuyingStatus;
        /// <summary>
        /// Matched against the computed groupstatus column; null or "无" means no filter on it.
        /// </summary>
        private string _makeGroupStatus;
        /// <summary>
        /// Holds a Visibility name as text; it starts "Collapsed", the SaveData setter switches it
        /// to "Visible", and Return switches it back.
        /// </summary>
        private string _visible = "Collapsed";
        /// <summary>
        /// Format template: {0} receives WHERE fragments that each begin with "and", and {1}
        /// receives the ORDER BY text.
        /// </summary>
        private string BaseSql;
        private string BaseSqlOrder;
        private DataTable _saveData;
        private DataTable _dataList;
        private DataRowView _row;
        private int? _selectedIndex;
        private string _groupBuyingName;
        private string _groupBuyingNum;
        private bool? _isLoading = false;
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                _pageCount = value;
                RaisePropertyChanged("PageCount");
            }
        }

        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }


        public string GroupBuyingManageName
        {
            get { return _groupBuyingManageName; }
            set
            {
                _groupBuyingManageName = value;
                RaisePropertyChanged("GroupBuyingManageName");
            }
        }

        public int? GroupBuyingStatus
        {
            get { return _groupBuyingStatus; }
            set
            {
                _groupBuyingStatus = value;
                RaisePropertyChanged("GroupBuyingStatus");
            }
        }

        public string MakeGroupStatus
        {
            get { return _makeGroupStatus; }
            set
            {
                _makeGroupStatus = value;
                RaisePropertyChanged("MakeGroupStatus");
            }
        }

        public string Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                // Only a table with at least one row turns Visible on; null or empty tables leave
                // Visible unchanged.
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    // The backing field is written directly instead of through the Visible setter,
                    // so the change notification has to be raised here by hand.
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }
        }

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
                RaisePropertyChanged("Row");
            }
        }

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
        /// Set to true inside the worker's DoWork and back to false in its completion handler, so
        /// it brackets each background query.
        /// </summary>
        public bool? IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public string GroupBuyingName
        {
            get { return _groupBuyingName; }
            set
            {
                _groupBuyingName = value;
                RaisePropertyChanged("GroupBuyingName");
            }
        }

        /// <summary>
        /// Free text with one activity ID per line, which Query turns into an ID IN filter.
        /// </summary>
        public string GroupBuyingNum
        {
            get { return _groupBuyingNum; }
            set
            {
                _groupBuyingNum = value;
                RaisePropertyChanged("GroupBuyingNum");
            }
        }
        /// <summary>
        /// Only wires commands and prepares the SQL template; no data loads until QueryCommand
        /// runs.
        /// </summary>
        public GroupBuyingActivityManagementViewModel()
        {
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);
            ExportCommand = new DelegateCommand(Export);
            QueryCommand = new DelegateCommand<string>(Query);
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            MenuCommand = new DelegateCommand<string>(Menu);
            // The inner query adds three derived values per activity: category names joined with
            // wm_concat, NumberOfGroupBuyers (decode turns a missing count into 0), and useWeight,
            // the sum of weight * quantity across participant items. The middle query sets
            // groupstatus to the success text when weight_limit equals useWeight, to the failure
            // text when the current time is past end_time, and otherwise to the in-progress text.
            // The times are compared as 'yyyy-mm-dd hh24:mi:ss' strings, which sort in time order
            // because the format is fixed-width. The outer wrapper lets the WHERE fragment refer
            // to groupstatus and manager_name as t columns.
            BaseSql = @"
          SELECT t.* from (SELECT g.*,(case when g.weight_limit=g.useweight then '拼团成功'
           when to_char(sysdate,'yyyy-mm-dd hh24:mi:ss')>to_char(g.end_time,'yyyy-mm-dd hh24:mi:ss') then '拼团失败'
                else '拼团中' end) groupstatus FROM (SELECT t.*,
       (SELECT wm_concat(i.category_name)
          FROM t_group_activity_item i
         where t.id = i.group_activity_id) category_name,
        decode(pi.NumberOfGroupBuyers,null,0,pi.NumberOfGroupBuyers) NumberOfGroupBuyers,
       (SELECT sum(pi.weight * pi.quantity)
                                              FROM t_group_participate p 
                                              left join t_group_participate_item pi
                                                on p.id = pi.group_participate_id
                                              where p.group_activity_id = t.id
                                             ) useWeight,
       pi.manager_name
  FROM t_group_activity t
  left join (SELECT t.id,
                    count(1) NumberOfGroupBuyers,
                    max(p.manager_name) manager_name
                FROM t_group_participate p 
               left join t_group_activity t
                 on t.id = p.group_activity_id
               left join t_group_participate_item pi
                 on p.group_activity_id = pi.group_participate_id
              group by t.id) pi
    on t.id = pi.id
    ) g)t where 1=1 {0} {1}";
            BaseSqlOrder = "order by t.create_date DESC";
        }

        /// <summary>
        /// 保留所选项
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
                // bool.Parse needs each IsSelected cell to read "True" or "False"; any other value
                // throws and lands in the catch below.
                var rows = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable temp = new DataTable();
                // Clone copies only the columns; each ItemArray add copies the values, so the new
                // table does not share row objects with the old one.
                temp = DataList.Clone();
                foreach (var row in rows)
                {
                    temp.Rows.Add(row.ItemArray);
                }
                // Replacing the table hides unchecked rows from the view only; nothing is removed
                // from the database.
                DataList = temp;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 删除所选项
        /// </summary>
        private void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // The selection is materialised with ToList first, because removing from Rows
                // while still enumerating it would fail.
                var rows = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (var row in rows)
                {
                    // Removal is done in place on the existing table, so the grid picks up the
                    // change through the DataTable's own events without a property change.
                    DataList.Rows.Remove(row);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void SaveSelected()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                // Same selection copy as KeepSelectedItem, but the result goes to SaveData and
                // DataList is left unchanged.
                var rows = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable temp = new DataTable();
                temp = DataList.Clone();
                foreach (var row in rows)
                {
                    temp.Rows.Add(row.ItemArray);
                }
                // Going through the setter turns Visible on whenever at least one row was checked.
                SaveData = temp;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


        }
        public void Return()
        {
            try
            {
                // Assigns the same table object, so later edits to DataList also change SaveData;
                // if nothing was saved yet, DataList becomes null.
                DataList = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Export()
        {
            if (DataList == null || DataList.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // Each column pairs a localized header with an upper-case field name, matching how
            // Oracle reports unquoted column names.
            List<ExcelGridTextColumn> ecols = new List<ExcelGridTextColumn>();
            ecols.Add(new ExcelGridTextColumn(Language.Get("Lang.GroupBuyingName"), "GROUP_NAME"));
            ecols.Add(new ExcelGridTextColumn(Language.Get("Lang.GroupBuyingNum"), "ID"));
            // STATUS cells are passed through ResourceUtils.Enum with the "InboundStatus" key
            // before they are written out.
            ecols.Add(new ExcelGridTextColumn(Language.Get("Lang.GroupBuyingStatus"), "STATUS", delegate (object value)
            {
                return ResourceUtils.Enum("InboundStatus", value);
            }));
            ecols.Add(new ExcelGridTextColumn(Language.Get("Lang.GroupBuyingCategory"), "CATEGORY_NAME"));
            ecols.Add(new ExcelGridTextColumn(Language.Get("Lang.GroupBuyingPrice"), "GROUP_PRICE"));
            ecols.Add(new ExcelGridTextColumn(Language.Get("Lang.NumberOfGroupBuying"), "NUMBEROFGROUPBUYERS"));
            ecols.Add(new ExcelGridTextColumn(Language.Get("Lang.GroupBuyingWeight"), "GROUPBUYINGWEIGHT"));
            ecols.Add(new ExcelGridTextColumn(Language.Get("Lang.ReferenceWeight"), "WEIGHT_LIMIT"));
            ecols.Add(new ExcelGridTextColumn(Language.Get("Lang.StartTime"), "BEGIN_TIME"));
            ecols.Add(new ExcelGridTextColumn(Language.Get("Lang.EndTime"), "END_TIME"));
            ecols.Add(new ExcelGridTextColumn(Language.Get("Lang.GroupBuyingManageName"), "MANAGER_NAME"));
            ecols.Add(new ExcelGridTextColumn(Language.Get("Lang.MakeGroupStatus"), "GROUPSTATUS"));
            // The export window receives DataList itself, so it shows the current rows, including
            // any narrowing done by Keep or Remove.
            ExportWindow window = new ExportWindow();
            (window.DataContext as ExportViewModel).DataSouce = DataList;
            (window.DataContext as ExportViewModel).Columns = ecols;
            (window.DataContext as ExportViewModel).Name = Language.Get("Lang.GroupBuyingManagement");
            window.Show();
        }

        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }
        public string QuerySql
        {
            get { return _querySql; }
            set
            {
                _querySql = value;
                RaisePropertyChanged("QuerySql");
            }
        }

        #region 查询方法

        /// <summary>
        /// Values for the '?' placeholders are positional, so their order in this list must match
        /// the order of '?' in the assembled WHERE text.
        /// </summary>
        List<object> parameters;
        private int _totalCount;
        private string _querySql;
        private void Query(string type)
        {
            #region 拼SQL
            try
            {

                string whereSql = "";
                // A new list is made on each call; the worker's DoWork reads this field and
                // QuerySql when it runs.
                parameters = new List<object>();

                #region 普通查询条件
                if (!string.IsNullOrEmpty(GroupBuyingName))
                {
                    // Oracle's || wraps the bound value in % on both sides, which gives a
                    // substring match while the user's text stays a parameter.
                    whereSql += " and t.GROUP_NAME like '%'||?||'%'";
                    parameters.Add(GroupBuyingName);
                }
                if (!string.IsNullOrEmpty(GroupBuyingManageName))
                {
                    whereSql += " and t.manager_name like '%'||?||'%' ";
                    parameters.Add(GroupBuyingManageName);
                }
                // Filters on the stored status code, not on the computed groupstatus text.
                if (GroupBuyingStatus != null)
                {
                    whereSql += " and t.status = ? ";
                    parameters.Add(GroupBuyingStatus);
                }

                if (MakeGroupStatus != null && MakeGroupStatus != "无")
                {
                    whereSql += " and t.groupstatus=?";
                    parameters.Add(MakeGroupStatus);
                }
                // With both dates set, the filter is an inclusive range by calendar day. Comparing
                // 'yyyy-MM-dd' strings orders them the same way as the dates, so choosing the same
                // day for both keeps exactly that day.
                if (StartTime != null && EndTime != null)
                {
                    // The value is added before its fragment, but since each value and its '?' are
                    // appended in pairs, the positions still match.
                    parameters.Add(StartTime?.ToString("yyyy-MM-dd"));
                    whereSql += " and to_char(t.CREATE_DATE,'yyyy-MM-dd') >= ?";
                    parameters.Add(EndTime?.ToString("yyyy-MM-dd"));
                    whereSql += " and to_char(t.CREATE_DATE,'yyyy-MM-dd') <= ?";

                }
                else if (EndTime != null || StartTime != null)
                {
                    // Only one date is set in this branch, so ?? picks whichever one it is, and
                    // the filter becomes an exact-day match.
                    var time = EndTime ?? StartTime;
                    string t = time?.ToString("yyyy-MM-dd");
                    parameters.Add(t);
                    whereSql += " and to_char(t.CREATE_DATE,'yyyy-MM-dd') = ? ";
                }
                #endregion




                #region 拆分行 

                List<string> rows = new List<string>();


                if (!string.IsNullOrWhiteSpace(GroupBuyingNum))
                {
                    // Splits on CRLF or a lone CR only; text separated by bare LF stays on one
                    // line. Blank lines are dropped after trimming.
                    string[] lines = Regex.Split(GroupBuyingNum, "\r\n|\r", RegexOptions.IgnoreCase);
                    foreach (string line in lines)
                    {
                        if (!line.ToString().Trim().Equals(""))
                        {
                            string row = line.ToString().Trim();
                            rows.Add(row);
                        }
                    }
                    // BuildInClause appends the IDs to parameters after all the other values,
                    // which fits because its fragment is the last one added to whereSql.
                    whereSql += string.Format("and ({0})", BuildInClause(rows, " t.id ", parameters));
                }



                #endregion

                // Places whereSql at {0} and the ORDER BY text at {1} of BaseSql; QuerySql keeps
                // the final text for the worker to read.
                QuerySql = string.Format(string.Format(BaseSql, whereSql, BaseSqlOrder));
                #endregion
                #region 执行SQL
                if (!String.IsNullOrEmpty(QuerySql))
                {
                    #region 采用一个新的线程执行查询操作
                    // Replace mode clears the visible rows before the background load starts.
                    if (type == "1")
                    {
                        DataList?.Clear();
                    }
                    BackgroundWorker bgWorker = new BackgroundWorker();
                    // DoWork runs on a thread-pool thread. Any exception is caught here, so
                    // e.Result stays null and the completion handler skips the data update.
                    bgWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
                    {
                        // 后台运行业务
                        try
                        {
                            IsLoading = true;
                            DataTable dt = DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dt;
                        }
                        catch (Exception ee)
                        {
                            MessageBox.Show(ee.Message);
                        }
                    };
                    // RunWorkerCompleted runs on the thread that called RunWorkerAsync when that
                    // thread has a synchronization context, as the WPF UI thread does, so DataList
                    // is updated there.
                    bgWorker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
                    {
                        // 得到Result数据，即DoWork方法处理的输出结果
                        // 更新数据业务
                        DataTable rData = (DataTable)e.Result;
                        if (rData != null)
                        {
                            // The first load, or replace mode, takes the new table as is. Append
                            // mode copies values by position, so both tables need the same column
                            // order.
                            if (type == "1" || DataList == null)
                            {
                                DataList = rData;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow dr in rData.Rows)
                                {
                                    DataList.Rows.Add(dr.ItemArray);
                                }
                            }
                            // Counts only this batch; in append mode it is not the size of
                            // DataList.
                            TotalCount = rData.Rows.Count;
                        }
                        // The empty-result toast also appears after a failed query, because
                        // DataList is empty or null in that case.
                        if (DataList == null || DataList.Rows.Count == 0)
                        {
                            Toast.Show(Language.Get("Lang.QueryEmpty"));
                        }
                        IsLoading = false;
                    };
                    if (type == "1")
                    {
                        DataList?.Clear();
                    }
                    bgWorker.RunWorkerAsync();
                    #endregion
                }
                #endregion

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        #endregion

        #region 菜单方法

        private void Export(string aOperType)
        {



        }

        private void Menu(string aOperType)
        {
            #region 删除
            if (aOperType.Equals("Delete"))
            {
                try
                {
                    // Only checked rows with STATUS 1 are candidates for deletion.
                    List<string> ids = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()) && int.Parse(i["STATUS"].ToString()) == 1).Select(i => i["ID"].ToString())?.ToList();
                    // Checked rows with STATUS 2 block the delete; checked rows with any other
                    // status are ignored by both lists.
                    List<string> id1 = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()) && int.Parse(i["STATUS"].ToString()) == 2).Select(i => i["ID"].ToString())?.ToList();
                    // A single STATUS 2 row among the checked rows stops the whole delete. When
                    // DataList is null, id1 is null, and Count throws into the outer catch, which
                    // shows nothing.
                    if (id1.Count > 0)
                    {
                        MessageBox.Show(Language.Get("Lang.EnableNotDelete"));
                        return;
                    }
                    if (ids.Count > 0)
                    {
                        if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.User"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                        {
                            List<object> array = new List<object>();
                            foreach (var id in ids)
                            {
                                // Each ID becomes an object with one "id" member; for example,
                                // checked IDs "5" and "7" serialize to [{"id":5},{"id":7}].
                                Dictionary<string, Int64> dict = new Dictionary<string, Int64>();
                                dict.Add("id", long.Parse(id.ToString()));
                                array.Add(dict);
                            }
                            try
                            {
                                string arrayString = JsonConvert.SerializeObject(array);
                                // The response's Status string must be exactly "success" for the
                                // delete to count as done; any other value shows its Message.
                                Result<int?> result = DataRequest.Post<int?>("/group/activity/delete", arrayString, 300 * 1000);
                                if (result.Status == "success")
                                {
                                    Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                    // Reloads in replace mode, so the deleted rows disappear and
                                    // the current filters still apply.
                                    Query("1");
                                }
                                else
                                    MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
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
            }
            #endregion
            #region 新建
            else if (aOperType.Equals("Add"))
            {
                try
                {


                    // The dialog is modal; the list reloads only when ShowDialog returns true.
                    var window = new AddGroupPurchaseWindow();
                    (window.DataContext as AddGroupPurchaseViewModel).Titile = "新增";
                    var result = window.ShowDialog();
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
            #endregion
            #region 编辑
            else if (aOperType.Equals("Mod"))
            {
                try
                {
                    // Exactly one checked row is required; zero or several checked rows show the
                    // only-one message instead.
                    var id = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString())?.ToList();
                    if (id != null && id.Count == 1)
                    {
                        try
                        {
                            // The count check leaves one item, and the return after the dialog
                            // ends the loop after that one pass.
                            foreach (var item in id)
                            {
                                // The checked ID string is converted to long? and passed to the
                                // dialog, which sets the dialog to edit that activity.
                                var window = new AddGroupPurchaseWindow();
                                (window.DataContext as AddGroupPurchaseViewModel).Id = Converter.Convert<long?>(item.ToString());
                                (window.DataContext as AddGroupPurchaseViewModel).Titile = "修改";
                                var result = window.ShowDialog();
                                if (result == true)
                                {
                                    Query("1");
                                }
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Exception:" + ex.Message);
                            return;
                        }
                    }
                    else
                    {
                        MessageUtils.OnlyOneCanBeSelected();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
            #endregion
            #region  查看
            else if (aOperType.Equals("Details"))
            {
                try
                {
                    // Same single-selection rule as Mod, but the details dialog does not trigger a
                    // reload afterward.
                    var id = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString())?.ToList();
                    if (id != null && id.Count == 1)
                    {
                        try
                        {
                            foreach (var item in id)
                            {
                                var window = new GroupPurchaseDetailsWidow();
                                (window.DataContext as GroupPurchaseDetailsViewModel).Id = Converter.Convert<long?>(item.ToString());
                                window.ShowDialog();
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Exception:" + ex.Message);
                            return;
                        }
                    }
                    else
                    {
                        MessageUtils.OnlyOneCanBeSelected();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }


            #endregion

        }



        /// <summary>
        /// Reloads in replace mode with the current filter values.
        /// </summary>
        private void Refresh()
        {
            Query("1");
        }

        /// <summary>
        /// Turns a value list into "column in (?,?,...)" groups of at most 1000 placeholders joined
        /// with "or", because Oracle allows at most 1000 items in one IN list. For example, 2500
        /// IDs give three groups of 1000, 1000 and 500.
        /// </summary>
        private static string BuildInClause(List<string> values, string column, List<object> args)
        {
            var groups = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                var chunk = values.Skip(i).Take(1000).ToList();
                groups.Add(column + " in (" + string.Join(",", chunk.Select(v => "?")) + ")");
                // The values are appended to args in the same order as their placeholders.
                args.AddRange(chunk);
            }
            return string.Join(" or ", groups);
        }

        /// <summary>
        /// The details action uses the checked rows, not the double-clicked row, so it still needs
        /// exactly one row checked.
        /// </summary>
        private void RowDoubleClick()
        {
            Menu("Details");
        }

        /// <summary>
        /// 刷新行
        /// </summary>
        private void RefreshRow(int? id)
        {
            // A null ID leaves the grid unchanged.
            if (id == null) return;
            // The ID is written into the SQL text as a number instead of being passed as a
            // parameter.
            string whereSql = string.Format("and t.id={0} ", id);
            DataTable temp = DataList.Clone();
            QuerySql = string.Format(string.Format(BaseSql, whereSql, BaseSqlOrder));
            // Runs synchronously on the calling thread, with no parameter list, and returns the
            // single row for that ID.
            temp = DataRequest.Query(QuerySql, DataColumnUtils.IsSelectedDefaultTrue,true);
            var dRow = temp?.Rows[0];
            // DataTable.Select finds the rows with that ID in DataList, and each one gets the
            // fresh row's values in place, so the grid updates without a full reload.
            DataList.Select($"[ID] = {id}")?.ToList().ForEach((r) => { r.ItemArray = dRow.ItemArray; });
        }

        /// <summary>
        /// Holds three menu visibility flags that start Collapsed and raise change notifications,
        /// so bound menu items can be shown or hidden.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            private Visibility _modPackVisible = Visibility.Collapsed;
            private Visibility _forwardToVisible = Visibility.Collapsed;

            private Visibility _modVisibility = Visibility.Collapsed;

            public Visibility ModPackVisible
            {
                get { return _modPackVisible; }
                set
                {
                    _modPackVisible = value;
                    RaisePropertyChanged("ModPackVisible");
                }
            }

            public Visibility ForwardToVisible
            {
                get { return _forwardToVisible; }
                set
                {
                    _forwardToVisible = value;
                    RaisePropertyChanged("ForwardToVisible");
                }
            }

            public Visibility ModVisible
            {
                get { return _modVisibility; }
                set
                {
                    _modVisibility = value;
                    RaisePropertyChanged("ModVisible");
                }
            }

        }

        #endregion
    }
}
