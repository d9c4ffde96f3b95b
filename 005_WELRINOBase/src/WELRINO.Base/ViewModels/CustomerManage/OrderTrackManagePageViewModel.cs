/*
 * Drives a WPF page that searches outbound orders together with each order's latest tracking
 * record, and works on the rows the user has ticked. Loaded must run first: it sets the menu
 * permission and builds the BaseSql template, which has two slots, {0} for filters and {1} for
 * ordering. Query reads the bound filter properties into a SQL fragment and a list of positional
 * bind values, then runs the result on a BackgroundWorker and either replaces DataList or appends
 * a further page to it. The keep, remove, save, return, detail, edit and tracking actions select
 * rows by reading each row's IsSelected value. RefreshRow reloads one edited row through the same
 * BaseSql.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.ViewModel;
using Common;
using Common.Ext;
using Common.Export;
using Common.Ext.Models;
using Common.Model;
using Common.Models;
using Common.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.CustomerManage;
using WELRINO.Base.Views.WarehouseManage;
using WELRINO.Base.Views.WIN;
using Microsoft.Practices.Prism.Commands;
using Lang = WELRINO.Base.Data.Language;
namespace WELRINO.Base.ViewModels.CustomerManage
{
    /// <summary>
    /// Bindable state and commands for the order tracking grid. Filter properties feed Query, and
    /// DataList holds the current result table that every row action reads and replaces.
    /// </summary>
    class OrderTrackManagePageViewModel : NotificationObject
    {
        #region 命令
        /// <summary>
        /// 切换订单编号
        /// </summary>
        public DelegateCommand NumCommand { get; private set; }

        /// <summary>
        /// 切换时间种类
        /// </summary>
        public DelegateCommand TimeTextClickCommad { get; private set; }

        /// <summary>
        /// 导出
        /// </summary>
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }

        /// <summary>
        /// 清除查询参数
        /// </summary>
        public DelegateCommand ClearCommand { get; private set; }
        
        /// <summary>
        /// 查看物流根途
        /// </summary>
        public DelegateCommand TravelCommand { get; private set; }
        /// <summary>
        /// 保存已勾选
        /// </summary>
        public DelegateCommand SaveSelectedCommand { get; private set; }

        /// <summary>
        /// 恢复查询结果
        /// </summary>
        public DelegateCommand ReturnCommand { get; private set; }
        /// <summary>
        /// 保持已勾选行
        /// </summary>
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        /// <summary>
        /// 删除已勾选行
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        /// <summary>
        /// 客户选择器
        /// </summary>
        public DelegateCommand ClientCommand { get; set; }
        /// <summary>
        /// 加载完成事件
        /// </summary>
        public DelegateCommand LoadedCommand { get; set; }
        /// <summary>
        /// UnLoaded卸载事件
        /// </summary>
        public DelegateCommand UnLoadedCommand { get; set; }
        /// <summary>
        /// 刷新
        /// </summary>
        public DelegateCommand RefreshCommand { get; set; }
        /// <summary>
        /// 模糊查询
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; set; }
        
        /// <summary>
        /// 双击当前行事件
        /// </summary>
        public DelegateCommand RowDoubleClickCommand { get; set; }
        /// <summary>
        /// 输入筛选后的事件
        /// </summary>
        public Action<string> SearchAction { get; set; }
        /// <summary>
        /// 菜单命令
        /// </summary>
        public DelegateCommand<string> MenuCommand { get; set; }
        #endregion
        #region 属性
        /// <summary>
        /// 选中格式字符
        /// </summary>
        private string _selectionFormat;
        public string SelectionFormat
        {
            get => _selectionFormat;
            set
            {
                _selectionFormat = value;
                RaisePropertyChanged("SelectionFormat");
            }
        }
        /// <summary>
        /// 完整查询SQL
        /// </summary>
        private string _querySql;
        /// <summary>
        /// Holds the SQL of the last Query call. The background worker reads this property when it
        /// runs, so the text it uses is whatever was stored before RunWorkerAsync. RefreshRow
        /// builds its own SQL and does not change it.
        /// </summary>
        public string QuerySql
        {
            get => _querySql;
            set
            {
                _querySql = value;
                RaisePropertyChanged("QuerySql");
            }
        }
        /// <summary>
        /// 中间结果总条数
        /// </summary>
        private int _totalCount = 0;
        /// <summary>
        /// Set only after a query finishes, to DataList's row count. After a type "2" load this
        /// covers the appended rows as well, so it grows with each further page.
        /// </summary>
        public int TotalCount
        {
            get => _totalCount;
            set
            {
                _totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }
        /// <summary>
        /// 查询结果限制条数
        /// </summary>
        private int _pageCount = 100;
        /// <summary>
        /// Starting row bound for a fresh query. Query with type "1" copies it into
        /// PageArgument.RowsStart and sets RowsEnd to 0 before the SQL is wrapped by
        /// SqlUtils.ConvertSql. The default is 100.
        /// </summary>
        public int PageCount
        {
            get => _pageCount;
            set
            {
                _pageCount = value;
                RaisePropertyChanged("PageCount");
            }
        }
        /// <summary>
        /// 仅最近30天单据
        /// </summary>
        private bool? _OnlyDisplay30Days = true;
        public bool? OnlyDisplay30Days
        {
            get => _OnlyDisplay30Days;
            set
            {
                _OnlyDisplay30Days = value;
                RaisePropertyChanged("OnlyDisplay30Days");
            }
        }
        /// <summary>
        /// 物流查询单号查询参数
        /// </summary>
        private string _handlePerson;
        /// <summary>
        /// datagrid中轨迹信息
        /// </summary>
        private DataTable _trackData;
        public DataTable TrackData
        {
            get => _trackData;
            set
            {
                _trackData = value;
                RaisePropertyChanged("TrackData");
            }
        }
        /// <summary>
        /// 轨迹状态查询条件是字符串
        /// </summary>
        private string _selectTrackStr;
        /// <summary>
        /// Display text of the chosen tracking-state conditions. It is only written by the
        /// SelectValue setter, which joins the list with CR LF, e.g. ["A","B"] becomes "A\r\nB".
        /// </summary>
        public string SelectTrackStr
        {
            get => _selectTrackStr;
            set
            {
                _selectTrackStr = value;
                RaisePropertyChanged("SelectTrackStr");
            }
        }
        /// <summary>
        /// 选中的查询条件
        /// </summary>
        private List<string> _SelectValue;
        /// <summary>
        /// Each entry becomes one bind value and is compared with the start of the latest track's
        /// info text. The setter passes the list to string.Join, which throws on a null list, so
        /// Clear assigns an empty list rather than null.
        /// </summary>
        public List<string> SelectValue
        {
            get => _SelectValue;
            set
            {
                _SelectValue = value;
                SelectTrackStr = string.Join("\r\n", _SelectValue);
                RaisePropertyChanged("SelectValue");
            }
        }
        /// <summary>
        /// 金额合计
        /// </summary>
        private double? _totalMoney = 0.00;
        public double? TotalMoney
        {
            get => _totalMoney;
            set
            {
                _totalMoney = value;
                RaisePropertyChanged("TotalMoney");
            }
        }
        /// <summary>
        /// 重量合计
        /// </summary>
        private double? _tatalWeight = 0.00;
        public double? TatalWeight
        {
            get => _tatalWeight;
            set
            {
                _tatalWeight = value;
                RaisePropertyChanged("TatalWeight");
            }
        }
        /// <summary>
        /// 票数合计
        /// </summary>
        private double _totalOrder;
        /// <summary>
        /// Set by the DataList setter to the row count, so it follows every replacement of
        /// DataList, including KeepSelectedItem and RemoveSelectedItem.
        /// </summary>
        public double TotalOrder
        {
            get => _totalOrder;
            set
            {
                _totalOrder = value;
                RaisePropertyChanged("TotalOrder");
            }
        }
        /// <summary>
        /// 物流查询单号查询参数
        /// </summary>
        public string HandlePerson
        {
            get => _handlePerson;
            set
            {
                _handlePerson = value;
                RaisePropertyChanged("HandlePerson");
            }
        }
        /// <summary>
        /// 配送承运商
        /// </summary>
        private string _distributeProvider;
        /// <summary>
        /// When not empty, Query adds an exact-match bound condition on t.distribute_provider.
        /// </summary>
        public string DistributeProvider
        {
            get => _distributeProvider;
            set
            {
                _distributeProvider = value;
                RaisePropertyChanged("DistributeProvider");
            }
        }
        /// <summary>
        /// 按钮出现隐藏
        /// </summary>
        private string _visible = "Collapsed";
        /// <summary>
        /// String form of a Visibility value for the "restore" button. SaveData switches it to
        /// "Visible" when a non-empty table is saved, and Return switches it back to "Collapsed".
        /// </summary>
        public string Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }
        /// <summary>
        /// 保存已勾选的数据
        /// </summary>
        private DataTable _saveData;
        /// <summary>
        /// Snapshot of the ticked rows, made by SaveSelected and restored by Return.
        /// </summary>
        public DataTable SaveData
        {
            get => _saveData;
            set
            {
                _saveData = value;
                // Only a non-empty table shows the button. Assigning null or an empty table leaves
                // Visible as it was. The setter writes the backing field directly and raises the
                // change itself.
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }

        }
        /// <summary>
        /// 停滞天数
        /// </summary>
        private string _stagnationDay;
        /// <summary>
        /// Only the first character is converted to an integer by Query. For example, a value
        /// beginning with "3" keeps orders whose stagnation days are greater than 3. The localized
        /// "None" value, or any text that does not start with a digit, adds no condition.
        /// </summary>
        public string StagnationDay
        {
            get => _stagnationDay;
            set
            {
                _stagnationDay = value;
                RaisePropertyChanged("StagnationDay");
            }
        }
        /// <summary>
        /// 渠道
        /// </summary>
        private IList<ExpressModel> _channelList;
        /// <summary>
        /// Channel choices, filled in the constructor with Optional set. Query binds the Code of
        /// every ticked entry into an m.code IN list.
        /// </summary>
        public IList<ExpressModel> ChannelList
        {
            get => _channelList;
            set
            {
                _channelList = value;
                RaisePropertyChanged("ChannelList");
            }
        }
        /// <summary>
        /// 状态
        /// </summary>
        private IList<IntEntry> _dataStatus;
        /// <summary>
        /// Status choices, filled in the constructor with Optional set. Query binds the Value of
        /// every ticked entry into a t.STATUS IN list, alongside the single Status filter.
        /// </summary>
        public IList<IntEntry> DataStatus
        {
            get => _dataStatus;
            set
            {
                _dataStatus = value;
                RaisePropertyChanged("dataStatus");
            }

        }
        /// <summary>
        /// 跟踪
        /// </summary>
        private IList<StringEntry> _trackList;
        public IList<StringEntry> TrackList
        {
            get => _trackList;
            set
            {
                _trackList = value;
                RaisePropertyChanged("TrackList");
            }
        }
        /// <summary>
        /// 运单号
        /// </summary>
        private string _waybillNum;
        /// <summary>
        /// Free text with one number per line. Query splits it on CR LF or CR, trims each line and
        /// drops blank ones. Text separated only by LF stays one entry.
        /// </summary>
        public string WaybillNum
        {
            get => _waybillNum;
            set
            {
                _waybillNum = value;
                RaisePropertyChanged("WaybillNum");
            }
        }
        /// <summary>
        /// 时间文本
        /// </summary>
        private string _time = Lang.Get("Lang.CreationTime");
        /// <summary>
        /// Cycled by TimeTexCilck among three localized labels: creation time, check-out date and
        /// sign date. Query compares this text with those labels to choose which date column
        /// StartTime and EndTime filter. Any other text adds no date condition.
        /// </summary>
        public string Time
        {
            get => _time;
            set
            {
                _time = value;
                RaisePropertyChanged("Time");
            }
        }
        /// <summary>
        /// 结果集
        /// </summary>
        private DataTable _dataList;
        /// <summary>
        /// The setter reads Rows.Count, so it expects a non-null table. Reassigning the same table,
        /// as RemoveSelectedItem does, re-raises the change and recounts TotalOrder.
        /// </summary>
        public DataTable DataList
        {
            get => _dataList;
            set
            {
                _dataList = value;
                TotalOrder = _dataList.Rows.Count;
                RaisePropertyChanged("DataList");
            }
        }
        /// <summary>
        /// Datagrid行的数据
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get => _row;
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        /// <summary>
        /// datagrid选中行的下标
        /// </summary>
        private int? _selectedIndex;
        public int? SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }
        /// <summary>
        /// 加载中状态
        /// </summary>
        private bool? _isLoading = false;
        /// <summary>
        /// Set to true inside the worker's DoWork and back to false when the work completes,
        /// whether or not the query returned data.
        /// </summary>
        public bool? IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }
        /// <summary>
        /// 客户
        /// </summary>
        private string _ClientName;
        /// <summary>
        /// Filled by the client selector dialog. Query matches it as a substring of cli.name, with
        /// the value bound between '%' wildcards.
        /// </summary>
        public string ClientName
        {
            get => _ClientName;
            set
            {
                _ClientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        /// <summary>
        /// 单号依据
        /// </summary>
        private string text = Lang.Get("Lang.Number");
        /// <summary>
        /// Number mode, cycled by NumTextClick. Query uses it to decide which number columns
        /// WaybillNum is matched against.
        /// </summary>
        public string Text
        {
            get => text;
            set
            {
                text = value;
                RaisePropertyChanged("Text");
            }
        }
        /// <summary>
        /// 仓库
        /// </summary>
        private string _Depot;
        /// <summary>
        /// When not empty, Query adds an exact bound match on T.DEPOT_CODE.
        /// </summary>
        public string Depot
        {
            get => _Depot;
            set
            {
                _Depot = value;
                RaisePropertyChanged("Depot");
            }
        }
        /// <summary>
        /// 渠道
        /// </summary>
        private string _Channel;

        public string Channel
        {
            get => _Channel;
            set
            {
                _Channel = value;
                RaisePropertyChanged("Channel");
            }
        }
        /// <summary>
        /// 状态
        /// </summary>
        private int? _status;
        /// <summary>
        /// Single status filter, bound as t.STATUS = ?. It is applied in addition to any statuses
        /// ticked in DataStatus.
        /// </summary>
        public int? Status
        {
            get => _status;
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime? _startTime;
        /// <summary>
        /// Lower day bound. It is inclusive because Query compares the truncated date column with
        /// &gt;=.
        /// </summary>
        public DateTime? StartTime
        {
            get => _startTime;
            set
            {
                _startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime? _endTime;
        /// <summary>
        /// Upper day bound. It is inclusive because Query compares the truncated date column with
        /// &lt;=, so orders from the whole end day match.
        /// </summary>
        public DateTime? EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }
        /// <summary>
        /// SQL fragment of "and ..." conditions. Query rebuilds it on every call and fills it into
        /// BaseSql's {0} slot.
        /// </summary>
        private string parameter;
        /// <summary>
        /// Positional bind values, in exactly the order their "?" placeholders appear in the
        /// fragment. Query and BuildInClause both append to it, so reordering any filter block
        /// changes which value binds to which placeholder.
        /// </summary>
        private List<Object> parameters;
        /// <summary>
        /// 基本查询SQL
        /// </summary>
        private string BaseSql;
        /// <summary>
        /// Fills BaseSql's {1} slot. Both strings are null until Loaded runs, so Query and
        /// RefreshRow depend on Loaded having been called first.
        /// </summary>
        private string BaseSqlOrder;
        #endregion
        /// <summary>
        /// Binds every command to its private handler. It also fills the status and channel option
        /// lists that Query reads for its multi-select IN filters.
        /// </summary>
        public OrderTrackManagePageViewModel()
        {
            this.NumCommand = new DelegateCommand(NumTextClick);
            this.TimeTextClickCommad = new DelegateCommand(TimeTexCilck);
            this.ExportCommand = new DelegateCommand<DataGrid>(Export);
            this.ClearCommand = new DelegateCommand(Clear);
            this.TravelCommand = new DelegateCommand(Travels);
            this.RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            this.KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            this.SaveSelectedCommand = new DelegateCommand(SaveSelected);
            this.ReturnCommand = new DelegateCommand(Return);
            this.MenuCommand = new DelegateCommand<string>(Menu);
            this.LoadedCommand = new DelegateCommand(Loaded);
            this.UnLoadedCommand = new DelegateCommand(UnLoaded);
            this.RefreshCommand = new DelegateCommand(Refresh);
            this.QueryCommand = new DelegateCommand<string>(Query);
            this.RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            SearchAction = new Action<string>(Search);
            ClientCommand = new DelegateCommand(Client);


            DataStatus = new OutboundStatus() { Optional = true }.ProvideValue();
            ChannelList = new ExpressProduct() { Optional = true }.ProvideValue();

        }
        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="grid"></param>
        private void Export(DataGrid grid)
        {

            // The grid's id, read from the ColumnManager attached property, selects this grid's
            // saved column layout in the deserialized ColumnSettingModel. Without a layout for
            // that id, the columns list stays empty.
            var gridID = (string)grid.GetValue(ColumnManager.IdProperty);
            ColumnSettingModel models = SerializeUtils.Deserialize<ColumnSettingModel>();
            List<Column> columns = new List<Column>();
            if (models != null && gridID != null && models.Setting.ContainsKey(gridID))
            {
                columns = models.Setting[gridID];
            }
            List<ExcelGridTextColumn> Export = new List<ExcelGridTextColumn>();
            foreach (Column a in columns)
            {
                // Columns are recognised by their localized header text. A header equal to the
                // "State" label is exported from STATUS, with each value turned into text through
                // the OutboundStatus enum resource instead of the raw value.
                if (a.Header.Equals(Lang.Get("Lang.State")))
                {

                    Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.State"), "STATUS", value => ResourceUtils.Enum("OutboundStatus", value)));

                }
                else
                {
                    Export.Add(new ExcelGridTextColumn(a.Header, a.Path));
                }
            }
            // When no saved layout exists, a fixed default column list is used. Each entry pairs a
            // localized header with a DataList column name.
            if (Export.Count.Equals(0))
            {
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.NumberOfdaysOfStagnation"), "DAYS"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.State"), "STATUS", value => ResourceUtils.Enum("OutboundStatus", value)));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Depot"), "DEPOT_CODE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Quantity"), "QUANTITY"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.OrderAmount"), "AMOUNT"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.ShipFee"), "SHIP_FEE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Insuraned"), "INSURANCE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.OtherFee"), "OTHER_FEE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.ReferenceNo"), "REFER_NO"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.ClientMemo"), "MEMO"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.OPER_MEMO"), "OPER_MEMO"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Created"), "CREATE_USER"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.CreationDate"), "CREATE_DATE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.OUT_DATE"), "OUT_DATE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.SIGN_DATE"), "SIGN_DATE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.ModifiedPerson"), "MODIFY_USER"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.MODIFY_DATE"), "MODIFY_DATE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.RECEIVER_NAME"), "RECEIVER_NAME"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.ReceiveAddress"), "RECEIVER_ADDR"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.ReceiveCity"), "RECEIVER_CITY"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.ReceivePostCode"), "RECEIVER_POSTCODE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.ReceiveProvince"), "RECEIVER_PROVINCE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.ReceiveCountry"), "RECEIVER_COUNTRY"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.ReceivePhone"), "RECEIVER_PHONE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.RecipientInformation"), "RECEIVER_SMS"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.ReceiverID"), "RECEIVER_IDNUMBER"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.ReceiverTaxNumber"), "RECEIVER_TAXNUMBER"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Source"), "SOURCE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.TransshipmentNumber"), "TRANSFER_NUM"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Memo1"), "MEMO1"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Memo2"), "MEMO2"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Memo3"), "MEMO3"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Memo4"), "MEMO4"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Memo5"), "MEMO5"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.CustomerService1"), "SERVICE_USER_NAME"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Settler"), "SETTLER_NAME"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Channel"), "MODELNAME"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.Client"), "CLIENTNAME"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.LatestTrackSource"), "TRACK_SOURCE"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.LatestTrackUpdateTime"), "TIME"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.LatestTrackLocation"), "LOCATION"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.LatestTrackInformation"), "INFO"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.LatestTrackInformation"), "LOCAL_INFO"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.LatestTrackLocalInformation"), "LOCAL_INFO"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.LatestTrackStandardInformation"), "STANDARD_INFO"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.LatestTrackStandardAddress"), "STANDARD_LOCATION"));
                Export.Add(new ExcelGridTextColumn(Lang.Get("Lang.LatestTrackNotes"), "TRACK_MEMO"));

            }

            // The export window receives the whole DataList, ticked or not, together with the
            // column list and a localized sheet name. It is shown without blocking.
            var window = new ExportWindow();
            (window.DataContext as ExportViewModel).DataSouce = this.DataList;
            (window.DataContext as ExportViewModel).Columns = Export;
            (window.DataContext as ExportViewModel).Name = Lang.Get("Lang.OutBoundQuery");
            window.Show();

        }
        /// <summary>
        /// 切换 单号依据
        /// </summary>
        public void NumTextClick()
        {
            try
            {
                // Cycles Number → DistributeNumber → MixedNumber → Number. Any other text is left
                // unchanged, and any exception is ignored.
                if (Text == Lang.Get("Lang.Number"))
                {
                    Text = Lang.Get("Lang.DistributeNumber");
                }
                else if (Text == Lang.Get("Lang.DistributeNumber"))
                {
                    Text = Lang.Get("Lang.MixedNumber");
                }
                else if (Text == Lang.Get("Lang.MixedNumber"))
                {
                    Text = Lang.Get("Lang.Number");
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 切换 时间种类
        /// </summary>
        private void TimeTexCilck()
        {
            // Cycles creation time → check-out date → sign date → creation time. This choice
            // decides which column the date filters in Query use.
            if (Time == Lang.Get("Lang.CreationTime"))
            {
                Time = Lang.Get("Lang.CheckOutDate");
            }
            else if (Time == Lang.Get("Lang.CheckOutDate"))
            {
                Time = Lang.Get("Lang.SIGN_DATE");
            }
            else if (Time == Lang.Get("Lang.SIGN_DATE"))
            {
                Time = Lang.Get("Lang.CreationTime");
            }
        }
        /// <summary>
        /// 清除查询添加
        /// </summary>
        private void Clear()
        {
            // Resets the text and date filters and the tracking-state list. It leaves the ticked
            // entries in ChannelList and DataStatus, and the Time and Text modes, as they were.
            ClientName = null;
            Depot = null;
            WaybillNum = null;
            Channel = null;
            StartTime = null;
            EndTime = null;
            HandlePerson = null;
            SelectValue = new List<string>();
            Status = null;
            StagnationDay = null;
            DistributeProvider = null;

        }
        /// <summary>
        /// 查看物流路径
        /// </summary>
        private void Travels()
        {


        }
        /// <summary>
        /// 客户选择
        /// </summary>
        public void Client()
        {
            // The selector opens modally. Only a true dialog result copies the chosen name, so
            // cancelling keeps the previous ClientName.
            ClientSelectWindow clientSelectWindow = new ClientSelectWindow();
            bool? result = clientSelectWindow.ShowDialog();
            if (true == result)
            {
                ClientName = clientSelectWindow.ClientName;
            }
        }
        /// <summary>
        /// 加载完成事件
        /// </summary>
        private void Loaded()
        {
            // Grants the edit menu first, then builds the query template that Query and RefreshRow
            // format.
            MenuInit();
            // The days column is 0 for statuses 4, 1, 30, 50, 60 and 70. Otherwise it is
            // ceil(sysdate − latest track time), e.g. a track from 2.3 days ago gives 3. The inner
            // row_number picks, per order, the track with the newest time and, on ties, the
            // highest id. The left join keeps orders without any track, with their track columns
            // null. "WHERE 1 = 1" lets every filter begin with "and".
            BaseSql = @"
                       SELECT t.waybill_num, t.id,
       decode( t.status, 4, 0 ,1,0,30,0,50,0,60,0,70,0, ceil(sysdate -tt.time )) days,
       t.depot_code,
       t.sku,   
       t.quantity,
       nvl(t.amount,0),
       t.ship_fee,
       t.insurance,
       t.other_fee,
       t.refer_no,
       t.memo,
       t.oper_memo,
       t.create_user,
       t.create_date,
       t.out_date,
       t.sign_date,
       t.modify_user,
       t.modify_date,
       t.status,
       t.receiver_name,
       t.receiver_addr,
       t.receiver_city,
       t.receiver_postcode,
       t.receiver_province,
       t.receiver_country,
       t.receiver_phone,
       t.receiver_sms,
       t.receiver_idnumber,
       t.receiver_taxnumber,
       t.insuraned,
       t.source,
       t.transfer_num,
       t.status_payment,
       t.AMOUNT,
       t.memo1,
       t.memo2,
       t.memo3,
       t.memo4,
       t.memo5, 
       t.distribute_provider,
       t.distribute_number,
       cli.manager_name,
       cli.Service_User_Name,
       cli.settler_name,
       m.name               modelname,
       cli.name               clientname,
       tt.SOURCE track_source,
tt.TIME,
tt.LOCATION,
tt.INFO,
tt.LOCAL_INFO,
tt.STANDARD_INFO,
tt.STANDARD_LOCATION, 
tt.MEMO track_memo,
m.TRACKING_NETWORK
  FROM t_sendout_order t
  left join (SELECT *
               FROM (select t.*,
                            row_number() over(partition by T.ORDER_ID order by T.time desc,t.id desc) rn
                       from t_tracking_item t)
              where rn = '1') tt
    on t.id = tt.order_id
  left join t_client cli
    on t.client_id = cli.id
  left join t_express_model m
      on t.model_code = m.code
                         WHERE 1 = 1 {0} {1}
                            ";
            // Newest orders first. This is placed after the filters in slot {1}.
            BaseSqlOrder = " ORDER BY t.CREATE_DATE desc";
        }
        /// <summary>
        /// 保持已勾选行
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Lang.Get("Lang.PleaseCheckTheSata"));
                    return;

                }
                // Clone copies only the columns. Each ticked row's values are then copied in, and
                // the new table replaces DataList, so unticked rows leave the grid. bool.Parse
                // throws on an IsSelected value that is not "True" or "False", and the catch shows
                // that message.
                DataTable dtAll = new DataTable();
                dtAll = DataList.Clone();
                var rowsWithSelection = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (var row in rowsWithSelection)
                {
                    dtAll.Rows.Add(row.ItemArray);
                }

                DataList = dtAll;


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 删除已勾选行
        /// </summary>
        private void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Lang.Get("Lang.PleaseCheckTheSata"));
                    return;

                }
                // ToList collects the ticked rows before any removal, so the table is not modified
                // while the query over it is still being enumerated.
                var rowsWithSelection = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (var row in rowsWithSelection)
                {
                    DataList.Rows.Remove(row);
                    // Reassigning the same table raises the DataList change and updates TotalOrder
                    // after each removal.
                    DataList = DataList;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 保存勾选行
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Lang.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // Copies the ticked rows' values into a new table with DataList's columns.
                // SaveData therefore keeps its own rows, which later edits to DataList do not
                // change.
                DataTable dtAll = new DataTable();
                dtAll = DataList.Clone();
                var rowsWithSelection = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (var row in rowsWithSelection)
                {
                    dtAll.Rows.Add(row.ItemArray);
                }
                SaveData = dtAll;


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 恢复查询结果 
        /// </summary>
        public void Return()
        {
            try
            {
                // DataList now refers to the SaveData table itself, so row removals made after a
                // return also change the saved snapshot.
                DataList = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 查询出数据
        /// </summary>
        /// <param name="type"></param>
        private void Query(string type)
        {
            try
            {
                // Filters are rebuilt from scratch on each call, and the bind list is recreated,
                // so no values carry over from a previous search.
                parameter = "";
                parameters = new List<object>();
                // Users holding the OutOrderTrackManageDate permission only see clients whose
                // manager_name equals the Name stored in the application properties.
                if (UserPermition.HasPermition("OutOrderTrackManageDate"))
                {
                    parameter = parameter + " and cli.manager_name = ? ";
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                }
                if (!string.IsNullOrEmpty(ClientName))
                {
                    parameter = parameter + " and cli.name like '%'||?||'%'";
                    parameters.Add(ClientName);

                } 
                List<string> Repartitions = new List<string>();
                if (!string.IsNullOrWhiteSpace(WaybillNum))
                {
                    // For example, "A1\r\n\r\n B2 " gives ["A1","B2"]. Blank lines are skipped and
                    // each kept line is trimmed.
                    foreach (string num in System.Text.RegularExpressions.Regex.Split(WaybillNum, "\r\n|\r", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                    {
                        if (!num.ToString().Trim().Equals(""))
                        {
                            string reqStr = num.ToString().Trim();
                            Repartitions.Add(reqStr);
                        }
                    }
                    // In Number mode, two numbers A and B produce three IN groups on waybill,
                    // transfer and reference number. The parameters then receive A, B, A, B, A, B,
                    // because C# evaluates the BuildInClause arguments left to right, in
                    // placeholder order. Mixed mode adds a fourth group on distribute_number.
                    if (Text == Lang.Get("Lang.Number"))
                    {
                        parameter += string.Format("and ({0} or {1} or {2} )", BuildInClause(Repartitions, " t.WAYBILL_NUM "), BuildInClause(Repartitions, " t.TRANSFER_NUM "), BuildInClause(Repartitions, " t.REFER_NO "));
                    }
                    else if (Text == Lang.Get("Lang.DistributeNumber"))
                    {
                        parameter += string.Format("and ({0})", BuildInClause(Repartitions, " t.distribute_number "));
                    }
                    else
                    {
                        parameter += string.Format("and ({0} or {1} or {2} or {3})", BuildInClause(Repartitions, " t.WAYBILL_NUM ")
                            , BuildInClause(Repartitions, " t.TRANSFER_NUM ")
                            , BuildInClause(Repartitions, " t.REFER_NO ")
                            , BuildInClause(Repartitions, " t.distribute_number "));
                    }
                }
                if (StartTime != null)
                {
                    // The date is formatted with the invariant culture, so the literal always has
                    // the yyyy-MM-dd shape that the TO_DATE mask expects, whatever the user's
                    // locale.
                    string st = StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    string str = "TO_DATE('" + st + "','yyyy-MM-dd')";
                    if (Time == Lang.Get("Lang.CreationTime"))
                    {
                        // trunc drops the time of day, so an order created at 23:59 on the start
                        // day still matches >= that day.
                        parameter += string.Format(" AND trunc(t.create_date)>={0}", str);
                    }
                    else if (Time == Lang.Get("Lang.CheckOutDate"))
                    {
                        parameter += string.Format(" AND trunc(t.out_date)>={0}", str);
                    }
                    else if (Time == Lang.Get("Lang.SIGN_DATE"))
                    {
                        parameter += string.Format(" AND trunc(t.sign_date)>={0}", str);
                    }
                }
                if (EndTime != null)
                {
                    string et = EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    string ed = "TO_DATE('" + et + "','yyyy-MM-dd')";
                    if (Time == Lang.Get("Lang.CreationTime"))
                    {
                        // With trunc on the column and <=, every time on the end day is included.
                        // For example, an EndTime of 2 May keeps an order from 2 May at 18:00.
                        parameter += string.Format(" AND trunc(t.create_date)<={0}", ed);
                    }
                    else if (Time == Lang.Get("Lang.CheckOutDate"))
                    {
                        parameter += string.Format(" AND trunc(t.out_date)<={0}", ed);
                    }
                    else if (Time == Lang.Get("Lang.SIGN_DATE"))
                    {
                        parameter += string.Format(" AND trunc(t.sign_date)<={0}", ed);
                    }
                }
                if (!string.IsNullOrEmpty(Depot))
                {
                    parameter = parameter + " and T.DEPOT_CODE = ? ";
                    parameters.Add(Depot);

                }
                if (ChannelList != null)
                {
                    // Filters channels only when at least one is ticked and no ticked entry has a
                    // null Code. Each code gets its own placeholder, e.g. two codes give "m.code
                    // in (?,?)".
                    var list = ChannelList.Where(i => i.IsSelected).Select(i => i.Code).ToList();
                    if (list.Count > 0 && !list.Contains(null))
                    {
                        var str2 = "";
                        foreach (var item in list)
                        {
                            parameters.Add(item);
                            str2 += ",?";
                        }
                        if (!str2.Contains(Lang.Get("Lang.None")))
                        {
                            // Substring(1) drops the leading comma from ",?,?", leaving "?,?".
                            parameter += string.Format("and m.code in ({0}) ", str2.Substring(1));
                        }
                    }
                }
                if (Status != null)
                {
                    parameter += " and t.STATUS= ? ";
                    parameters.Add(Status);
                }
                if(DataStatus != null)
                {
                    // Ticked status values are bound one per placeholder. If nothing is ticked, or
                    // a ticked entry has a null Value, no IN condition is added.
                    var value = DataStatus.Where(i => i.IsSelected).Select(i => i.Value).ToList();
                    if (value.Count > 0 && !value.Contains(null) )
                    {
                        string str = "";
                        foreach (var v in value)
                        {
                            parameters.Add(v);
                            str += ",?";
                        }
                       
                        if (!str.Contains(Lang.Get("Lang.None")))
                        {
                            parameter += string.Format("and t.STATUS in ({0}) ", str.Substring(1));
                        }
                    }
                }
                if (SelectValue != null && SelectValue.Count > 0)
                {

                    if (SelectValue != null)
                    {
                        string str1 = "";
                        foreach (var str in SelectValue)
                        {
                            parameters.Add(str.ToString());
                            str1 += ",?";
                        }
                        if (!str1.Contains(Lang.Get("Lang.None")))
                        {
                            // Compares the latest track's info up to, but not including, the first
                            // "(" after trimming. For example, "Delivered (Paris)" becomes
                            // "Delivered". With no "(", instr − 1 is −1 and the whole info is
                            // used. Oracle treats a substr start of 0 as 1.
                            parameter += string.Format(@"and trim(substr(tt.info,
                             0,
                             decode(instr(tt.info, '(') - 1,
                                    -1,
                                    length(tt.info),
                                    instr(tt.info, '(') - 1))) in ({0}) ", str1.Substring(1));
                        }
                    }
                }
                //停滞天数
                if (!string.IsNullOrEmpty(StagnationDay) && !StagnationDay.Equals(Lang.Get("Lang.None")))
                {
                    var day = Converter.Convert<int?>(StagnationDay.Substring(0, 1));
                    if (day != null)
                    {
                        // Uses the same day formula as BaseSql, but nvl turns a missing track time
                        // into 0 days. The integer is written into the SQL text instead of being
                        // bound.
                        parameter = parameter + string.Format(" and decode( t.status, 4, 0 ,1,0,30,0,50,0,60,0,70,0, ceil(nvl(sysdate -tt.time,0) ))>{0} ", day);
                    }
                }
                if (!string.IsNullOrEmpty(HandlePerson))
                {
                    // When not empty, an exact bound match on t.MANAGER_NAME is added.
                    parameter = parameter + " and  t.MANAGER_NAME= ? ";
                    parameters.Add(HandlePerson);
                }
                if (!string.IsNullOrEmpty(DistributeProvider))
                {
                    parameter = parameter + " and  t.distribute_provider= ? ";
                    parameters.Add(DistributeProvider);
                }



                // Any condition, including the manager restriction, turns this default off. A
                // search with no filters at all only returns orders created in the last 30 days.
                if (parameter == "")
                {
                    parameter = parameter + string.Format(" AND TRUNC(T.CREATE_DATE)>SYSDATE-30 ");
                }
                // Type "1" starts a fresh search. RowsStart takes PageCount and RowsEnd is 0. With
                // PageCount 100, SqlUtils.ConvertSql receives (100, 0).
                if (type == "1")
                {
                    PageArgument.RowsStart = PageCount;
                    PageArgument.RowsEnd = 0;
                }
                // Type "2" loads the next block. The old start becomes the end and 5000 is added
                // to the start, e.g. (100, 0) → (5100, 100) → (10100, 5100). Other type values
                // reuse the previous bounds.
                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart = PageArgument.RowsStart + 5000;
                }
                // BaseSql first gets the filters and ordering. ConvertSql then applies the
                // PageArgument row bounds to the full statement.
                QuerySql = string.Format(SqlUtils.ConvertSql(string.Format(BaseSql, parameter, BaseSqlOrder), PageArgument.RowsStart, PageArgument.RowsEnd));
                if (!string.IsNullOrEmpty(QuerySql))
                {
                    if (type == "1")
                    {
                        // A fresh search empties the current rows at once, so the grid does not
                        // show stale results while the worker runs.
                        DataList?.Clear();
                    }
                    // DoWork runs on a pool thread and only fetches the data. RunWorkerCompleted
                    // runs on the thread that started the worker, where DataList is replaced or
                    // extended.
                    var backWork = new BackgroundWorker();
                    backWork.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // The bind list is copied to an array for the call. The values must
                            // line up with the "?" placeholders in QuerySql.
                            var data = DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = data;
                        }
                        catch (Exception ex)
                        {
                            // After a failure e.Result stays null, so the completion handler skips
                            // the table update and only shows the empty-result toast and clears
                            // IsLoading.
                            MessageBox.Show(ex.Message);
                        }
                    };
                    backWork.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable dataTable = (DataTable)e.Result;
                        if (dataTable != null)
                        {

                            // A fresh search replaces the table. A further page is appended to the
                            // existing table by its value arrays. This works because both tables
                            // come from the same BaseSql and have the same column order.
                            if (type == "1")
                            {
                                DataList = dataTable;
                            }
                            if (type == "2" && DataList == null)
                            {
                                DataList = dataTable;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow row in dataTable.Rows)
                                {

                                    DataList.Rows.Add(row.ItemArray);
                                }
                            }
                            // Counts every loaded row, so after appending pages it includes all
                            // earlier pages.
                            TotalCount = DataList.Rows.Count;
                        }

                        // Also shows the empty message when an appended page adds nothing to an
                        // empty table.
                        if (DataList == null || DataList.Rows.Count == 0)
                        {
                            Toast.Show(Lang.Get("Lang.QueryEmpty"));
                        }
                        IsLoading = false;
                    };
                    backWork.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 生成带绑定参数的 IN 条件（每组最多1000项）
        /// </summary>
        private string BuildInClause(List<string> values, string column)
        {
            // Splits the values into groups of at most 1000, the size of an Oracle IN list. For
            // example, 2500 numbers give three groups of 1000, 1000 and 500 placeholders, joined
            // with "or" and wrapped in parentheses. The values are appended to parameters in the
            // same order as their placeholders.
            var groups = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                var chunk = values.Skip(i).Take(1000).ToList();
                parameters.AddRange(chunk);
                groups.Add(column + " in (" + string.Join(",", chunk.Select(v => "?")) + ")");
            }
            return "(" + string.Join(" or ", groups) + ")";
        }
        /// <summary>
        /// 右键菜单
        /// </summary>
        /// <param name="aOperType"></param>
        private void Menu(String aOperType)
        {


            // Details need exactly one ticked row. That row's DataRowView from the default view is
            // handed to the tracking window, which opens modally.
            if (aOperType.Equals("Detail"))
            {
                var rowsWithSelection = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (rowsWithSelection == null || rowsWithSelection.Count != 1)
                {
                    MessageBox.Show(Lang.Get("Lang.PleaseSelectedOne"));

                    return;
                }
                try
                {

                    OrderTrackingWindow w2 = new OrderTrackingWindow();
                    (w2.DataContext as OrderTrackingViewModel).ParaRow = DataList.DefaultView.Cast<DataRowView>().First(i => bool.Parse(i["IsSelected"].ToString()));
                    w2.ShowDialog();

                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }

            }
            // Editing also needs exactly one ticked row. It is taken from the default view and
            // passed to the edit window. Only when the dialog returns true is that row reloaded
            // from the database by its ID.
            if (aOperType.Equals("Mod"))
            {


                try
                {
                    var rowsWithSelection = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["WAYBILL_NUM"].ToString()).ToList();
                    if (rowsWithSelection == null || rowsWithSelection.Count != 1)
                    {
                        MessageBox.Show(Lang.Get("Lang.OnlyOneCanBeSelected"));
                        return;
                    }
                    var selectedRow = DataList.DefaultView.Cast<DataRowView>().First(i => bool.Parse(i["IsSelected"].ToString()));
                    OutBoundRecordEditWindow w2 = new OutBoundRecordEditWindow();

                    (w2.DataContext as OutboundRecordEditViewModel).Row = selectedRow;
                    w2.ShowDialog();
                    if (w2.DialogResult == true)
                    {
                        RefreshRow(Converter.Convert<int?>(selectedRow["ID"]));
                    }


                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
            // Sends a tracking request for every ticked row's waybill number. Zero ticked rows, or
            // no table at all, only show the "check the data" prompt.
            if (aOperType.Equals("GetTrack"))
            {
                try
                {
                    if (DataList == null)
                    {
                        MessageBox.Show(Lang.Get("Lang.PleaseCheckTheSata"));
                        return;

                    }
                    var requestData = new List<dynamic>();
                    List<string> rowValue = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["WAYBILL_NUM"].ToString()).ToList();
                    if (rowValue.Count == 0)
                    {
                        MessageBox.Show(Lang.Get("Lang.PleaseCheckTheSata"));
                        return;
                    }
                    foreach (string str in rowValue)
                    {
                        // Each number becomes one object, so the body looks like
                        // [{"waybillNum":"A1"},{"waybillNum":"B2"}].
                        var jsonStr = new Dictionary<String, dynamic>();
                        jsonStr.Add("waybillNum", str.ToString());
                        requestData.Add(jsonStr);
                    }
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(requestData);
                    // Posts to the tracking endpoint and passes 300000 as the request's timeout
                    // argument. Only a Status of exactly "success" counts as sent. Any other
                    // status shows the server's message after the failure text.
                    Result<dynamic> result = DataRequest.Post<dynamic>("/tracking/waybillNum", json, 300000);
                    if (result.Status == "success")
                    {
                        Toast.Show(Lang.Get("Lang.InstructionSent"));
                    }
                    else
                    {
                        MessageBox.Show(Lang.Get("Lang.InstructionSentFail")+result.Message);
                    }


                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

        }
        /// <summary>
        /// 权限开启
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            /// <summary>
            /// Starts collapsed, so the edit entry stays hidden unless MenuInit grants it.
            /// </summary>
            private Visibility _modVisibleVisibility = Visibility.Collapsed;
            public Visibility ModVisible
            {
                get => _modVisibleVisibility;
                set
                {
                    _modVisibleVisibility = value;
                    RaisePropertyChanged("ModVisible");
                }
            }
        }
        /// <summary>
        ///菜单权限
        /// </summary>
        private MenuPermition _permition = new MenuPermition();
        public MenuPermition Permition
        {
            get => _permition;
            set
            {
                _permition = value;
                RaisePropertyChanged("Permition");
            }
        }
        /// <summary>
        /// 页面卸载事件
        /// </summary>
        private void UnLoaded()
        {

        }
        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {
            // Always runs a fresh type "1" search, so paging restarts from PageCount and the
            // current rows are replaced.
            Query("1");
        }
        /// <summary>
        /// 包含筛选后的事件
        /// </summary>
        /// <param name="str"></param>
        public void Search(string str)
        {

        }
        /// <summary>
        /// 双击当前行事件
        /// </summary>
        private void RowDoubleClick()
        {
            // Same as the edit menu item. It edits the single ticked row, not the row that was
            // double-clicked, and asks the user to tick exactly one row otherwise.
            Menu("Mod");
        }
        /// <summary>
        /// 修改单行数据
        /// </summary>
        /// <param name="id"></param>
        private void RefreshRow(int? id)
        {
            // A null ID, e.g. from a non-numeric value, leaves DataList untouched.
            if (id == null)
                return;
            // Reuses BaseSql with an ID condition, so the reloaded row has the same columns, in
            // the same order, as the rows in DataList. ConvertSql receives the bounds (10, 0).
            string parameter = string.Format("and t.id={0}", id);
            string sql = SqlUtils.ConvertSql(string.Format(BaseSql, parameter, BaseSqlOrder), 10, 0);
            DataTable dtCLone = DataList.Clone();
            dtCLone = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultTrue, true);
            DataRow dRow = null;
            if (dtCLone != null)
                dRow = dtCLone.Rows[0];
            // Finds rows in DataList whose ID matches, e.g. "[ID] = 42", and overwrites their
            // whole value array with the reloaded row. The values only fit because both come from
            // BaseSql.
            DataList.Select(string.Format("[ID] = {0}", id)).ToList().ForEach(r => r.ItemArray = dRow.ItemArray);
        }

        /// <summary>
        /// 权限操作
        /// </summary>
        private void MenuInit()
        {
            // Can only grant the edit entry. Nothing here sets it back to collapsed, so once
            // granted it stays visible for the life of this view model.
            if (UserPermition.HasPermition("OutOrderTrackManageMod"))
            {
                Permition.ModVisible = Visibility.Visible;
            }
        }
    }
}
