/*
 * Backs a WPF screen that shows and edits the tracking entries of one inbound order, and a second
 * window that lists that order's packages and their detail lines. InboundOrderTrackingViewModel
 * reads the order header and its tracking rows by Id in Query, then works out how many days have
 * passed since the newest entry. Select copies the chosen Row into the form properties. Add and
 * update post those properties to the tracking service, and Delete posts the checked row IDs; each
 * of the three re-runs Query on success. InBoundPackDetailWindowViewModel reads the order ID from
 * ParaRow on load and lists the order's packages. A double-click on a package loads its details,
 * and SaveDetail posts each detail row back.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Utils;
using WELRINO.Base.ViewModels.CustomerManage;
using WELRINO.Base.ViewModels.Service;
using WELRINO.Base.Views.Service;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    /// <summary>
    /// Plain holder for two nullable integer values; each stays null until it is assigned.
    /// </summary>
    class TransportParam
    {
        public int? insuraned { get; set; }
        public int? refundTax { get; set; }
    }
    /// <summary>
    /// Every property raises PropertyChanged under its own name, so the bound screen refreshes when
    /// a method assigns it.
    /// </summary>
    public class InboundOrderTrackingViewModel : NotificationObject
    {
        /// <summary>
        /// Holds a VisibilityModel value for the delete button; Query sets this and the add and
        /// update flags to COLLAPSED on every run.
        /// </summary>
        private string _isHiddenDeleteCommand;
        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set
            {
                _isHiddenDeleteCommand = value;
                RaisePropertyChanged("IsHiddenDeleteCommand");
            }
        }
        private string _isHiddenAddCommand;
        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set
            {
                _isHiddenAddCommand = value;
                RaisePropertyChanged("IsHiddenAddCommand");
            }
        }
        private string _isHiddenUpdateCommand;
        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set
            {
                _isHiddenUpdateCommand = value;
                RaisePropertyChanged("IsHiddenUpdateCommand");
            }
        }
        private DateTime? _compareDate;
        public DateTime? CompareDate
        {
            get { return _compareDate; }
            set
            {
                _compareDate = value;
                RaisePropertyChanged("CompareDate");
            }
        }
        /// <summary>
        /// Key of the inbound order. Query turns a null Id into 0 before building its SQL, and Add
        /// and update send it as sendOrderId.
        /// </summary>
        private int? _id;
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }
        /// <summary>
        /// Tracking rows from Query, newest first. Query asks for them with
        /// DataColumnUtils.IsSelectedDefaultFalse, and Delete reads each row's IsSelected value.
        /// </summary>
        private DataTable _data;
        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }
        /// <summary>
        /// Grid row currently chosen. Select copies its columns into the form, and update takes its
        /// ID column as the key of the entry to change.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        /// <summary>
        /// Filled from the order's SHIPPING_NUM column. ViewMessage uses it as the log lookup key,
        /// and GrabInformation posts it.
        /// </summary>
        private string _waybillNum;
        public string WaybillNum
        {
            get { return _waybillNum; }
            set
            {
                _waybillNum = value;
                RaisePropertyChanged("WaybillNum");
            }
        }

        /// <summary>
        /// Filled from the order's TRANSPORT_NUM column, with a null column read as an empty
        /// string.
        /// </summary>
        private string _transferNum;
        public string TransferNum
        {
            get { return _transferNum; }
            set
            {
                _transferNum = value;
                RaisePropertyChanged("TransferNum");
            }
        }
        /// <summary>
        /// TIME of the first tracking row. Query sorts the rows by time descending, so this is the
        /// latest event.
        /// </summary>
        private DateTime? _updateTime;
        public DateTime? Updatetime
        {
            get { return _updateTime; }
            set
            {
                _updateTime = value;
                RaisePropertyChanged("Updatetime");
            }
        }
        /// <summary>
        /// Whole calendar days from Updatetime to today. It is never below 0 and is forced to 0 for
        /// order statuses 50, 60 and 70.
        /// </summary>
        private int? _day;
        public int? Day
        {
            get { return _day; }
            set
            {
                _day = value;
                RaisePropertyChanged("Day");
            }
        }
        /// <summary>
        /// This field backs Status below, and _orderStatus (declared further down) backs
        /// OrderStatus.
        /// </summary>
        private int? _status;
        /// <summary>
        /// STATUS of the order row itself, which Query compares with 50, 60 and 70 when it sets
        /// Day.
        /// </summary>
        public int? OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                _orderStatus = value;
                RaisePropertyChanged("OrderStatus");
            }
        }

        private int? _orderStatus;
        /// <summary>
        /// Status of the tracking entry being edited. Select fills it, Add and update send it, and
        /// Clear resets it to null.
        /// </summary>
        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }
        private string _networkConfiguration;
        public string NetworkConfiguration
        {
            get { return _networkConfiguration; }
            set
            {
                _networkConfiguration = value;
                RaisePropertyChanged("NetworkConfiguration");
            }
        }
        private string _tracking;
        public string Tracking
        {
            get { return _tracking; }
            set
            {
                _tracking = value;
                RaisePropertyChanged("Tracking");
            }
        }
        /// <summary>
        /// SOURCE of the selected tracking row. Clear sets it to null, while the other text fields
        /// go to an empty string.
        /// </summary>
        private string _source;
        public string Source
        {
            get { return _source; }
            set
            {
                _source = value;
                RaisePropertyChanged("Source");
            }
        }
        private DateTime? _originalTime;
        public DateTime? OriginalTime
        {
            get { return _originalTime; }
            set
            {
                _originalTime = value;
                RaisePropertyChanged("OriginalTime");
            }
        }
        private string _originalLocation;
        public string OriginalLocation
        {
            get { return _originalLocation; }
            set
            {
                _originalLocation = value;
                RaisePropertyChanged("OriginalLocation");
            }
        }
        /// <summary>
        /// Sent as pos. Select fills it from the POS column, and Track fills it from the dialog.
        /// </summary>
        private string _localInfo;
        public string LocalInfo
        {
            get { return _localInfo; }
            set
            {
                _localInfo = value;
                RaisePropertyChanged("LocalInfo");
            }
        }
        /// <summary>
        /// Only Track sets this, from the dialog result; neither Add nor update sends it.
        /// </summary>
        private string _trackingStatus;
        public string TrackingStatus
        {
            get { return _trackingStatus; }
            set
            {
                _trackingStatus = value;
                RaisePropertyChanged("TrackingStatus");
            }
        }
        /// <summary>
        /// Event time sent as time. Select only replaces it under the condition checked there.
        /// </summary>
        private DateTime? _time;
        public DateTime? Time
        {
            get { return _time; }
            set
            {
                _time = value;
                RaisePropertyChanged("Time");
            }
        }
        /// <summary>
        /// Sent as place and filled from the PLACE column.
        /// </summary>
        private string _location;
        public string Location
        {
            get { return _location; }
            set
            {
                _location = value;
                RaisePropertyChanged("Location");
            }
        }
        private string _info;
        public string Info
        {
            get { return _info; }
            set
            {
                _info = value;
                RaisePropertyChanged("Info");
            }
        }
        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                RaisePropertyChanged("Memo");
            }
        }
        /// <summary>
        /// RESPONSE text of the newest successful log row for the waybill, handed to the message
        /// window by ViewMessage.
        /// </summary>
        private string _response;
        public string Response
        {
            get { return _response; }
            set
            {
                _response = value;
                RaisePropertyChanged("Response");
            }
        }
        #region 命令
        //查询
        public DelegateCommand QueryCommand { get; private set; }
        //新增
        public DelegateCommand AddCommand { get; private set; }
        //更新
        public DelegateCommand UpdateCommand { get; private set; }
        //选择
        public DelegateCommand SelectCommand { get; private set; }
        //清除
        public DelegateCommand ClearCommand { get; private set; }
        //删除
        public DelegateCommand DeleteCommand { get; private set; }
        //查看报文
        public DelegateCommand ViewMessageCommand { get; private set; }
        //抓取信息
        public DelegateCommand GrabInformationCommand { get; private set; }
        //刷新
        public DelegateCommand RefreshCommand { get; private set; }
        //选定信息
        public DelegateCommand TrackCommand { get; private set; }
        #endregion
        /// <summary>
        /// Binds each command to its method. No can-execute predicate is given, so Prism treats
        /// every command as always executable.
        /// </summary>
        public InboundOrderTrackingViewModel()
        {
            //查询
            QueryCommand = new DelegateCommand(Query);
            //新增
            AddCommand = new DelegateCommand(Add);
            //更新
            UpdateCommand = new DelegateCommand(update);
            //选择
            SelectCommand = new DelegateCommand(Select);
            //清除
            ClearCommand = new DelegateCommand(Clear);
            //删除
            DeleteCommand = new DelegateCommand(Delete);
            //查看报文
            ViewMessageCommand = new DelegateCommand(ViewMessage);
            //抓取信息
            GrabInformationCommand = new DelegateCommand(GrabInformation);
            //刷新
            RefreshCommand = new DelegateCommand(Refresh);
            //选定信息
            TrackCommand = new DelegateCommand(Track);

        }
        /// <summary>
        /// 选定信息
        /// </summary>
        public void Track()
        {
            // Opens the dialog modally. Only a true result copies the values; a cancel or close
            // (false or null) leaves the form as it was. The dialog's StandardInfo goes into Info.
            TrackSelectedWindow trackSelectedWindow = new TrackSelectedWindow();
            bool? res = trackSelectedWindow.ShowDialog();
            if (res == true)
            {
                TrackingStatus = (trackSelectedWindow.DataContext as TrackSelectedViewModel).TrackingStatus;
                LocalInfo = (trackSelectedWindow.DataContext as TrackSelectedViewModel).LocalInfo;
                Info = (trackSelectedWindow.DataContext as TrackSelectedViewModel).StandardInfo;
            }
        }
        public void Query()
        {
            try
            {
                // Hides the add, update and delete buttons on every load, whatever their earlier
                // state.
                IsHiddenAddCommand = VisibilityModel.COLLAPSED;
                IsHiddenUpdateCommand = VisibilityModel.COLLAPSED;
                IsHiddenDeleteCommand = VisibilityModel.COLLAPSED;
                // A null Id becomes 0 so the formatted condition reads '0' instead of an empty
                // value.
                if (Id == null) { Id = 0; }
                string sql = @"SELECT * FROM t_sendin_order o 
                                            where o.id ='{0}'";
                sql = string.Format(sql, Id);
                // Returns the order row as column-to-value pairs. The header fields are only
                // reassigned when a row comes back; otherwise they keep their earlier values.
                var parms = DataRequest.QueryDictionary(sql);
                if (parms != null && parms.Count > 0)
                {
                    // A null column gives an empty string instead of throwing on ToString.
                    WaybillNum = parms["SHIPPING_NUM"] == null ? "" : parms["SHIPPING_NUM"].ToString();
                    TransferNum = parms["TRANSPORT_NUM"] == null ? "" : parms["TRANSPORT_NUM"].ToString();
                    OrderStatus = Converter.Convert<int?>(parms["STATUS"]);
                }
                // Lists the order's tracking rows sorted by time descending, so row 0 is always
                // the newest event when any rows exist.
                string baseSql = @" select
                                                   ti.id,
                                                   ti.source,
                                                   ti.time,
                                                   ti.place,
                                                  
                                                   ti.pos,
                                                   ti.info,
                                                   ti.status,
                                                   ti.memo,
                                                   ti.create_user,
                                                   ti.modify_user,
                                                   ti.create_date,
                                                   ti.modify_date
                                                   from T_ORDER_TRACK ti
                                                where ti.send_order_id ={0}
                                             order by ti.time desc";
                baseSql = string.Format(baseSql, Id, Id);
                Data = DataRequest.Query(baseSql, DataColumnUtils.IsSelectedDefaultFalse, true);
                if (Data != null && Data.Rows.Count > 0)
                {
                    // Row 0 holds the latest TIME because of the descending sort above.
                    Updatetime = Converter.Convert<DateTime?>(Data.Rows[0]["TIME"]);
                    if (Updatetime.HasValue)
                    {
                        // Both sides are cut to the date by formatting as yyyy-MM-dd and parsing
                        // back, so the time of day is ignored. An event at 23:50 yesterday gives 1
                        // at 00:10 today, and an event at 00:10 today gives 0 at 23:50 today.
                        Day = (DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")) - DateTime.Parse(Updatetime.Value.ToString("yyyy-MM-dd"))).Days;
                    }
                    // An event dated in the future makes the difference negative, so it is clamped
                    // to 0 here, as is a null Day.
                    if (Day == null || Day <= 0)
                    {
                        Day = 0;
                    }
                    // For order statuses 50, 60 and 70 the day count is shown as 0 whatever the
                    // gap is.
                    if (OrderStatus == 50 || OrderStatus == 60 || OrderStatus == 70)
                    {

                        Day = 0;
                    }


                }
            }
            catch (Exception ex)
            {
                // Any failure is shown as text. Properties assigned before the failure keep their
                // new values.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 新增
        /// </summary>
        public void Add()
        {
            try
            {
                // The anonymous object's property names become the JSON keys. Location is sent as
                // place and LocalInfo as pos; the values come from the form properties, not from
                // Row.
                var postData = JsonConvert.SerializeObject(new { sendOrderId = Id, time = Time, place = Location, info = Info, pos = LocalInfo, status = Status, memo = Memo });

                // The reply carries a Status and a Message. Only the exact text "success" counts
                // as success.
                var resultObj = DataRequest.Post<int?>("/tracking/add", postData);
                if (resultObj.Status == "success")
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.AddSuccess"));
                    // Reloads so the new entry appears and Day is worked out again from the newest
                    // time.
                    Query();
                }
                else
                {
                    // The server's message is added straight after the localized failure text.
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.AddFailed") + resultObj.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// 更新
        /// </summary>
        public void update()
        {
            try
            {
                // If Row itself is null, this indexer throws, and the catch below shows the
                // exception text.
                if (Row["ID"] == null)
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.Validate.Required", "Lang.OrderId"));
                    return;
                }

                // The ID is parsed from the row's text as a long. Every other field comes from the
                // form, so Select must have filled the form from this same row first, or other
                // values are saved under this ID.
                var postData = JsonConvert.SerializeObject(new { id = long.Parse(Row["ID"].ToString()), sendOrderId = Id, time = Time, place = Location, info = Info, pos = LocalInfo, status = Status, memo = Memo });
                var resultObj = DataRequest.Post<int?>("/tracking/update", postData);
                if (resultObj.Status == "success")
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.UpdateSuccess"));
                    // Reloads the grid so the changed entry shows in its sorted place.
                    Query();
                }
                else
                {
                    MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.UpdateFailed") + resultObj.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
        }

    }
    /// <summary>
    /// 选中
    /// </summary>
    public void Select()
    {
        // With nothing selected, the form is left untouched.
        if (Row == null) { return; }
        try
        {
                // A converted value equal to new DateTime() (DateTime.MinValue) keeps the earlier
                // Time. A null result does not equal it under lifted comparison, so Time is set to
                // null.
                if (Converter.Convert<DateTime?>(Row["TIME"]) != new DateTime())
            {
                Time = Converter.Convert<DateTime?>(Row["TIME"]);
            }
            // Null columns become empty strings so the bound text boxes always get a string.
            Source = Row["SOURCE"] == null ? "" : Row["SOURCE"].ToString();
            LocalInfo = Row["POS"] == null ? "" : Row["POS"].ToString();
            Location = Row["PLACE"] == null ? "" : Row["PLACE"].ToString();
            Info = Row["INFO"] == null ? "" : Row["INFO"].ToString();
            Memo = Row["MEMO"] == null ? "" : Row["MEMO"].ToString();
            // Converted to a nullable int, so the status field can be blank.
            Status = Converter.Convert<int?>(Row["STATUS"]);
        }
            catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }

    }
    /// <summary>
    /// 清除
    /// </summary>
    public void Clear()
    {
        // Empties the form. Source goes to null and Time and Status to null, while the text fields
        // get an empty string.
        Source = null;
        LocalInfo = "";
        Time = null;
        Location = "";
        Info = "";
        Memo = "";
        Status = null;
    }
    /// <summary>
    /// 删除
    /// </summary>
    public void Delete()
    {
        // A row counts as checked when its IsSelected text parses as true. bool.Parse accepts only
        // "True" or "False" in any letter case.
        List<string> selectedStrIds = Data.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
        if (selectedStrIds.Count > 0)
        {
            List<string> selectedDesc = Data.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["SOURCE"].ToString()).ToList();

            // Only an OK answer goes on to build and send the request; Cancel does nothing.
            if (System.Windows.MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.ConfirmDeleteSelected", "Lang.OrderTrack"), WELRINO.Base.Data.Language.Get("Lang.Title.Hint"), System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
            {
                // Builds a JSON array with one {"id": n} object per checked row. For checked IDs
                // "12" and "15", the body is [{"id":12},{"id":15}].
                List<object> objList = new List<object>();
                foreach (var item in selectedStrIds)
                {
                    Dictionary<string, Int64> dic = new Dictionary<string, Int64>();
                    dic.Add("id", Int64.Parse(item.ToString()));
                    objList.Add(dic);
                }
                try
                {
                    var postData = JsonConvert.SerializeObject(objList);

                    // All checked rows go to the server in a single request, so the server accepts
                    // or rejects them together.
                    var resultObj = DataRequest.Post<int?>("/tracking/delete", postData);
                    if (resultObj.Status == "success")
                    {
                        MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.DeleteSuccess"));
                        Query();
                    }
                    else
                    {
                        MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.DeleteFailed") + " " + resultObj.Message);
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
            // Shown when no row is checked, and nothing is sent.
            MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.PleaseCheckTheSata"));
        }
    }
    /// <summary>
    ///查看报文
    /// </summary>
    public void ViewMessage()
    {
        try
        {
            DataTable detailDt = new DataTable();
            // The inner query sorts the successful log rows for the waybill newest first, and the
            // outer rownum=1 keeps the first, so at most one row returns. Single quotes are
            // doubled, so O'B becomes 'O''B', and a null waybill is searched as an empty value.
            string baseSql = string.Format(@"select * from (select * from t_tracking_log t
                                                 where t.result='Success' and t.waybill_num='{0}'
                                                  order by t.request_time desc) where rownum=1", (WaybillNum ?? "").Replace("'", "''"));
            detailDt = DataRequest.Query(baseSql, DataColumnUtils.IsSelectedDefaultFalse, true);
            // A null result returns without opening the window.
            if (detailDt == null) { return; }
            // Cleared first so the window shows empty text when no log row matches.
            Response = "";
            foreach (DataRow row1 in detailDt.Rows)
            {
                Response = row1["RESPONSE"] == null ? "" : row1["RESPONSE"].ToString();
            }
            // The window's DataContext must be a MessageViewModel, or the cast below gives null
            // and throws.
            MessageWidow messageWindow = new MessageWidow();
            (messageWindow.DataContext as MessageViewModel).Response = Response;
            messageWindow.ShowDialog();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
    }
    /// <summary>
    ///抓取信息
    /// </summary>
    public void GrabInformation()
    {
        try
        {
            // The body is [{"id": WaybillNum}]: the waybill number is sent under the key id.
            Dictionary<string, object> mapBmp = new Dictionary<string, object>();
            mapBmp.Add("id", WaybillNum);
            List<object> objList = new List<object>();
            objList.Add(mapBmp);
            var postData = JsonConvert.SerializeObject(objList);

            var resultObj = DataRequest.Post<object>("/tracking/waybillNum", postData);
            if (resultObj.Status == "success")
            {
                // Unlike Add, a successful run does not call Query. The grid shows fetched entries
                // only after Refresh.
                MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.RunSuccess"));
            }
            else
            {
                MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.RunFailed") + resultObj.Message);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
    }
    /// <summary>
    /// 刷新
    /// </summary>
    public void Refresh()
    {
        // Re-runs Query with the current Id, which also hides the three buttons again.
        Query();
    }
    //time是timestamp
    public static DateTime GetTime(string timeStamp)
    {
        // Takes the epoch in local time, shifted by the current zone's offset.
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Adding seven zeros multiplies the seconds by 10,000,000 ticks per second. For example,
        // "60" becomes 600000000 ticks, which is 60 seconds after the local epoch. Text that is
        // not an integer makes long.Parse throw.
        long lTime = long.Parse(timeStamp + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
    }
    /// <summary>
    /// Gives the whole days between the two times as text. Duration makes the order of the
    /// arguments irrelevant, so 36 hours either way gives "1". Any exception leaves the result
    /// null.
    /// </summary>
    private string DateDiff(DateTime DateTime1, DateTime DateTime2)
    {
        string dateDiff = null;
        try
        {
            TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
            TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
            TimeSpan ts = ts1.Subtract(ts2).Duration();
            dateDiff = ts.Days.ToString();
        }
        catch
        {
        }
        return dateDiff;
    }
}

/// <summary>
/// One tracking event, with every field held as a string; the date is kept as raw text and is not
/// parsed here.
/// </summary>
class trackItem
{
    /// <summary>
    /// 可能为空
    /// 到达城市（美国独有）
    /// </summary>
    public string city { get; set; }
    /// <summary>
    /// 必带，正确格式：2019-01-01 10:10:10 时间有可能为空，此时需要自动截取
    /// </summary>
    public string date { get; set; }
    /// <summary>
    /// 必带，中文，用于前台展现
    /// </summary>
    public string status { get; set; }
    /// <summary>
    /// 可能为空
    /// 到达城市邮编（仅限美国）
    /// </summary>
    public string state_id { get; set; }
    /// <summary>
    /// 非标准字段，原样保留，英文，中文皆可能
    /// </summary>
    public string note { get; set; }
    /// <summary>
    /// 可能为空
    /// 有值代表、包裹异常 ,内容是英文
    /// </summary>
    public string error { get; set; }
    /// <summary>
    /// 可能为空
    /// 有值代表、包裹异常 ,代码
    /// </summary>
    public string error_id { get; set; }
    /// <summary>
    /// 可能为空
    /// UPS独有字段，没有任何备注
    /// </summary>
    public string tk { get; set; }
    /// <summary>
    /// 可能为空
    /// UPS独有字段，B开头的代码（无需关注，只做保留以便后续把问题发给服务端）
    /// </summary>
    public string tk_iid { get; set; }
}

    /// <summary>
    /// Drives the package window. Loaded lists the packages of the order in ParaRow, RowDoubleClick
    /// loads the details of the package in Row, and SaveDetail posts the edited detail rows back.
    /// </summary>
    internal class InBoundPackDetailWindowViewModel : NotificationObject
    {
        /// <summary>
        /// 加载命令
        /// </summary>
        public DelegateCommand LoadedCommand { get; set; }
        /// <summary>
        /// 保存明细命令
        /// </summary>
        public DelegateCommand SaveDetailCommand { get; set; }

        /// <summary>
        /// 卸载
        /// </summary>
        public DelegateCommand UnLoadedCommand { get; set; }
        /// <summary>
        /// 刷新
        /// </summary>
        public DelegateCommand RefreshCommand { get; set; }
        /// <summary>
        /// 查询
        /// </summary>
        public DelegateCommand QueryCommand { get; set; }
        /// <summary>
        /// 双击
        /// </summary>
        public DelegateCommand RowDoubleClickCommand { get; set; }
        public Action<string> SearchAction { get; set; }
        public DelegateCommand<string> MenuCommand { get; set; }
        /// <summary>
        /// RefreshRow uses this as a subquery, so it must select an id column for the outer filter.
        /// </summary>
        private string BaseSql;
        private string BaseSqlOrder;

        private bool? _isLoading = false;
        /// <summary>
        /// 加载时刷新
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
        /// <summary>
        /// Packages of the current order. Loaded replaces the whole table, while RefreshRow patches
        /// rows in place.
        /// </summary>
        private DataTable _dataList;
        /// <summary>
        /// 数据集
        /// </summary>
        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                RaisePropertyChanged("DataList");
            }
        }

        /// <summary>
        /// Detail lines of the double-clicked package. SaveDetail walks every row in it.
        /// </summary>
        private DataTable _detailList;
        /// <summary>
        /// 数据集
        /// </summary>
        public DataTable DetailList
        {
            get { return _detailList; }
            set
            {
                _detailList = value;
                RaisePropertyChanged("DetailList");
            }
        }
        private DataRowView _detailRow;
        /// <summary>
        /// 选中行
        /// </summary>
        public DataRowView DetailRow
        {
            get { return _detailRow; }
            set
            {
                _detailRow = value;
                RaisePropertyChanged("DetailRow");
            }
        }
        /// <summary>
        /// Row passed in from the order list; Loaded reads its ID column as the order key.
        /// </summary>
        private DataRowView _paraRow;

        /// <summary>
        /// 选中行
        /// </summary>
        public DataRowView ParaRow
        {
            get { return _paraRow; }
            set
            {
                _paraRow = value;
                RaisePropertyChanged("ParaRow");
            }
        }
        /// <summary>
        /// Package row the user chose; RowDoubleClick reads its ID.
        /// </summary>
        private DataRowView _row;
        /// <summary>
        /// 选中行
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        private int? _selectedIndex;

        /// <summary>
        /// 选中行
        /// </summary>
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
        /// 构造器
        /// </summary>
        public InBoundPackDetailWindowViewModel()
        {
           
            // Wires the load, save, unload, refresh and double-click commands to their methods.
            LoadedCommand = new DelegateCommand(Loaded);
            SaveDetailCommand = new DelegateCommand(SaveDetail);
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            RefreshCommand = new DelegateCommand(Refresh);
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);
        }
        /// <summary>
        /// 保存明细
        /// </summary>
        private void SaveDetail()
        { string result = "";
            // Sends one POST per detail row and keeps going after a failure. Each failure shows
            // its own message and adds its text to result. For three rows where the second fails,
            // the user sees one failure message and no success message.
            foreach (DataRow row in DetailList.Rows)
            {
                if (row != null)
                {
                    // Only ID is converted, to int. RECEIVE_QTY and MEMO go out as raw cell
                    // values.
                    var postData = JsonConvert.SerializeObject(new {id = Converter.Convert<int>(row["ID"]),
                        receiveQty = row["RECEIVE_QTY"],
                        memo = row["MEMO"]});
                    var resultObj = DataRequest.Post<int?>("Primary/sendin/package/detail", postData);
                    if (resultObj.Status != "success")
                    {
                        result += resultObj.Message;
                        MessageUtils.SaveFailed(resultObj.Message);
                    }
                }
            }
            // The success message appears only while no failure text has been collected.
            if (result == "")
            {
                MessageUtils.SaveSuccess();
            }
        }
        /// <summary>
        /// 加载
        /// </summary>
        private void Loaded()
        {
            try
            {
                var id = ((int?)Converter.Convert<int>(ParaRow?["ID"]));
                if (id == null)
                {
                    return;
                }
                // Fetches every package whose sendin_order_id equals the order key.
                DataList = DataRequest.Query(string.Format("SELECT * FROM t_package where sendin_order_id = {0} ", id), DataColumnUtils.IsSelectedDefaultFalse, true);

            }
            catch (Exception)
            {

                // A bare throw rethrows with the original stack trace, so the error reaches
                // whoever ran the command.
                throw;
            }
        }

        /// <summary>
        /// 卸载
        /// </summary>
        private void UnLoaded()
        {

        }
        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {

        }
        /// <summary>
        /// 物品查询
        /// </summary>
        /// <param name="str"></param>
        public void Search(string str)
        {
        }

        /// <summary>
        /// 双击行，加载明细
        /// </summary>
        private void RowDoubleClick()
        {
            try
            {
                // A null ID leaves DetailList as it was.
                var id = Converter.Convert<int?>(Row["ID"]);
                if (id != null)
                {

                    // Replaces DetailList with every detail line whose package_id matches the
                    // chosen package.
                    DetailList = DataRequest.Query(string.Format(@"SELECT * FROM t_package_detail where package_id  ={0}", id), DataColumnUtils.IsSelectedDefaultFalse, true);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// 刷新某条记录
        /// </summary>
        /// <param name="id">行ID</param>
        private void RefreshRow(int? id)
        {
            // Re-reads one row through BaseSql and copies its values into the matching DataList
            // rows. The grid keeps its row objects, so only that row's values change.
            if (id == null) { return; }
            string refreshListSql = string.Format(@"select * from
                                            ( {0} ) where id={1} ", BaseSql, id);
            DataTable result = DataList.Clone();
            result = DataRequest.Query(refreshListSql, DataColumnUtils.IsSelectedDefaultTrue, true);
            // Uses the first returned row. The query filters by id, so one row is expected.
            DataRow tableRow = result?.Rows[0];

            // DataTable.Select filters by text such as "[ID] = 5". Every matching row receives the
            // new values, so the fetched row's columns must line up with DataList's.
            DataList.Select(string.Format("[ID] = {0}", id)).ToList().ForEach(r =>
            {
                r.ItemArray = tableRow.ItemArray;
            });
        }
    }
}
