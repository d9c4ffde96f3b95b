/*
 * Drives an outbound-order query screen: it builds a filtered Oracle query from the bound filter
 * properties, runs it on a background worker and exposes the rows as DataList. DataList feeds the
 * grid and the money, weight and order totals. Other commands work on the rows whose IsSelected
 * column is true. They can keep, remove or stash such rows in SaveData, export them, or post their
 * waybill numbers to server endpoints for forward, transit, cancel or modify. The parameters list
 * is shared: Query resets it and BuildInClause appends to it, so the positional "?" markers and
 * the values stay in the same order. MenuInit turns the permission-gated menu entries visible
 * once, from the constructor.
 */
using Common;
using Common.Export;
using Common.Ext;
using Common.Ext.Models;
using Common.Models;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Utils;
using WELRINO.Base.ViewModels.FinanceManage;
using WELRINO.Base.ViewModels.OrderManagementFor8Exp;
using WELRINO.Base.Views;
using WELRINO.Base.Views.OrderManagementFor8Exp;
using WELRINO.Base.Views.WarehouseManage;
using WELRINO.Base.Views.WIN;




namespace WELRINO.Base.ViewModels.WarehouseManage
    {
    /// <summary>
    /// Prism view model for the outbound record query page; every command is wired in the
    /// constructor, and all filter state lives in change-notifying properties that the view binds
    /// to.
    /// </summary>
    class OutBoundRecordQueryPageViewModel : NotificationObject
    {
        public DelegateCommand<DataGrid> ExportsCommand { get; private set; }
        public DelegateCommand NumCommand { get; private set; }
        public DelegateCommand TimeTextClickCommad { get; private set; }
        public DelegateCommand ForwardingHistoryCommand { get; private set; }
        public DelegateCommand SaveSelectedCommand { get; private set; }
        public DelegateCommand ReturnCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand ClientCommand { get; set; }
        public DelegateCommand UnLoadedCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand<string> QueryCommand { get; set; }
        public DelegateCommand ClearCommand { get; set; }
        public DelegateCommand RowDoubleClickCommand { get; set; }
        /// <summary>
        /// Assigned to Search in the constructor, so invoking it has the same effect as calling
        /// Search directly.
        /// </summary>
        public Action<string> SearchAction { get; set; }
        public DelegateCommand<string> MenuCommand { get; set; }

        /// <summary>
        /// SELECT text with two format slots: {0} takes the filter clauses built by Query or
        /// RefreshRow, and {1} takes BaseSqlOrder.
        /// </summary>
        private string BaseSql;
        private string BaseSqlOrder;
        private string _selectionFormat;
        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set { _selectionFormat = value; RaisePropertyChanged("SelectionFormat"); }
        }
        /// <summary>
        /// Label of the number-filter mode; NumTextClick cycles it, and Query compares it to
        /// localized labels to pick which number columns a WaybillNumber entry is matched against.
        /// </summary>
        private string text = Language.Get("Lang.WaybillNumber");
        public string Text
        {
            get { return text; }
            set { text = value; RaisePropertyChanged("Text"); }
        }
        private int _totalCount;
        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; RaisePropertyChanged("TotalCount"); }
        }
        private int _pageCount;
        public int PageCount
        {
            get { return _pageCount; }
            set { _pageCount = value; RaisePropertyChanged("PageCount"); }
        }
        public IList<ExpressModel> _channelList;
        /// <summary>
        /// Channel options from ExpressProduct; the entries the user ticks (IsSelected) become an
        /// "m.code in (...)" filter in Query.
        /// </summary>
        public IList<ExpressModel> ChannelList
        {
            get { return _channelList; }
            set { _channelList = value; RaisePropertyChanged("ChannelList"); }
        }

        /// <summary>
        /// Visibility of the saved-rows area, kept as the strings "Collapsed" or "Visible". The
        /// SaveData setter sets it to "Visible" and Return sets it back to "Collapsed".
        /// </summary>
        private string _visible = "Collapsed";
        public string Visible
        {
            get { return _visible; }
            set { _visible = value; RaisePropertyChanged("Visible"); }
        }
        private DataTable _saveData;
        public DataTable SaveData
        {
            get { return _saveData; }
            // A non-empty table sets Visible through its backing field and raises the change by
            // hand. A null or empty table leaves Visible as it was.
            set
            {
                _saveData = value;
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }
        }
        /// <summary>
        /// Outbound status options; the ticked values become a "t.STATUS in (...)" filter in Query,
        /// unless one of them is null.
        /// </summary>
        private IList<IntEntry> _dataStatus;
        public IList<IntEntry> DataStatus
        {
            get { return _dataStatus; }
            set { _dataStatus = value; RaisePropertyChanged("dataStatus"); }
        }

        /// <summary>
        /// Delivery filter: 1 keeps orders whose latest forward record is SUCCESS; any other
        /// non-null value keeps every other order, including orders with no forward record at all;
        /// null adds no filter.
        /// </summary>
        private int? _isDelivered;
        public int? IsDelivered { get { return _isDelivered; } set { _isDelivered = value; RaisePropertyChanged("IsDelivered"); } }

        private double? _totalMoney=0.0;

        public double? TotalMoney
        {
            get { return _totalMoney; }
            set { _totalMoney = value; RaisePropertyChanged("TotalMoney"); }
        }

        private double? _tatalWeight=0.0;

        public double? TatalWeight
        {
            get { return _tatalWeight; }
            set { _tatalWeight = value; RaisePropertyChanged("TatalWeight"); }
        }

        private double? _totalOrder;

        public double? TotalOrder
        {
            get { return _totalOrder; }
            set { _totalOrder = value; RaisePropertyChanged("TotalOrder"); }
        }

        /// <summary>
        /// Chooses which date column StartTime and EndTime apply to: creation, out or sign date.
        /// TimeTexCilck cycles it, and Query reads it.
        /// </summary>
        private string _time = Language.Get("Lang.CreationTime");
        public string Time { get { return _time; } set { _time = value; RaisePropertyChanged("Time"); } }

        private DataTable _dataList;
        public DataTable DataList
        {
            get
            {
                return _dataList;
            }
            // Every assignment recomputes the three totals from the new table, so code that swaps
            // or reassigns DataList refreshes the summary without extra work; adding rows in place
            // does not run this setter.
            set
            {
                _dataList = value;
                // Compute with the filter "true" sums the column over all rows; for rows with
                // amount 12.5 and 7.5 TotalMoney becomes 20. A null table gives null through the
                // ?. chain.
                TotalMoney = (_dataList?.Compute("sum(amount)", "true")).Convert<double?>();
                TatalWeight = (_dataList?.Compute("sum(all_weight)", "true")).Convert<double?>();
                // Row count as a double, e.g. 42 rows gives 42.0; null when DataList is null.
                TotalOrder= _dataList?.Rows.Count*1.0;
                RaisePropertyChanged("DataList");
            }
        }
        private DataRowView _row;
        /// <summary>
        /// Current grid row, passed to the forwarding history dialog.
        /// </summary>
        public DataRowView Row { get { return _row; } set { _row = value; RaisePropertyChanged("Row"); } }
        private int? _selectedIndex;
        public int? SelectedIndex { get { return _selectedIndex; } set { _selectedIndex = value; RaisePropertyChanged("SelectedIndex"); } }
        private bool? _isLoading = false;
        /// <summary>
        /// Busy flag for the view; Query sets it from the worker thread and clears it in the
        /// completion handler, and the Menu operations wrap their server posts with it.
        /// </summary>
        public bool? IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;                
                RaisePropertyChanged("IsLoading");
            }
        }

        private MenuPermition _permition = new MenuPermition();
        /// <summary>
        /// Holds the visibility of the permission-gated menu entries; MenuInit fills it from the
        /// user's permissions.
        /// </summary>
        public MenuPermition Permition
        {
            get { return _permition; }
            set
            {
                _permition = value;
                RaisePropertyChanged("Permition");
            }
        }
        /// <summary>
        /// Visibility flags for the cancel, recalculate, forward and modify menu entries. The
        /// cancel, recalculate and forward flags start Collapsed, and MenuInit may turn any of the
        /// four Visible.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            private Visibility _cancelVisible = Visibility.Collapsed;
            public Visibility CancelVisible
            {
                get
                {
                    return _cancelVisible;
                }
                set
                {
                    _cancelVisible = value;
                    RaisePropertyChanged("CancelVisible");
                }
            }
            private Visibility _reCalVisible = Visibility.Collapsed;
            public Visibility ReCalVisible
            {
                get
                {
                    return _reCalVisible;
                }
                set
                {
                    _reCalVisible = value;
                    RaisePropertyChanged("ReCalVisible");
                }
            }
            private Visibility _forwardToVisible = Visibility.Collapsed;
            public Visibility ForwardToVisible
            {
                get
                {
                    return _forwardToVisible;
                }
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
                set { _modVisibleVisibility = value; RaisePropertyChanged("ModVisible"); }
            }
        }
        /// <summary>
        /// Wires every command to its handler, loads the status and channel option lists, applies
        /// menu permissions and stores the base SQL and its ORDER BY. Nothing is queried until
        /// QueryCommand or RefreshCommand runs.
        /// </summary>
        public OutBoundRecordQueryPageViewModel()
        {
            ExportsCommand = new DelegateCommand<DataGrid>(Export);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            TimeTextClickCommad = new DelegateCommand(TimeTexCilck);
            ForwardingHistoryCommand = new DelegateCommand(ForwardingHistory);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);
            NumCommand = new DelegateCommand(NumTextClick);
            LoadedCommand = new DelegateCommand(Loaded);
            ClientCommand = new DelegateCommand(Client);
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            RefreshCommand = new DelegateCommand(Refresh);
            QueryCommand = new DelegateCommand<string>(Query);
            ClearCommand = new DelegateCommand(Clear);
            RowDoubleClickCommand=new DelegateCommand(RowDoubleClick);
            SearchAction = new Action<string>(Search);
            MenuCommand=new DelegateCommand<string>(Menu);
            // Both option providers are created with Optional set before ProvideValue is called,
            // so the lists they return reflect that setting.
            var outboundStatus = new OutboundStatus();
            outboundStatus.Optional = true;
            DataStatus = outboundStatus.ProvideValue();
            var channel = new ExpressProduct();
            channel.Optional = true;
            ChannelList = channel.ProvideValue();
            MenuInit();
            #region BaseSql
            // Oracle (+) outer joins keep every sendout order even without a client, model, bill,
            // forward or item match. f keeps only the newest forward row per client_number
            // (row_number by id desc, rn = 1). detail sums active items (status 1): quantity,
            // weight times quantity, and "sku=qty" pairs joined by wm_concat. For example, 4 units
            // at 0.5 and 1 unit at 2 give all_weight 4. bill turns the numeric bill status and
            // payment status codes into text labels and skips bill items of type 2.
            this.BaseSql = @"
                            select t.id,
                                   t.waybill_num,
                                   t.client_id,
                                   t.depot_code,
                                   t.sku,
                                   detail.quantity,
                                   nvl(t.amount, 0) amount,
                                   t.ship_fee,
                                   t.insurance,
                                   t.other_fee,
                                   t.base_fee,
                                   t.pick_fee,
                                   t.pack_fee,
                                   t.check_fee,
                                   t.remote_fee,
                                   t.tariff_fee,
                                   t.non_standard_fee,
                                   t.fuel_fee,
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
                                   t.memo1,
                                   t.memo2,
                                   t.memo3,
                                   t.memo4,
                                   t.memo5,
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
                                   t.model_code,
                                   t.source,
                                   --t.order_id,
                                   t.transfer_num,
                                   t.status_payment,
                                   cli.name              cli_name,
                                   t.manager_name,
                                   cli.service_user_name,
                                   cli.settler_name,
                                   cli.id                cli_id,
                                   m.id                  m_id,
                                   m.code,
                                   m.name,
                                   m.depot_code          m_depot_code,
                                   m.service_type_id,
                                   m.tracking_network,
                                   m.price_list_id,
                                   m.published,
                                   m.position,
                                   m.status              m_status,
                                   m.memo                m_memo,
                                   m.create_user         m_create_user,
                                   m.create_date         m_create_date,
                                   m.modify_user         m_modify_user,
                                   m.modify_date         m_modify_date,
                                   f.status              forwardstatus,
                                   f.memo                forwardmemo,
                                   detail.all_weight,
                                   detail.skuinfo,
                                   bill.poststatus,
                                   bill.payment_status,
                                   t.distribute_provider,
                                   t.distribute_number
                              from t_sendout_order t,
                                   t_client cli,
                                   t_express_model m,
                                   (select *
                                      from (select ss.status,
                                                   ss.client_number,
                                                   ss.memo,
                                                   row_number() over(partition by ss.client_number order by ss.id desc) rn
                                              from t_order_forward ss
                                             where 1 = 1)
                                     where rn = '1') f,
                                   (select i.sendout_order_id,
                                           sum(i.quantity) quantity,
                                           sum(i.weight * i.quantity) all_weight,
                                           wm_concat(i.sku || '=' || i.quantity) skuinfo
                                      from t_sendout_item i
                                     where i.status = 1
                                     group by i.sendout_order_id) detail,
                                   (select bi.waybill_num waybill_num,
                                           case b.status
                                             when 0 then
                                              '删除'
                                             when 1 then
                                              '新建'
                                             when 2 then
                                              '已发布'
                                             else
                                              null
                                           end poststatus,
                                           case b.payment_status
                                             when 0 then
                                              '未支付'
                                             when 1 then
                                              '已支付'
                                           end payment_status
                                      from t_client_bill_item bi, t_client_bill b
                                     where bi.bill_id = b.id
                                       and bi.type <> 2) bill
                             where cli.id = t.client_id(+)
                               and t.model_code = m.code(+)
                               and t.waybill_num = bill.waybill_num(+)
                               and t.waybill_num = f.client_number(+)
                               and t.id = detail.sendout_order_id(+) {0} {1} ";
            #endregion

            // Appended through slot {1} after the filters, so the newest orders (highest id) come
            // first.
            this.BaseSqlOrder = @" ORDER BY T.ID DESC";
        }

        /// <summary>
        /// Resets the text, date, depot, channel, status, handler, SKU, delivery and distribution
        /// filters and shows a toast. It does not touch DataList or the selections inside
        /// ChannelList and DataStatus.
        /// </summary>
        private void Clear() {
            
            this.ClientName = "";
            this.WaybillNumber = "";
            this.StartTime = null;
            this.EndTime = null;
            this.Depot = "";
            this.Channel = "";
            this.Status = null;
            this.HandlePerson = "";
            this.SKU = "";
            this.IsDelivered = null;
            this.DistributeNumber = null;
            this.DistributeProvider = null;
            Toast.Show(Language.Get("Lang.DoneClear"));
        }

        #region 界面
        #region 客户
        private string _ClientName;
        public string ClientName
        {
            get { return _ClientName; }
            set { _ClientName = value; RaisePropertyChanged("ClientName"); }
        }
        /// <summary>
        /// Opens the client picker modally; ClientName changes only when the dialog returns true,
        /// so cancelling keeps the previous filter.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow window = new ClientSelectWindow();
            bool? result = window.ShowDialog();
            if (result == true)
            {
                ClientName = window.ClientName;
            }
        }
        #endregion
        #region 查询按钮       

        #region 加载
        private void Loaded()
        {
        }
        #endregion
        #region 收件人  SKU  单号
        private string _handlePerson;
        /// <summary>
        /// Matched exactly against t.MANAGER_NAME in Query, not with LIKE.
        /// </summary>
        public String HandlePerson { get { return _handlePerson; } set { _handlePerson = value; RaisePropertyChanged("HandlePerson"); } }
        private string _SKU;
        public String SKU { get { return _SKU; } set { _SKU = value; RaisePropertyChanged("SKU"); } }
        private string _WaybillNumber;
        /// <summary>
        /// Multi-line input: Query splits it on CR LF or CR, trims each line, drops empty ones and
        /// matches the rest against the order number columns.
        /// </summary>
        public string WaybillNumber { get { return _WaybillNumber; } set { _WaybillNumber = value; RaisePropertyChanged("WaybillNumber"); } }
        #endregion     
        #region 渠道仓库
        private string _Depot;
        public String Depot { get { return _Depot; } set { _Depot = value; RaisePropertyChanged("Depot"); } }
        private string _Channel;
        public String Channel
        {
            get { return _Channel; }
            set { _Channel = value; RaisePropertyChanged("Channel"); }
        }
        #endregion
        #region 快递公司
        private string _distributeNumber;
        public string DistributeNumber { get { return _distributeNumber; } set { _distributeNumber = value; RaisePropertyChanged("DistributeNumber"); } }
        private string _distributeProvider;

        public string DistributeProvider
        {
            get { return _distributeProvider; }
            set { _distributeProvider = value; RaisePropertyChanged("DistributeProvider"); }
        }

        #endregion       
        #region 状态        
        private int? _status;

        public int? Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }
        private int? _paymentStatus;

        public int? PaymentStatus
        {
            get { return _paymentStatus; }
            set { _paymentStatus = value; RaisePropertyChanged("PaymentStatus"); }
        }
        #endregion  
        #region 时间
        private DateTime? _startTime;
        public DateTime? StartTime
        {
            get { return _startTime; }
            set { _startTime = value; RaisePropertyChanged("StartTime"); }
        }
        private DateTime? _endTime;
        public DateTime? EndTime
        {
            get { return _endTime; }
            set { _endTime = value; RaisePropertyChanged("EndTime"); }
        }
        #region 时间快捷
        /// <summary>
        /// Cycles Time through creation date, check-out date and sign date, then back. If Time
        /// holds any other text, nothing changes.
        /// </summary>
        private void TimeTexCilck()
        {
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
        #endregion
        #endregion   
        #region 查询
        /// <summary>
        /// Positional values for the "?" markers of the current query. Query recreates it, and
        /// BuildInClause and the filter steps append to it in the same order as their SQL text.
        /// </summary>
        private List<object> parameters;
        #endregion
        #region 转寄历史        
        /// <summary>
        /// Hands the current Row to the history dialog's view model before showing it modally.
        /// </summary>
        private void ForwardingHistory()
        {
            ForwardingHistoryPage page = new ForwardingHistoryPage();
            (page.DataContext as ForwardingHistoryPageViewModel).Row = Row;
            page.ShowDialog();
        }
        #endregion
        #region 导出
        /// <summary>
        /// description： 出库查询view导出方法
        /// </summary>
        /// <param name="grid">后台获取到的页面DataGrid</param>
        private void Export(DataGrid grid)
        {
            // Export needs a loaded table with columns; otherwise it only shows a hint.
            if (DataList == null || DataList.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // The grid's ColumnManager id is the key for that grid's saved column choices in the
            // deserialized ColumnSettingModel.
            string code = (String)grid.GetValue(ColumnManager.IdProperty);
            ColumnSettingModel model = SerializeUtils.Deserialize<ColumnSettingModel>();
            //用户选择的列头
            List<Column> list = new List<Column>();
            // If no settings exist, or the grid has no id or no entry, list stays empty and the
            // default columns below are used.
            if (model != null && code != null)
            {
                if (model.Setting.ContainsKey(code))
                {
                    list = model.Setting[code];
                }
            }
            //实际要导出列
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
            foreach (var item in list)
            {
                // Status and depot columns are matched by their localized header text and get
                // converters. Status codes go through the OutboundStatus enum resources, and depot
                // codes become depot names. Every other column is exported as stored.
                if (item.Header.Equals(Language.Get("Lang.State")))
                {
                    columns.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", new ExcelGridConverter(value => ResourceUtils.Enum("OutboundStatus", value))));
                }
                else if (item.Header.Equals(Language.Get("Lang.Depot")))
                {
                    columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Depot"), "DEPOT_CODE", new ExcelGridConverter(value => CommonUtils.GetDepotNameByCode(value.ToString()))));
                }
                else
                {
                    columns.Add(new ExcelGridTextColumn(item.Header, item.Path));
                }
            }
            // Fallback when the user picked no columns: a fixed set covering numbers, fees, memos,
            // dates, receiver, client, channel, forward and distribution fields.
            if (columns.Count.Equals(0))
            {
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", new ExcelGridConverter(value =>
                {
                    return ResourceUtils.Enum("OutboundStatus", value);
                })));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Depot"), "DEPOT_CODE", new ExcelGridConverter(value => CommonUtils.GetDepotNameByCode(value.ToString()))));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Quantity"), "QUANTITY"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Weight"), "ALL_WEIGHT"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Money"), "AMOUNT"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ShipFee"), "SHIP_FEE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Insuraned"), "INSURANCE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OtherFee"), "OTHER_FEE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReferenceNo"), "REFER_NO"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OPER_MEMO"), "OPER_MEMO"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo1"), "MEMO1"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo2"), "MEMO2"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo3"), "MEMO3"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo4"), "MEMO4"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo5"), "MEMO5"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CREATE_USER"), "CREATE_USER"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CreationDate"), "CREATE_DATE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.OUT_DATE"), "OUT_DATE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.SIGN_DATE"), "SIGN_DATE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Modifier"), "MODIFY_USER"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.MODIFY_DATE"), "MODIFY_DATE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerService1"), "SERVICE_USER_NAME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Settler"), "SETTLER_NAME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceivePName"), "RECEIVER_NAME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiveAddress"), "RECEIVER_ADDR"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiveCity"), "RECEIVER_CITY"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceivePostCode"), "RECEIVER_POSTCODE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiveProvince"), "RECEIVER_PROVINCE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiveCountry"), "RECEIVER_COUNTRY"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.RECEIVER_PHONE"), "RECEIVER_PHONE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiverID"), "RECEIVER_IDNUMBER"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiverTaxNumber"), "RECEIVER_TAXNUMBER"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ISINSURANED"), "INSURANED"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Source"), "SOURCE"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.DispatchNum"), "TRANSFER_NUM"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLI_NAME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Channel"), "NAME"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TrackingNetwork"), "TRACKING_NETWORK"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ForwardStatus"), "FORWARDSTATUS"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Info"), "FORWARDMEMO"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.DistributeNumber"), "DISTRIBUTE_NUMBER"));
                columns.Add(new ExcelGridTextColumn(Language.Get("Lang.DistributeProvider"), "DISTRIBUTE_PROVIDER"));

            }
            // The export window is shown modelessly and gets the whole DataList as its source, not
            // only the selected rows.
            ExportWindow window = new ExportWindow();
            (window.DataContext as ExportViewModel).DataSouce = DataList;
            (window.DataContext as ExportViewModel).Columns = columns;
            (window.DataContext as ExportViewModel).Name = Language.Get("Lang.OutBoundQuery");
            window.Show();
        }
        #endregion
        #region 保留选择行  
        /// <summary>
        /// Narrows DataList to the rows whose IsSelected column is true, copying them into a clone
        /// that has the same schema.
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
                // Each IsSelected value must parse as a Boolean; a value that does not, such as an
                // empty string from DBNull, makes bool.Parse throw, and the catch shows the
                // message.
                var queryResult = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable resultTable = new DataTable();
                resultTable = DataList.Clone();
                TotalMoney = 0.0;
                TatalWeight = 0.0;
                foreach (var item in queryResult)
                {
                    // ItemArray copies the values, so the new table's rows are independent of the
                    // old ones.
                    resultTable.Rows.Add(item.ItemArray);
                    TotalMoney += Common.Utils.Converter.Convert<double?>(item["AMOUNT"].ToString());
                    TatalWeight += Common.Utils.Converter.Convert<double?>(item["ALL_WEIGHT"].ToString());
                }
                // Assigning through the setter recomputes TotalMoney, TatalWeight and TotalOrder
                // from the kept rows, replacing the sums built in the loop.
                DataList = resultTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
        #region 移除选择行 
        /// <summary>
        /// Deletes the selected rows from DataList in place.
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
                // ToList takes a snapshot first, so removing rows inside the loop does not change
                // the sequence being enumerated.
                var queryResult = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (var item in queryResult)
                {
                    TotalMoney -= Common.Utils.Converter.Convert<double?>(item["AMOUNT"].ToString());
                    TatalWeight -= Common.Utils.Converter.Convert<double?>(item["ALL_WEIGHT"].ToString());
                    DataList.Rows.Remove(item);
                    // Reassigning the same table reruns the setter after every removal,
                    // recomputing the totals and raising DataList change notification for the
                    // grid.
                    DataList = DataList;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
        #region 保存选择行 
        /// <summary>
        /// Copies the selected rows into SaveData without changing DataList; Return can later swap
        /// them back in.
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
                var queryResult = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable resultTable = new DataTable();
                resultTable = DataList.Clone();
                foreach (var item in queryResult)
                {
                    resultTable.Rows.Add(item.ItemArray);
                }
                // The SaveData setter reveals the saved-rows area when the copy has at least one
                // row.
                SaveData = resultTable;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion  
        #region 单号
        /// <summary>
        /// Cycles the number label through waybill, transport, reference and mixed number, then
        /// back to waybill. Any other label is left unchanged.
        /// </summary>
        public void NumTextClick()
        {
            try
            {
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
        #endregion 
        #region 回显
        /// <summary>
        /// Replaces DataList with the stashed SaveData, so the totals are recomputed through the
        /// setter, then hides the saved-rows area.
        /// </summary>
        public void Return()
        {
            try
            {
                DataList = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion 
        #endregion
        #endregion

        /// <summary>
        /// type "1" starts a fresh query; type "2" fetches the next window and appends it to
        /// DataList. The SQL and parameters are built on the calling thread; only the database call
        /// runs on the worker.
        /// </summary>
        private void Query(string type)
        {
            try
            {
                #region 封装SQL查询
                string sql = "";
                string sql1 = "";
                // Rebuilt before any clause is added, because every "?" appended below must line
                // up with the value added at the same step.
                parameters = new List<object>();
                if (!string.IsNullOrEmpty(ClientName))
                {
                    // Oracle "||" wraps the bound name in %, so the client name matches as a
                    // substring; "abc" finds any name containing abc.
                    sql += " and cli.name like '%'||?||'%'";
                    parameters.Add(ClientName);
                }
                // IsDelivered 1 requires the latest forward status SUCCESS. Any other value uses
                // nvl(...,'0'), so orders without a forward row (null status) still pass the <>
                // test.
                if (IsDelivered!=null)
                {
                    if (IsDelivered.Equals(1))
                    {
                        sql += " and nvl(f.STATUS,'') = 'SUCCESS'";
                    }
                    else
                    {
                        sql += " and nvl(f.STATUS,'0') <> 'SUCCESS'";
                    }
                }
                // Date bounds are compared against trunc(column), so both ends are whole days and
                // inclusive. A StartTime of some day at 15:30 still includes orders from 00:00
                // that day. If Time matches none of the three labels, no date clause is added.
                if (StartTime != null)
                {
                    // The invariant culture keeps the yyyy-MM-dd text in the Gregorian form that
                    // the matching TO_DATE mask expects, whatever the user's locale.
                    string starttime=StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    string _start = "TO_DATE('" + starttime + "','yyyy-MM-dd')";
                    if (Time == Language.Get("Lang.CreationTime"))
                    {
                        sql += $" AND trunc(t.create_date)>={_start}";
                    }
                    else if (Time == Language.Get("Lang.CheckOutDate"))
                    {
                        sql += $" AND trunc(t.out_date)>={_start}";
                    }
                    else if (Time == Language.Get("Lang.SIGN_DATE"))
                    {
                        sql += $" AND trunc(t.sign_date)>={_start}";
                    }
                }
                if (EndTime != null)
                {
                    string endtime=EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    string _end = "TO_DATE('" + endtime + "','yyyy-MM-dd')";
                    if (Time == Language.Get("Lang.CreationTime"))
                    {
                        sql += $" AND trunc(t.create_date)<={_end}";
                    }
                    else if (Time == Language.Get("Lang.CheckOutDate"))
                    {
                        sql += $" AND trunc(t.out_date)<={_end}";
                    }
                    else if (Time == Language.Get("Lang.SIGN_DATE"))
                    {
                        sql += $" AND trunc(t.sign_date)<={_end}";
                    }
                }
                List<string> strlistsku = new List<string>();
                if (!string.IsNullOrWhiteSpace(SKU))
                {
                    // Splits on CR LF or CR only; lines are trimmed and blanks dropped, so "A1\r\n
                    // B2 \r\n\r\nC3" yields A1, B2 and C3.
                    foreach (var item in Regex.Split(SKU, "\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            string sku = item.ToString().Trim();
                            strlistsku.Add(sku);
                        }                        
                    }
                    // EXISTS keeps one result row per order when several of its items match; any
                    // listed SKU on any item of the order qualifies it.
                    sql += $" and exists(select null from t_sendout_item i where i.sendout_order_id = t.id and ({BuildInClause(strlistsku, " i.sku ")}) ) ";
                }
                List<string> strlst = new List<string>();
                if (!string.IsNullOrWhiteSpace(WaybillNumber))
                {
                    foreach (var item in Regex.Split(WaybillNumber, "\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            string waybill = item.ToString().Trim();
                            strlst.Add(waybill);
                        }                       
                    }
                    // BuildInClause runs once per column inside the interpolation, left to right,
                    // so the values are appended once per column in the same order as the
                    // placeholders.
                    if (Text == Language.Get("Lang.Number"))
                    {
                        sql += $"and ({BuildInClause(strlst, " t.WAYBILL_NUM ")} or {BuildInClause(strlst, " t.TRANSFER_NUM ")} or {BuildInClause(strlst, " t.REFER_NO ")} )";
                    }
                    else if (Text == Language.Get("Lang.DistributeNumber"))
                    {
                        sql += $"and ({BuildInClause(strlst, " t.distribute_number ")})";
                    }
                    else
                    {
                        sql += $"and ({BuildInClause(strlst, " t.WAYBILL_NUM ")} or {BuildInClause(strlst, " t.TRANSFER_NUM ")} or {BuildInClause(strlst, " t.REFER_NO ")} or {BuildInClause(strlst, " t.distribute_number ")})";
                    }
                }
                if (!string.IsNullOrEmpty(Depot))
                {
                    sql += $" and T.DEPOT_CODE = ? ";
                    parameters.Add(Depot);
                }
                if (!string.IsNullOrEmpty(DistributeProvider))
                {
                    sql += $" and T.distribute_provider =?";
                    parameters.Add(DistributeProvider);
                }
                if (PaymentStatus !=null)
                {
                    sql += $"and  t.status_payment=  ? ";
                    parameters.Add(PaymentStatus);
                }
                // Only ticked channels count. If one ticked entry has a null code, no channel
                // clause is added.
                if (ChannelList != null)
                {
                    #region 渠道
                    var channel = ChannelList.Where(i => i.IsSelected).Select(i => i.Code).ToList();
                    // For ticked codes X and Y the loop adds both values and builds ",?,?";
                    // Substring(1) drops the leading comma to give "m.code in (?,?)".
                    if (channel.Count > 0 && !channel.Contains(null))
                    {
                        String status = "";
                        foreach (var item in channel)
                        {
                            parameters.Add(item);
                            status += ",?";
                        }
                        if (!status.Contains(Language.Get("Lang.None")))
                        {
                            sql += $"and m.code in ({ status.Substring(1)}) ";
                        }
                    }
                    #endregion
                }
                if (!string.IsNullOrEmpty(HandlePerson))
                {
                    sql += $" and  t.MANAGER_NAME= ? ";
                    parameters.Add(HandlePerson);
                }
                
                // Same pattern as the channel filter: ticked status values become "t.STATUS in
                // (?,...)", and a null among them means no status clause.
                if (DataStatus != null)
                {
                    var status = DataStatus.Where(i => i.IsSelected).Select(i => i.Value).ToList();
                    if (status.Count > 0)
                    {
                        if (!status.Contains(null))
                        {
                            String s = "";
                            foreach (var item in status)
                            {
                                parameters.Add(item);
                                s += ",?";
                            }
                            if (!s.Contains(Language.Get("Lang.None")))
                            {
                                sql += $"and t.STATUS in ({ s.Substring(1)}) ";
                            }
                        }
                    }
                }
                // With no filter at all, the query limits itself to orders created within the last
                // 30 days of SYSDATE.
                if (sql == "")
                {
                    //默认显示一个月的数据
                    sql += $" AND TRUNC(T.CREATE_DATE)>SYSDATE-30 ";
                }
                #endregion
                // A fresh query resets the row window: RowsStart takes PageCount and RowsEnd is 0.
                if (type=="1")
                {
                    PageArgument.RowsStart = PageCount;
                    PageArgument.RowsEnd = 0;
                }
                // Each "2" moves the window by 5000: RowsEnd takes the old RowsStart. Starting
                // from 5000/0, successive calls give 10000/5000 and then 15000/10000.
                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart += 5000;
                }
                // Fills slot {0} with the filters and {1} with the ORDER BY, then passes the text
                // and the window bounds to SqlUtils.ConvertSql. The result is stored in QuerySql
                // for the worker to run.
                QuerySql = string.Format(SqlUtils.ConvertSql(string.Format(BaseSql, sql, BaseSqlOrder),PageArgument.RowsStart,PageArgument.RowsEnd));
                if (!string.IsNullOrEmpty(QuerySql))
                {

                    // The DoWork lambda runs on a thread-pool thread; RunWorkerCompleted is raised
                    // back on the UI thread because RunWorkerAsync is called from it.
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            if (type=="1")
                            {
                                // DataList is bound to the grid, so clearing it is marshalled to
                                // the UI dispatcher instead of being done on the worker thread.
                                Application.Current.Dispatcher.Invoke(new Action(() => DataList?.Clear()));
                            }
                            // The query uses the parameters captured when the worker starts.
                            // DataColumnUtils.IsSelectedDefaultFalse is passed in so the rows
                            // carry the IsSelected column that the selection commands read.
                            IsLoading = true;
                            var result = DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = result;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    // If DoWork failed, its catch already showed the error and e.Result stayed
                    // null, so this handler only shows the empty toast and clears IsLoading.
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        var result = e.Result as DataTable;
                        if (result != null)
                        {
                            // A fresh query, or any query while no table exists yet, replaces
                            // DataList through the setter so the totals are recomputed.
                            if (type=="1" || DataList == null)
                            {
                                DataList = result;
                            }
                            else if (type=="2")
                            {
                                // Appending copies each row's values into the existing table; the
                                // two tables must have the same column layout for ItemArray to
                                // fit.
                                foreach (DataRow item in result.Rows)
                                {
                                    DataList.Rows.Add(item.ItemArray);
                                }
                            }

                            // TotalCount reflects all rows now held, including earlier appended
                            // pages.
                            TotalCount = DataList.Rows.Count;
                        }
                        if (DataList== null || DataList.Rows.Count == 0)
                        {
                            Common.Utils.Toast.Show(Language.Get("Lang.QueryEmpty"));
                        }
                        IsLoading = false;
                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Dispatches a context-menu operation by name. Each branch reads the IsSelected rows of
        /// DataList and handles its own errors. aOperType must not be null because Equals is called
        /// on it.
        /// </summary>
        private void Menu(string aOperType)
        {
            if (aOperType.Equals("ForwardToServiceProvider"))
            {
                try
                {
                    // Sends every selected waybill number to the forward endpoint as a JSON array
                    // of {ClientNumber} objects; nothing is posted when none is selected.
                    var waybillNumber = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["WAYBILL_NUM"].ToString()).ToList();
                    if (waybillNumber.Count > 0)
                    {

                        List<object> items = new List<object>();
                        try
                        {
                            IsLoading = true;
                            foreach (var num in waybillNumber)
                            {
                                var item = new { ClientNumber = num.ToString() };
                                items.Add(item);
                            }
                            var json = Newtonsoft.Json.JsonConvert.SerializeObject(items);
                            // Runs synchronously on the calling thread. The third argument is 600
                            // * 1000 = 600000.
                            var result = DataRequest.Post<BatchResult>("/welrino/sendout/forward", json, 600 * 1000);
                            if (result.Status != "success")
                            {
                                var messagetext = "";
                                // A non-success result lists one line per failed item as
                                // "target:message" in a text dialog.
                                foreach (var item in result.Data.errorList)
                                {
                                    messagetext += item.target?.ToString() + ":" + item.message + "\r\n";
                                }
                                MessageUtils.ShowText(Language.Get("Lang.SendToDepotFailed"), messagetext);
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.SendSuccess"));
                            }
                            IsLoading = false;
                        }
                        catch (Exception ex)
                        {
                            IsLoading = false;
                            MessageBox.Show("Exception:" + ex.Message);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }

            if (aOperType.Equals("ForwardTo"))
            {
                //发送至服务商
                try
                {
                    // Unlike the forward branch, only selected rows whose STATUS text is "1" are
                    // sent; selected rows in any other status are skipped silently.
                    var waybillNumber = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()) && i["STATUS"].ToString()=="1").Select(i => i["WAYBILL_NUM"].ToString()).ToList();
                    if (waybillNumber.Count > 0)
                    {
                        List<object> items = new List<object>();
                        try
                        {
                            IsLoading = true;
                            foreach (var num in waybillNumber)
                            {
                                var item = new { ClientNumber = num.ToString() };
                                items.Add(item);
                            }
                            var json = Newtonsoft.Json.JsonConvert.SerializeObject(items);
                            var result = DataRequest.Post<BatchResult>("/welrino/sendout/transit", json, 600 * 1000);
                            if (result.Status != "success")
                            {
                                var messagetext = "";
                                foreach (var item in result.Data.errorList)
                                {
                                    messagetext += item.target?.ToString() + ":" + item.message + "\r\n";
                                }
                                MessageUtils.ShowText(Language.Get("Lang.SendToDepotFailed"), messagetext);
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.SendSuccess"));
                            }
                            IsLoading = false;
                        }
                        catch (Exception ex)
                        {
                            IsLoading = false;
                            MessageBox.Show("Exception:" + ex.Message);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
            if (aOperType.Equals("Mod"))
            {
                try
                {
                    //修改
                    var waybillNumber = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()))
                        .Select(i => i["WAYBILL_NUM"].ToString()).ToList();
                    // Modify works on exactly one selected row; zero or several selections only
                    // show the hint.
                    if (waybillNumber == null || waybillNumber.Count != 1)
                    {
                        MessageBox.Show(Language.Get("Lang.OnlyOneCanBeSelected"));
                        return;
                    }
                    // The edit window needs the DataRowView, so the selected row is looked up
                    // again through DefaultView.
                    var selectedRow = DataList.DefaultView.Cast<DataRowView>().First(i => bool.Parse(i["IsSelected"].ToString()));
                    OutBoundRecordEditWindow window = new OutBoundRecordEditWindow();
                    (window.DataContext as OutboundRecordEditViewModel).Row = selectedRow;
                    window.ShowDialog();
                    if (window.DialogResult == true)
                    {
                        // After an OK from the editor, only this row is reloaded from the database
                        // instead of rerunning the whole query.
                        RefreshRow(selectedRow["ID"].Convert<int?>());
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
            if (aOperType.Equals("ReCal"))
            {
                try
                {
                    //多选重新计算
                    StringBuilder ids = new StringBuilder();
                    // Collects the selected IDs that convert to int; rows with IDs 5 and 9 build
                    // "5,9," and the trailing comma is removed to give "5,9".
                    if (DataList != null)
                    {
                        var orders = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()))
                            .Select(i => i["ID"]).ToList();
                        foreach (var order in orders)
                        {
                            var id = order.Convert<int?>();
                            if (id != null)
                            {
                                ids.Append(id + ",");
                            }
                        }
                        if (ids.Length > 0)
                        {
                            ids.Remove(ids.Length - 1, 1);
                        }
                    }
                    // An empty list, whether from no selection, no table or no convertible ID,
                    // shows the hint instead of opening the window.
                    if (ids.Length == 0)
                    {
                        MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    }
                    else
                    {
                        // The batch fee window is modeless and gets the IDs as one comma-separated
                        // string.
                        OrderFeeBatchWindow window = new OrderFeeBatchWindow();
                        (window.DataContext as OrderFeeBatchViewModel).Ids = ids.ToString();
                        window.Show();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            if (aOperType.Equals("UpdateBatch"))
            {
                try
                {
                    // Opens the batch update dialog with an empty Numbers string; it does not use
                    // the current selection.
                    OrderUpdateBatchWindow window = new OrderUpdateBatchWindow();
                    (window.DataContext as OrderUpdateBatchViewModel).Numbers = "";
                    window.ShowDialog();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
            if (aOperType.Equals("BatchMod"))
            {
                try
                {
                    //批量修改
                    OrderUpdateWindow window = new OrderUpdateWindow();
                    var waybillNumber = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                    // GetDataFilter copies the selected rows into a new table. It returns null
                    // when DataList is null or empty, so the dialog then gets null rows.
                    DataTable waybillTable = GetDataFilter(DataList, "IsSelected = true");
                    (window.DataContext as OrderUpdateViewModel).ParaRows = waybillTable?.Rows;
                    window.ShowDialog();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
            if (aOperType.Equals("Cancel"))
            {
                try
                {
                    //取消
                    var alldatalst = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                    // Cancel needs at least one selected row and a first OK confirmation.
                    if (alldatalst.Count > 0 && MessageUtils.ConfirmWithOkCancel(Language.Get("Lang.ConfirmCancelSelected")))
                    {
                        List<object> items = new List<object>();
                        try
                        {
                            IsLoading = true;
                            string items_outstatus = "";
                            foreach (var item in alldatalst)
                            {
                                var datalist = new { ClientNumber = item["WAYBILL_NUM"].ToString() };
                                items.Add(datalist);
                                // Selected rows with STATUS "3" are listed as "waybill:status
                                // label" lines for a second confirmation; declining it posts
                                // nothing.
                                if (item["STATUS"].ToString().Equals("3"))
                                {
                                    items_outstatus = items_outstatus + item["WAYBILL_NUM"].ToString() + ":" + Language.Get("Lang.Enum.OutboundStatus.3") + "\r\n";
                                }
                            }
                            // The post goes ahead when no listed row has status 3, or when the
                            // user confirms the second prompt. Error lines run each message
                            // through Parse before display.
                            if (string.IsNullOrEmpty(items_outstatus) || MessageUtils.ConfirmWithOkCancel(items_outstatus + Language.Get("Lang.SendoutOrderCancelTips")))
                            {
                                var json = Newtonsoft.Json.JsonConvert.SerializeObject(items);
                                //取消操作
                                var result = DataRequest.Post<BatchResult>("/welrino/sendout/cancel", json, 300 * 1000);
                                if (result.Status != "success")
                                {
                                    var messagetext = "";
                                    foreach (var item in result.Data.errorList)
                                    {
                                        messagetext += (item.target?.ToString() + ":" + item.message.Parse()) + "\r\n";
                                    }
                                    MessageUtils.ShowText(Language.Get("Lang.CancelFailed"), messagetext);
                                }
                                else
                                {
                                    MessageBox.Show(Language.Get("Lang.CancelSuccess"));
                                }
                            }
                            IsLoading = false;
                        }
                        catch (Exception ex)
                        {
                            IsLoading = false;
                            MessageBox.Show("Exception:" + ex.Message);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
            if (aOperType.Equals("Update"))
            {
                try
                {
                    // Posts the selected waybill numbers to the modify endpoint and reports
                    // success or the per-item errors, as the other batch operations do.
                    var alldatalst = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                    if (alldatalst.Count > 0)
                    {
                        List<object> items = new List<object>();
                        try
                        {
                            IsLoading = true;
                            foreach (var item in alldatalst)
                            {
                                var datalist = new { ClientNumber = item["WAYBILL_NUM"].ToString() };
                                items.Add(datalist);
                            }
                            var json = Newtonsoft.Json.JsonConvert.SerializeObject(items);
                            var result = DataRequest.Post<BatchResult>("welrino/sendout/modify", json, 300 * 1000);
                            if (result.Status != "success")
                            {
                                var messagetext = "";
                                foreach (var item in result.Data.errorList)
                                {
                                    messagetext += (item.target?.ToString() + ":" + item.message.Parse()) + "\r\n";
                                }
                                MessageUtils.ShowText(Language.Get("Lang.UpdateOrderFailed"), messagetext);
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                            }
                            IsLoading = false;
                        }
                        catch (Exception ex)
                        {
                            IsLoading = false;
                            MessageBox.Show("Exception:" + ex.Message);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
        }
        
        /// <summary>
        /// Builds an OR of IN lists for one column, with at most 1000 placeholders per list, and
        /// appends the values to parameters in the same order. For 2500 values the result is three
        /// groups, "col in (1000 ?) or col in (1000 ?) or col in (500 ?)".
        /// </summary>
        private string BuildInClause(List<string> values, string column)
        {
            var parts = new List<string>();
            // Skip and Take walk the list in steps of 1000, so each chunk matches one IN list.
            for (int i = 0; i < values.Count; i += 1000)
            {
                var chunk = values.Skip(i).Take(1000).ToList();
                parameters.AddRange(chunk);
                parts.Add(column + " in (" + string.Join(",", chunk.Select(v => "?")) + ")");
            }
            // An empty list returns " 1 = 0 ", a false condition, so the surrounding clause stays
            // valid SQL and matches nothing for that column.
            return parts.Count > 0 ? string.Join(" or ", parts) : " 1 = 0 ";
        }

        /// <summary>
        /// Returns null for a null or empty table. A blank condition returns the same table
        /// instance. Otherwise it returns a new table with the same schema and copies of the
        /// matching rows.
        /// </summary>
        public static DataTable GetDataFilter(DataTable data, string condition)
        {
            if (data != null && data.Rows.Count > 0)
            {
                if (condition.Trim() == "")
                {
                    return data;
                }
                DataTable newdata = new DataTable();
                newdata = data.Clone();
                //过滤
                DataRow[] rows = data.Select(condition);
                // ImportRow copies each matched row into the clone, so edits to the result do not
                // touch the source table.
                for (int i = 0; i < rows.Length; i++)
                {
                    newdata.ImportRow(rows[i]);
                }
                return newdata;
            }
            return null;
        }

        private void UnLoaded()
        {
        }

        /// <summary>
        /// A refresh is a fresh query with the current filters, clearing DataList and resetting the
        /// row window.
        /// </summary>
        private void Refresh()
        {
            Query("1");
        }

        public void Search(string str)
        {
        }

        /// <summary>
        /// Double-clicking a row runs the single-row modify flow, which still needs exactly one row
        /// ticked via IsSelected.
        /// </summary>
        private void RowDoubleClick()
        {
            Menu("Mod");
        }
                
        /// <summary>
        /// Reloads one order by ID through the same base query and writes its values over every
        /// DataList row with that ID; a null ID does nothing.
        /// </summary>
        private void RefreshRow(int? id)
        {
            if (id == null)
            {
                return;
            }
            // id is an int, so the interpolated clause contains only digits and no quoted text.
            var sql = $"and t.id={id}";
            var query = SqlUtils.ConvertSql(string.Format(BaseSql, sql, BaseSqlOrder),10,0);
            var data = DataList.Clone();
            // The query must return at least one row: Rows[0] throws otherwise, and the exception
            // reaches the catch of the Menu branch that called this.
            data = DataRequest.Query(query, DataColumnUtils.IsSelectedDefaultTrue, true);
            DataRow dataRow = data?.Rows[0];
            // Assigning ItemArray updates the existing rows in place, so the grid keeps its row
            // objects and the DataList setter does not run.
            DataList.Select($"[ID] = {id}").ToList().ForEach(r =>
            {
                r.ItemArray = dataRow.ItemArray;
            });
        }

        /// <summary>
        /// Run once from the constructor: each permission the user holds makes one menu entry
        /// visible, and entries for missing permissions keep their initial value.
        /// </summary>
        private void MenuInit()
        {
            if (UserPermition.HasPermition("SendoutSend"))
            {
                Permition.ForwardToVisible = Visibility.Visible;
            }
            if (UserPermition.HasPermition("SendoutMod"))
            {
                Permition.ModVisible = Visibility.Visible;
            }
            if (UserPermition.HasPermition("SendoutReCal"))
            {
                Permition.ReCalVisible = Visibility.Visible;
            }
            if (UserPermition.HasPermition("SendoutCancel"))
            {
                Permition.CancelVisible = Visibility.Visible;
            }
        }
        
        private string _querySql;

        /// <summary>
        /// Final SQL text of the last Query call, read by the background worker.
        /// </summary>
        public string  QuerySql
        {
            get { return _querySql; }
            set { _querySql = value; RaisePropertyChanged("QuerySql"); }
        }
    }
}
