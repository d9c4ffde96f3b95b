/*
 * Drives an order tracking screen whose filter properties are bound from the view. Query turns
 * those filters into SQL predicates and loads up to 5000 orders, each with its newest tracking
 * item, into DataTable on a BackgroundWorker. The constructor loads the destination list into
 * SaveDes and DesList, wires the commands and runs Query once with the default filters. SelectDes
 * narrows DesList from SaveDes as the destination text changes. Client fills ClientId and
 * ClientName from a selection dialog, and Track opens a tracking window for the selected Row.
 */
namespace WELRINO.Base.ViewModels.Service
{
    using Common.Utils;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using WELRINO.Base.Data;
    using WELRINO.Base.Include.DataAccess;
    using WELRINO.Base.Models;
    using WELRINO.Base.Views;
    using WELRINO.Base.Views.Service;
    using WELRINO.Base.Views.WIN;
    using Destination = WELRINO.Base.Data.Destination;
    /// <summary>
    /// 订单跟踪管理中心视图模型
    /// </summary>
    public class OrderTrackManagementViewModel : NotificationObject
    {
        private bool _isLoading;
        /// <summary>
        /// SaveDes holds the full destination list and is only read. DesList is what the drop-down
        /// shows, and SelectDes rebuilds it from SaveDes each time.
        /// </summary>
        private IList<DestinationModel> _saveDes;
        private IList<DestinationModel> _desList;
        private bool _isDropDownOpen;
        private DataTable _dataTable;
        private DataRowView _row;
        public int? _serviceProviderId;//物流商ID提供
        public string _expressModelCode;//渠道提供
        public string _clientName;//客户提供
        public int? _clientId;//客户提供
        /// <summary>
        /// Defaults to true, so a number search matches either the waybill number or the tracking
        /// number until another mode is chosen.
        /// </summary>
        public bool _mixing = true;//混合单号查询 提供
        public bool _waybillNumber;//运单号 提供
        public bool _transfernumber;//转单号 提供
        public string _number;//单号 提供
        /// <summary>
        /// Must equal one of the three case labels in Query for a date range to apply; any other
        /// value adds no date condition.
        /// </summary>
        public string _dateType = "业务日期";//时间类型 提供
        /// <summary>
        /// A null StartTime or EndTime leaves that side of the date range open.
        /// </summary>
        public DateTime? _startTime;//开始时间 为空则全部提供
        public DateTime? _endTime;//结束时间 为空则全部提供
        /// <summary>
        /// Starts as an empty string so that SelectDes and Query can read it before the user types.
        /// A null value would make SelectDes throw inside its try, and the message box would show
        /// the error.
        /// </summary>
        public string _des = "";//目的地提供
        /// <summary>
        /// When null, Query adds no status condition.
        /// </summary>
        public int? _status;//状态 提供

        /// <summary>
        /// 选择目的地命令
        /// </summary>
        public DelegateCommand SelectDesCommand { get; private set; }

        /// <summary>
        /// 添加命令
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }

        /// <summary>
        /// 删除命令
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        /// 订单查询命令
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }

        /// <summary>
        /// 订单跟踪命令
        /// </summary>
        public DelegateCommand TrackCommand { get; private set; }

        /// <summary>
        /// 客户名称命令
        /// </summary>
        public DelegateCommand ClientCommand { get; private set; }

        /// <summary>
        /// 订单信息命令
        /// </summary>
        public DelegateCommand OrderInfoCommand { get; private set; }

        /// <summary>
        /// 鼠标双击打开订单跟踪
        /// </summary>
        public DelegateCommand MouseDoubleClickModifyCommand { get; private set; }

        /// <summary>
        /// 是否正在查询
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        public IList<DestinationModel> SaveDes
        {
            get { return _saveDes; }
            set
            {
                _saveDes = value;
                this.RaisePropertyChanged("SaveDes");
            }
        }

        public IList<DestinationModel> DesList
        {
            get { return _desList; }
            set
            {
                _desList = value;
                this.RaisePropertyChanged("DesList");
            }
        }

        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set
            {
                _isDropDownOpen = value;
                this.RaisePropertyChanged("IsDropDownOpen");
            }
        }

        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                this.RaisePropertyChanged("DataTable");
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

        public int? ServiceProviderId
        {
            get { return _serviceProviderId; }
            set
            {
                _serviceProviderId = value;
                this.RaisePropertyChanged("ServiceProviderId");
            }
        }

        public string ExpressModelCode
        {
            get { return _expressModelCode; }
            set
            {
                _expressModelCode = value;
                this.RaisePropertyChanged("ExpressModelCode");
            }
        }

        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }

        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }

        public bool Mixing
        {
            get { return _mixing; }
            set
            {
                _mixing = value;
                this.RaisePropertyChanged("Mixing");
            }
        }

        public bool WaybillNumber
        {
            get { return _waybillNumber; }
            set
            {
                _waybillNumber = value;
                this.RaisePropertyChanged("WaybillNumber");
            }
        }

        public bool Transfernumber
        {
            get { return _transfernumber; }
            set
            {
                _transfernumber = value;
                this.RaisePropertyChanged("Transfernumber");
            }
        }

        public string Number
        {
            get { return _number; }
            set
            {
                _number = value;
                this.RaisePropertyChanged("Number");
            }
        }

        public string DateType
        {
            get { return _dateType; }
            set
            {
                _dateType = value;
                this.RaisePropertyChanged("DateType");
            }
        }

        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                this.RaisePropertyChanged("StartTime");
            }
        }

        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                this.RaisePropertyChanged("EndTime");
            }
        }

        public string Des
        {
            get { return _des; }
            set
            {
                _des = value;
                this.RaisePropertyChanged("Des");
            }
        }

        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
            }
        }

        public OrderTrackManagementViewModel()
        {
            // SaveDes and DesList start with the same destinations, so the drop-down shows
            // everything until SelectDes filters it.
            SaveDes = new Destination().ProvideValue();
            DesList = new Destination().ProvideValue();
            SelectDesCommand = new DelegateCommand(SelectDes);
            QueryCommand = new DelegateCommand(Query);
            TrackCommand = new DelegateCommand(Track);
            ClientCommand = new DelegateCommand(Client);
            // A double-click runs the same Track method as TrackCommand.
            MouseDoubleClickModifyCommand = new DelegateCommand(Track);
            // Query is called directly, so the grid starts loading while the view model is being
            // built.
            Query();
        }

        /// <summary>
        /// 选择目的地
        /// </summary>
        private void SelectDes()
        {
            try
            {
                // An empty Des restores the full list. The loop below does not run for an empty
                // string, so the drop-down is not opened.
                if (string.IsNullOrEmpty(Des.ToString()))
                {
                    this.DesList = this.SaveDes;
                }
                // Each pass filters SaveDes again and overwrites DesList, so only the last
                // character decides the match mode. For example, "中A" ends in 'A' and is matched
                // against Code as "中A".
                char[] chars = Des.ToCharArray();
                for (int i = 0; i < chars.Length; i++)
                {
                    // The range 0x4E00 to 0x9FBB lies within the CJK Unified Ideographs block. A
                    // Chinese character switches the search to a case-sensitive match on Name
                    // using Des as typed.
                    if (chars[i] >= 0x4E00 && chars[i] <= 0x9FBB)
                    {
                        this.DesList = this.SaveDes.Where(p => p.Name.Contains(Des)).ToList();
                    }
                    else
                    {
                        // A non-CJK character switches the search to Code, using Des upper-cased
                        // and trimmed. Entries whose Code is null or empty are left out.
                        this.DesList = this.SaveDes.Where(P => !string.IsNullOrEmpty(P.Code) && P.Code.Contains(Des.ToUpper().Trim())).ToList();
                    }
                    // Opens the drop-down whenever Des has at least one character, even if the
                    // filtered list is empty.
                    IsDropDownOpen = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 订单信息
        /// </summary>
        public void OrderInfo()
        {
            // Without a selected grid row, only a localized prompt is shown.
            if (Row != null)
            {
                int? TransactionId = Converter.Convert<int?>(Row["ID"]);
                int? clientId = Converter.Convert<int?>(Row["CLIENT_ID"]);
                var OrderNum = Row["WAYBILL_NUM"] == null ? "" : Row["WAYBILL_NUM"].ToString();
                
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        /// <summary>
        /// 客户
        /// </summary>
        public void Client()
        {
            ClientSelectWindow Model = new ClientSelectWindow();
            // ShowDialog returns true only when the dialog confirms. On cancel or close, the
            // previous client stays selected.
            bool? Result = Model.ShowDialog();
            if (Result == true)
            {
                // Query filters by ClientName against c.name, not by ClientId.
                this.ClientId = Model.ClientId;
                this.ClientName = Model.ClientName;
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so that the value stays inside its quoted SQL literal, for
            // example O'Brien becomes O''Brien. A null input comes back as null, and string.Format
            // inserts it as an empty string.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 订单查询
        /// </summary>
        public void Query()
        {
            // Starts as null. Concatenating onto null in C# yields the fragment alone, and when no
            // filter applies, {0} formats as empty, leaving only WHERE 1=1.
            string StrWhere = null;
            if (!string.IsNullOrEmpty(ExpressModelCode))
            {
                StrWhere += string.Format("and o.express_model_code='{0}'", EscapeSql(ExpressModelCode));
            }
            if (!string.IsNullOrEmpty(ClientName) && ClientName != null)
            {
                // This is an exact, case-sensitive equality on the client name, not a LIKE.
                StrWhere += string.Format("and c.name='{0}'", EscapeSql(ClientName));
            }
            // Number goes into LIKE without added wildcards, so it matches exactly unless it
            // contains % or _. For example, "AB%" matches every number starting with AB. The three
            // number flags are checked independently, and any that are true are ANDed together.
            if (Mixing && !string.IsNullOrEmpty(Number))
            {
                StrWhere += string.Format(@"and (o .waybill_num like '{0}' or o.TRACKING_NUM like '{1}')", EscapeSql(Number), EscapeSql(Number));
            }
            if (WaybillNumber && !string.IsNullOrEmpty(Number))
            {
                StrWhere += string.Format(@"and o.waybill_num like '{0}'", EscapeSql(Number));
            }
            if (Transfernumber && !string.IsNullOrEmpty(Number))
            {
                StrWhere += string.Format(@"and o.TRACKING_NUM like '{0}'", EscapeSql(Number));//转单号
            }
            if (!string.IsNullOrEmpty(DateType))
            {
                // The label selects the column to filter: the first case uses CREATE_DATE, the
                // second OUT_DATE and the third SIGN_DATE.
                switch (DateType)
                {
                    case "业务日期"://业务日期
                        {
                            string strStartTime, strEndTime;
                            if (StartTime != null)
                            {
                                // The invariant culture keeps the text in yyyy-MM-dd with
                                // Gregorian digits, matching the TO_DATE mask whatever the UI
                                // culture is. The start bound is inclusive from midnight of that
                                // day.
                                strStartTime = StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                strStartTime = "TO_DATE('" + strStartTime + "','yyyy-MM-dd')";
                                StrWhere += string.Format(" AND o .CREATE_DATE>={0}", strStartTime);
                            }
                            if (EndTime != null)
                            {
                                strEndTime = EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                strEndTime = "TO_DATE('" + strEndTime + "','yyyy-MM-dd')";
                                // Formatting drops the time of day. "< date + 1" then includes the
                                // whole end day: for end day D, the condition becomes CREATE_DATE
                                // < midnight after D.
                                StrWhere += string.Format(" AND o.CREATE_DATE<{0}+1", strEndTime);
                            }
                        }
                        break;
                    case "出入日期"://出入日期
                        {
                            string strStartTime, strEndTime;
                            if (StartTime != null)
                            {
                                strStartTime = StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                strStartTime = "TO_DATE('" + strStartTime + "','yyyy-MM-dd')";
                                StrWhere += string.Format(" AND o .OUT_DATE>={0}", strStartTime);
                            }
                            if (EndTime != null)
                            {
                                strEndTime = EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                strEndTime = "TO_DATE('" + strEndTime + "','yyyy-MM-dd')";
                                // The same whole-day rule applies here as for the other date
                                // types.
                                StrWhere += string.Format(" AND o .OUT_DATE<{0}+1", strEndTime);//取得日期
                            }
                        }
                        break;
                    case "签收日期"://签收日期
                        {
                            if (StartTime != null)
                            {
                                string strStartTime = StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                strStartTime = "TO_DATE('" + strStartTime + "','yyyy-MM-dd')";
                                StrWhere += string.Format(" AND o.SIGN_DATE>={0}", strStartTime);
                            }
                            if (EndTime != null)
                            {
                                string strEndTime = EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                strEndTime = "TO_DATE('" + strEndTime + "','yyyy-MM-dd')";
                                StrWhere += string.Format(" AND o.SIGN_DATE<{0}+1", strEndTime);
                            }
                        }
                        break;
                }
            }
            if (!string.IsNullOrEmpty(Des))
            {
                // Compared with the stored destination code, while the result set shows the
                // country name looked up from T_COUNTRY.
                StrWhere += string.Format("and o.des='{0}'", EscapeSql(Des));
            }
            if (Status.HasValue)
            {
                // The nullable int is formatted as its number inside quotes.
                StrWhere += string.Format("and o.status='{0}'", Status);
            }

            // The inner ROW_NUMBER ranks each order's T_TRACKING_ITEM rows, newest TIME first.
            // Putting RN = 1 in the LEFT JOIN condition keeps orders that have no tracking item,
            // with their A columns null. DAYS is the whole number of days since the newest item,
            // so 2.6 days gives 2. ROWNUM is applied outside the ordered query, so the limit keeps
            // the 5000 highest order IDs.
            string sql = string.Format(@"
                                            SELECT * FROM (
                                            SELECT
	                                            FLOOR (SYSDATE- A .TIME) DAYS,
                                                O.ID,
                                                O.CLIENT_ID,
	                                            O.WAYBILL_NUM,
	                                            O.TRACKING_NUM,
	                                             TO_CHAR(O.CREATE_DATE,'YYYY-MM-DD HH24:MI') AS CREATE_DATE,
	                                            M . NAME EXPRESS_NAME,
	                                            (SELECT CN.CNAME FROM T_COUNTRY CN WHERE CN.CODE= O.DES AND ROWNUM=1 ) AS DES,
	                                            C. NAME CLIENT_NAME,
	                                            A .TIME,
	                                            A .LOCATION,
	                                            A .INFO
                                            FROM
	                                            T_ORDER O
                                            LEFT JOIN T_PRODUCT_CHANNEL M ON O.EXPRESS_MODEL_CODE = M .CODE
                                            LEFT JOIN T_CLIENT C ON O.CLIENT_ID = C. ID

                                            LEFT JOIN (
	                                            SELECT
		                                            OT. ID,
		                                            OT.ORDER_ID,
		                                            OT.TIME,
		                                            OT.LOCATION,
		                                            OT.INFO,
		                                            ROW_NUMBER () OVER (
			                                            PARTITION BY OT.ORDER_ID
			                                            ORDER BY
				                                            OT.TIME DESC
		                                            ) RN
	                                            FROM
		                                            T_TRACKING_ITEM OT
                                            ) A ON O. ID = A .ORDER_ID
                                            AND A .RN = 1
                                            WHERE 1=1 {0} ORDER BY O.ID DESC
                                            ) WHERE ROWNUM<=5000
                            ", StrWhere);
            if (!string.IsNullOrEmpty(sql))
            {
                BackgroundWorker worker = new BackgroundWorker();
                // Same pattern as the constructor load. A failed query shows its message, leaves
                // e.Result null and so clears DataTable.
                worker.DoWork += (sender, e) =>
                {
                    try
                    {
                        this.DataTable = null;
                        this.IsLoading = true;
                        DataTable data = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                        e.Result = data;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                };

                worker.RunWorkerCompleted += (sender, e) =>
                {
                    this.DataTable = (DataTable)e.Result;
                    // Cleared after both success and failure, so the loading indicator always
                    // stops.
                    this.IsLoading = false;
                };

                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// 订单跟踪
        /// </summary>
        public void Track()
        {
            int? transactionId = null;
            if (Row != null)
            {
                // Reads the selected row's ID column, which the query returns as O.ID. The value
                // is passed to the window's view model before ShowDialog, which blocks until the
                // window closes.
                transactionId = Converter.Convert<int?>(Row["ID"]);
                OrderTrackingWindow view = new OrderTrackingWindow();
                (view.DataContext as OrderTrackingViewModel).Id = transactionId;
                view.ShowDialog();
            }
            else
            {
                // Reached when Track runs with no selected row, for example from the toolbar
                // command.
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
    }
}
