/*
 * Backs the bill management page. It builds a filtered SQL query over client bills from the search
 * fields, runs it on a background worker and exposes the rows as DataList, whose setter recomputes
 * the amount, weight and order totals. Most row actions read the rows whose IsSelected value
 * parses as true, or the grid's current Row, then call the server through DataRequest or open a
 * dialog. On success they refresh the affected row with UpdateRow, which re-runs BaseSql for a
 * single id. Keep, remove, save and return work only on the local table, and MenuInit decides
 * which action buttons are visible.
 */
using Common;
using Common.Models;
using Common.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.FinanceManage;
using WELRINO.Base.Views.WIN;
using prism = Microsoft.Practices.Prism.Commands;
using System.Windows.Controls;
using Newtonsoft.Json;
using Common.Utils;
using SW = System.Windows;
using Common.Export;
using System.Text;
using System.Net.Mime;
using System.Diagnostics;
using System.IO;
using Common.Ext;


namespace WELRINO.Base.ViewModels.FinanceManage
{
    /// <summary>
    /// View model for the bill list page. Query fills the shared parameter and parameters fields,
    /// and BuildInClause appends to that same list, so the order of calls inside Query decides
    /// which value binds to which "?" placeholder.
    /// </summary>
    class BillIManagePageViewModel : NotificationObject
    {
        /// <summary>
        /// 账单中心-账单管理 
        /// </summary>
        /// 

        //顶部查询栏Sql
        private string BaseSql;
        //底部排序Sql
        private string BaseSqlOrder;

        //账单总数量
        private int _totalCount;
        /// <summary>
        /// Count of rows currently held in DataList. Query sets it after each load, including an
        /// appended page.
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; RaisePropertyChanged(() => TotalCount); }
        }

        //每页显示的数据格式
        private string _selectionFormat;
        /// <summary>
        /// Bound display format for page selection; nothing in this class reads or writes it apart
        /// from the property itself.
        /// </summary>
        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set { _selectionFormat = value; RaisePropertyChanged(() => SelectionFormat); }
        }

        private int _pageCount;
        /// <summary>
        /// Query copies this value into PageArgument.RowsStart when it starts a fresh query of type
        /// "1".
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            set { _pageCount = value; RaisePropertyChanged(() => PageCount); }
        }

        //仓库
        private string _Depot;
        /// <summary>
        /// When non-empty, Query compares it for equality with bi.DEPOT_CODE in the table. The
        /// SELECT list returns depot_code already mapped through decode to a display name, and a
        /// code with no match in that decode comes back as null.
        /// </summary>
        public string Depot
        {
            get { return _Depot; }
            set { _Depot = value; RaisePropertyChanged(() => Depot); }
        }

        /// <summary>
        /// Public backing field for ClientMemo. Writing to the field directly skips the change
        /// notification.
        /// </summary>
        public string _clientMemo;
        /// <summary>
        /// Query upper-cases this text and matches it as a substring of c.memo, so a memo stored in
        /// lower case only matches if the input holds no lower-case letters.
        /// </summary>
        public string ClientMemo { get => _clientMemo; set { _clientMemo = value; RaisePropertyChanged(() => ClientMemo); } }


        /// <summary>
        /// 导出
        /// </summary>
        public prism.DelegateCommand<DataGrid> ExportCommand { get; private set; }

        /// <summary>
        /// 应收明细
        /// </summary>
        public prism.DelegateCommand ReceivableCommand { get; private set; }

        /// <summary>
        /// 带备注更新
        /// </summary>
        public DelegateCommand UpdateMemoCommand { get; private set; }

        /// <summary>
        /// 切换日期类型
        /// </summary>
        public DelegateCommand NumCommand { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        private DateTime? _startTime;
        /// <summary>
        /// Backing list of the download modes built in the constructor; the user's pick arrives as
        /// BillTemplate.
        /// </summary>
        private IList<IntEntry> _downLoadTemplate;

        /// <summary>
        /// 账单下载条件列表
        /// </summary>
        public IList<IntEntry> DownLoadTemplate
        {
            // Returns the three localized download names created in the constructor.
            get { return _downLoadTemplate; }
            set { _downLoadTemplate = value; RaisePropertyChanged(() => DownLoadTemplate); }
        }
        private string _billTemplate;
        /// <summary>
        /// 账单模版
        /// </summary>
        public string BillTemplate
        {
            // Menu("Download") compares this text with the localized BillDownload, MergeDownload
            // and ZipDownload names. A value equal to none of them makes the download action do
            // nothing.
            get { return _billTemplate; }
            set { _billTemplate = value; RaisePropertyChanged(() => BillTemplate); }
        }
        private string _handlePerson;
        /// <summary>
        /// 经办人
        /// </summary>
        public string HandlePerson
        {
            // Matched as a substring of c.manager_name. This is separate from the exact
            // manager-name filter that Query adds for users who hold the BillData permission.
            get { return _handlePerson; }
            set { _handlePerson = value; RaisePropertyChanged(() => HandlePerson); }
        }
        /// <summary>
        /// Starts on the receipt-date mode. Query and Num compare it against localized strings, so
        /// it must hold exactly one of the three localized date-mode names to have any effect.
        /// </summary>
        private string _numberType = Language.Get("Lang.ReceiptDate");
        /// <summary>
        /// 日期类型
        /// </summary>
        public string NumberType
        {
            get { return _numberType; }
            set { _numberType = value; RaisePropertyChanged(() => NumberType); }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? StartTime
        {
            // Lower bound of the date filter. When EndTime is null it becomes the single day to
            // match instead.
            get { return _startTime; }
            set { _startTime = value; RaisePropertyChanged(() => StartTime); }
        }



        private string _settler;
        /// <summary>
        /// 结算员
        /// </summary>
        public string Settler
        {
            // Matched as a substring of c.SETTLER_NAME.
            get { return _settler; }
            set { _settler = value; RaisePropertyChanged(() => Settler); }
        }

        /// <summary>
        /// 截止时间
        /// </summary>
        private DateTime? _endTime;
        public DateTime? EndTime
        {
            // Upper bound of the date filter. When StartTime is null it becomes the single day to
            // match.
            get { return _endTime; }
            set { _endTime = value; RaisePropertyChanged(() => EndTime); }
        }

        /// <summary>
        /// dataGrid每行的值
        /// </summary>
        private DataTable _dataList;
        /// <summary>
        /// Main grid table. Every row action reads its IsSelected, ID, BILL_NUM and other columns
        /// by the upper-case names the query returns.
        /// </summary>
        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                // Assigning a table recomputes all three footer totals from the whole table. Code
                // that edits rows in place must reassign DataList, as RemoveSelectedItem does, for
                // the totals to change.
                _dataList = value;
                // The filter "true" makes Compute sum over every row. For an empty table, or one
                // where every BILL_AMOUNT is null, Compute returns DBNull, which is passed to
                // Converter.
                TotalMoney = Converter.Convert<double?>(value.Compute("sum(BILL_AMOUNT)", "true"));
                TatalWeight = Converter.Convert<double?>(value.Compute("sum(bill_weight)", "true"));
                // TotalOrder counts bills, meaning rows, not the items inside them; those are
                // counted in the BILL_COUNT column.
                TotalOrder = value.Rows.Count;
                RaisePropertyChanged(() => DataList);
            }
        }

        /// <summary>
        /// 上一行的数据
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            // Grid's current row. Detail, AntiWriteOff and Receivable read it instead of the
            // IsSelected checkboxes.
            get { return _row; }
            set { _row = value; RaisePropertyChanged(() => Row); }
        }

        /// <summary>
        /// 表格索引
        /// </summary>
        private int? _selectedIndex;
        public int? SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; RaisePropertyChanged(() => SelectedIndex); }
        }

        /// <summary>
        /// 账单数据是否正在查询
        /// </summary>
        private bool? _isLoading = false;
        public bool? IsLoading
        {
            // Set to true inside the worker's DoWork and to false in RunWorkerCompleted, so it
            // covers the whole query, including the path where the query throws.
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged(() => IsLoading); }
        }

        /// <summary>
        /// 显示菜单按钮权限
        /// </summary>
        private MenuPermition _permition = new MenuPermition();
        public MenuPermition Permition
        {
            // Populated once by MenuInit from the constructor. Replacing the object afterwards
            // drops those visibility settings.
            get { return _permition; }
            set
            {
                _permition = value;
                RaisePropertyChanged(() => Permition);
            }
        }

        /// <summary>
        /// 客户名称
        /// </summary>
        private string _clientName;
        public string ClientName
        {
            // Query adds the client filter only when this text is non-empty, and binds ClientId
            // rather than the name.
            get { return _clientName; }
            set { _clientName = value; RaisePropertyChanged(() => ClientName); }
        }

        /// <summary>
        /// 客户Id
        /// </summary>
        private int? _clientId;
        public int? ClientId
        {
            // Set together with ClientName by the client selection dialog. Typing a name without
            // choosing a client leaves it at its previous value, which can be null.
            get { return _clientId; }
            set { _clientId = value; RaisePropertyChanged(() => ClientId); }
        }

        private string _billNum;
        /// <summary>
        /// 账单编号
        /// </summary>
        public string BillNum
        {
            // Accepts one bill number per line. Query splits it on CRLF or CR, trims each piece,
            // drops blank ones and matches the rest exactly through BuildInClause.
            get { return _billNum; }
            set { _billNum = value; RaisePropertyChanged(() => BillNum); }
        }

        /// <summary>
        /// 运单号
        /// </summary>
        private string _waybillNum;
        public string WaybillNum
        {
            // Accepts one waybill number per line. A bill matches when at least one of its items
            // carries one of the listed waybill numbers.
            get { return _waybillNum; }
            set { _waybillNum = value; RaisePropertyChanged(() => WaybillNum); }
        }

        /// <summary>
        /// 费用类型
        /// </summary>
        private string _feeType;
        public string FeeType
        {
            // Compared for equality with bi.bill_type. "STORAGE" and "WELRINO-SEND" are the two
            // values Menu("Detail") can open.
            get { return _feeType; }
            set { _feeType = value; RaisePropertyChanged(() => FeeType); }
        }

        /// <summary>
        /// 账单状态
        /// </summary>
        private int? _status;
        public int? Status
        {
            // Compared for equality with bi.status. Collection and UpdatePaymentStatus both treat
            // status 1 as unpublished and skip those bills.
            get { return _status; }
            set { _status = value; RaisePropertyChanged(() => Status); }
        }

        /// <summary>
        /// 付款状态
        /// </summary>
        private int? _paymentStatus;
        public int? PaymentStatus
        {
            // Null means no filter. The value -1 is not sent to the database; it selects unpaid
            // bills (payment_status 0) whose bill_date has already passed. Any other value is
            // matched directly.
            get { return _paymentStatus; }
            set { _paymentStatus = value; RaisePropertyChanged(() => PaymentStatus); }
        }

        /// <summary>
        /// 显示命令
        /// </summary>
        public DelegateCommand<string> MenuCommand { get; set; }

        /// <summary>
        /// 加载命令
        /// </summary>
        public DelegateCommand LoadedCommand { get; set; }

        /// <summary>
        /// 卸载命令
        /// </summary>
        public DelegateCommand UnLoadedCommand { get; set; }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public DelegateCommand RefreshCommand { get; set; }

        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; set; }

        /// <summary>
        /// 选择客户信息
        /// </summary>
        public DelegateCommand ClientCommand { get; set; }

        /// <summary>
        /// 保存
        /// </summary>
        public DelegateCommand SaveSelectedCommand { get; private set; }

        /// <summary>
        /// 返回
        /// </summary>
        public DelegateCommand ReturnCommand { get; private set; }

        /// <summary>
        /// 上一行命令
        /// </summary>
        public DelegateCommand RowDoubleClickCommand { get; set; }

        /// <summary>
        /// 搜索菜单
        /// </summary>
        public Action<string> SearchAction { get; set; }


        /// <summary>
        /// 保留所选
        /// </summary>
        public DelegateCommand KeepSelectedItemCommand { get; private set; }

        /// <summary>
        /// 删除所选
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        /// <summary>
        /// 修改付款状态
        /// </summary>
        public DelegateCommand PaymentStatusCommand { get; private set; }

        /// <summary>
        /// 保存DataList
        /// </summary>
        private DataTable _saveData;
        public DataTable SaveData
        {
            // Snapshot made by SaveSelected and restored into DataList by Return.
            get { return _saveData; }
            set
            {
                _saveData = value;
                // Only a non-empty snapshot shows the panel. Assigning null or an empty table
                // leaves Visible unchanged instead of collapsing it.
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    // Writes the field directly and raises the change itself, so the Visible
                    // setter does not run twice.
                    _visible = "Visible";
                    RaisePropertyChanged(() => Visible);
                }
                RaisePropertyChanged(() => SaveData);
            }
        }


        /// <summary>
        /// 页面是否显示
        /// </summary>
        private string _visible = "Collapsed";
        public string Visible
        {
            // Holds a Visibility name as text, "Visible" or "Collapsed", for the binding to
            // convert.
            get { return _visible; }
            set { _visible = value; RaisePropertyChanged(() => Visible); }
        }
        /// <summary>
        /// 账单总金额
        /// </summary>
        private double? _totalMoney = 0;
        public double? TotalMoney
        {
            // Sum of BILL_AMOUNT. The DataList setter overwrites it, so any partial arithmetic
            // done before a DataList assignment is replaced.
            get { return _totalMoney; }
            set { _totalMoney = value; RaisePropertyChanged(() => TotalMoney); }
        }

        /// <summary>
        /// 账单总重量
        /// </summary>
        private double? _tatalWeight = 0;
        public double? TatalWeight
        {
            // Sum of bill_weight. Warehousing-fee bills add null weight, and Compute's sum skips
            // nulls.
            get { return _tatalWeight; }
            set { _tatalWeight = value; RaisePropertyChanged(() => TatalWeight); }
        }

        /// <summary>
        /// 账单订单总数量
        /// </summary>
        private double _totalOrder = 0;
        public double TotalOrder
        {
            // Number of rows in DataList, set by its setter.
            get { return _totalOrder; }
            set { _totalOrder = value; RaisePropertyChanged(() => TotalOrder); }
        }
        /// <summary>
        /// Wires every command to its handler, fills the download choices, applies menu permissions
        /// and builds the base SQL. MenuInit runs during construction, so permissions are read once
        /// per page instance.
        /// </summary>
        public BillIManagePageViewModel()
        {
            this.ExportCommand = new DelegateCommand<DataGrid>(Export);
            this.UpdateMemoCommand = new DelegateCommand(UpdateMemo);
            this.ReceivableCommand = new DelegateCommand(Receivable);
            this.NumCommand = new DelegateCommand(Num);
            this.LoadedCommand = new DelegateCommand(Loaded);
            this.UnLoadedCommand = new DelegateCommand(UnLoaded);
            this.RefreshCommand = new DelegateCommand(Refresh);
            this.QueryCommand = new DelegateCommand<string>(Query);
            this.ClientCommand = new DelegateCommand(Client);
            this.RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            this.SearchAction = new Action<string>(Search);
            this.MenuCommand = new DelegateCommand<string>(Menu);
            this.PaymentStatusCommand = new DelegateCommand(UpdatePaymentStatus);
            this.RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            this.KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            this.SaveSelectedCommand = new DelegateCommand(SaveSelected);
            this.ReturnCommand = new DelegateCommand(Return);


            // The order here is the display order of the choices. Menu matches them by localized
            // text, not by position.
            var list = new List<IntEntry>
            {
                  new IntEntry { Name = Language.Get("Lang.BillDownload")},
                  new IntEntry {Name =  Language.Get("Lang.ZipDownload") },
                  new IntEntry {Name =  Language.Get("Lang.MergeDownload") }
            };
            DownLoadTemplate = list;
            // 初始化该菜单权限
            MenuInit();

            // The "{0}" at the end receives only " and ..." clauses. bit joins item bills and
            // warehousing-fee bills through union all, so every bill row has an amount and a
            // count. For WELRINO-SEND bills total_arrears is unpublished plus wait_pay minus the
            // cached balance, floored at 0; for example 100 + 50 - 200 gives 0, while 100 + 50 -
            // 30 gives 120. Other bill types use the unpaid warehousing fees (wf.amount) minus the
            // balance. extension and collection count processing records of type 1 and type 2.
            BaseSql = @"select bi.id, --账单id
                               bi.id bill_id,
                               bi.create_date, --账单创建日期
                               c.id client_id, --客户id
                               c.memo climemo, --客户备注
                               concat(c.feature, c.name) client_name, --客户名称
                               c.manager_name, --客户经办人
                               c.service_user_name,
                                decode(bi.depot_code,
                                              'R01',
                                              '俄罗斯1号仓',
                                              'R02',
                                              '俄罗斯老仓',
                                              'I01',
                                              '以色列海外仓',
                                              'I02',
                                              '以色列1号仓') depot_code, 
                               p.pay_account, --支付账号
                               bi.bill_num, --账单编号
                               bi.bill_type, --费用类型
                               bit.bill_amount, --账单金额
                               bit.bill_weight, --账单重量
                               bit.bill_count, --账单的订单数量
                               bi.status, --账单状态
                               bi.payment_status, --账单的付款状态
                               c.settlement_mode, --客户的结算方式
                               c.paydays, --客户的账期
                               bi.bill_date, --账单的截止日期
                               c.credit_limit, --客户的授信额度
                               (case
                                 when bi.bill_type = 'WELRINO-SEND' then
                                  nvl(tob.unpublished, 0)
                               end) total_amount, --未发布账单
                               (case
                                 when bi.bill_type = 'WELRINO-SEND' then
                                  nvl(tob.wait_pay, 0)
                                 else
                                  wf.amount
                               end) total_arre, --待付账单
                               (case
                                 when bi.bill_type = 'WELRINO-SEND' then
                                  nvl(tob.unpublished, 0) + nvl(tob.wait_pay, 0)
                                 else
                                  wf.amount
                               end) total_arrears_two, --未发布账单 + 待付账单
                               (case
                                 when bi.bill_type = 'WELRINO-SEND' then
                                  (case
                                    when nvl(tob.unpublished, 0) + nvl(tob.wait_pay, 0) -
                                         nvl(ca.amount, 0) < 0 then
                                     0
                                    else
                                     nvl(tob.unpublished, 0) + nvl(tob.wait_pay, 0) - nvl(ca.amount, 0)
                                  end)
                                 else
                                  (case
                                    when nvl(wf.amount, 0) - nvl(ca.amount, 0) < 0 then
                                     0
                                    else
                                     nvl(wf.amount, 0) - nvl(ca.amount, 0)
                                  end)
                               end) total_arrears, --欠款汇总
                               bi.create_user, --账单的创建人
                               c.settler_name, --客户的结算人员
                               ca.amount customer_balance, --客户的余额
                               bi.modify_user,
                               decode(bi.payment_status,
                                      0,
                                      null,
                                      to_char(bi.modify_date,'YYYY-MM-DD HH24:MI:SS')) pay_update, --账单的核销日期
                               ca.update_date, --客户余额更新日期
                               bi.memo, --账单备注
                               bip.extension, --延期次数
                               bip.collection --催收次数
                          from t_client_bill bi
                         inner join t_client c
                            on bi.client_id = c.id
                         inner join (select i.bill_id,
                                            sum(decode(i.ship_fee, null, 0, i.ship_fee) +
                                                decode(i.insurance, null, 0, i.insurance) +
                                                decode(i.other_fee, null, 0, i.other_fee) +
                                                decode(i.base_fee, null, 0, i.base_fee) +
                                                decode(i.pick_fee, null, 0, i.pick_fee) +
                                                decode(i.pack_fee, null, 0, i.pack_fee) +
                                                decode(i.check_fee, null, 0, i.check_fee) +
                                                decode(i.remote_fee, null, 0, i.remote_fee) +
                                                decode(i.tariff_fee, null, 0, i.tariff_fee) +
                                                decode(i.non_standard_fee,
                                                       null,
                                                       0,
                                                       i.non_standard_fee) +
                                                decode(i.fuel_fee, null, 0, i.fuel_fee)) bill_amount,
                                            sum(i.weight) bill_weight,
                                            count(i.id) bill_count
                                       from t_client_bill_item i
                                      group by i.bill_id
                                     union all
                                     select f.bill_id, sum(f.amount) amount, null, count(*) cnt
                                       from t_client_bill_warehousing_fee f
                                      group by f.bill_id) bit
                            on bi.id = bit.bill_id

                          left join (select o.client_id,
                                            nvl(sum(case
                                                      when bi.amount is null then
                                                       o.amount
                                                    end),
                                                0) unpublished, --wlms未发布账单
                                            nvl(sum(case
                                                      when bi.payment_status = 0 then
                                                       bi.amount
                                                    end),
                                                0) wait_pay --wlms待付账单
                                       from t_sendout_order o
                                       left join (select i.waybill_num,
                                                        nvl(i.ship_fee, 0) + nvl(i.insurance, 0) +
                                                        nvl(i.other_fee, 0) + nvl(i.base_fee, 0) +
                                                        nvl(i.pick_fee, 0) + nvl(i.pack_fee, 0) +
                                                        nvl(i.check_fee, 0) + nvl(i.remote_fee, 0) +
                                                        nvl(i.tariff_fee, 0) +
                                                        nvl(i.non_standard_fee, 0) +
                                                        nvl(i.fuel_fee, 0) amount,
                                                        b.client_id,
                                                        b.payment_status
                                                   from t_client_bill b, t_client_bill_item i
                                                  where b.id = i.bill_id) bi
                                         on o.client_id = bi.client_id
                                        and o.waybill_num = bi.waybill_num
                                      where o.create_date > to_date('2019-07-25', 'yyyy-mm-dd')
                                        and o.status not in (1, 4)
                                      group by o.client_id) tob
                            on bi.client_id = tob.client_id

                          left join (select b.client_id, sum(f.amount) amount
                                       from t_client_bill b, t_client_bill_warehousing_fee f
                                      where b.id = f.bill_id
                                        and b.payment_status = 0
                                      group by b.client_id) wf
                            on bi.client_id = wf.client_id

                          left join t_client_payment p
                            on  p.client_id = bi.client_id
                            and p.bill_type is null
                          left join t_cache_amount ca
                            on p.pay_account = ca.pay_account

                          left join (select bp.bill_id,
                                            sum(case
                                                  when bp.type = 1 then
                                                   1
                                                end) extension,
                                            sum(case
                                                  when bp.type = 2 then
                                                   1
                                                end) collection
                                       from t_client_bill_processing bp
                                      group by bp.bill_id) bip
                            on bi.id = bip.bill_id
                                 where 1 = 1 {0}";
            // Kept as a separate field. Query passes it to string.Format as a second argument, but
            // BaseSql only has a "{0}" slot.
            BaseSqlOrder = @"  order by b.id desc ";
        }

        /// <summary>
        /// 导出列表，调出导出调试窗口，根据用户选择的列作MSexcel
        /// </summary>
        /// <param name="grid">列表</param>
        void Export(DataGrid grid)
        {
            // 无可导出的Table
            if (DataList == null || DataList.Rows.Count.Equals(0))
            {
                // Stops before any column work when there is nothing to export.
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }

            // 获取表格ID
            var id = (string)grid.GetValue(ColumnManager.IdProperty);

            // 获取表格设定
            var model = SerializeUtils.Deserialize<Common.Ext.Models.ColumnSettingModel>();

            // Starts empty, so a grid with no saved column settings falls through to the default
            // column set below.
            var cols = new List<Common.Ext.Models.Column>();
            // Column settings are stored per grid under the id attached by ColumnManager. A grid
            // without that id, or with no saved entry, uses the defaults.
            if (model != null && id != null && model.Setting.ContainsKey(id))
            {
                cols = model.Setting[id];
            }

            var exportColumns = new List<ExcelGridTextColumn>();
            foreach (var item in cols)
            {
                // These four headers hold codes in the table. They get converters that turn the
                // stored value into display text through ResourceUtils before it is written.
                if (item.Header.Equals(Language.Get("Lang.State")))
                {
                    exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", new ExcelGridConverter(value => { return ResourceUtils.Status("BillStatus", value); })));
                }
                else if (item.Header.Equals(Language.Get("Lang.TypeofFee")))
                {
                    exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TypeofFee"), "BILL_TYPE", new ExcelGridConverter(value => { return ResourceUtils.Enum("FeeType", value); })));
                }
                else if (item.Header.Equals(Language.Get("Lang.PaymentStatus")))
                {
                    exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.PaymentStatus"), "PAYMENT_STATUS", new ExcelGridConverter(value => { return ResourceUtils.Status("PaymentStatus", value); })));
                }
                else if (item.Header.Equals(Language.Get("Lang.SettlementMode")))
                {
                    exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.SettlementMode"), "SETTLEMENT_MODE", new ExcelGridConverter(value => { return ResourceUtils.Enum("BillingMode", value); })));
                }
                else
                {
                    // Any other column is exported exactly as stored, using the header and binding
                    // path the user saved.
                    exportColumns.Add(new ExcelGridTextColumn(item.Header, item.Path));
                }
            }


            // Used when no saved column layout applies. The guard below repeats the row check for
            // the case where the table has no columns at all.
            if (exportColumns.Count.Equals(0))
            {
                // Reached only when DataList has rows, so this branch fires only when the table
                // has no columns.
                if (DataList == null || DataList.Columns.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                    return;
                }
                //默认导出可用数据
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.DateOfGeneration"), "CREATE_DATE"));
                // The default list follows the grid's usual order, creation date first. Each
                // column name is the upper-case form of an alias in BaseSql.
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENT_NAME"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Depot"), "DEPOT_CODE"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.HandlePerson"), "MANAGER_NAME"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.BillNumber"), "BILL_NUM"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.BillingAmount"), "BILL_AMOUNT"));
                // Two default columns draw on the processing counts: EXTENSION sits under the
                // NumberOfCollection header and COLLECTION under CollectionTimes.
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.NumberOfCollection"), "EXTENSION"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TypeofFee"), "BILL_TYPE", new ExcelGridConverter(value => { return ResourceUtils.Enum("FeeType", value); })));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.BillWeight"), "BILL_WEIGHT"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.QuantityOfOrder"), "BILL_COUNT"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.BillingStatus"), "STATUS", new ExcelGridConverter(value => { return ResourceUtils.Status("BillStatus", value); })));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.PaymentStatus"), "PAYMENT_STATUS", new ExcelGridConverter(value => { return ResourceUtils.Status("PaymentStatus", value); })));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.SettlementMode"), "SETTLEMENT_MODE", new ExcelGridConverter(value => { return ResourceUtils.Enum("BillingMode", value); })));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.AccountPeriod"), "PAYDAYS"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiptDate"), "BILL_DATE"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.LineOfCredit"), "CREDIT_LIMIT"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalArrearageFee"), "TOTAL_AMOUNT"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Settler"), "SETTLER_NAME"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerBalance"), "CUSTOMER_BALANCE"));
                exportColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.CollectionTimes"), "COLLECTION"));
            }


            //调出导出调试窗口
            var debugWindow = new ExportWindow();
            (debugWindow.DataContext as ExportViewModel).DataSouce = DataList;
            (debugWindow.DataContext as ExportViewModel).Columns = exportColumns;
            (debugWindow.DataContext as ExportViewModel).Name = Language.Get("Lang.BillInquiry");
            // The export window is shown modelessly and is handed the live DataList table, not a
            // copy.
            debugWindow.Show();

        }

        /// <summary>
        /// 加载
        /// </summary>
        private void Loaded()
        {

        }

        /// <summary>
        /// 选择客户
        /// </summary>
        public void Client()
        {
            // The dialog returns true only when a client was confirmed. Cancelling keeps the
            // earlier name and id.
            var window = new ClientSelectWindow();
            if (window.ShowDialog() == true)
            {
                ClientName = window.ClientName;
                ClientId = window.ClientId;
            }
        }

        /// <summary>
        /// Filter text and values for the query being built. Query resets both at its start, and
        /// BuildInClause appends to parameters, so they are valid only for the query most recently
        /// built.
        /// </summary>
        string parameter;
        List<object> parameters;

        /// <summary>
        /// 查询按钮
        /// </summary>
        /// <param name="type"></param>
        private void Query(string type)
        {
            // Every clause below adds its "?" placeholders to parameter and its values to
            // parameters in the same order. Inserting a clause between them would shift every
            // later binding.
            try
            {
                this.parameter = "";
                this.parameters = new List<object>();

                // Holding this permission limits results to clients whose manager name equals the
                // logged-in name stored in Application.Current.Properties["Name"].
                if (UserPermition.HasPermition("BillData"))
                {
                    parameter += " and  c.manager_name=?";
                    // Throws if "Name" was never stored. The outer catch then shows the exception
                    // message and no query runs.
                    parameters.Add(Application.Current.Properties["Name"].ToString());
                }

                if (!string.IsNullOrEmpty(ClientName))
                {
                    parameter += " and c.id = ?";
                    parameters.Add(ClientId);
                }
                if (!string.IsNullOrEmpty(ClientMemo))
                {
                    // The value is added before the clause text. That is still in order, because
                    // this clause has one placeholder and nothing else is added between the two
                    // lines.
                    parameters.Add(ClientMemo.ToUpper());
                    parameter += " and c.memo like '%'||?||'%'";
                }
                if (!string.IsNullOrEmpty(Settler))
                {
                    parameter += " and c.SETTLER_NAME like '%'||?||'%'";
                    parameters.Add(Settler);
                }
                if (!string.IsNullOrEmpty(HandlePerson))
                {
                    parameter += @" and  c.manager_name like '%'||?||'%'";
                    parameters.Add(HandlePerson);
                }


                //仓库
                if (!string.IsNullOrEmpty(Depot))
                {
                    parameter += @" and bi.DEPOT_CODE = ? ";
                    parameters.Add(Depot);
                }


                List<string> lists = new List<string>();
                if (!string.IsNullOrWhiteSpace(WaybillNum))
                {
                    // Splits only on CRLF or a lone CR. A lone LF stays inside a piece, and blank
                    // or whitespace-only lines are dropped.
                    foreach (string scrip in Regex.Split(WaybillNum, "\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!scrip.ToString().Trim().Equals(""))
                        {
                            var str = scrip.ToString().Trim();
                            lists.Add(str);
                        }
                    }
                    // IsNullOrWhiteSpace has already passed, so at least one non-blank piece
                    // exists and BuildInClause never returns an empty condition here. Its values
                    // are appended to parameters at the moment this string is built.
                    parameter += string.Format($@" and exists(
                        select * from T_CLIENT_BILL_ITEM ii where 1=1 and ii.bill_id = bi.id and  ({BuildInClause(lists, " ii.waybill_num ")})
                        )");
                }

                List<string> lists1 = new List<string>();
                if (!string.IsNullOrWhiteSpace(BillNum))
                {
                    foreach (string scrip in Regex.Split(BillNum, "\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!scrip.ToString().Trim().Equals(""))
                        {
                            var str = scrip.ToString().Trim();
                            lists1.Add(str);
                        }
                    }
                    // Same splitting as for waybills. The bill numbers bind after every value
                    // added above, because BuildInClause appends them now.
                    parameter += $@"and ({BuildInClause(lists1, " bi.bill_num")})";
                }

                if (Status != null)
                {
                    parameters.Add(Status);
                    parameter += " and bi.status= ?";
                }
                if (PaymentStatus != null)
                {
                    if (PaymentStatus == -1)
                    {
                        // The -1 case adds no parameter, because it compares against sysdate
                        // instead of a bound value.
                        parameter += " and bi.payment_status = 0 and sysdate> bi.BILL_DATE";
                    }
                    else
                    {
                        parameter += " and bi.payment_status = ?";
                        parameters.Add(PaymentStatus);
                    }
                }
                if (FeeType != null)
                {
                    parameter += $"and bi.bill_type = ? ";
                    parameters.Add(FeeType);
                }


                //日期条件
                if (NumberType == Language.Get("Lang.ReceiptDate"))
                {
                    // Dates are compared as 'yyyy-MM-dd' text. That format sorts the same way as
                    // the dates, so >= and <= give an inclusive range of whole days.
                    if (StartTime != null && EndTime != null)
                    {
                        string start = StartTime?.ToString("yyyy-MM-dd");
                        parameters.Add(start);
                        parameter += " and to_char(bi.bill_date,'yyyy-MM-dd') >= ?";
                        string end = EndTime?.ToString("yyyy-MM-dd");
                        parameters.Add(end);
                        parameter += " and to_char(bi.bill_date,'yyyy-MM-dd') <= ?";
                    }
                    else if (EndTime != null || StartTime != null)
                    {
                        // With one end missing, the query matches a single day. The end date wins
                        // when only it is set; otherwise the start date is used.
                        string date = EndTime == null ? StartTime?.ToString("yyyy-MM-dd") : EndTime?.ToString("yyyy-MM-dd");
                        parameters.Add(date);
                        parameter += " and to_char(bi.bill_date,'yyyy-MM-dd') = ? ";
                    }
                }
                else if (NumberType == Language.Get("Lang.DateOfGeneration"))
                {
                    if (StartTime != null && EndTime != null)
                    {
                        string start = StartTime?.ToString("yyyy-MM-dd");
                        parameters.Add(start);
                        parameter += " and to_char(bi.create_date,'yyyy-MM-dd') >= ?";
                        string end = EndTime?.ToString("yyyy-MM-dd");
                        parameters.Add(end);
                        parameter += " and to_char(bi.create_date,'yyyy-MM-dd') <= ?";
                    }
                    else if (EndTime != null || StartTime != null)
                    {
                        string date = EndTime == null ? StartTime?.ToString("yyyy-MM-dd") : EndTime?.ToString("yyyy-MM-dd");
                        parameters.Add(date);
                        parameter += " and to_char(bi.create_date,'yyyy-MM-dd') = ? ";
                    }
                }
                else if (NumberType == Language.Get("Lang.BusinessDate"))
                {
                    // Business date means the creation date of the sendout orders behind a bill's
                    // items. A bill qualifies when any of its waybills was created within the
                    // range.
                    if (StartTime != null && EndTime != null)
                    {
                        var start = StartTime?.ToString("yyyy-MM-dd");
                        parameters.Add(start);
                        parameter += $"  and bi.id in (select b.bill_id\r\n                                      from t_sendout_order a, t_client_bill_item b\r\n                                      where a.waybill_num = b.waybill_num\r\n                                      and to_char(a.create_date,'yyyy-MM-dd') >=?";
                        var end = EndTime?.ToString("yyyy-MM-dd");
                        parameters.Add(end);
                        parameter += "and to_char(a.create_date,'yyyy-MM-dd')  <=?)";
                    }
                    else if (EndTime != null || StartTime != null)
                    {
                        string date = EndTime == null ? StartTime?.ToString("yyyy-MM-dd") : EndTime?.ToString("yyyy-MM-dd");
                        parameters.Add(date);
                        parameter += $@" and bi.id in (select b.bill_id
                  from t_sendout_order a, t_client_bill_item b
                 where a.waybill_num = b.waybill_num
                    and to_char(a.create_date,'yyyy-MM-dd')=?) ";
                    }
                }

                // Type "1" starts a fresh load and type "2" fetches the next block. For example,
                // with RowsStart at 5000, type "2" sets RowsEnd to 5000 and RowsStart to 10000, so
                // the window moves forward by 5000. Any other type leaves PageArgument as it is.
                switch (type)
                {
                    case "1":
                        PageArgument.RowsStart = this.PageCount;
                        PageArgument.RowsEnd = 0;
                        break;
                    case "2":
                        PageArgument.RowsEnd = PageArgument.RowsStart;
                        PageArgument.RowsStart += 5000;
                        break;
                }


                // BaseSql's "{0}" receives the collected filters. SqlUtils.ConvertSql then wraps
                // the statement with the PageArgument row bounds.
                QuerySql = string.Format(Include.SqlUtils.ConvertSql(string.Format(this.BaseSql, parameter, BaseSqlOrder), PageArgument.RowsStart, PageArgument.RowsEnd));

                if (!string.IsNullOrEmpty(QuerySql))
                {
                    if (type == "1")
                    {
                        // For a fresh query the current rows are cleared at once, so the grid
                        // empties while loading. The totals stay as they were until DataList is
                        // assigned the new result.
                        DataList?.Clear();
                    }
                    var worker = new BackgroundWorker();
                    // The database call runs off the UI thread. On failure e.Result stays null, so
                    // the completed handler keeps the current table and only checks whether it is
                    // empty.
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // Binds parameters positionally against the "?" placeholders in
                            // QuerySql.
                            var dt = DataRequest.Query(QuerySql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse);
                            e.Result = dt;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        var result = (DataTable)e.Result;
                        if (result != null)
                        {
                            // A fresh query, or a first load when nothing exists yet, replaces the
                            // table and, through the setter, the totals.
                            if (type == "1" || DataList == null)
                            {
                                DataList = result;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow row in result.Rows)
                                {
                                    // Appended rows are copied by value with ItemArray, so the
                                    // result's column order must match DataList's. Adding rows
                                    // this way does not run the DataList setter, so the footer
                                    // totals are not recomputed.
                                    DataList.Rows.Add(row.ItemArray);
                                }
                            }
                            // After an append this counts every row held, not only the new block.
                            TotalCount = DataList.Rows.Count;

                        }
                        if (DataList == null || DataList.Rows.Count.Equals(0))
                        {
                            Toast.Show(Language.Get("Lang.Validate.NoData"));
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
        /// 生成带占位符的IN条件（每组最多1000项），并按顺序加入查询参数
        /// </summary>
        private string BuildInClause(List<string> values, string column)
        {
            // Splits values into groups of at most 1000, each written as its own "in (...)" list.
            // For example, 2500 values give three lists of 1000, 1000 and 500 placeholders joined
            // with " or ". The values are appended to the shared parameters list at the same time.
            var chunks = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                var count = Math.Min(1000, values.Count - i);
                chunks.Add(column + " in (" + string.Join(",", Enumerable.Repeat("?", count)) + ")");
                parameters.AddRange(values.GetRange(i, count));
            }
            return string.Join(" or ", chunks);
        }

        /// <summary>
        /// 菜单各操作按钮
        /// </summary>
        /// <param name="aOperType"></param>
        private void Menu(string aOperType)
        {
            //添加备注
            if (aOperType.Equals("Charge"))
            {
                // Only the presence of at least one checked row is tested here. The dialog is
                // given the first checked row in DefaultView order, which follows any sort applied
                // to the view.
                var selected = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()))?.ToList();
                if (selected == null || selected.Count < 1)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }

                var window = new AddChargebackWindow();
                var source = DataList.DefaultView.Cast<DataRowView>().First(v => bool.Parse(v["IsSelected"].ToString()));
                (window.DataContext as AddChargebackViewModel).Row = source;
                (window.DataContext as AddChargebackViewModel).PayAccount = source["PAY_ACCOUNT"].ToString();
                if (window.ShowDialog() == true)
                {
                    // After the dialog confirms, only that bill's row is reloaded from the
                    // database.
                    UpdateRow(Converter.Convert<int?>(source["ID"]));
                }
            }

            if (aOperType.Equals("Del"))
            {
                // The query is deferred, so Count() and the foreach below each re-evaluate the
                // checkbox filter over the table.
                var selected = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()));
                if (selected == null || selected.Count() <= 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Order"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    var billIds = new List<object>();
                    foreach (var row in selected)
                    {
                        // Each bill becomes an object {"id": n}. The posted body is a JSON array
                        // such as [{"id":12},{"id":15}].
                        var json = new Dictionary<string, long>();
                        json.Add("id", long.Parse(row["ID"].ToString()));
                        billIds.Add(json);
                    }

                    try
                    {
                        var param = JsonConvert.SerializeObject(billIds);
                        var result = DataRequest.Post<object>("/fm/clientBill/delete", param, 300000);
                        if (result.Status == "success")
                        {

                            // Re-runs the whole query as a fresh load instead of removing rows
                            // locally, so the list reflects the server's state after the delete.
                            Query("1");
                            MessageBox.Show(Language.Get("Lang.DeleteSuccess"));

                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + EH.Parse(result.Message));
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        return;
                    }
                }
            }

            //查看账单明细
            if (aOperType.Equals("Detail"))
            {
                // Ends in ToList, so the count checks below see a fixed list. If DataList is null
                // the result is null and reading Count throws.
                var checkedRows = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (checkedRows.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // Exactly one checked row is required, but the fee type and ids below are read
                // from Row, the grid's current row.
                if (checkedRows.Count > 1)
                {

                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }

                // Chooses the detail window by bill type. A type other than STORAGE or
                // WELRINO-SEND opens nothing and shows nothing.
                var feeType = Converter.Convert<String>(Row?["BILL_TYPE"]);

                if (string.IsNullOrEmpty(feeType))
                {
                    MessageBox.Show(Language.Get("Lang.Alert.NotExist", "Lang.TypeofFee"));
                }
                else if (feeType.Equals("STORAGE"))
                {
                    // Warehouse bills open the warehouse detail window with the bill id and the
                    // DEPOT_CODE column, which holds the decoded depot name from BaseSql.
                    var inquiryWindow = new WarehouseBillInquiryWindow();
                    var id = Converter.Convert<int?>(Row?["ID"]);

                    (inquiryWindow.DataContext as WarehouseBillInquiryViewModel).Id = id;
                    (inquiryWindow.DataContext as WarehouseBillInquiryViewModel).DepotCode = Converter.Convert<String>(Row["DEPOT_CODE"]);
                    inquiryWindow.Show();
                }
                else if (feeType.Equals("WELRINO-SEND"))
                {
                    // Send bills open the detailed bill window, which takes the id widened to
                    // long? together with the client id.
                    var id = Converter.Convert<int?>(Row?["ID"]);
                    var clientId = Converter.Convert<int?>(Row?["CLIENT_ID"]);
                    var inquiryWindow = new DetailedBillInquiryWindow();
                    (inquiryWindow.DataContext as DetailedBillInquiryViewModel).Id = id == null ? null : (long?)id;
                    (inquiryWindow.DataContext as DetailedBillInquiryViewModel).ClientId = clientId;
                    inquiryWindow.Show();
                }
            }

            //放行
            if (aOperType.Equals("Release"))
            {
                // Unlike the other branches, a null DataList is caught here before the selection
                // is read.
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                var checkedRows = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (checkedRows.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                // The body is a JSON array of id strings, for example ["12","15"].
                var id = JsonConvert.SerializeObject(checkedRows);
                var result = DataRequest.Post<object>("/fm/clientBill/release", id, 300000);
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.ReleasedSuccess"));
                    // Only the first checked bill is reloaded after a release, even when several
                    // were released.
                    UpdateRow(int.Parse(checkedRows[0].ToString()));
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.ReleasedFailed") + " " + result.Message);
                }
            }

            //反核销
            if (aOperType.Equals("AntiWriteOff"))
            {
                try
                {
                    // Works on the grid's current row and ignores the checkboxes. With no current
                    // row it returns silently.
                    if (Row == null)
                    {
                        return;
                    }
                    if (!MessageUtils.ConfirmWithOkCancel(Language.Get("Lang.AntiWriteOffConfirm")))
                    {
                        return;
                    }

                    // The body has the form {"id":12,"billNum":"..."}. The same id is reused below
                    // to reload the row.
                    var billIds = new
                    {
                        id = Converter.Convert<int>(Row["BILL_ID"]),
                        billNum = Row["BILL_NUM"]
                    };

                    var param = JsonConvert.SerializeObject(billIds);
                    var result = DataRequest.Post<int?>("/fm/clientBill/refund", param, 300000);
                    if (result.Status == "success")
                    {
                        Toast.Show(Language.Get("Lang.AntiWriteOffSuccess"));
                        UpdateRow(billIds.id);
                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.AntiWriteOffFailed") + ":" + Language.Get("Lang.BillNumber") + "[" + billIds.billNum.ToString() + "]:" + result.Message + "\r\n");
                    }
                }
                catch (Exception)
                {
                    // Exceptions are rethrown unchanged to the command's caller.
                    throw;
                }

            }

            //催收
            if (aOperType.Equals("Collection"))
            {
                try
                {
                    // Collects one line per failed bill so that all failures are shown together
                    // after the loop.
                    var str = "";
                    var selected = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()))?.ToList();
                    if (selected != null && selected.Count > 0)
                    {
                        foreach (var data in selected)
                        {
                            // Bills with status 1 are reported as unpublished and skipped without
                            // contacting the server.
                            if (Converter.Convert<int?>(data["STATUS"].ToString()) == 1)
                            {
                                str += Language.Get("Lang.CollectionFailed") + ":" + Language.Get("Lang.BillNumber") + "[" + data["BILL_NUM"].ToString() + "]:" + Language.Get("Lang.BillUnpublish") + "\r\n";
                                continue;
                            }

                            // Adds a processing record of type 2. BaseSql counts type-2 records
                            // into the collection column, so reloading the row shows the new
                            // count.
                            var model = new
                            {
                                billId = Converter.Convert<int?>(data["ID"].ToString()),
                                type = 2,
                                billDate = Converter.Convert<DateTime?>(data["BILL_DATE"].ToString()),
                                status = Converter.Convert<int?>(data["STATUS"].ToString()),
                                memo = Converter.Convert<string>(data["MEMO"].ToString())
                            };

                            try
                            {
                                var param = JsonConvert.SerializeObject(model);
                                var result = DataRequest.Post<int?>("/fm/clientBill/addBillProcessing", param, 300000);
                                if (result.Status == "success")
                                {
                                    UpdateRow(model.billId);

                                }
                                else
                                {
                                    str += Language.Get("Lang.CollectionFailed") + ":" + Language.Get("Lang.BillNumber") + "[" + data["BILL_NUM"].ToString() + "]:" + result.Message + "\r\n";
                                }
                            }
                            catch (Exception ex)
                            {
                                // A thrown error stops the loop here. Bills after this one are not
                                // processed, and failures already collected are not shown.
                                MessageBox.Show(Language.Get("Lang.BillNumber") + "[" + data["BILL_NUM"].ToString() + "]:" + ex.Message);
                                return;
                            }

                        }
                        if (!string.IsNullOrEmpty(str))
                        {
                            var tw = new TextWindow { Text = str };
                            tw.ShowDialog();

                        }
                        else
                        {
                            Toast.Show(Language.Get("Lang.CollectionSuccess"));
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
                    return;
                }

            }

            //延期
            if (aOperType.Equals("Deadline"))
            {
                try
                {
                    var checkedRows = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                    if (checkedRows.Count == 0)
                    {
                        MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                        return;
                    }

                    // The paid check and the dialog's bill date and memo come from the first
                    // checked row only, even when several are checked.
                    var checkedRow = DataList.AsEnumerable().First(i => bool.Parse(i["IsSelected"].ToString()));
                    var status = Converter.Convert<int?>(checkedRow["PAYMENT_STATUS"]);
                    // A payment status of 3 on the first checked row stops the extension.
                    if (status == 3)
                    {
                        MessageBox.Show(Language.Get("Lang.BillPaid"));
                        return;
                    }

                    var window = new ChangePeriodWindow();
                    string account = "";
                    if (checkedRows.Count > 1)
                    {
                        // Several bills are passed to the dialog as one comma-joined id string,
                        // for example "12,15".
                        account = string.Join(",", checkedRows);

                    }
                    else
                    {
                        account = checkedRows[0].ToString();
                    }
                    (window.DataContext as ChangePeriodWindowViewModel).BillId = account;
                    (window.DataContext as ChangePeriodWindowViewModel).BillDate = Converter.Convert<DateTime?>(checkedRow["BILL_DATE"]);
                    (window.DataContext as ChangePeriodWindowViewModel).Memo = Converter.Convert<string>(checkedRow["MEMO"]);

                    // Reads the extension history (type 1) of the first checked bill, newest
                    // bill_date first.
                    string sql = @"select t.bill_date,
                                                       t.modify_user,
                                                       t.modify_date,
                                                       t.memo from T_CLIENT_BILL_PROCESSING t where t.type=1 and t.bill_id=?  order by t.bill_date desc ";
                    var dt = DataRequest.Query(sql, new object[] { checkedRows[0] }, DataColumnUtils.IsSelectedDefaultFalse);
                    var count = dt.Rows.Count;
                    // Isbool tells the dialog whether it is working on one bill (false) or several
                    // (true).
                    if (checkedRows.Count > 1)
                    {
                        (window.DataContext as ChangePeriodWindowViewModel).Isbool = true;
                    }

                    if (checkedRows.Count == 1)
                    {
                        (window.DataContext as ChangePeriodWindowViewModel).Isbool = false;
                    }

                    if (window.ShowDialog() == true)
                    {
                        // Passes the same id string the dialog received to Converter before
                        // reloading the row.
                        UpdateRow(Converter.Convert<int?>(account));
                    }

                }
                catch
                {
                    // Any exception in this branch is reduced to a generic retry message.
                    MessageBox.Show(Language.Get("Lang.Retry"));
                    return;
                }

            }
            //下载
            if (aOperType.Equals("Download"))
            {
                // The download mode comes from BillTemplate. Bill download sends type 1, zip sends
                // type 0 through ExportZipDownload, and merge checks the selection before sending
                // type 2.
                if (BillTemplate == Language.Get("Lang.BillDownload"))
                {

                    DetailTemplate(1);

                }

                if (BillTemplate == Language.Get("Lang.MergeDownload"))
                {
                    ExportMergeDownload();

                }

                if (BillTemplate == Language.Get("Lang.ZipDownload"))
                {
                    ExportZipDownload();

                }

            }

        }

        /// <summary>
        /// 修改付款状态
        /// </summary>
        public void UpdatePaymentStatus()
        {
            try
            {
                var str = "";
                // Ends in ToList, so selected is never null and the else branch below is not
                // reached. An empty selection ends with the success toast.
                var selected = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (selected != null)
                {
                    foreach (var data in selected)
                    {
                        if (Converter.Convert<int?>(data["STATUS"].ToString()) == 1)
                        {
                            str += Language.Get("Lang.UpdateFailed") + ":" + Language.Get("Lang.BillNumber") + "[" + data["BILL_NUM"].ToString() + "]:" + Language.Get("Lang.BillUnpublish") + "\r\n";
                            continue;
                        }

                        var paymentAmount = Converter.Convert<decimal?>(data["BILL_AMOUNT"].ToString());
                        // Only bills whose amount is exactly zero can change here. A null amount
                        // also counts as different from 0 under nullable comparison, so such a
                        // bill is rejected too.
                        if (paymentAmount != 0)
                        {
                            str += Language.Get("Lang.UpdateFailed") + ":" + Language.Get("Lang.BillNumber") + "[" + data["BILL_NUM"].ToString() + "]:" +
                          Language.Get("Lang.UpdatePayStatusFail") + "\r\n";
                            continue;
                        }

                        // Toggles the payment status. A current status of 0 sends 1, and any other
                        // value, for example 1 or 3, sends 0.
                        int status = 0;
                        if (Converter.Convert<int?>(data["PAYMENT_STATUS"].ToString()) == 0)
                        {
                            status = 1;
                        }

                        var model = new
                        {
                            id = Converter.Convert<int?>(data["ID"].ToString()),
                            billDate = Converter.Convert<DateTime?>(data["BILL_DATE"].ToString()),
                            memo = Converter.Convert<string>(data["MEMO"].ToString()),
                            paymentStatus = status
                        };
                        var param = JsonConvert.SerializeObject(model);
                        // Posts one update per bill, carrying its date and memo unchanged along
                        // with the new payment status.
                        var result = DataRequest.Post<Object>($"/fm/clientBill/update", param, 300000);
                        if (result.Status == "success")
                        {
                            // Successful updates are reloaded row by row. Failures are only
                            // collected into str.
                            UpdateRow(model.id);
                        }
                        else
                        {
                            str += Language.Get("Lang.UpdateFailed") + ":" + Language.Get("Lang.BillNumber") + "[" + data["BILL_NUM"].ToString() + "]:" +
                           result.Message + "\r\n";
                        }

                    }


                    if (!string.IsNullOrEmpty(str))
                    {
                        var tw = new TextWindow { Text = str };
                        tw.ShowDialog();
                    }
                    else
                    {
                        Toast.Show(Language.Get("Lang.UpdateSuccess"));

                    }

                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 账单分组导出
        /// </summary>
        public void ExportZipDownload()
        {
            // Type 0 makes DetailTemplate request the grouped file and suggest a .zip file name.
            this.DetailTemplate(0);

        }

        /// <summary>
        /// 订单合并导出
        /// </summary>
        public void ExportMergeDownload()
        {
            try
            {
                var selected = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                // If DataList is null, selected is null and this line throws. The catch below
                // shows that exception's message.
                if (selected.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                //获取选中账单
                var OnlyClent = (from x in selected.AsEnumerable()
                                 group x by x["CLIENT_ID"] into g
                                 select g.First()).ToList();
                if (OnlyClent.Count > 1)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheOne"));
                    return;
                }

                var list = new List<string>();
                foreach (var data in selected)
                {
                    // Every selected row has passed the single-client check, so this test keeps
                    // all of them.
                    if (data["CLIENT_ID"].ToString() == OnlyClent[0]["CLIENT_ID"].ToString())
                    {
                        list.Add(data["BILL_NUM"].ToString());
                    }
                }

                //账单编号
                var joinStr = string.Join("','", list.Select(i => i.Replace("'", "''")));

                //SQL where条件
                var whereSql = string.Format("t.bill_num in ('{0}')", joinStr);

                //是否有账单明细可导出
                var sql = $@"select t.bill_num,
       i.waybill_num,
       i.transfer_num,
       i.weight,
       i.amount,
       i.des,
       o.create_date,
       e.name express_name,
       o.memo
  from T_CLIENT_BILL t
   left join
   t_client_bill_item i 
   on t.id = i.bill_id 
   left join t_sendout_order o
   on i.waybill_num = o.waybill_num
      left join t_express_model e
      on o.model_code = e.code
 where 1=1
 and {whereSql}
 order by o.create_date desc";
                // The left join keeps each matching bill even when it has no items, so this
                // returns rows whenever a selected bill exists in T_CLIENT_BILL.
                var dr = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultTrue);
                if (dr.Rows.Count > 0)
                {
                    // The merge download itself sends the selected bill ids with type 2, not the
                    // bill numbers built above.
                    this.DetailTemplate(2);
                }
                else
                {
                    string currNumsql = $@" select c.waybill_num
                                                              from t_client_bill t left join  t_client_bill_item c
                                                             on t.id = c.bill_id where 1=1
                                                               and {whereSql}";
                    string whereNumsql = $@"select o.waybill_num
                                                              from t_sendout_order o
                                                             where o.waybill_num in
                                                                   (select c.waybill_num
                                                                      from t_client_bill t left join t_client_bill_item c
                                                                     on t.id = c.bill_id where 1=1
                                                                       and {whereSql})";
                    DataTable currNumDt = DataRequest.Query(currNumsql);
                    DataTable whereNumDt = DataRequest.Query(whereNumsql);
                    // Lists the item waybill numbers that have no sendout order. DataRowComparer
                    // compares rows by value, so the two single-column tables can be subtracted
                    // row by row.
                    var resultDt = currNumDt.AsEnumerable().Except(whereNumDt.AsEnumerable(), DataRowComparer.Default).ToList();
                    if (resultDt.Count > 0)
                    {
                        string result = "";
                        foreach (var data in resultDt)
                        {
                            result += data[0].ToString() + ":" + Language.Get("Lang.Validate.OrderNotFound") + "\r\n";
                        }

                        if (!string.IsNullOrEmpty(result))
                        {
                            var tw = new TextWindow { Text = result };
                            tw.ShowDialog();
                        }

                    }

                }
            }
            catch (Exception msg)
            {

                MessageBox.Show(msg.Message);
            }
        }


        /// <summary>
        /// 下载账单(billType=1)导出基本信息，下载模板(billType=2)包含送货明细，汇总(billType=0)则代表多种账单，需根据费用类型转换
        /// </summary>
        /// <param name="billType"></param>
        public void DetailTemplate(int billType)
        {
            // Takes every checked bill id as a string. The server returns the whole file in one
            // response.
            var selected = DataList?.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
            if (selected == null || selected.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }

            var param = JsonConvert.SerializeObject(new
            {
                ids = selected,
                type = billType
            });
            var result = DataRequest.Post<object>("/fm/clientBill/downloadExecl", param, 300000);
            if (result.Status == "success")
            {
                // The filter lists Excel types, while type 0 suggests a .zip name.
                var save = new System.Windows.Forms.SaveFileDialog();
                //文件筛选器
                save.Filter = "Excel文件|*.xls;*.xlsx";
                //如果需要，设置文件类型
                save.RestoreDirectory = true;
                if (billType == 0)
                {
                    // The suggested name is the localized BillingDetails text followed by today's
                    // date as eight digits, yyyyMMdd.
                    save.FileName = Language.Get("Lang.BillingDetails") + DateTime.Now.ToString("yyyyMMdd") + ".zip";
                }
                else
                {
                    save.FileName = Language.Get("Lang.BillingDetails") + DateTime.Now.ToString("yyyyMMdd") + ".xlsx";
                }

                if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The response data is a Base64 string holding the complete file bytes.
                    var content = Convert.FromBase64String((string)result.Data);
                    // An existing file is deleted first and then written again from the downloaded
                    // bytes.
                    if (File.Exists(save.FileName))
                    {
                        File.Delete(save.FileName);
                    }
                    File.WriteAllBytes(save.FileName, content);
                    if (MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Alert"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // Opens the saved file with the application the shell associates with its
                        // extension.
                        Process.Start(save.FileName);
                    }
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.DownloadFailed") + result.Message);
            }
        }

        /// <summary>
        /// 保留所选中行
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
                var selected = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                // Clone copies the columns without the rows, so the kept table has the same layout
                // and ItemArray can be copied into it.
                DataTable kept = new DataTable();
                kept = DataList.Clone();
                TotalMoney = 0;
                TatalWeight = 0;
                foreach (var data in selected)
                {
                    kept.Rows.Add(data.ItemArray);
                    TotalMoney = TotalMoney + Converter.Convert<double?>(data["BILL_AMOUNT"].ToString());
                    TatalWeight = TatalWeight + Converter.Convert<double?>(data["BILL_WEIGHT"].ToString());
                }

                // Assigning the kept table runs the DataList setter, which recomputes the totals
                // from scratch and replaces the sums added in the loop above.
                DataList = kept;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }



        }

        /// <summary>
        /// 删除所选中行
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
                // The rows are gathered into a list first, so removing them from DataList does not
                // change the sequence being looped over.
                var selected = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                foreach (var data in selected)
                {
                    TotalMoney = TotalMoney - Converter.Convert<double?>(data["BILL_AMOUNT"].ToString());
                    TatalWeight = TatalWeight - Converter.Convert<double?>(data["BILL_WEIGHT"].ToString());
                    DataList.Rows.Remove(data);
                }
                // Reassigning the same table runs the setter so that the totals are recomputed and
                // the grid is notified.
                DataList = DataList;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }



        }

        /// <summary>
        /// 保存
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

                // Copies the checked rows into a new table with the same columns, detached from
                // later edits to DataList.
                var selected = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                DataTable save = new DataTable();
                save = DataList.Clone();
                foreach (var data in selected)
                {
                    save.Rows.Add(data.ItemArray);
                }
                // Assigning a non-empty snapshot also makes the saved panel visible.
                SaveData = save;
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
                // Restores the saved rows as the main table through the DataList setter, which
                // recomputes the totals, and then hides the panel.
                DataList = SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 应收账款明细
        /// </summary>
        public void Receivable()
        {
            // Works on the grid's current row, not the checkboxes. The dialog is given the bill
            // id, client id, fee type, amount and payment status.
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }
            var window = new ReceivableWindow();
            (window.DataContext as ReceivableViewModel).BillId = Converter.Convert<int>(Row["ID"].ToString());
            (window.DataContext as ReceivableViewModel).ClientId = Converter.Convert<int>(Row["CLIENT_ID"].ToString());
            (window.DataContext as ReceivableViewModel).BillType = Row["BILL_TYPE"].ToString();
            (window.DataContext as ReceivableViewModel).AmountReceivable = Converter.Convert<decimal?>(Row["BILL_AMOUNT"].ToString());
            (window.DataContext as ReceivableViewModel).BillStatus = Converter.Convert<string>(Row["PAYMENT_STATUS"].ToString());
            window.ShowDialog();
        }

        /// <summary>
        /// 带备注更新
        /// </summary>
        public void UpdateMemo()
        {
            try
            {
                if (DataList == null)
                {
                    return;
                }
                // The memo dialog is given the first checked bill's id and memo. Any other checked
                // bills are ignored.
                var selected = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (selected?.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                var window = new UpdateMemoWindow();
                var billId = "";
                billId = selected[0].ToString();
                (window.DataContext as UpdateMemoViewModel).BillId = billId;
                (window.DataContext as UpdateMemoViewModel).Memo = Converter.Convert<string>(DataList.AsEnumerable().First(i => bool.Parse(i["IsSelected"].ToString()))["MEMO"]);
                if (window.ShowDialog() == true)
                {
                    UpdateRow(Converter.Convert<int?>(billId));
                }
            }
            catch (Exception)
            {

                // Exceptions are rethrown unchanged to the caller.
                throw;
            }
        }

        /// <summary>
        /// 切换日期类型
        /// </summary>
        private void Num()
        {
            // Cycles receipt date, then generation date, then business date, and back to receipt
            // date. Any other text is left unchanged.
            if (NumberType == Language.Get("Lang.ReceiptDate"))
            {
                NumberType = Language.Get("Lang.DateOfGeneration");
            }
            else if (NumberType == Language.Get("Lang.DateOfGeneration"))
            {
                NumberType = Language.Get("Lang.BusinessDate");
            }
            else if (NumberType == Language.Get("Lang.BusinessDate"))
            {
                NumberType = Language.Get("Lang.ReceiptDate");
            }
        }

        //刷新当前行
        private void UpdateRow(int? id)
        {
            // A null id, as Converter may return for an unreadable value, reloads nothing.
            if (!id.HasValue)
            {
                return;
            }
            // The id is formatted straight into the SQL instead of being bound. The window bounds
            // 10 and 0 are passed to ConvertSql.
            var query = string.Format(" and bi.id = {0}", id);
            var sql = Include.SqlUtils.ConvertSql(string.Format(this.BaseSql, query), 10, 0);
            var clone = this.DataList.Clone();

            clone = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultTrue);

            // Takes the first row of the result. ItemArray copies values by position, so this
            // query must return the same columns in the same order as the one that filled
            // DataList.
            var dRow = clone?.Rows[0];
            var rows = this.DataList.Select(String.Format("[ID] = {0}", id)).ToList();
            // Overwrites every local row with that ID in place. This does not run the DataList
            // setter, so the footer totals are not recomputed.
            rows.ForEach(r => { r.ItemArray = dRow.ItemArray; });
        }

        private void UnLoaded()
        {
        }

        private void Refresh()
        {
            // Refresh is the same as a fresh query of type "1" using the current filters.
            Query("1");
        }

        public void Search(string str)
        {
        }

        /// <summary>
        /// 双击行
        /// </summary>
        private void RowDoubleClick()
        {
            // A double-click runs the Detail branch, which reads the current Row but still
            // requires exactly one checked row.
            this.Menu("Detail");
        }

        /// <summary>
        /// 初始化菜单权限
        /// </summary>
        private void MenuInit()
        {
            // Each permission sets one button to Visible. All buttons start Collapsed, and nothing
            // here collapses them again.
            if (UserPermition.HasPermition("BillPay"))
            {
                Permition.ChargeVisible = Visibility.Visible;
            }
            if (UserPermition.HasPermition("BillDelete"))
            {
                Permition.DelVisibility = Visibility.Visible;
            }
            if (UserPermition.HasPermition("BillDetail"))
            {
                Permition.DetailVisibility = Visibility.Visible;
            }
            if (UserPermition.HasPermition("BillRelease"))
            {
                Permition.ReleaseVisible = Visibility.Visible;
            }
            if (UserPermition.HasPermition("Collection"))
            {
                Permition.CollectionVisible = Visibility.Visible;
            }
            if (UserPermition.HasPermition("Deadline"))
            {
                Permition.DeadlineVisible = Visibility.Visible;
            }
            if (UserPermition.HasPermition("Download"))
            {
                Permition.DownloadVisible = Visibility.Visible;
            }
        }

        private string _querySql;
        /// <summary>
        /// Holds the last statement Query built, paging included. The background worker reads it
        /// from this property.
        /// </summary>
        public string QuerySql
        {
            get { return _querySql; }
            set { _querySql = value; RaisePropertyChanged(() => QuerySql); }
        }


        /// <summary>
        /// Visibility flags for the menu buttons, all Collapsed until MenuInit grants them.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            /// 充值的可见性
            private System.Windows.Visibility _chargeVisible = System.Windows.Visibility.Collapsed;
            public System.Windows.Visibility ChargeVisible
            {
                get { return _chargeVisible; }
                set { _chargeVisible = value; RaisePropertyChanged(() => ChargeVisible); }
            }

            /// 删除的可见性
            private System.Windows.Visibility _delVisibility = System.Windows.Visibility.Collapsed;
            public System.Windows.Visibility DelVisibility
            {
                get { return _delVisibility; }
                set { _delVisibility = value; RaisePropertyChanged(() => DelVisibility); }
            }

            /// 查看明细的可见性
            private System.Windows.Visibility _detailVisibility = System.Windows.Visibility.Collapsed;
            public System.Windows.Visibility DetailVisibility
            {
                get { return _detailVisibility; }
                set { _detailVisibility = value; RaisePropertyChanged(() => DetailVisibility); }
            }

            /// <summary>
            /// Set to Visible by MenuInit when the user holds the BillRelease permission.
            /// </summary>
            private System.Windows.Visibility _ReleaseVisible = System.Windows.Visibility.Collapsed;
            public System.Windows.Visibility ReleaseVisible
            {
                get { return _ReleaseVisible; }
                set { _ReleaseVisible = value; RaisePropertyChanged(() => ReleaseVisible); }
            }

            /// 催收的可见性
            private System.Windows.Visibility _CollectionVisible = System.Windows.Visibility.Collapsed;
            public System.Windows.Visibility CollectionVisible
            {
                get { return _CollectionVisible; }
                set { _CollectionVisible = value; RaisePropertyChanged(() => CollectionVisible); }
            }

            /// 延期的可见性
            private System.Windows.Visibility _DeadlineVisible = System.Windows.Visibility.Collapsed;
            public System.Windows.Visibility DeadlineVisible
            {
                get { return _DeadlineVisible; }
                set { _DeadlineVisible = value; RaisePropertyChanged(() => DeadlineVisible); }
            }

            /// 下載的可见性
            private System.Windows.Visibility _DownloadVisible = System.Windows.Visibility.Collapsed;
            public System.Windows.Visibility DownloadVisible
            {
                get { return _DownloadVisible; }
                set { _DownloadVisible = value; RaisePropertyChanged(() => DownloadVisible); }
            }
        }
    }
}
