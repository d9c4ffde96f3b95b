/*
 * Backs a screen for viewing and editing the tracking history of one order, identified by Id.
 * Query reads the order header and its tracking items from the database. It fills WaybillNum,
 * TransferNum, OrderStatus and the Data grid, and counts the days since the newest item. Add,
 * update and Delete post JSON to tracking endpoints and call Query again on success, so the grid
 * reloads. Select copies the chosen Row into the edit fields that Add and update send, and Clear
 * empties them. ViewMessage shows the newest successful logged response for the waybill, and
 * GrabInformation asks the server to fetch tracking for it.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;

using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.Service;

using Common;
using Common.Utils;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

namespace WELRINO.Base.ViewModels.Service
{
    public class OrderTrackingViewModel : NotificationObject
    {
        /// <summary>
        /// Visibility strings for the add, update and delete buttons; Query sets all three to
        /// VisibilityModel.COLLAPSED each time it runs.
        /// </summary>
        private string _isHiddenDeleteCommand;
        private string _isHiddenAddCommand;
        private string _isHiddenUpdateCommand;
        private DateTime? _compareDate;
        /// <summary>
        /// qurry事件
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// add事件
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }
        /// <summary>
        /// update事件
        /// </summary>
        public DelegateCommand UpdateCommand { get; private set; }
        /// <summary>
        /// 选择事件
        /// </summary>
        public DelegateCommand SelectCommand { get; private set; }
        /// <summary>
        /// 清除选择
        /// </summary>
        public DelegateCommand ClearCommand { get; private set; }
        /// <summary>
        /// 删除跟踪事件
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }
        /// <summary>
        /// 查看消息事件
        /// </summary>
        public DelegateCommand ViewMessageCommand { get; private set; }
        /// <summary>
        /// 个性化抓取
        /// </summary>
        public DelegateCommand GrabInformationCommand { get; private set; }
        /// <summary>
        /// 刷新
        /// </summary>
        public DelegateCommand RefreshCommand { get; private set; }
        public string IsHiddenDeleteCommand
        {
            get
            {
                return _isHiddenDeleteCommand;
            }
            set
            {
                _isHiddenDeleteCommand = value;
                RaisePropertyChanged("IsHiddenDeleteCommand");
            }
        }
        public string IsHiddenAddCommand
        {
            get
            {
                return _isHiddenAddCommand;
            }
            set
            {
                _isHiddenAddCommand = value;
                RaisePropertyChanged("IsHiddenAddCommand");
            }
        }
        public string IsHiddenUpdateCommand
        {
            get
            {
                return _isHiddenUpdateCommand;
            }
            set
            {
                _isHiddenUpdateCommand = value;
                RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }

        public DateTime? CompareDate
        {
            get
            {
                return _compareDate;
            }
            set
            {
                _compareDate = value;
                RaisePropertyChanged("CompareDate");
            }
        }

        /// <summary>
        /// Order whose tracking is shown. Query turns a null into 0 before building its SQL, and
        /// Add and update send it as orderId.
        /// </summary>
        private int? _id;
        public int? Id {
            get { return _id; }
            set {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// Tracking items of the order, newest first. Delete reads its IsSelected and SOURCE
        /// columns to decide what may be removed.
        /// </summary>
        private DataTable _data;
        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                this.RaisePropertyChanged("Data");
            }
        }
        /// <summary>
        /// Currently selected grid row. Select copies its columns into the edit fields, and update
        /// takes the item ID to change from it.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }
       
        private string _waybillNum;
        public string WaybillNum
        {
            get { return _waybillNum; }
            set
            {
                _waybillNum = value;
                this.RaisePropertyChanged("WaybillNum");
            }
        }

        private string _transferNum;
        public string TransferNum
        {
            get { return _transferNum; }
            set
            {
                _transferNum = value;
                this.RaisePropertyChanged("TransferNum");
            }
        }

        /// <summary>
        /// TIME of the first, and so newest, item after Query; it is the starting point for Day.
        /// </summary>
        private DateTime? _updateTime;
        public DateTime? Updatetime
        {
            get { return _updateTime; }
            set
            {
                _updateTime = value;
                this.RaisePropertyChanged("Updatetime");
            }
        }
        /// <summary>
        /// 滞留天数
        /// </summary>
        private int? _day;
        /// <summary>
        /// Whole calendar days since Updatetime, never below 0 once Query computes it. When the
        /// order has no items, Query leaves the previous value in place.
        /// </summary>
        public int? Day
        {
            get { return _day; }
            set
            {
                _day = value;
                this.RaisePropertyChanged("Day");
            }
        }
        /// <summary>
        /// OrderStatus reads and writes _orderStatus, declared below, while _status belongs to
        /// Status. Each property therefore keeps its own value.
        /// </summary>
        private int? _status;
        /// <summary>
        /// STATUS of the order header as read by Query, kept apart from Status, which belongs to
        /// the tracking item being edited.
        /// </summary>
        public int? OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                _orderStatus = value;
                this.RaisePropertyChanged("OrderStatus");
            }
        }

        private int? _orderStatus;
        /// <summary>
        /// 物流状态
        /// </summary>
        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
            }
        }

        private string _networkConfiguration;
        /// <summary>
        /// 物流网点配置
        /// </summary>
        public string NetworkConfiguration
        {
            get { return _networkConfiguration; }
            set
            {
                _networkConfiguration = value;
                this.RaisePropertyChanged("NetworkConfiguration");
            }
        }
        private string _tracking;
        /// <summary>
        /// 追踪号
        /// </summary>
        public string Tracking
        {
            get { return _tracking; }
            set
            {
                _tracking = value;
                this.RaisePropertyChanged("Tracking");
            }
        }
        /// <summary>
        /// Select fills this from the row, but Add and update do not send it. Delete separately
        /// checks the grid's SOURCE column against PROVIDER.
        /// </summary>
        private string _source;
        /// <summary>
        /// 消息来源
        /// </summary>
        public string Source
        {
            get { return _source; }
            set
            {
                _source = value;
                this.RaisePropertyChanged("Source");
            }
        }

        private DateTime? _originalTime;
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime? OriginalTime
        {
            get { return _originalTime; }
            set
            {
                _originalTime = value;
                this.RaisePropertyChanged("OriginalTime");
            }
        }

        private string _originalLocation;
        /// <summary>
        /// 物流位置
        /// </summary>
        public string OriginalLocation
        {
            get { return _originalLocation; }
            set
            {
                _originalLocation = value;
                this.RaisePropertyChanged("OriginalLocation");
            }
        }

        /// <summary>
        /// LocalInfo, Time, Location, Info, Status and Memo form the edit form. Select fills them
        /// from Row, Clear resets them, and Add and update serialize them as the item body.
        /// </summary>
        private string _localInfo;
        /// <summary>
        /// 本地物流状态
        /// </summary>
        public string LocalInfo
        {
            get { return _localInfo; }
            set
            {
                _localInfo = value;
                this.RaisePropertyChanged("LocalInfo");
            }
        }
        

        private DateTime? _time;
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime? Time
        {
            get { return _time; }
            set
            {
                _time = value;
                this.RaisePropertyChanged("Time");
            }
        }

        private string _location;
        /// <summary>
        /// 物流位置
        /// </summary>
        public string Location
        {
            get { return _location; }
            set
            {
                _location = value;
                this.RaisePropertyChanged("Location");
            }
        }

        private string _info;
        /// <summary>
        /// 物流状态
        /// </summary>
        public string Info
        {
            get { return _info; }
            set
            {
                _info = value;
                this.RaisePropertyChanged("Info");
            }
        }
        private string _memo;
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }
        /// <summary>
        /// Raw response text found by ViewMessage; it is copied into the dialog's own
        /// MessageViewModel before the dialog opens.
        /// </summary>
        private string _response;
        public string Response{
            get { return _response; }
            set
            {
                _response = value;
                this.RaisePropertyChanged("Response");
            }
        }

        #region 构造初始化
        public OrderTrackingViewModel()
        {
            #region 界面按钮command绑定
            // Each command is built from an action alone, with no CanExecute delegate, so every
            // command can always execute whatever the current state.
            this.QueryCommand = new DelegateCommand(Query);
            this.AddCommand=new DelegateCommand(Add);
            this.UpdateCommand = new DelegateCommand(update);
            this.SelectCommand = new DelegateCommand(Select);
            this.ClearCommand = new DelegateCommand(Clear);
            this.DeleteCommand = new DelegateCommand(Delete);
            this.ViewMessageCommand = new DelegateCommand(ViewMessage);
            this.GrabInformationCommand = new DelegateCommand(GrabInformation);
            this.RefreshCommand = new DelegateCommand(Refresh);
            #endregion
        }
        #endregion

        #region 界面事件
        /// <summary>
        ///  查询方法
        /// </summary>
        public void Query()
        {
            try
            {
                // These run on every Query, including the reload after each successful add, update
                // or delete.
                IsHiddenAddCommand = VisibilityModel.COLLAPSED;
                IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
                IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;

                // A null Id becomes 0 so both SQL texts still get a number, because Id is an int
                // and formats as digits only, e.g. 42. If no header row matches, the header fields
                // keep their previous values.
                if (Id == null)
                {
                    Id = 0;
                }
                string orderSql = string.Format(@"SELECT
                                                    O.ID AS ORDER_ID,
                                                   O.WAYBILL_NUM,
                                                   O.TRACKING_NUM,
                                                   O.STATUS,
                                                    TO_CHAR(O.CREATE_DATE,'YYYY-MM-DD HH24:MI') AS CREATE_DATE,
                                                   M.NAME EXPRESS_NAME,
                                                  O.DES,
                                                 C.NAME             CLIENT_NAME
                                                  FROM T_ORDER O
                                              LEFT JOIN T_PRODUCT_CHANNEL M
                                                ON O.EXPRESS_MODEL_CODE = M.CODE
                                              LEFT JOIN T_CLIENT C
                                                ON O.CLIENT_ID = C.ID

                                            WHERE O.ID ='{0}'
", Id);
                var first = DataRequest.QueryDictionary(orderSql);
                // Header values are read only when the lookup returns entries. A null value
                // becomes an empty string, and STATUS goes through Converter to int?.
                if (first != null && first.Count > 0)
                {
                    WaybillNum = first["WAYBILL_NUM"] == null ? "" : first["WAYBILL_NUM"].ToString();
                    TransferNum = first["TRACKING_NUM"] == null ? "" : first["TRACKING_NUM"].ToString();
                    OrderStatus = Converter.Convert<int?>(first["STATUS"]);
                }

                // Items are sorted by TIME descending, so row 0 is the most recent event and
                // drives Updatetime and Day below.
                string itemSql = string.Format(@" SELECT
                                                   TI.ID,
                                                   TI.ORDER_ID,
                                                   TI.SOURCE,
                                                   TI.TIME,
                                                   TI.LOCATION,
                                                   TI.INFO,
                                                   TI.LOCAL_INFO,
                                                   TI.STANDARD_INFO,
                                                   TI.STANDARD_LOCATION,
                                                   TI.STATUS,
                                                   TI.MEMO,
                                                   TI.CREATE_USER,
                                                   TI.MODIFY_USER,
                                                   TI.CREATE_DATE,
                                                   TI.MODIFY_DATE
                                                   FROM T_TRACKING_ITEM TI
                                                WHERE TI.ORDER_ID = {0}
                                             ORDER BY TI.TIME DESC" , Id, Id);
                Data = DataRequest.Query(itemSql, DataColumnUtils.IsSelectedDefaultFalse, true);
                if (Data!=null&&Data.Rows.Count>0) {
                    Updatetime = Converter.Convert<DateTime?>(Data.Rows[0]["TIME"]);
                    if (Updatetime.HasValue){
                        // Both dates are cut to yyyy-MM-dd before subtracting, so time of day is
                        // ignored. An item at 23:50 three calendar days ago, viewed at 08:00
                        // today, gives 3 and not 2.
                        Day = (DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")) - DateTime.Parse(Updatetime.Value.ToString("yyyy-MM-dd"))).Days;
                    }
                    // An item time later than today gives a negative difference, which is clamped
                    // to 0 here.
                    if (Day == null || Day <= 0) {
                        Day = 0;
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any failure, including a database error, is shown as the raw exception text.
                // Properties already assigned before the failure keep their new values.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        ///  添加
        /// </summary>
        public void Add()
        {
            try
            {
                // Builds the JSON body from the edit fields. Json.NET's default settings write
                // null fields as JSON null rather than omitting them.
                var param = new
                {
                    orderId = Id,
                    time = Time,
                    location = Location,
                    info = Info,
                    localInfo = LocalInfo,
                    status = Status,
                    memo = Memo
                };
                string input = JsonConvert.SerializeObject(param);
                var rt = DataRequest.Post<int?>("/tracking/add", input, 300000);
                // Only the exact text "success" counts as success. Anything else shows the
                // localized failure text followed by EH.Parse of the server message.
                if (rt.Status == "success")
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.AddSuccess"));
                    // Reloading refreshes both the header fields and the grid, so the new item
                    // appears at its place in time order.
                    Query();
                }
                else
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.AddFailed") + " " + EH.Parse(rt.Message));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        ///   跟新
        /// </summary>
        public void update()
        {
            try
            {
                // The ID of the selected item tells the server which tracking item to change, so a
                // row must have been selected first.
                if (Row["ID"] == null) {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Validate.Required", "Lang.OrderId"));
                    return;
                }
                // Same body as Add plus the item id. The current edit fields are sent, not the
                // row's original values, so Select should normally run before editing.
                var param = new
                {
                    id = long.Parse(Row["ID"].ToString()),
                    orderId = Id,
                    time = Time,
                    location = Location,
                    info = Info,
                    localInfo = LocalInfo,
                    status = Status,
                    memo = Memo
                };
                string input = JsonConvert.SerializeObject(param);
                var rt = DataRequest.Post<int?>("/tracking/update", input, 300000);
                if (rt.Status == "success")
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.UpdateSuccess"));
                    Query();
                }
                else
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.UpdateFailed") + " " + EH.Parse(rt.Message));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        ///  选择
        /// </summary>
        public void Select()
        {
            // With no selection there is nothing to copy, so the edit fields are left untouched.
            if (Row == null) {
                return;
            }
            try
            {
                // new DateTime() equals DateTime.MinValue. A TIME that converts to it is skipped
                // and Time keeps its old value. A conversion that yields null is not equal to
                // MinValue, so it clears Time.
                DateTime defaultCompareValue = new DateTime();
                if (Converter.Convert<DateTime?>(Row["TIME"]) != defaultCompareValue)
                {
                    Time = Converter.Convert<DateTime?>(Row["TIME"]);
                }
                // A database null in a DataRowView arrives as DBNull, whose ToString is an empty
                // string, so such columns also end up as "".
                Source = Row["SOURCE"] == null ? "" : Row["SOURCE"].ToString();
                LocalInfo = Row["LOCAL_INFO"] == null ? "" : Row["LOCAL_INFO"].ToString();
                Location = Row["LOCATION"] == null ? "" : Row["LOCATION"].ToString();
                Info = Row["INFO"] == null ? "" : Row["INFO"].ToString();
                Memo = Row["MEMO"] == null ? "" : Row["MEMO"].ToString();
                Status = Converter.Convert<int?>(Row["STATUS"]);
            }catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        ///  清除
        /// </summary>
        public void Clear()
        {
            // Resets only the edit fields. Row stays selected, so a later update still targets the
            // same item.
            Source = null;
            LocalInfo = "";
            Time = null;
            Location = "";
            Info = "";
            Memo = "";
            Status = null;
        }

        /// <summary>
        ///  删除
        /// </summary>
        public void Delete()
        {

            // Collects the ID of every row whose IsSelected value parses as true. bool.Parse
            // accepts True or False in any letter case and throws on other text.
            var deleteData = Data == null ? new List<string>() : Data.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
            if (deleteData.Count > 0)
            {

                // Every checked row must have SOURCE equal to PROVIDER, compared in upper case.
                // One row with any other source, including a database null that reads as "", stops
                // the whole delete with a hint before any confirmation.
                foreach (var i in Data.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["SOURCE"].ToString()).ToList())
                {
                    if (i != null && !"PROVIDER".Equals(i.ToString().ToUpper()))
                    {
                        MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Msg.TrackingMsg1"));
                        return;
                    }
                }

                // Nothing is sent unless the user answers the confirmation with OK.
                if (MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.ConfirmDeleteSelected", "Lang.OrderTrack"), WELRINO.Base.Data.Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    // The body is an array with one object per checked row. For example, checked
                    // rows 7 and 9 give [{"id":7},{"id":9}].
                    List<object> list = new List<object>();
                    foreach (var id in deleteData)
                    {
                        var dic = new Dictionary<string, long>();
                        dic.Add("id", long.Parse(id.ToString()));
                        list.Add(dic);
                    }
                    try
                    {
                        string input = JsonConvert.SerializeObject(list);
                        Result<int?> rt = DataRequest.Post<int?>("/tracking/delete", input, 300000);
                        if (rt.Status == "success")
                        {
                            MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.DeleteSuccess"));
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.DeleteFailed") + " " + EH.Parse(rt.Message));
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
                MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        /// <summary>
        ///  查看消息
        /// </summary>
        public void ViewMessage()
        {
            try
            {
                 DataTable dt=new DataTable();  
                // Single quotes in the waybill number are doubled before it goes into the literal.
                // The inner query sorts successful log rows newest first, and rownum=1 keeps only
                // that newest one.
                string sql = string.Format(@"select * from (select * from t_tracking_log t
                                                 where t.result='Success' and t.waybill_num='{0}'
                                                  order by t.request_time desc) where rownum=1", WaybillNum?.Replace("'", "''"));
                dt = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse, true);
                // If no log row matches, the loop does not run, Response stays empty and the
                // dialog opens blank.
                if (dt == null) return;
                Response = "";
                foreach (DataRow i in dt.Rows)
                {
                    Response = i["RESPONSE"] == null ? "" : i["RESPONSE"].ToString();
                }
                // The window's DataContext must be a MessageViewModel. Otherwise the as-cast
                // yields null, and the assignment on the next line throws into the catch.
                var window = new MessageWidow();
                (window.DataContext as MessageViewModel).Response = Response;
                // ShowDialog blocks until the message window is closed.
                window.ShowDialog();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        ///  个性化抓取
        /// </summary>
        public void GrabInformation()
        {
            try
            {
                // Sends the waybill number under the key id in a one-element array; waybill W1
                // gives [{"id":"W1"}]. A null WaybillNum is sent as JSON null.
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("id",WaybillNum);
                var list = new List<object>() { dic };
                string aa = JsonConvert.SerializeObject(list);
                var rt = DataRequest.Post<Object>("/tracking/waybillNum", aa, 300000);
                // Success only shows a message and does not call Query, so newly fetched items
                // appear after Refresh or another Query.
                if (rt.Status == "success")
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.RunSuccess"));
                }
                else
                {
                    // Here the server message is appended as it comes, with no space and without
                    // EH.Parse, unlike the other actions.
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.RunFailed")+rt.Message);
                }
            }catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            
        }
        /// <summary>
        ///  刷新
        /// </summary>
        public void Refresh()
        {
            Query();
        }

        /// <summary>
        ///  时间戳(秒)转本地时间
        /// </summary>
        public static DateTime GetTime(string timeStamp)
        {
            // The start is 1970-01-01 taken as UTC and converted to local time. Appending seven
            // zeros multiplies the seconds by 10,000,000 ticks per second, so "60" becomes
            // 600000000 ticks, one minute after that start. Text that is not an integer makes
            // long.Parse throw.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long ticks = long.Parse(timeStamp + "0000000");
            TimeSpan offset = new TimeSpan(ticks);
            return startTime.Add(offset);
        }

    }
    #endregion

}
