/*
 * Backs an outbound-record query page. It builds an Oracle-style SQL query that joins each order
 * to its newest tracking entry, runs it on a BackgroundWorker and binds the resulting table to
 * DataList. The DataList setter recomputes the weight sum and the row count, so most of the
 * list-changing commands reassign that property. Keep, remove and save work on the rows whose
 * IsSelected column is true. SaveSelected stores a subset in SaveData, which shows the return
 * button, and Return puts that subset back into DataList. Query rebuilds the positional parameter
 * list on every call, and BuildInCondition appends to it, so the "?" placeholders and the values
 * stay in the same order. Export takes the grid's saved column layout, or a built-in default list,
 * and opens an export window over DataList.
 */
using Common.Ext.Models;
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using Common.Ext;
using Common.Models;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.ViewModels.FinanceManage;
using WELRINO.Base.Views.OrderManagementFor8Exp;

namespace WELRINO.Base.ViewModels.OrderManagementFor8Exp
{
    /// <summary>
    /// 出仓记录查询
    /// </summary>
    class OutBoundRecordQueryPageViewModel : NotificationObject
    {
        /// <summary>
        /// 基础查询Sql
        /// </summary>
        private String BaseSql;
        /// <summary>
        /// 带有排序的Sql
        /// </summary>
        private String BaseSqlOrder;

        /// <summary>
        /// 导出查询命令
        /// </summary>
        public DelegateCommand<DataGrid> ExportsCommand { get; private set; }

        /// <summary>
        /// 数量查询
        /// </summary>
        public DelegateCommand NumCommand { get; private set; }

        /// <summary>
        /// 时间查询
        /// </summary>
        public DelegateCommand TimeTextClickCommad { get; private set; }

        /// <summary>
        /// 转寄历史
        /// </summary>
        public DelegateCommand ForwardingHistoryCommand { get; private set; }

        /// <summary>
        /// 保存选择
        /// </summary>
        public DelegateCommand SaveSelectedCommand { get; private set; }

        /// <summary>
        /// 返回数据
        /// </summary>
        public DelegateCommand ReturnCommand { get; private set; }

        /// <summary>
        /// 保留选择命令
        /// </summary>
        public DelegateCommand KeepSelectedItemCommand { get; private set; }

        /// <summary>
        /// 移除选择命令
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        /// <summary>
        /// 加载命令
        /// </summary>
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// 页面Unloaded命令
        /// </summary>
        public DelegateCommand UnLoadedCommand { get; set; }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public DelegateCommand RefreshCommand { get; set; }

        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand<String> QueryCommand { get; set; }

        /// <summary>
        /// 清除命令
        /// </summary>
        public DelegateCommand ClearCommand { get; set; }

        /// <summary>
        /// 双击命令
        /// </summary>
        public DelegateCommand RowDoubleClickCommand { get; set; }

        /// <summary>
        /// 菜单命令
        /// </summary>
        public DelegateCommand<String> MenuCommand { get; set; }

        private string _selectionFormat;
        public string SelectionFormat
        {
            set
            {
                _selectionFormat = value;
                this.RaisePropertyChanged("SelectionFormat");
            }
            get
            {
                return _selectionFormat;
            }
        }

        /// <summary>
        /// Picks the column that the waybill input box is matched against. Query and NumTextClick
        /// compare it with four localized labels, so it must hold one of them. Any other text makes
        /// Query search all four number columns at once.
        /// </summary>
        string text = Language.Get("Lang.WaybillNumber");
        /// <summary>
        /// 运单号
        /// </summary>
        public String Text
        {
            set
            {
                text = value;
                this.RaisePropertyChanged("Text");
            }
            get { return text; }
        }

        private int _totalCount;
        /// <summary>
        /// 单量总数
        /// </summary>
        public int TotalCount
        {
            set
            {
                _totalCount = value;
                this.RaisePropertyChanged("TotalCount");
            }
            get { return _totalCount; }
        }



        private int _pageCount;
        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount
        {
            set
            {
                _pageCount = value;
                this.RaisePropertyChanged("PageCount");
            }
            get { return _pageCount; }
        }

        /// <summary>
        /// Bound as text rather than as a Visibility value. It takes the strings "Collapsed" and
        /// "Visible" to hide or show the return button.
        /// </summary>
        string _visible = "Collapsed";
        /// <summary>
        /// 返回按钮是否显示
        /// </summary>
        public String Visible
        {
            set
            {
                _visible = value;
                this.RaisePropertyChanged("Visible");
            }
            get { return _visible; }
        }

        private DataTable _saveData;
        /// <summary>
        /// 返回数据容器
        /// </summary>
        public DataTable SaveData
        {
            set
            {
                _saveData = value;
                // This setter only ever switches the return button on, when the saved table has at
                // least one row. Return is the place that collapses it again.
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    this.RaisePropertyChanged("Visible");
                }
                this.RaisePropertyChanged("SaveData");
            }
            get { return _saveData; }
        }

        private IList<IntEntry> _dataStatus;
        /// <summary>
        /// 下拉框
        /// </summary>
        public IList<IntEntry> DataStatus
        {
            set
            {
                _dataStatus = value;
                this.RaisePropertyChanged("dataStatus");
            }
            get { return _dataStatus; }
        }

        /// <summary>
        /// Recomputed by the DataList setter from the ACTUALWEIGHT column. KeepSelectedItem and
        /// RemoveSelectedItem also adjust it directly before they reassign DataList.
        /// </summary>
        private double? _tatalWeight = 0;
        /// <summary>
        /// 重量总计
        /// </summary>
        public Double? TatalWeight
        {
            set
            {
                _tatalWeight = value;
                this.RaisePropertyChanged("TatalWeight");
            }
            get { return _tatalWeight; }
        }

        private double? _totalOrder;
        /// <summary>
        /// 行数统计
        /// </summary>
        public Double? TotalOrder
        {
            set
            {
                _totalOrder = value;
                this.RaisePropertyChanged("TotalOrder");
            }
            get { return _totalOrder; }
        }

        /// <summary>
        /// Holds one of three localized labels: creation time, check-out date or sign date. Query
        /// uses it to choose which date column StartTime and EndTime filter.
        /// </summary>
        string _time = Language.Get("Lang.CreationTime");
        public string Time
        {
            set
            {
                _time = value;
                this.RaisePropertyChanged("Time");
            }
            get
            {
                return _time;
            }
        }

        private DataTable _dataList;
        /// <summary>
        /// 订单数据
        /// </summary>
        public DataTable DataList
        {
            set
            {
                _dataList = value;
                // Sums ACTUALWEIGHT over every row, since the filter "true" matches all of them.
                // For example, rows of 1.5 and 2.0 give 3.5. A null table yields null through the
                // null-conditional operator.
                TatalWeight = Converter.Convert<double?>(value?.Compute("sum(ACTUALWEIGHT)", "true"));
                // The row count of the table just assigned, or null when the table is null.
                TotalOrder = value?.Rows.Count;
                this.RaisePropertyChanged("DataList");
            }
            get { return _dataList; }
        }

        private DataRowView _row;
        /// <summary>
        /// dataGrid行数据
        /// </summary>
        public DataRowView Row
        {
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
            get { return _row; }
        }


        private int? _selectedIndex;
        /// <summary>
        /// 显示第几行数据
        /// </summary>
        public int? SelectedIndex
        {
            set
            {
                _selectedIndex = value;
                this.RaisePropertyChanged("SelectedIndex");
            }
            get { return _selectedIndex; }
        }
        private bool? _isLoading = false;

        /// <summary>
        /// 加载状态
        /// </summary>
        public bool? IsLoading
        {
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
            get { return _isLoading; }
        }

        /// <summary>
        /// Groups the visibility flags for the page's menu items so the view can bind to them as
        /// one object.
        /// </summary>
        private MenuPermition _permition = new MenuPermition();
        /// <summary>
        /// 查询必要条件
        /// </summary>
        public MenuPermition Permition
        {
            set
            {
                _permition = value;
                this.RaisePropertyChanged("Permition");
            }
            get { return _permition; }
        }

        private string _waybillNumber;
        /// <summary>
        /// 运单号输入框
        /// </summary>
        public string WaybillNumber
        {
            set
            {
                _waybillNumber = value;
                this.RaisePropertyChanged("WaybillNumber");
            }
            get { return _waybillNumber; }
        }

        private string _source;
        /// <summary>
        /// 来源下拉
        /// </summary>
        public string Source
        {
            set
            {
                _source = value;
                this.RaisePropertyChanged("Source");
            }
            get { return _source; }
        }

        private string _distributeProvider;
        /// <summary>
        /// 配送商下拉
        /// </summary>
        public string DistributeProvider
        {
            set
            {
                _distributeProvider = value;
                this.RaisePropertyChanged("DistributeProvider");
            }
            get { return _distributeProvider; }
        }

        private string _numberOfdaysOfStagnation;
        /// <summary>
        /// 滞留天数下拉
        /// </summary>
        public string NumberOfdaysOfStagnation
        {
            set
            {
                _numberOfdaysOfStagnation = value;
                this.RaisePropertyChanged("NumberOfdaysOfStagnation");
            }
            get { return _numberOfdaysOfStagnation; }
        }

        private DateTime? _startTime;
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartTime
        {
            set
            {
                _startTime = value;
                this.RaisePropertyChanged("StartTime");
            }
            get { return _startTime; }
        }

        private DateTime? _endTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndTime
        {
            set
            {
                _endTime = value;
                this.RaisePropertyChanged("EndTime");
            }
            get { return _endTime; }
        }

        /// <summary>
        /// Positional values for the "?" placeholders in the current query. Query recreates the
        /// list, and BuildInCondition and the filter steps append to it in the same order as their
        /// placeholders appear in the where text.
        /// </summary>
        private List<Object> parameters;
        /// <summary>
        /// The full SQL text of the last query built. The background worker reads it from this
        /// property, so it must be set before RunWorkerAsync is called.
        /// </summary>
        private String _querySql;

        /// <summary>
        /// 当前查询Sql
        /// </summary>
        public String QuerySql
        {
            set
            {
                _querySql = value;
                this.RaisePropertyChanged("QuerySql");
            }
            get { return _querySql; }
        }

        /// <summary>
        /// Wires each command to its handler, loads the status options and prepares the query
        /// template. No data is fetched until Query runs.
        /// </summary>
        public OutBoundRecordQueryPageViewModel()
        {
            ExportsCommand = new DelegateCommand<DataGrid>(Export);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);
            NumCommand = new DelegateCommand(NumTextClick);
            TimeTextClickCommad = new DelegateCommand(TimeTexCilck);
            RefreshCommand = new DelegateCommand(Refresh);
            QueryCommand = new DelegateCommand<string>(Query);
            MenuCommand = new DelegateCommand<string>(MenuClick);
            ClearCommand = new DelegateCommand(Clear);

            DataStatus = new OutboundStatus() { Optional = true }.ProvideValue();

            //8微出仓状态统计
            BaseSql = @"
                             SELECT * from(SELECT t.*, (ceil(sysdate - tt.time)) days,tt.time,tt.location,tt.info,t.weight/1000  ACTUALWEIGHT
                      FROM ixderex.t_order t
                      left join (SELECT *
                                   FROM (select t.*,
                                                row_number() over(partition by T.ORDER_ID order by T.time desc, t.id desc) rn
                                           from ixderex.t_tracking_item t)
                                  where rn = '1') tt
                        on t.id = tt.order_id) t where 1=1
                       {0} {1}";
            // The template above ranks each order's tracking rows by newest time, breaking ties by
            // highest id, and keeps rank 1 so that each order joins at most one tracking row. DAYS
            // is the ceiling of the elapsed days, so 2.3 days gives 3. ACTUALWEIGHT is weight
            // divided by 1000, so 1500 gives 1.5. The outer SELECT lets the where text in {0}
            // filter on these computed columns, and {1} receives this ordering.
            BaseSqlOrder = " ORDER BY T.ID DESC";
        }

        /// <summary>
        /// 清空
        /// </summary>
        private void Clear()
        {
            // Resets only the number box, the two dates and the distribute provider. Source, the
            // stagnation-days filter and the selected labels keep their values.
            WaybillNumber = "";
            StartTime = null;
            EndTime = null;
            DistributeProvider = null;
            Toast.Show(Language.Get("Lang.DoneClear"));
        }

        /// <summary>
        /// 时间变换
        /// </summary>
        private void TimeTexCilck()
        {
            // Cycles creation time, then check-out date, then sign date, then back to creation
            // time. Any other value is left unchanged.
            if (Time == Language.Get("Lang.CreationTime"))
            {
                Time = Language.Get("Lang.CheckOutDate");
            }
            else if (Time == Language.Get("Lang.CheckOutDate"))
            {
                Time = Language.Get("Lang.SIGN_DATE");
            }
            else if (Time == Language.Get("Lang.SIGN_DATE"))
            {
                Time = Language.Get("Lang.CreationTime");
            }
        }

        /// <summary>
        /// 导出Excel
        /// </summary>
        private void Export(DataGrid grid)
        {
            // Refuses to export when there is no table or the table has no columns.
            if (DataList == null || DataList.Columns.Count == 0)
            {
                System.Windows.MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // Reads the grid identifier from the ColumnManager attached property. The column
            // settings are keyed by this identifier.
            var gridId = (String)grid.GetValue(ColumnManager.IdProperty);
            var model = SerializeUtils.Deserialize<ColumnSettingModel>();
            var Columns = new List<Common.Ext.Models.Column>();
            // Uses the user's saved column layout for this grid when one exists. Otherwise Columns
            // stays empty and the default list below is used.
            if (model != null && gridId != null && model.Setting.ContainsKey(gridId))
            {
                Columns = model.Setting[gridId];
            }

            List<ExcelGridTextColumn> Columns1 = new List<ExcelGridTextColumn>();
            foreach (var item in Columns)
            {
                Columns1.Add(new ExcelGridTextColumn(item.Header, item.Path));
            }
            // Falls back to a fixed header-to-column mapping. Each header is a localized label and
            // each path is a column name from the query result.
            if (Columns1.Count.Equals(0))
            {
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.NumberOfdaysOfStagnation"), "DAYS"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "TRACKING_NUMBER"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.DISPATCH_NUMBER"), "TRANSFER_NUM"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.BLNumber"), "WAYBILL_NUMBER"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.LogisticsList"), "LOGISTICS_ORDER_CODE"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.Quantity"), "SUB_PARCEL_QUANTITY"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.Weight"), "ACTUALWEIGHT"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.ReferenceNo"), "SEGMENT_CODE"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.CREATE_USER"), "CREATE_USER"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.CreationDate"), "CREATE_DATE"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.OUT_DATE"), "OUTBOUND_TIME"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.SIGN_DATE"), "SIGN_DATE"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceivePName"), "RECEIVER_NAME"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiveAddress"), "RECEIVER_ADDRESS"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiveCity"), "RECEIVER_CITY"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceivePostCode"), "RECEIVER_ZIP_CODE"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiveProvince"), "RECEIVER_PROVINCE"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiveCountry"), "RECEIVER_COUNTRY"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiverTaxNumber"), "RECEIVER_PHONE"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiverID"), "RECEIVER_IDENTITY_ID"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.Source"), "SOURCE"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.TransportNumber"), "TRANSFER_NUM"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.DistributeProvider"), "DISTRIBUTE_NUMBER"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.DistributeNumber"), "DISTRIBUTE_NUMBER"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.LatestTrackUpdateTime"), "TIME"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.LatestTrackLocation"), "LOCATION"));
                Columns1.Add(new ExcelGridTextColumn(Language.Get("Lang.LatestTrackInformation"), "INFO"));
            }

            // Opens a non-modal export window. It is handed DataList, the column list and a
            // localized sheet name through its view model.
            ExportWindow w = new ExportWindow();
            (w.DataContext as ExportViewModel).DataSouce = DataList;
            (w.DataContext as ExportViewModel).Columns = Columns1;
            (w.DataContext as ExportViewModel).Name = Language.Get("Lang.8ExpOrderManagement");
            w.Show();
        }

        /// <summary>
        /// 保留被选择项
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                List<DataRow> rows;
                // bool.Parse reads each row's IsSelected value as text. A value that is neither
                // "True" nor "False", such as an empty DBNull text, throws a FormatException, and
                // the catch below shows it.
                rows = DataList.AsEnumerable().Where(i =>
                {
                    return bool.Parse(i["IsSelected"].ToString());
                }).ToList();
                var dt = new DataTable();
                // Clone copies only the schema. Each selected row's values are then added as a new
                // row, so the original table is not modified.
                dt = DataList.Clone();
                // Restarts the weight total at zero and adds each kept row's ACTUALWEIGHT to it.
                TatalWeight = 0;
                foreach (DataRow item in rows)
                {
                    dt.Rows.Add(item.ItemArray);
                    TatalWeight = TatalWeight + Converter.Convert<double?>(item["ACTUALWEIGHT"].ToString());
                }
                // Assigning the new table runs the DataList setter, which recomputes TatalWeight
                // and TotalOrder from the kept rows and raises change notification.
                DataList = dt;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 移除被选择项
        /// </summary>
        private void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                List<DataRow> rows;
                // The selection is copied into a list first, so rows can be removed from the table
                // while the loop runs.
                rows = DataList.AsEnumerable().Where(i =>
                {
                    return bool.Parse(i["IsSelected"].ToString());
                }).ToList();
                foreach (DataRow item in rows)
                {
                    TatalWeight = TatalWeight - Converter.Convert<double?>(item["ACTUALWEIGHT"].ToString());
                    // Removes the row from the live table, which DataList still references.
                    DataList.Rows.Remove(item);
                    // Reassigning DataList to itself runs its setter again. That recomputes the
                    // totals from the remaining rows and raises DataList change notification so
                    // the grid refreshes.
                    DataList = DataList;
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 保存选择项
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (DataList == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                List<DataRow> rows;
                rows = DataList.AsEnumerable().Where(i =>
                {
                    return bool.Parse(i["IsSelected"].ToString());
                }).ToList();
                var dt = new DataTable();
                // Builds a separate table holding copies of the selected rows, so later changes to
                // DataList leave the saved subset alone.
                dt = DataList.Clone();
                foreach (DataRow item in rows)
                {
                    dt.Rows.Add(item.ItemArray);
                }
                // Storing a non-empty table here makes the return button visible through the
                // SaveData setter.
                SaveData = dt;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 数量文本点击事件
        /// </summary>
        public void NumTextClick()
        {
            try
            {
                // Cycles waybill number, transport number, reference number, mixed number, then
                // back to waybill number. The exception handler swallows any failure silently.
                if (Text == Language.Get("Lang.WaybillNumber"))
                {
                    Text = Language.Get("Lang.TransportNumber");
                }
                else if (Text == Language.Get("Lang.TransportNumber"))
                {
                    Text = Language.Get("Lang.ReferenceNo");
                }
                else if (Text == Language.Get("Lang.ReferenceNo"))
                {
                    Text = Language.Get("Lang.MixedNumber");
                }
                else if (Text == Language.Get("Lang.MixedNumber"))
                {
                    Text = Language.Get("Lang.WaybillNumber");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 菜单按钮点击
        /// </summary>
        /// <param name="type"></param>
        public void MenuClick(string type)
        {
            //导入备注
            if (type == "UpdateMemo")
            {
                if (DataList == null)
                {
                    System.Windows.MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                var w = new OrderUpdateBatchWindow();
                // Where is deferred, so this sequence is evaluated again each time it is
                // enumerated, both in the loop below and by the batch window.
                var rows = DataList.AsEnumerable().Where(i =>
                {
                    return bool.Parse(i["IsSelected"].ToString());
                });
                if (rows == null)
                {
                    return;
                }
                // Builds one tracking number per line from the selected rows. This is the text the
                // batch window shows.
                String s = "";
                foreach (DataRow item in rows)
                {
                    s += (item["TRACKING_NUMBER"].ToString() + "\n");
                }
                (w.DataContext as OrderUpdateBatchViewModel).Numbers = s;
                (w.DataContext as OrderUpdateBatchViewModel).DataRow = rows;
                // When the dialog returns true, reloads the first page so the updated memos
                // appear.
                if (w.ShowDialog() == true)
                {
                    Query("1");
                }
            }
        }

        /// <summary>
        /// 返回数据
        /// </summary>
        public void Return()
        {
            try
            {
                // Restores the saved subset through the DataList setter, which also recomputes the
                // totals, and then hides the return button.
                DataList = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="type"></param>
        private void Query(string type)
        {
            try
            {
                var @where = "";
                // Starts a fresh parameter list on each query, because every condition below
                // appends its values in placeholder order.
                this.parameters = new List<Object>();
                if (StartTime != null)
                {
                    // The invariant culture keeps the yyyy-MM-dd text stable whatever the user's
                    // locale. The value is embedded as a TO_DATE literal rather than passed as a
                    // parameter.
                    var temp = StartTime.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    var dbDataStart = $"{"TO_DATE('"}{temp}{"','yyyy-MM-dd')"}";
                    // trunc drops the time part of the column, so the start bound includes the
                    // whole start day. If Time matches none of the three labels, no date condition
                    // is added.
                    if (Time == Language.Get("Lang.CreationTime"))
                    {
                        @where += $" AND trunc(t.create_date)>={dbDataStart}";
                    }
                    else if (Time == Language.Get("Lang.CheckOutDate"))
                    {
                        @where += $" AND trunc(t.OUTBOUND_TIME)>={dbDataStart}";
                    }
                    else if (Time == Language.Get("Lang.SIGN_DATE"))
                    {
                        @where += $" AND trunc(t.sign_date)>={dbDataStart}";
                    }

                }
                // Same column choice as the start bound. With <= after trunc, every time of day on
                // the end date is included.
                if (EndTime != null)
                {
                    var temp = EndTime.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    var dbDataStart = $"{"TO_DATE('"}{temp}{"','yyyy-MM-dd')"}";
                    if (Time == Language.Get("Lang.CreationTime"))
                    {
                        @where += $" AND trunc(t.create_date)<={dbDataStart}";
                    }
                    else if (Time == Language.Get("Lang.CheckOutDate"))
                    {
                        @where += $" AND trunc(t.OUTBOUND_TIME)<={dbDataStart}";
                    }
                    else if (Time == Language.Get("Lang.SIGN_DATE"))
                    {
                        @where += $" AND trunc(t.sign_date)<={dbDataStart}";
                    }
                }
                List<String> numberArrs = new List<string>();
                if (!string.IsNullOrWhiteSpace(WaybillNumber))
                {
                    // Splits the input on CRLF or a lone CR. Each piece is trimmed and blank lines
                    // are dropped, so "A\r\n\r\nB " gives A and B.
                    foreach (string item in Regex.Split(WaybillNumber, "\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            var temp = item.ToString().Trim();
                            numberArrs.Add(temp);
                        }
                    }
                    // The label in Text decides which single column the numbers are matched
                    // against.
                    if (Text == Language.Get("Lang.WaybillNumber"))
                    {
                        @where +=
                            $"and ({BuildInCondition(numberArrs, " t.TRACKING_NUMBER ")})";
                    }
                    else if (Text == Language.Get("Lang.TransportNumber"))
                    {
                        @where +=
                            $"and ({BuildInCondition(numberArrs, " t.TRANSFER_NUM ")})";
                    }
                    else if (Text == Language.Get("Lang.ReferenceNo"))
                    {
                        @where +=
                            $"and ({BuildInCondition(numberArrs, " t.REFER_NO ")})";
                    }
                    else
                    {
                        // Mixed mode ORs four columns. Each BuildInCondition call appends its own
                        // copy of the numbers, so three numbers add twelve parameters in the order
                        // waybill, transfer, reference, distribute.
                        var waybillCondition = BuildInCondition(numberArrs, " t.WAYBILL_NUM ");
                        var transferCondition = BuildInCondition(numberArrs, " t.TRANSFER_NUM ");
                        var referCondition = BuildInCondition(numberArrs, " t.REFER_NO ");
                        var distributeCondition = BuildInCondition(numberArrs, " t.distribute_number ");
                        @where +=
                            $"and ({waybillCondition} or {transferCondition} or {referCondition} or {distributeCondition})";
                    }
                }

                if (!string.IsNullOrEmpty(DistributeProvider))
                {
                    // These filters come after the number conditions in the where text, so their
                    // values are appended after the number values.
                    @where += " and T.distribute_provider =?";
                    this.parameters.Add(DistributeProvider);
                }

                if (!string.IsNullOrEmpty(Source))
                {
                    @where += " and T.Source =?";
                    this.parameters.Add(Source);
                }

                if (!string.IsNullOrEmpty(NumberOfdaysOfStagnation))
                {
                    @where += " and T.DAYS =?";
                    // int.Parse throws on non-numeric text, and the outer catch shows that
                    // message.
                    this.parameters.Add(int.Parse(NumberOfdaysOfStagnation));
                }

                // Type "1" starts a fresh load, taking PageCount as the start bound and 0 as the
                // end bound.
                if (type == "1")
                {
                    PageArgument.RowsStart = this.PageCount;
                    PageArgument.RowsEnd = 0;
                }
                // Type "2" moves the window forward by 5000 rows: the old start becomes the end.
                // For example, start 5000 and end 0 become start 10000 and end 5000.
                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart += 5000;
                }

                // Fills the template with the where text and the ordering, then hands it to
                // SqlUtils.ConvertSql together with the current row window.
                QuerySql = string.Format(SqlUtils.ConvertSql(String.Format(this.BaseSql, @where, BaseSqlOrder), PageArgument.RowsStart, PageArgument.RowsEnd));
                if (!String.IsNullOrEmpty(QuerySql))
                {
                    if (type == "1")
                    {
                        // A fresh load empties the current table at once, before the background
                        // query returns.
                        DataList?.Clear();
                    }
                    // DoWork runs off the UI thread and passes the table back through e.Result.
                    // RunWorkerCompleted is raised back on the thread that started the worker.
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            DataTable dt;
                            // The parameter array is passed in the same order as the "?"
                            // placeholders in QuerySql.
                            dt = DataRequest.Query(QuerySql, this.parameters.ToArray(),
                                    DataColumnUtils.IsSelectedDefaultFalse, true);

                            e.Result = dt;
                        }
                        catch (Exception ex)
                        {
                            // If the query fails, e.Result is never set, so the completed handler
                            // receives null and merges nothing.
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    };
                    bw.RunWorkerCompleted += (sender, e) =>
                    {
                        var result = (DataTable)e.Result;
                        if (!(result is null))
                        {
                            // A fresh load, or a first load with no table yet, replaces the table
                            // through the setter. A type "2" load appends rows to the existing
                            // table.
                            if (type == "1" || DataList == null)
                            {
                                DataList = result;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow item in result.Rows)
                                {
                                    // Adding rows directly to the table does not run the DataList
                                    // setter.
                                    DataList.Rows.Add(item.ItemArray);
                                }
                            }
                            // TotalCount is the number of rows now held, not a count from the
                            // database.
                            TotalCount = DataList.Rows.Count;
                        }
                        if (DataList == null || DataList.Rows.Count == 0)
                        {
                            Toast.Show(Language.Get("Lang.QueryEmpty"));
                        }
                        // Clears the loading flag on both the success path and the failure path.
                        IsLoading = false;
                    };
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 构造IN条件(参数化，每组最多1000项)
        /// </summary>
        private string BuildInCondition(List<string> values, string column)
        {
            // Splits the values into groups of at most 1000, because Oracle limits an IN list to
            // 1000 expressions. For example, 2500 values give three IN clauses of 1000, 1000 and
            // 500 placeholders joined by "or", and 2500 parameters are appended in order.
            var groups = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                var chunk = values.Skip(i).Take(1000).ToList();
                // Each value becomes a "?" placeholder. The values themselves go to the parameter
                // list and not into the SQL text.
                groups.Add($"{column} in ({string.Join(",", chunk.Select(v => "?"))})");
                foreach (var value in chunk)
                {
                    this.parameters.Add(value);
                }
            }
            return string.Join(" or ", groups);
        }

        /// <summary>
        /// 数据过滤
        /// </summary>
        /// <param name="data"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public static DataTable GetDataFilter(DataTable data, string condition)
        {
            // Returns null for a null or empty table. A blank condition returns the same table
            // instance unfiltered.
            if (data != null && data.Rows.Count > 0)
            {
                if (condition.Trim() == "")
                    return data;

                DataTable td = new DataTable();
                td = data.Clone();
                // The condition uses DataTable expression syntax and not SQL. The matching rows
                // are imported into a copy of the schema, so the source table is left unchanged.
                DataRow[] rows = data.Select(condition);
                for (int i = 0; i < rows.Length; i++)
                {
                    td.ImportRow(rows[i]);
                }
                return td;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {
            // Reloads the first page with the current filters.
            Query("1");
        }

        public void Search(String str)
        {
        }

        /// <summary>
        /// 刷新指定的
        /// </summary>
        /// <param name="id">主键</param>
        private void RefreshRow(Int32? id)
        {
            if (id == null)
            {
                return;
            }
            // The id is a non-null integer here, so it is embedded as digits in the where text
            // with no parameters.
            var where = "and t.id=" + id;
            var sql = SqlUtils.ConvertSql(
                String.Format(this.BaseSql, where, BaseSqlOrder), 10, 0);
            var tTemp = DataList.Clone();
            tTemp = DataRequest.Query(sql,
                DataColumnUtils.IsSelectedDefaultTrue, true);
            var dRow = tTemp?.Rows[0];
            // Overwrites the values of each row with this ID in place. The grid updates without
            // replacing DataList, but the setter does not run, so the totals are not recomputed.
            DataList.Select($"[ID] = {id}").ToList().ForEach(r =>
            {
                r.ItemArray = dRow.ItemArray;
            });
        }

        /// <summary>
        /// 菜单权限
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            /// <summary>
            /// CancelVisible, ReCalVisible and ForwardToVisible start Collapsed. ModVisible has no
            /// initializer, so it starts at the enum's zero value, Visibility.Visible.
            /// </summary>
            private Visibility _cancelVisible = Visibility.Collapsed;
            public Visibility CancelVisible
            {
                get { return _cancelVisible; }
                set
                {
                    _cancelVisible = value;
                    RaisePropertyChanged("CancelVisible");
                }
            }
            private Visibility _reCalVisible = Visibility.Collapsed;
            public Visibility ReCalVisible
            {
                get { return _reCalVisible; }
                set
                {
                    _reCalVisible = value;
                    RaisePropertyChanged("ReCalVisible");
                }
            }
            private Visibility _forwardToVisible = Visibility.Collapsed;
            public Visibility ForwardToVisible
            {
                get { return _forwardToVisible; }
                set
                {
                    _forwardToVisible = value;
                    RaisePropertyChanged("ForwardToVisible");
                }
            }
            private Visibility _modVisibleVisibility;
            public Visibility ModVisible
            {
                get { return _modVisibleVisibility; }
                set
                {
                    _modVisibleVisibility = value;
                    RaisePropertyChanged("ModVisible");
                }
            }
        }
    }
}
