/*
 * Backs a paged, filterable list of outbound orders and lets the user act on the rows they tick.
 * Query turns the filter properties into a WHERE fragment plus a positional parameter list,
 * formats them into BaseSql, and loads one page on a BackgroundWorker. GetPageSql first runs
 * GetTotalPage to set TotalPage and TotalCount, then wraps QuerySql in a rownum window. The pager
 * commands move CurrentPage and call Query again, which rebuilds the SQL from the current filter
 * values. Menu acts on rows whose IsSelected column is true: it posts their waybill numbers for
 * forwarding, or opens the edit, repricing or batch-update windows.
 */
using Common;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using NPOI.HSSF.Record;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.ViewModels.FinanceManage;
using WELRINO.Base.Views.WarehouseManage;
using WELRINO.Base.Views.WIN;
using WELRINO.Base.Utils;
using Newtonsoft.Json;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    internal class OutBoundRecordAnalysisPageViewModel : NotificationObject
    {
        /// <summary>
        /// Select template with three format slots: {0} takes the forward-status filter, {1} the
        /// other filters and {2} BaseSqlOrder. It is set once in the constructor.
        /// </summary>
        private string BaseSql;

        private string BaseSqlOrder;

        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand ClientCommand { get; set; }
        
        public DelegateCommand UnLoadedCommand { get; set; }

      

        public DelegateCommand RefreshCommand { get; set; }

        public DelegateCommand QueryCommand { get; set; }

        public DelegateCommand RowDoubleClickCommand { get; set; }
       
        #region 分页
        public DelegateCommand FirstPageCommand { get; set; }

        public DelegateCommand LastPageCommand { get; set; }

        public DelegateCommand PreviousPageCommand { get; set; }

        public DelegateCommand NextPageCommand { get; set; }

        /// <summary>
        /// One-based page index that GetPageSql turns into a rownum window.
        /// </summary>
        private int _currentPage = 1;


        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                _currentPage = value;
                RaisePropertyChanged("CurrentPage");

            }
        }


        private int _totalPage;


        /// <summary>
        ///总页数
        /// </summary>
        public int TotalPage
        {
            get
            {
                return _totalPage;
            }
            set
            {
                _totalPage = value;
                RaisePropertyChanged("TotalPage");

            }
        }

        private int _totalCount;

        /// <summary>
        /// 总数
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

        /// <summary>
        /// Rows per page. The initial 1000 is assigned directly and does not pass through the
        /// setter's cap.
        /// </summary>
        private int _pageNum = 1000;
        /// <summary>
        /// 每页数量
        /// </summary>
        public int PageNum
        {
            get
            {
                return _pageNum;
            }
            set
            {
                // The upper limit is read from the language resource Lang.CountPerPage and must
                // parse as an int, or Convert throws. A larger value is clamped to that limit and
                // a toast is shown.
                int pageNum = Convert.ToInt32(Language.Get("Lang.CountPerPage"));
                if (value > pageNum)
                {
                    _pageNum = pageNum;
                    Toast.Show(Language.Get("Lang.MaxPerPageNum", "Lang.CountPerPage"));
                }
                else
                {
                    _pageNum = value;
                }
                // Changing the page size invalidates the current position, so paging restarts at
                // page 1. No query is run here.
                CurrentPage = 1;
                RaisePropertyChanged("PageNum");
            }
        }


        /// <summary>
        /// Unpaged, filtered and ordered SQL from the last Query. GetTotalPage and GetPageSql wrap
        /// it, and its ? placeholders line up with the parameters list.
        /// </summary>
        private string _querySql;


        /// <summary>
        /// 当前查询语句
        /// </summary>
        public string QuerySql
        {
            get
            {
                return _querySql;
            }
            set
            {
                _querySql = value;
                RaisePropertyChanged("QuerySql");
            }
        }

        /// <summary>
        /// 执行下一页
        /// </summary>
        private void Next()
        {
            // If a failed count left TotalPage at 0, the test 1 < 0 is false and only the
            // last-page toast shows.
            if (CurrentPage < TotalPage)
            {
                CurrentPage += 1;
                Query();
            }
            else
            {
                Toast.Show(Language.Get("Lang.AlreadyTheLastPage"));
            }

        }

        /// <summary>
        /// 执行上一页
        /// </summary>
        private void Previous()
        {
            // Page 1 is the floor, so Previous never sets CurrentPage below 1.
            if (CurrentPage > 1)
            {
                CurrentPage -= 1;
                Query();
            }
            else
            {
                Toast.Show(Language.Get("Lang.AlreadyTheFirstPage"));
            }
        }

        /// <summary>
        /// 执行最后一页
        /// </summary>
        private void Last()
        {
            // Jumps straight to TotalPage and re-queries. On the last page, or when TotalPage is
            // 0, it only shows a toast.
            if (CurrentPage < TotalPage)
            {
                CurrentPage = TotalPage;
                Query();
            }
            else
            {
                Toast.Show(Language.Get("Lang.AlreadyTheLastPage"));

            }

        }
        /// <summary>
        /// 执行第一页
        /// </summary>
        private void First()
        {
            // Compares with 1 instead of checking TotalPage, so it re-queries from any other page.
            if (CurrentPage != 1)
            {
                CurrentPage = 1;
                Query();
            }
            else
            {
                Toast.Show(Language.Get("Lang.AlreadyTheFirstPage"));
            }
        }

        /// <summary>
        /// 组装页码SQL
        /// </summary>
        /// <returns></returns>
        private string GetPageSql()
        {
            // Runs the count first so that TotalPage and TotalCount describe the same QuerySql as
            // the page being fetched. Query calls this on its worker thread.
            List<int> totalPage = GetTotalPage();
            TotalPage = totalPage[0];
            TotalCount = totalPage[1];
            // Oracle rownum paging: the inner query caps rows at PageNum*CurrentPage, and the
            // outer one keeps rn above PageNum*(CurrentPage-1). Example: PageNum 1000 and
            // CurrentPage 3 give rownum <= 3000 and rn > 2000, which is rows 2001 to 3000. No new
            // placeholders are added, so the same parameters array still fits.
            return "SELECT * FROM ( select rownum rn, mt.* from (" + QuerySql +
                       ") mt where rownum <= " +
                       (Convert.ToInt32(PageNum) * Convert.ToInt32(CurrentPage)).ToString() +
                       " ) where rn > " + (Convert.ToInt32(PageNum) * (Convert.ToInt32(CurrentPage) - 1)).ToString();
        }

        /// <summary>
        /// 得到总数据量和总页数
        /// </summary>
        /// <returns></returns>
        private List<int> GetTotalPage()
        {
            // Counts the rows of the full filtered query. It reuses the parameters list, so it
            // must run after Query has rebuilt that list.
            string countSql = "select count(1) CNT from (" + QuerySql + ")";
            DataTable table = null;
            try
            {
                table = DataRequest.Query(countSql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse);
                // Element 0 is the page count, rounded up: 2500 rows at 1000 per page is 2.5, so
                // 3. Element 1 is the raw row count.
                return new List<int>
                {
                    Convert.ToInt32(Math.Ceiling(Convert.ToDouble(table.Rows[0]["CNT"])/ Convert.ToDouble(PageNum))),

               Convert.ToInt32(table.Rows[0]["CNT"])
           };
            }
            catch (Exception)
            {

                // Any failure, including a null parameters list or a failed query, reports zero
                // pages and zero rows instead of throwing.
                return new List<int> { 0, 0 };
            }

        }
        /// <summary>
        /// Wires the four pager commands. The constructor calls this.
        /// </summary>
        private void PagerCtor()
        {
            FirstPageCommand = new DelegateCommand(First);

            LastPageCommand = new DelegateCommand(Last);

            PreviousPageCommand = new DelegateCommand(Previous);

            NextPageCommand = new DelegateCommand(Next);
        }
        #endregion


        /// <summary>
        /// Set true while a page load or a forwarding post is running, and back to false when it
        /// ends.
        /// </summary>
        private bool? _isLoading = false;


        private MenuPermition _permition = new MenuPermition();

        /// <summary>
        /// Visibility flags for the row menu items, each raising a change notification. MenuInit
        /// sets them from the user's permissions.
        /// </summary>
        public class MenuPermition : NotificationObject
        {
            // 取消
            private Visibility _cancelVisible = Visibility.Collapsed;
            // 重新核价
            private Visibility _reCalVisible = Visibility.Collapsed;
            //发送到分拨中心
            private Visibility _forwardToVisible = Visibility.Collapsed;
            //修改
            private Visibility _modVisibleVisibility;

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

            public Visibility ModVisible
            {
                get
                {
                    return _modVisibleVisibility;
                }
                set
                {
                    _modVisibleVisibility = value;
                    RaisePropertyChanged("ModVisible");
                }
            }


        }

        #region
        /// <summary>
        /// Filter inputs read by Query. A null or empty value drops its condition from the WHERE.
        /// </summary>
        private string _ClientName;
        private string _SKU;
        private string _WaybillNumber;
        private string _Depot;
        private string _Channel;
        private int? _status;
        private DateTime? _startTime;
        private DateTime? _endTime;
        /// <summary>
        /// Forwarding filter. The value 1 keeps orders whose latest forward record has status
        /// SUCCESS. Any other non-null value keeps the rest, including orders with no forward
        /// record.
        /// </summary>
        private int? _isDelivered;

        public int? IsDelivered
        {
            get
            {
                return _isDelivered;
            }
            set
            {
                _isDelivered = value;
                RaisePropertyChanged(nameof(IsDelivered));
            }
        }

        /// <summary>
        /// Grid source, replaced after each page load. Menu reads its IsSelected, ID and
        /// WAYBILL_NUM columns.
        /// </summary>
        private DataTable _dataList;

        public DataTable DataList
        {
            get
            {
                return _dataList;
            }
            set
            {
                _dataList = value;
                RaisePropertyChanged(nameof(DataList));
            }
        }

        /// <summary>
        /// Bound row and index. The menu actions use the IsSelected column, not these.
        /// </summary>
        private DataRowView _row;

        public DataRowView Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                RaisePropertyChanged(nameof(Row));
            }
        }

        private int? _selectedIndex;

        public int? SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged(nameof(SelectedIndex));
            }
        }

        public bool? IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        public MenuPermition Permition
        {
            get
            {
                return _permition;
            }
            set
            {
                _permition = value;
                RaisePropertyChanged(nameof(Permition));
            }
        }

        public string ClientName
        {
            get
            {
                return _ClientName;
            }
            set
            {
                _ClientName = value;
                RaisePropertyChanged(nameof(ClientName));
            }
        }
        public string SKU
        {
            get
            {
                return _SKU;
            }
            set
            {
                _SKU = value;
                RaisePropertyChanged(nameof(SKU));
            }
        }


        public string WaybillNumber
        {
            get
            {
                return _WaybillNumber;
            }
            set
            {
                _WaybillNumber = value;
                RaisePropertyChanged(nameof(WaybillNumber));
            }
        }
        public string Depot
        {
            get
            {
                return _Depot;
            }
            set
            {
                _Depot = value;
                RaisePropertyChanged(nameof(Depot));
            }
        }

        public string Channel
        {
            get
            {
                return _Channel;
            }
            set
            {
                _Channel = value;
                RaisePropertyChanged(nameof(Channel));
            }
        }

        public int? Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                RaisePropertyChanged(nameof(Status));
            }
        }
        public DateTime? StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
                RaisePropertyChanged(nameof(StartTime));
            }
        }

        public DateTime? EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
                RaisePropertyChanged(nameof(EndTime));
            }
        }
        #endregion

        public Action<string> SearchAction { get; set; }
        public DelegateCommand<string> MenuCommand { get; set; }

        /// <summary>
        /// Positional values for the ? placeholders. Each Query rebuilds the list and BuildInClause
        /// appends to it. Their order must match the order in which the placeholders appear in the
        /// final SQL.
        /// </summary>
        private List<object> parameters;

        public OutBoundRecordAnalysisPageViewModel()
        {
            LoadedCommand = new DelegateCommand(Loaded);
            ClientCommand = new DelegateCommand(Client);
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            RefreshCommand = new DelegateCommand(Refresh);
            // A new search starts from page 1, while Refresh keeps the current page.
            QueryCommand = new DelegateCommand(() => { CurrentPage = 1; Query(); });
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
            SearchAction = new Action<string>(Search);
            MenuCommand = new DelegateCommand<string>(Menu);
            PagerCtor();
            MenuInit();

            // Besides the order columns, all_weight sums weight times quantity over the order's
            // items. SKUINFO joins "SKU=QUANTITY," pairs, ordered by SKU, into a CLOB: items A qty
            // 2 and B qty 1 give "A=2,B=1,". The forward join keeps only the highest-id
            // T_ORDER_FORWARD row per client number and matches it to the order's waybill number.
            BaseSql = @"
                        SELECT t.ID,
       t.WAYBILL_NUM,
       t.CLIENT_ID,
       t.DEPOT_CODE,
       t.SKU,
       t.QUANTITY,
       t.AMOUNT,
       t.SHIP_FEE,
       t.INSURANCE,
       t.OTHER_FEE,
       t.REFER_NO,
       t.MEMO,
       t.OPER_MEMO,
       t.CREATE_USER,
       t.CREATE_DATE,
       t.OUT_DATE,
       t.SIGN_DATE,
       t.MODIFY_USER,
       t.MODIFY_DATE,
       t.STATUS,
       t.memo1,
       t.memo2,
       t.memo3,
       t.memo4,
       t.memo5,
       --t.STATUS_SHIP,
       --t.STATUS_FAIL,
       t.RECEIVER_NAME,
       t.RECEIVER_ADDR,
       t.RECEIVER_CITY,
       t.RECEIVER_POSTCODE,
       t.RECEIVER_PROVINCE,
       t.RECEIVER_COUNTRY,
       t.RECEIVER_PHONE,
       t.RECEIVER_SMS,
       t.RECEIVER_IDNUMBER,
       t.RECEIVER_TAXNUMBER,
       t.INSURANED,
       t.MODEL_CODE,
       t.SOURCE,
       --t.ORDER_ID,
       t.TRANSFER_NUM,
       t.STATUS_PAYMENT,
       cli.name             CLI_NAME,
       cli.id               CLI_ID,
       m.ID                 M_ID,
       m.CODE,
       m.NAME,
       m.DEPOT_CODE         M_DEPOT_CODE,
       m.SERVICE_TYPE_ID,
       m.TRACKING_NETWORK,
       m.PRICE_LIST_ID,
       m.PUBLISHED,
       m.POSITION,
       m.STATUS      M_STATUS,
       m.MEMO        M_MEMO,
       m.CREATE_USER M_CREATE_USER,
       m.CREATE_DATE M_CREATE_DATE,
       m.MODIFY_USER M_MODIFY_USER,
       m.MODIFY_DATE M_MODIFY_DATE,
       --m.PRICE_RULE,
       f.status forwardstatus,
       f.memo forwardmemo,
       (select sum(s.weight * s.quantity)
          from t_sendout_item s where  s.sendout_order_id = t.id)all_weight,
       (SELECT xmlagg(xmlparse(content SKU || '=' || QUANTITY || ',' wellformed) order by SKU)
                     .getclobval() SKUQ
                FROM t_sendout_item where sendout_order_id = t.id ) SKUINFO
  from T_SENDOUT_ORDER t
  LEFT JOIN t_client cli
    on cli.id = t.client_id
  left join T_EXPRESS_MODEL m
    on t.model_code = m.code
  left join (SELECT *
  FROM (select t.*,
               row_number() over(partition by T.client_number order by T.id desc) rn
          from T_ORDER_FORWARD t
         where 1 = 1)
 where rn = '1') f 
  on f.CLIENT_NUMBER = t.WAYBILL_NUM 
 WHERE 1 = 1  {0}  {1} {2} ";


            BaseSqlOrder = @" ORDER BY T.ID DESC";
        }

        /// <summary>
        /// Opens the client picker modally. Only an explicit true result copies its ClientName into
        /// the filter, and no query is run.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow clientSelectWindow = new ClientSelectWindow();
            bool? windowResult = clientSelectWindow.ShowDialog();
            if (windowResult == true)
            {
                ClientName = clientSelectWindow.ClientName;
            }
        }

        /// <summary>
        /// 窗口载入执行
        /// </summary>
        private void Loaded()
        {
        }


        /// <summary>
        /// 执行查询
        /// </summary>
        private void Query()
        {
            try
            {
                string where = "";

                string noDateWhere = "";

                // A fresh list for each query. Every later condition that adds a ? must add its
                // value here in the same order.
                parameters = new List<object>();

                // Contains match on client name: the value is bound as a parameter and wrapped in
                // % by SQL concatenation.
                if (!string.IsNullOrEmpty(ClientName))
                {
                    where += " and cli.name like '%'||?||'%'";
                    parameters.Add(ClientName);
                }

                // This goes into noDateWhere, slot {0}, which comes before the slot {1}
                // conditions. It adds no parameters, so the placeholder order is unaffected.
                if (IsDelivered != null)
                {
                    if (IsDelivered.Equals(1))
                    {
                        noDateWhere += " and nvl(f.STATUS,'') = 'SUCCESS'";
                    }
                    else
                    {
                        // nvl maps a missing forward status to a space. That way orders with no
                        // forwarding still pass the <> test instead of dropping out as null.
                        noDateWhere += " and nvl(f.STATUS,' ') <> 'SUCCESS'";
                    }

                }


                // Dates are written as TO_DATE literals in invariant yyyy-MM-dd form, not as
                // parameters, so they add nothing to the list. Both bounds compare
                // trunc(create_date), so whole days are inclusive: the same start and end day
                // returns that day's orders.
                if (StartTime != null)
                {
                    var startTime = StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

                    var sTrim = $@"{"TO_DATE('"}{startTime}{"','yyyy-MM-dd')"}";

                    where += string.Format(@" AND trunc(t.create_date)>={0}", sTrim);
                }
                if (EndTime != null)
                {
                    var endTime = EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

                    var eTrim = $@"{"TO_DATE('"}{endTime}{"','yyyy-MM-dd')"}";

                    where += string.Format(@" AND trunc(t.create_date)<={0}", eTrim);
                }


                List<string> sNum = new List<string>();

                // One SKU per line, split on CRLF or a lone CR, with blank lines dropped after
                // trimming. An order matches if any of its item rows has one of the listed SKUs.
                if (!String.IsNullOrWhiteSpace(SKU))
                {
                    foreach (var han in Regex.Split(SKU, @"\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!han.ToString().Trim().Equals(""))
                        {
                            string newXm = han.ToString().Trim();
                            sNum.Add(newXm);
                        }

                    }
                    where += string.Format(@" and exists(select null from t_sendout_item i where i.sendout_order_id = t.id and ({0}) ) ", BuildInClause(sNum, " i.sku "));

                }


                List<string> lists = new List<string>();

                // Waybill numbers are split the same way and matched against the order's own
                // WAYBILL_NUM.
                if (!String.IsNullOrWhiteSpace(this.WaybillNumber))
                {
                    foreach (var handle in Regex.Split(this.WaybillNumber, @"\r\n|\r", RegexOptions.IgnoreCase))
                    {
                        if (!handle.ToString().Trim().Equals(""))
                        {
                            string newXm = handle.ToString().Trim();
                            lists.Add(newXm);
                        }

                    }
                    where += string.Format(@"and ({0})", BuildInClause(lists, " t.WAYBILL_NUM "));
                }

                // Depot and Channel compare columns of the joined express model, not of the order
                // itself. Status compares the order's STATUS exactly.
                if (!string.IsNullOrEmpty(Depot))
                {
                    where += " and m.DEPOT_CODE = ? ";
                    parameters.Add(Depot);
                }
                if (!string.IsNullOrEmpty(Channel))
                {
                    where += " and m.code= ? ";
                    parameters.Add(Channel);
                }
               
                if (Status!=null)
                {
                    where += " and t.STATUS= ? ";
                    parameters.Add(Status);
                }

                // BaseSqlOrder fills slot {2}, so the ORDER BY comes last and the pages follow
                // descending ID.
                QuerySql = string.Format(BaseSql, noDateWhere, where, BaseSqlOrder);

                if (!string.IsNullOrEmpty(QuerySql))
                {
                    // Old rows are cleared at once, so the grid is empty while the worker runs.
                    DataList?.Clear();
                    IsLoading = true;
                    BackgroundWorker bw = new BackgroundWorker();

                    // define the event handler for the DoWork event
                    bw.DoWork += new DoWorkEventHandler(
                    delegate (object sender, DoWorkEventArgs e)
                    {
                        try
                        {
                            // Runs the count and the page query off the UI thread. On failure the
                            // message is shown and e.Result stays null.
                            DataTable dt = DataRequest.Query(GetPageSql(), parameters.ToArray(),
                                    DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dt;
                        }
                        catch (Exception ex)
                        {

                            MessageBox.Show(ex.Message);

                        }
                    });

                    // define what you want to happen when the background operation is complete
                    bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                    delegate (object sender, RunWorkerCompletedEventArgs e)
                    {
                        // If the load failed, the null result leaves DataList null and the
                        // empty-result toast is shown. IsLoading is reset in either case.
                        DataList = (DataTable)e.Result;
                        if (DataList == null || DataList.Rows.Count == 0)
                        {
                            Toast.Show(Language.Get("Lang.QueryEmpty"));
                        }

                        IsLoading = false;
                    });
                    bw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                // Errors raised while building the SQL land here. Errors inside the worker are
                // shown by the DoWork handler.
                MessageBox.Show(ex.Message);
            }
        }



        /// <summary>
        /// Builds "col in (?,…) or col in (?,…)" with at most 1000 placeholders per list, and
        /// appends the values to parameters in the same order. Example: 2500 values give lists of
        /// 1000, 1000 and 500. Because it writes to parameters, the returned text must be added to
        /// the WHERE at the point matching that position.
        /// </summary>
        private string BuildInClause(List<string> values, string column)
        {
            var chunks = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                int count = Math.Min(1000, values.Count - i);
                chunks.Add(column + " in (" + string.Join(",", Enumerable.Repeat("?", count)) + ")");
                parameters.AddRange(values.Skip(i).Take(count));
            }
            return string.Join(" or ", chunks);
        }

        /// <summary>
        /// Dispatches on the operation name from the menu. A name that matches no branch does
        /// nothing.
        /// </summary>
        private void Menu(string aOperType)
        {
            #region 发送到分拨中心
            if (aOperType.Equals("ForwardTo"))
            {
                try
                {
                    // Selected rows are those whose IsSelected value parses as true. A value other
                    // than True or False, or a null DataList, throws and is reported by the outer
                    // catch.
                    var tra = DataList.AsEnumerable()
                                           .Where(i => bool.Parse(i["IsSelected"].ToString()))
                                           .Select(i => i["WAYBILL_NUM"].ToString())
                                           .ToList();

                    // With no selected rows, nothing is sent and no message is shown.
                    if (tra.Count > 0)
                    {
                        var list = new List<object>();
                        try
                        {

                            IsLoading = true;
                            foreach (var item in tra)
                            {
                                // Each waybill becomes an object with a waybillNum property, and
                                // the list is serialized as a JSON array for the transit post.
                                var obj = new { waybillNum = item.ToString() };
                                list.Add(obj);
                            }

                            var JsonList = JsonConvert.SerializeObject(list);

                            var getNum = DataRequest.Post<BatchResult>($@"/welrino/sendout/transit", JsonList, 300000);

                            // Any status other than "success" lists each error from errorList as
                            // "target:message" on its own line.
                            if (getNum.Status != "success")
                            {
                                string text = "";
                                foreach (var erroress in getNum.Data.errorList)
                                {
                                    text += erroress.target?.ToString() + ":" + erroress.message + "\r\n";
                                }
                                Utils.MessageUtils.ShowText(Language.Get("Lang.SendToDepotFailed"),text );
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.SendSuccess"));
                            }

                            IsLoading = false;
                        }
                        catch (Exception ex)
                        {
                            // IsLoading is reset here too, so a failed post does not leave the
                            // page busy.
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

            #endregion

            #region 修改
            //修改
            if (aOperType.Equals("Mod"))
            {
                try
                {
                    var tra = DataList?.AsEnumerable()
                                          .Where(i => bool.Parse(i["IsSelected"].ToString()))
                                          .Select(i => i["WAYBILL_NUM"].ToString())
                                          .ToList();
                    // Editing needs exactly one selected row. None, several, or no DataList all
                    // get the same message.
                    if (tra == null || tra.Count != 1)
                    {
                        MessageBox.Show(Language.Get("Lang.OnlyOneCanBeSelected"));
                        return;
                    }

                    OutBoundRecordEditWindow outBoundRecordEditWindow = new OutBoundRecordEditWindow();
                    var outboundRecordEdit = (outBoundRecordEditWindow.DataContext as OutboundRecordEditViewModel);
                    // Passes the selected DataRowView itself, not a copy of its values, to the
                    // edit view model.
                    outboundRecordEdit.Row = DataList.DefaultView.Cast<DataRowView>().First(v => bool.Parse(v["IsSelected"].ToString()));
                    outBoundRecordEditWindow.ShowDialog();

                    bool? result = outBoundRecordEditWindow.DialogResult;

                    // Only a true dialog result re-runs the query, on the current page.
                    if (result == true)
                    {
                        Query();
                    }
                }


                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }
            #endregion

            #region 重新核价
            //重新核價
            if (aOperType.Equals("ReCal"))
            {
                try
                {
                    StringBuilder dti = new StringBuilder();
                    if (DataList != null)
                    {
                        foreach (var dr in DataList.AsEnumerable()
                                           .Where(i => bool.Parse(i["IsSelected"].ToString()))
                                           .Select(i => i["ID"])
                                           .ToList())
                        {

                            // IDs that don't convert to int are skipped. The rest are joined with
                            // commas: 5 and 9 give "5,9" once the trailing comma is removed.
                            int? dri = Converter.Convert<int?>(dr);

                            if (dri != null)
                            {
                                dti.Append(dri + ",");
                            }

                        }
                        if (dti.Length > 0)
                        {
                            dti.Remove(dti.Length - 1, 1);
                        }

                    }

                    // Also reached when DataList is null, because dti then stays empty.
                    if (dti.Length == 0)
                    {
                        MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
                        return;
                    }
                    OrderFeeBatchWindow aboutBoxOutOrderRecord = new OrderFeeBatchWindow();
                    var orderFeeBatchViewModel = aboutBoxOutOrderRecord.DataContext as OrderFeeBatchViewModel;
                    orderFeeBatchViewModel.Ids = dti.ToString();
                    // Shown non-modally, so this page neither waits for the repricing nor
                    // refreshes afterwards.
                    aboutBoxOutOrderRecord.Show();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);

                }
            }
            #endregion

            #region 批量修改
            //批量修改
            if (aOperType.Equals("BatchMod"))
            {
                try
                {

                    // Opened modally with no data passed in, and no query runs after it closes.
                    OrderUpdateWindow orderUpdateWindow = new OrderUpdateWindow();
                    orderUpdateWindow.ShowDialog();
                }


                catch (Exception ex)
                {
                    MessageBox.Show("Exception:" + ex.Message);
                }
            }

            #endregion

            #region 取消
            if (aOperType.Equals("Cancel"))
            {
                MessageUtils.IsDoing();
            }
            #endregion
        }


        /// <summary>
        /// 窗口关闭执行
        /// </summary>
        private void UnLoaded()
        {

        }

        /// <summary>
        /// 执行刷新
        /// </summary>
        private void Refresh()
        {
            // Rebuilds the SQL from the current filter values, which may differ from those of the
            // shown page, and keeps CurrentPage.
            Query();
        }

        /// <summary>
        /// 执行搜索
        /// </summary>
        /// <param name="str"></param>
        public void Search(string str)
        {

        }

        /// <summary>
        /// 双击事件
        /// </summary>
        private void RowDoubleClick()
        {
            // Same as the Mod menu item, so the single-selection rule applies.
            Menu("Mod");
        }

        /// <summary>
        /// 刷新绑定的数据
        /// </summary>
        /// <param name="id"></param>
        private void RefreshRow(int? id)
        {
            // Reloads one order by ID and copies its values into each DataList row with that ID. A
            // null id does nothing.
            if (id == null)
            {
                return;
            }
            string sql = $@"select * from
                                            ( {BaseSql} ) where id={id} ";
            var re = DataList.Clone();
            re = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultTrue, true);
            var newR = re?.Rows[0];
            DataList.Select($@"[ID] = {id}")
                .ToList()
                .ForEach(r =>
                {
                    r.ItemArray = newR.ItemArray;
                });
        }

        /// <summary>
        /// 菜单初始化
        /// </summary>
        private void MenuInit()
        {

            // The forward and edit items appear only with their permissions. Repricing and cancel
            // are made visible for every user.
            if (UserPermition.HasPermition("SendoutSend"))
            {
                Permition.ForwardToVisible = Visibility.Visible;
            }

            if (UserPermition.HasPermition("SendoutMod"))
            {
                Permition.ModVisible = Visibility.Visible;
            }

            Permition.ReCalVisible = Visibility.Visible;
            Permition.CancelVisible = Visibility.Visible;


        }
    }
}
