/*
 * Backs a WPF screen for listing, filtering, selecting, deleting, importing and exporting waybill
 * numbers. Query turns the filter properties into Oracle SQL conditions with positional "?"
 * parameters, runs it on a BackgroundWorker and either replaces the grid table or appends 5000-row
 * pages to it. Search is a separate synchronous exact-number lookup. Every row operation (delete,
 * remove, keep, save) reads the per-row "IsSelected" column, which IsSelectAll can set on every
 * row. Add, Import and a successful Delete all finish by calling Query("1") to reload from the
 * first page.
 */
using Common;
using Common.Export;
using Common.Model;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.LineChinel;
namespace WELRINO.Base.ViewModels.LineChinel
{
    /// <summary>
    /// DataTable is the single table the grid shows; Query, Search, KeepSelectedItem and Return all
    /// replace it, while RemoveSelectedItem and paged queries change it in place.
    /// </summary>
    public class WaybillNumberManagementViewModel : NotificationObject
    {
        /// <summary>
        /// Flags for the add, delete and import buttons; MenuInit fills them once during
        /// construction, and they are not reevaluated later.
        /// </summary>
        public MenuPermition Permition { get { return _permition; } set { _permition = value; this.RaisePropertyChanged("Permition"); } }
        #region 命令属性
        public DelegateCommand SaveSelectedCommand { get; private set; }
        public DelegateCommand ReturnCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }


        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand<string> QueryCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }

        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        #endregion

        #region 事件属性
        /// <summary>
        /// Assigned to Search in the constructor, so a view can call quick search through this
        /// delegate without referencing the method directly.
        /// </summary>
        public Action<string> SearchAction { get; set; }
        #endregion

        #region 基元属性
        /// <summary>
        /// Kept as a string ("Collapsed" or "Visible"); SaveData's setter switches it to "Visible"
        /// and Return sets it back to "Collapsed".
        /// </summary>
        private string _visible = "Collapsed";
        private string _selectionFormat;
        public string SelectionFormat
        {
            get
            {
                return _selectionFormat;
            }
            set
            {
                _selectionFormat = value;
                RaisePropertyChanged("SelectionFormat");
            }
        }

        private int _pageCount;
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

        public string Visible { get { return _visible; } set { _visible = value; this.RaisePropertyChanged("Visible"); } }
        private DataTable _saveData;

        public DataTable SaveData
        {
            get { return _saveData; }
            // Only a non-empty table makes the panel visible; setting null or an empty table
            // leaves Visible as it was, so hiding is left to Return. The field is written
            // directly, so the Visible notification is raised by hand.
            set
            {
                _saveData = value;
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    this._visible = "Visible";
                    this.RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }
        }
        private string _waybillNumber;

        public string WaybillNumber
        {
            get { return _waybillNumber; }
            set { _waybillNumber = value; this.RaisePropertyChanged("WaybillNumber"); }
        }
        private bool _isDisplayM;

        public bool IsDisplayM
        {
            get { return _isDisplayM; }
            set { _isDisplayM = value; this.RaisePropertyChanged("IsDisplayM"); }
        }
        private string _waybillNumAuth;

        public string WaybillNumAuth
        {
            get { return _waybillNumAuth; }
            set { _waybillNumAuth = value; this.RaisePropertyChanged("WaybillNumAuth"); }
        }
        private DataTable _dataTable;

        public DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; this.RaisePropertyChanged("DataTable"); }
        }
        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; this.RaisePropertyChanged("IsLoading"); }
        }
        private DataRowView _row;

        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; this.RaisePropertyChanged("Row"); }
        }
        private bool? _IsSelectAll = false;

        public bool? IsSelectAll
        {
            get { return _IsSelectAll; }
            // A null value (the indeterminate checkbox state) leaves the rows alone; true or false
            // is written into the "IsSelected" cell of every row currently loaded.
            set
            {
                _IsSelectAll = value;
                if (_IsSelectAll.HasValue && this.DataTable != null)
                {
                    foreach (DataRow item in this.DataTable.Rows)
                    {
                        item["IsSelected"] = value;
                    }
                }
                this.RaisePropertyChanged("IsSelectAll");
            }
        }
        private Dictionary<string, object> _data = new Dictionary<string, object>();

        public Dictionary<string, object> Data
        {
            get { return _data; }
            set { _data = value; this.RaisePropertyChanged("Data"); }
        }
        private string _expressModelCode;

        public string ExpressModelCode
        {
            get { return _expressModelCode; }
            set { _expressModelCode = value; this.RaisePropertyChanged("ExpressModelCode"); }
        }
        private DateTime? _starttime;

        public DateTime? StartTime
        {
            get { return _starttime; }
            set { _starttime = value; this.RaisePropertyChanged("StartTime"); }
        }
        private DateTime? _endTime;

        public DateTime? EndTime
        {
            get { return _endTime; }
            set { _endTime = value; this.RaisePropertyChanged("EndTime"); }
        }
        private DateTime? _extraStartTime;

        public DateTime? ExtraStartTime
        {
            get { return _extraStartTime; }
            set { _extraStartTime = value; this.RaisePropertyChanged("ExtraStartTime"); }
        }
        private DateTime? _extraEndTime;

        public DateTime? ExtraEndTime
        {
            get { return _extraEndTime; }
            set { _extraEndTime = value; this.RaisePropertyChanged("ExtraEndTime"); }
        }
        private string _createUser;

        public string CreateUser
        {
            get { return _createUser; }
            set { _createUser = value; this.RaisePropertyChanged("CreateUser"); }
        }
        private bool _extracted;

        public bool Extracted
        {
            get { return _extracted; }
            set { _extracted = value; this.RaisePropertyChanged("Extracted"); }
        }
        private bool _notExtracted;

        public bool NotExtracted
        {
            get { return _notExtracted; }
            set { _notExtracted = value; this.RaisePropertyChanged("NotExtracted"); }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// MenuInit runs before the commands are created; it can use Permition because the field
        /// initializer for _permition has already run by then.
        /// </summary>
        public WaybillNumberManagementViewModel()
        {
            MenuInit();
            this.DeleteCommand = new DelegateCommand(this.Delete);
            this.QueryCommand = new DelegateCommand<string>(this.Query);
            this.AddCommand = new DelegateCommand(this.Add);
            this.ExportCommand = new DelegateCommand(this.Export);
            this.ImportCommand = new DelegateCommand(this.Import);
            this.SearchAction = new Action<string>(Search);
            this.RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            this.KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            this.SaveSelectedCommand = new DelegateCommand(SaveSelected);
            this.ReturnCommand = new DelegateCommand(Return);
        }
        #endregion

        #region 方法
        /// <summary>
        /// Shared between Query and its background worker: the worker reads parameters when it
        /// runs, and both fields are rebuilt from empty at the start of each Query call.
        /// </summary>
        List<object> parameters = new List<object>();
        string sqlParameter = "";
        /// <summary>
        /// type "1" starts a fresh load that replaces the grid; type "2" fetches the next 5000-row
        /// window and appends it. Any other value builds the SQL without changing PageArgument.
        /// </summary>
        public void Query(string type)
        {
            parameters = new List<object>();
            sqlParameter = "";
            try
            {
                // Each filter adds one SQL condition and its value in the same order, because the
                // "?" placeholders are bound by position. For example, a model code plus a start
                // date give " and t.model_code = ? and
                // trunc(T.create_date)>=to_date(?,'yyyy-MM-dd')" with parameters [code,
                // "2024-03-01"].
                if (!string.IsNullOrEmpty(this.ExpressModelCode))
                {
                    parameters.Add(this.ExpressModelCode);
                    sqlParameter += " and t.model_code = ?";
                }
                if (this.StartTime != null)
                {
                    string start = this.StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(start);
                    sqlParameter += " and trunc(T.create_date)>=to_date(?,'yyyy-MM-dd')";
                }
                if (this.EndTime != null)
                {
                    string End = this.EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(End);
                    sqlParameter += " and trunc(T.create_date)<=to_date(?,'yyyy-MM-dd')";
                }
                if (this.ExtraStartTime != null)
                {
                    string start = this.ExtraStartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(start);
                    sqlParameter += " and trunc(T.modify_date)>=to_date(?,'yyyy-MM-dd')";
                }
                if (this.ExtraEndTime != null)
                {
                    string End = this.ExtraEndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(End);
                    sqlParameter += " and trunc(T.modify_date)<=to_date(?,'yyyy-MM-dd')";
                }
                // Partial match on the creator's name: the value is wrapped in '%' on the database
                // side, so "li" matches any name that contains "li".
                if (!string.IsNullOrEmpty(this.CreateUser))
                {
                    parameters.Add(this.CreateUser);
                    sqlParameter += " and u.name like '%'||?||'%'";
                }
                List<string> WaybillNumList = new List<string>();
                if (!string.IsNullOrEmpty(this.WaybillNumber))
                {
                    // Splits only on "\r\n" or a bare "\r", so text that separates lines with "\n"
                    // alone stays a single value. Blank lines are dropped after trimming, so
                    // "A\r\n\r\n B " gives ["A", "B"].
                    foreach (string wavillNum in Regex.Split(this.WaybillNumber, "\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!wavillNum.ToString().Trim().Equals(""))
                        {
                            string wavillNum1 = wavillNum.ToString().Trim();
                            WaybillNumList.Add(wavillNum1);
                        }
                    }
                    if (WaybillNumList.Count > 0)
                    {
                        // The OR groups from BuildInClause are wrapped in parentheses so they do
                        // not break out of the surrounding AND chain.
                        sqlParameter += string.Format(" and ({0})", BuildInClause(" t.waybill_num ", WaybillNumList, parameters));
                    }
                }
                // If both Extracted and NotExtracted are set, the query requires status = 1 and
                // status = 0 at once and returns no rows. If neither is set, status is not
                // filtered.
                if (this.Extracted)
                {
                    parameters.Add(1);
                    sqlParameter += " and t .status= ?";
                }
                if (this.NotExtracted)
                {
                    parameters.Add(0);
                    sqlParameter += " and t .status = ?";
                }
                string sql =
                    $@" select * from
                                            (select t.id,
                                                    t.waybill_num,
                                                    t.create_date,
                                                    u.name        create_name,
                                                    t.modify_date,
                                                    c.name        modift_name,
                                                    t1.name,
                                                    t.status
                                                from t_waybill_number t
                                                left join t_user u
                                                on u.name = t.create_user
                                                left join t_client c
                                                on to_char(c.id) = t.modify_user
                                                left join t_express_model t1
                                                on t.model_code = t1.code
                                                 where 1 = 1 {sqlParameter} order by t.create_date desc)";
                switch (type)
                {
                    // A fresh load starts the window at PageCount with RowsEnd 0. Each "2" call
                    // then moves the old start into RowsEnd and advances the start by 5000. With
                    // PageCount 5000: first (5000, 0), next (10000, 5000), then (15000, 10000).
                    // SqlUtils.ConvertSql turns the pair into the paged SQL.
                    case "1":
                        PageArgument.RowsStart = PageCount;
                        PageArgument.RowsEnd = 0;
                        break;
                    case "2":
                        PageArgument.RowsEnd = PageArgument.RowsStart;
                        PageArgument.RowsStart += 5000;
                        break;
                }

                // The outer string.Format with no arguments still parses braces, so a '{' or '}'
                // reaching the SQL text through the filters would throw a FormatException, which
                // the outer catch reports.
                QuerySql = string.Format(SqlUtils.ConvertSql(string.Format(sql), PageArgument.RowsStart, PageArgument.RowsEnd), new object[0]);

                if (!string.IsNullOrEmpty(QuerySql))
                {
                    BackgroundWorker bgw = new BackgroundWorker();

                    // A fresh load clears the bound table through the UI dispatcher, because the
                    // grid is bound to it and it must not be changed from the worker thread.
                    bgw.DoWork += (object sender, DoWorkEventArgs e) =>
                    {
                        try
                        {
                            if (type == "1")
                            {
                                Application.Current.Dispatcher.Invoke(() => this.DataTable?.Clear());
                            }
                            this.IsLoading = true;
                            DataTable dataTable = DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dataTable;
                        }
                        catch (Exception ex)
                        {
                            // If the query fails, the message is shown and e.Result stays null, so
                            // the completed handler leaves the current table as it is and only
                            // resets IsLoading.
                            MessageBox.Show(ex.Message);
                        }
                    };

                    // BackgroundWorker raises this event on the thread that started it, normally
                    // the UI thread, so the bound table can be replaced or appended to here
                    // directly.
                    bgw.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        DataTable dataTable = e.Result as DataTable;
                        if (dataTable != null)
                        {
                            // A page result with no existing table is used as the table, the same
                            // way a fresh load is.
                            if (type == "1" || this.DataTable == null)
                            {
                                this.DataTable = dataTable;
                            }
                            else if (type == "2")
                            {
                                // Rows are copied by ItemArray, which relies on each page
                                // returning the same columns in the same order as the first one.
                                foreach (DataRow dr in dataTable.Rows)
                                {
                                    this.DataTable.Rows.Add(dr.ItemArray);
                                }
                            }
                            // Counts all rows accumulated across pages, not the size of the last
                            // page; only this handler sets TotalCount.
                            TotalCount = this.DataTable.Rows.Count;
                        }
                        if (this.DataTable == null || this.DataTable.Rows.Count.Equals(0))
                        {
                            Toast.Show(Language.Get("Lang.Validate.NoData"));
                        }
                        this.IsLoading = false;
                    };
                    bgw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Groups the values into chunks of up to 1000 "?" placeholders, since Oracle limits an IN
        /// list to 1000 expressions. The values are appended to args in the same order as the
        /// placeholders. For example, 2500 values give three groups of 1000, 1000 and 500 joined by
        /// " or ".
        /// </summary>
        private static string BuildInClause(string column, List<string> values, List<object> args)
        {
            List<string> groups = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                List<string> chunk = values.Skip(i).Take(1000).ToList();
                args.AddRange(chunk);
                // One "?" is written per value in the chunk, so a chunk of 3 gives " t.waybill_num
                // in (?,?,?)".
                groups.Add(column + " in (" + string.Join(",", chunk.Select(v => "?")) + ")");
            }
            return string.Join(" or ", groups);
        }
        /// <summary>
        /// 快捷搜索
        /// </summary>
        /// <param name="str"></param>
        public void Search(string str)
        {
            string val = "";
            List<object> searchParameters = new List<object>();
            if (!string.IsNullOrEmpty(str))
            {
                // An exact, trimmed waybill match. An empty string drops the filter, so the result
                // is the newest 5000 rows overall.
                val = "and t.waybill_num=?";
                searchParameters.Add(str.Trim());
            }
            try
            {
                // Unlike Query, this SQL has no status column and ignores PageArgument and the
                // other filters. It returns at most 5000 rows and runs on the calling thread.
                string sql = string.Format(@"
                                            select * from
                                            (
                                                select t.id,
                                                       t.waybill_num,
                                                       t.create_date,
                                                       u.name        create_name,
                                                       t.modify_date,
                                                       c.name        modift_name,
                                                       t1.name
                                                      
                                                  from t_waybill_number t
                                                left join t_user u
                                                on u.name = t.create_user
                                                left join t_client c
                                                on to_char(c.id) = t.modify_user
                                                left join t_express_model t1
                                                on t.model_code = t1.code
                                                 where 1 = 1 {0} order by t.create_date desc) where rownum <= 5000", val);

                this.DataTable = DataRequest.Query(sql, searchParameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            try
            {
                // A row whose "IsSelected" cell does not read as "True" or "False" makes
                // bool.Parse throw; the outer catch shows that error.
                List<string> idList = DataTable?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (idList != null && idList.Count > 0)
                {
                    if (MessageBox.Show(
                        Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.WaybillNumber"),
                        Language.Get("Lang.Title.Alert"),
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Question)
                        == MessageBoxResult.OK)
                    {
                        List<object> objList = new List<object>();
                        foreach (string id in idList)
                        {
                            // Every selected row becomes an {"id": n} object. IDs "7" and "9"
                            // serialize to [{"id":7},{"id":9}], all sent in a single POST.
                            Dictionary<string, long> streamsObject = new Dictionary<string, long> { { "id", long.Parse(id.ToString()) } };
                            objList.Add(streamsObject);
                        }
                        try
                        {

                            string path = "/waybillnumber/delete";
                            //序列化
                            string serializeObject = JsonConvert.SerializeObject(objList);
                            // The third argument is passed to DataRequest.Post. Any Status other
                            // than "success" counts as a failure, and the server's message is
                            // shown.
                            Result<int?> result = WELRINO.Base.Include.DataAccess.DataRequest.Post<int?>(path, serializeObject, 300000);
                            if (result.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                // Reloads from the first page, so rows loaded by earlier "2" calls
                                // are dropped and the grid reflects the deletion.
                                Query("1");
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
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
        /// 新增运单号
        /// </summary>
        public void Add()
        {
            try
            {
                WaybillNumberAddWindow add = new WaybillNumberAddWindow();
                var n = add.ShowDialog();
                if (n == true)
                {
                    Query("1");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 移除选中
        /// </summary>
        private void RemoveSelectedItem()
        {
            try
            {
                if (this.DataTable != null)
                {
                    // The selected rows are collected into a list first, so the table is not
                    // changed while the query is still enumerating it. This only removes rows from
                    // the loaded table; nothing is deleted on the server.
                    List<DataRow> removeRow = this.DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                    foreach (DataRow rowRemove in removeRow)
                    {
                        this.DataTable.Rows.Remove(rowRemove);
                    }
                    // Assigning the same table back raises the DataTable change notification so
                    // the bound grid refreshes.
                    this.DataTable = this.DataTable;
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
        /// 保存选中
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (this.DataTable != null)
                {
                    // Clone copies the schema without rows, and ItemArray copies the values. The
                    // saved table is therefore separate from the grid's table and is not affected
                    // by later removals or reloads.
                    List<DataRow> savedRow = this.DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                    var _saveData = new DataTable();
                    _saveData = this.DataTable.Clone();
                    foreach (DataRow rowRemove in savedRow)
                    {
                        _saveData.Rows.Add(rowRemove.ItemArray);
                    }
                    // Through the SaveData setter this shows the saved panel only when at least
                    // one row was selected.
                    this.SaveData = _saveData;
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
        /// 返回
        /// </summary>
        public void Return()
        {
            try
            {
                // Puts the saved selection back in the grid and hides the panel. If SaveSelected
                // was never used, SaveData is null and the grid becomes empty.
                this.DataTable = this.SaveData;
                this.Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 显示选中
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {
                if (this.DataTable != null)
                {
                    // Same selection copy as SaveSelected, but the copy replaces the grid itself
                    // and nothing is kept to return to.
                    List<DataRow> savedRow = this.DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                    var _saveData = new DataTable();
                    _saveData = this.DataTable.Clone();
                    foreach (DataRow rowRemove in savedRow)
                    {
                        _saveData.Rows.Add(rowRemove.ItemArray);
                    }
                    this.DataTable = _saveData;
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
        /// 导出
        /// </summary>
        public void Export()
        {
            // Only the schema is checked, so a table with columns but no rows still opens the
            // export window.
            if (this.DataTable == null || this.DataTable.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }

            List<ExcelGridTextColumn> Columns = new List<ExcelGridTextColumn>();
            // Each entry pairs a localized header with a result column name. The status column is
            // not exported.
            Columns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
            Columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ExpressModel"), "NAME"));
            Columns.Add(new ExcelGridTextColumn(Language.Get("Lang.EntryTime"), "CREATE_DATE"));
            Columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Enterer"), "CREATE_NAME"));
            Columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ExtractionTime"), "MODIFY_DATE"));
            Columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ExtractPeople"), "MODIFT_NAME"));
            // The window is shown without waiting, and it receives the current table itself, so
            // changes made to the grid before export finishes are visible to it.
            ExportWindow exportWindow = new ExportWindow();
            (exportWindow.DataContext as ExportViewModel).DataSouce = DataTable;
            (exportWindow.DataContext as ExportViewModel).Columns = Columns;
            (exportWindow.DataContext as ExportViewModel).Name = Language.Get("Lang.WaybillNumber");
            exportWindow.Show();
        }
        /// <summary>
        /// 导入
        /// </summary>
        public void Import()
        {
            try
            {
                WaybillNumberImportWindow WaybillNumberImport = new WaybillNumberImportWindow();
                // Reloads only when the dialog ends with DialogResult true; cancelling or closing
                // it leaves the grid unchanged.
                var n = WaybillNumberImport.ShowDialog();
                if (n == true)
                {
                    Query("1");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void MenuInit()
        {
            // Each button starts as Collapsed in MenuPermition and is shown only when the user
            // holds the matching permission key; there is no branch that hides it again.
            if (UserPermition.HasPermition("WayBillNumberAdd"))
            {
                Permition.AddVisible = Visibility.Visible;
            }
            if (UserPermition.HasPermition("WayBillNumberDel"))
            {
                Permition.DelVisible = Visibility.Visible;
            }
            if (UserPermition.HasPermition("WayBillNumberImport"))
            {
                Permition.ImportVisibility = Visibility.Visible;
            }
        }
        #endregion
        #region 字段
        /// <summary>
        /// Created at declaration so Permition is non-null when the constructor calls MenuInit.
        /// </summary>
        private MenuPermition _permition = new MenuPermition();
        #endregion

        #region 类
        private int _totalCount;
        /// <summary>
        /// Bound to the total shown for Query's loaded rows; Search, RemoveSelectedItem and
        /// KeepSelectedItem change the table without updating it.
        /// </summary>
        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                _totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }
        private string _querySql;

        /// <summary>
        /// Holds the paged SQL that the last Query built; the background worker reads it when it
        /// runs.
        /// </summary>
        public string QuerySql
        {
            get { return _querySql; }
            set { _querySql = value; this.RaisePropertyChanged("QuerySql"); }
        }
        /// <summary>
        /// 菜单权限类
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            #region 字段
            /// <summary>
            /// 新增菜单权限
            /// </summary>
            private Visibility _addVisibleVisibility = Visibility.Collapsed;
            /// <summary>
            /// 删除菜单权限
            /// </summary>
            private Visibility _delVisibleVisibility = Visibility.Collapsed;
            /// <summary>
            /// 导入菜单权限
            /// </summary>
            private Visibility _importVisibility = Visibility.Collapsed;
            #endregion
            /// <summary>
            /// Each setter raises its own change notification, so buttons bound to these flags
            /// update when MenuInit turns them Visible.
            /// </summary>
            public Visibility AddVisible
            {
                get { return _addVisibleVisibility; }
                set
                {
                    _addVisibleVisibility = value;
                    this.RaisePropertyChanged("AddVisible");
                }
            }
            public Visibility DelVisible
            {
                get { return _delVisibleVisibility; }
                set
                {
                    _delVisibleVisibility = value;
                    this.RaisePropertyChanged("DelVisible");
                }
            }
            public Visibility ImportVisibility
            {
                get { return _importVisibility; }
                set
                {
                    _importVisibility = value;
                    this.RaisePropertyChanged("ImportVisibility");
                }
            }
        }
        #endregion
    }
}
