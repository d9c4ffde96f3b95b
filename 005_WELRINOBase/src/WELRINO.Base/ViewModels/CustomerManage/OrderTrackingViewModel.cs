/*
 * Lets a user view and edit the tracking entries of one order. Query copies the order's header
 * fields from ParaRow and loads that order's rows from t_tracking_item into Data. Select copies
 * the grid's selected Row into the edit properties. Add and update post those properties as JSON
 * to the service, then run Query again so the grid reloads. Delete, ViewMessage and
 * GrabInformation act on checked rows or on the waybill number that Query stored, so Query has to
 * run after ParaRow is set. Every failure, whether from the service or from an exception, is shown
 * in a message box and goes no further.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    /// <summary>
    /// Derives from Prism's NotificationObject, so each setter below raises PropertyChanged with
    /// its own property name, which keeps bound controls up to date.
    /// </summary>
    public class OrderTrackingViewModel : NotificationObject
    {
        #region Command
        /// <summary>
        /// Each command is created in the constructor with no can-execute predicate, so all of them
        /// stay enabled whatever the state.
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand SelectCommand { get; private set; }
        public DelegateCommand ClearCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand ViewMessageCommand { get; private set; }
        public DelegateCommand GrabInformationCommand { get; private set; }
        public DelegateCommand RefreshCommand { get; private set; }
        #endregion

        #region 属性
        /// <summary>
        /// These three visibility flags are stored as strings, and no method in this class assigns
        /// them; only a binding or an outside caller changes them.
        /// </summary>
        private string _isHiddenDeleteCommand;                              //隐藏删除按钮
        public string IsHiddenDeleteCommand
        {
            get { return _isHiddenDeleteCommand; }
            set { _isHiddenDeleteCommand = value; RaisePropertyChanged("IsHiddenDeleteCommand"); }
        }

        private string _isHiddenAddCommand;                              //隐藏添加按钮
        public string IsHiddenAddCommand
        {
            get { return _isHiddenAddCommand; }
            set { _isHiddenAddCommand = value; RaisePropertyChanged("IsHiddenAddCommand"); }
        }

        private string _isHiddenUpdateCommand;                              //隐藏更新按钮
        public string IsHiddenUpdateCommand
        {
            get { return _isHiddenUpdateCommand; }
            set { _isHiddenUpdateCommand = value; RaisePropertyChanged("IsHiddenUpdateCommand"); }
        }


        private DateTime? _compareDate;
        public DateTime? CompareDate
        {
            get { return _compareDate; }
            set { _compareDate = value; RaisePropertyChanged("CompareDate"); }
        }
        /// <summary>
        /// Filled by Query from ParaRow["ID"], then used as the order_id filter in Query's SQL and
        /// as orderId in the Add and update payloads.
        /// </summary>
        private int? _id;                                               //运单id
        public int? Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }
        private DataTable _data;
        public DataTable Data
        {
            get { return _data; }
            set { _data = value; RaisePropertyChanged("Data"); }
        }
        /// <summary>
        /// The grid's selected tracking row; Select reads its columns into the edit fields, and
        /// update takes the record id from it.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }
        /// <summary>
        /// The order row handed in from outside; Query does nothing while it is null, so Id and
        /// WaybillNum stay unset.
        /// </summary>
        private DataRowView _paraRow;
        public DataRowView ParaRow
        {
            get { return _paraRow; }
            set { _paraRow = value; RaisePropertyChanged("ParaRow"); }
        }

        private string _waybillNum;
        public string WaybillNum
        {
            get { return _waybillNum; }
            set { _waybillNum = value; RaisePropertyChanged("WaybillNum"); }
        }
        private string _transferNum;
        public string TransferNum
        {
            get { return _transferNum; }
            set { _transferNum = value; RaisePropertyChanged("TransferNum"); }
        }
        /// <summary>
        /// Updatetime, Day, OrderStatus, TransferNum, WaybillNum and NetworkConfiguration are order
        /// header values that Query copies from ParaRow; no method sends them back.
        /// </summary>
        private DateTime? _updateTime;
        public DateTime? Updatetime
        {
            get { return _updateTime; }
            set { _updateTime = value; RaisePropertyChanged("Updatetime"); }
        }
        private int? _day;
        public int? Day
        {
            get { return _day; }
            set { _day = value; RaisePropertyChanged("Day"); }
        }
        /// <summary>
        /// OrderStatus reads and writes _orderStatus, and Status reads and writes _status; each
        /// field declared just above a property belongs to the other property.
        /// </summary>
        private int? _status;
        public int? OrderStatus
        {
            get { return _orderStatus; }
            set { _orderStatus = value; RaisePropertyChanged("OrderStatus"); }
        }
        private int? _orderStatus;
        public int? Status
        {
            get { return _status; }
            set { _status = value; RaisePropertyChanged("Status"); }
        }
        private string _networkConfiguration;
        public string NetworkConfiguration
        {
            get { return _networkConfiguration; }
            set { _networkConfiguration = value; RaisePropertyChanged("NetworkConfiguration"); }
        }

        private string _tracking;
        public string Tracking
        {
            get { return _tracking; }
            set { _tracking = value; RaisePropertyChanged("Tracking"); }
        }
        /// <summary>
        /// Set by Select and cleared by Clear, but never included in the Add or update payloads.
        /// </summary>
        private string _source;
        public string Source
        {
            get { return _source; }
            set { _source = value; RaisePropertyChanged("Source"); }
        }
        private DateTime? _originalTime;
        public DateTime? OriginalTime
        {
            get { return _originalTime; }
            set { _originalTime = value; RaisePropertyChanged("OriginalTime"); }
        }
        private string _originalLocation;
        public string OriginalLocation
        {
            get { return _originalLocation; }
            set { _originalLocation = value; RaisePropertyChanged("OriginalLocation"); }
        }
        private string _localInfo;
        public string LocalInfo
        {
            get { return _localInfo; }
            set { _localInfo = value; RaisePropertyChanged("LocalInfo"); }
        }

        /// <summary>
        /// Time, Location, Info, LocalInfo, Status and Memo make up the edit buffer: Select fills
        /// it, Clear empties it, and Add and update serialize it.
        /// </summary>
        private DateTime? _time;
        public DateTime? Time
        {
            get { return _time; }
            set { _time = value; RaisePropertyChanged("Time"); }
        }
        private string _location;
        public string Location
        {
            get { return _location; }
            set { _location = value; RaisePropertyChanged("Location"); }
        }
        private string _info;
        public string Info
        {
            get { return _info; }
            set { _info = value; RaisePropertyChanged("Info"); }
        }

        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set { _memo = value; RaisePropertyChanged("Memo"); }
        }
        /// <summary>
        /// Holds the response text of the latest successful log that ViewMessage loaded, or "" if
        /// there is none.
        /// </summary>
        private string _response;
        public string Response
        {
            get { return _response; }
            set { _response = value; RaisePropertyChanged("Response"); }
        }


        #endregion

        #region 构造函数
        public OrderTrackingViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            AddCommand = new DelegateCommand(Add);
            UpdateCommand = new DelegateCommand(update);
            SelectCommand = new DelegateCommand(Select);
            ClearCommand = new DelegateCommand(Clear);
            DeleteCommand = new DelegateCommand(Delete);
            ViewMessageCommand = new DelegateCommand(ViewMessage);
            GrabInformationCommand = new DelegateCommand(GrabInformation);
            RefreshCommand = new DelegateCommand(Refresh);
        }
        #endregion

        #region 查询
        /// <summary>
        /// Reloads the header fields and the tracking rows of the current order; Add, update,
        /// Delete and Refresh all call it after a change.
        /// </summary>
        public void Query()
        {
            try
            {
                if (ParaRow == null)
                {
                    return;
                }
                // A missing column makes the indexer throw, and the catch shows that as a message
                // box; Data is then left unchanged.
                this.WaybillNum = ParaRow["WAYBILL_NUM"].ToString();
                this.Updatetime = Converter.Convert<DateTime?>(ParaRow["TIME"]);
                this.NetworkConfiguration = ParaRow["TRACKING_NETWORK"].ToString();
                this.TransferNum = ParaRow["TRANSFER_NUM"].ToString();
                this.OrderStatus = Converter.Convert<int?>(ParaRow["STATUS"]);
                this.Day = Converter.Convert<int?>(ParaRow["DAYS"]);
                Id = Converter.Convert<int>(ParaRow["ID"]);
                // Id is a number, so formatting it into the SQL adds no quotes; the newest
                // tracking events come first.
                string sql = string.Format(@"select t.*  from  t_tracking_item t  where order_id = {0} order by time desc ", Id);
                // The IsSelectedDefaultFalse column option gives each row the IsSelected column
                // that Delete reads as its checkbox.
                Data = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region 新增
        /// <summary>
        /// Creates a tracking entry under the current order from the edit buffer; no Id field goes
        /// in, because this is a new record.
        /// </summary>
        public void Add()
        {
            try
            {
                string param = JsonConvert.SerializeObject(new
                {
                    orderId = Id,
                    time = this.Time,
                    location = this.Location,
                    info = this.Info,
                    localInfo = this.LocalInfo,
                    status = this.Status,
                    memo = this.Memo
                });

                // Only a Status of exactly "success" counts as success; any other value shows the
                // failure text parsed by EH.
                var Result = DataRequest.Post<int?>("/tracking/add", param, 300000);
                if (Result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.AddSuccess"));
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.AddFailed") + " " + EH.Parse(Result.Message));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        #endregion

        #region 更新
        /// <summary>
        /// Same payload as Add plus the id of the selected Row, so the service changes that record
        /// instead of adding one; if Row is null, the indexer throws and the catch shows the
        /// message.
        /// </summary>
        public void update()
        {
            try
            {
                if (Row["ID"] == null)
                {
                    MessageBox.Show(Language.Get("Lang.Validate.Required", "Lang.OrderId"));
                    return;
                }
                // The id goes through ToString and then long.Parse, so any cell text that is not
                // an integer raises a FormatException, which the catch reports.
                string param = JsonConvert.SerializeObject(new
                {
                    id = long.Parse(Row["ID"].ToString()),
                    orderId = Id,
                    time = this.Time,
                    location = this.Location,
                    info = this.Info,
                    localInfo = this.LocalInfo,
                    status = this.Status,
                    memo = this.Memo
                });

                var Result = DataRequest.Post<int?>("/tracking/update", param, 300000);
                if (Result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                    Query();
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + EH.Parse(Result.Message));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region 选择
        /// <summary>
        /// Copies the selected row into the edit buffer so the user can change it and then run
        /// update.
        /// </summary>
        public void Select()
        {
            if (Row == null)
            {
                return;
            }
            try
            {
                // Time is kept as before only when the converted value equals default(DateTime); a
                // null result compares unequal, so Time then becomes null.
                if (Converter.Convert<DateTime?>(Row["TIME"]) != new DateTime())
                {
                    this.Time = Converter.Convert<DateTime?>(Row["TIME"]);
                }
                // Null cells become "" here; other values, including DBNull, go through ToString.
                this.Source = Row["SOURCE"] == null ? "" : Row["SOURCE"].ToString();
                this.LocalInfo = Row["LOCAL_INFO"] == null ? "" : Row["LOCAL_INFO"].ToString();
                this.Location = Row["LOCATION"] == null ? "" : Row["LOCATION"].ToString();
                this.Info = Row["INFO"] == null ? "" : Row["INFO"].ToString();
                this.Memo = Row["MEMO"] == null ? "" : Row["MEMO"].ToString();
                this.Status = Converter.Convert<int?>(Row["STATUS"]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        #endregion

        #region 清空
        /// <summary>
        /// Source is reset to null while the text fields are reset to "", and Time and Status go
        /// back to null.
        /// </summary>
        public void Clear()
        {
            this.Source = null;
            this.LocalInfo = "";
            this.Time = null;
            this.Location = "";
            this.Info = "";
            this.Memo = "";
            this.Status = null;
        }
        #endregion

        #region 删除
        public void Delete()
        {
            // A row is checked when bool.Parse of its IsSelected text gives true; with no Data,
            // the list stays empty and the else branch asks the user to check rows.
            List<string> ids = Data == null ? new List<string>() : Data.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()))
                .Select(i => i["ID"].ToString()).ToList();

            if (ids.Count > 0)
            {
                // The whole delete stops before any confirmation if even one checked row has a
                // SOURCE other than "PROVIDER" in any letter case, for example "Manual".
                var sources = Data.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["SOURCE"].ToString()).ToList();
                foreach (var item in sources)
                {
                    if (item != null && !"PROVIDER".Equals(item.ToString().ToUpper()))
                    {
                        MessageBox.Show(Language.Get("Lang.Msg.TrackingMsg1"));
                        return;
                    }
                }

                // The request goes out only after the user presses OK; Cancel ends the method
                // without a message.
                if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.OrderTrack"),
                    Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel,
                    MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    // Each id becomes its own one-key object, so checked rows 12 and 15 serialize
                    // to [{"id":12},{"id":15}].
                    List<object> idList = new List<object>();
                    foreach (var i in ids)
                    {
                        Dictionary<string, long> w = new Dictionary<string, long>();
                        w.Add("id", long.Parse(i.ToString()));
                        idList.Add(w);
                    }
                    try
                    {
                        var param = JsonConvert.SerializeObject(idList);

                        var Result = DataRequest.Post<int?>("/tracking/delete", param, 300000);
                        if (Result.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + EH.Parse(Result.Message));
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
        #endregion

        #region 查看信息
        /// <summary>
        /// Shows the raw response of the newest successful tracking log for the current waybill in
        /// a text dialog.
        /// </summary>
        public void ViewMessage()
        {
            try
            {
                DataTable dt = new DataTable();
                // Each single quote is doubled so that the waybill number stays inside the SQL
                // string literal.
                string safeWaybillNum = (this.WaybillNum ?? "").Replace("'", "''");
                // The inner query sorts by request_time descending, and the outer rownum=1 keeps
                // only the first row, which is the latest successful request.
                string sqlDt = $@"select * from (select * from t_tracking_log t
                                                 where t.result='Success' and t.waybill_num='{safeWaybillNum}'
                                                  order by t.request_time desc) where rownum=1";
                dt = DataRequest.Query(sqlDt, DataColumnUtils.IsSelectedDefaultFalse, true);
                if (dt == null)
                {
                    return;
                }
                // Response is cleared before the loop, so when no log matches, the dialog shows
                // empty text instead of the previous response.
                this.Response = "";
                foreach (DataRow item in dt.Rows)
                {
                    this.Response = item["RESPONSE"] == null ? "" : item["RESPONSE"].ToString();
                }

                MessageUtils.ShowText("tips", this.Response);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region 抓取
        /// <summary>
        /// Asks the service to fetch tracking for the current waybill; success does not reload the
        /// grid, so the user has to run Refresh afterwards.
        /// </summary>
        public void GrabInformation()
        {
            try
            {
                var sendParam = new Dictionary<string, Object>();
                // The key is "id", but its value is the waybill number string; it is sent as a
                // one-item JSON array, for example [{"id":"AB123"}].
                sendParam.Add("id", WaybillNum);
                var outParam = JsonConvert.SerializeObject(new List<object>() { sendParam });
                var Result = DataRequest.Post<Object>("/tracking/waybillNum", outParam, 300000);
                if (Result.Status == "success")
                {
                    MessageBox.Show(Language.Get("Lang.RunSuccess"));
                }
                else
                {
                    // Unlike the other failure paths, the message is added as it stands, with no
                    // separating space and no EH.Parse.
                    MessageBox.Show(Language.Get("Lang.RunFailed") + Result.Message);
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region 刷新
        /// <summary>
        /// Reloads from the same ParaRow, so it has no effect until Query has found an order.
        /// </summary>
        public void Refresh()
        {
            Query();
        }
        #endregion

        #region 日期转换方法
        /// <summary>
        /// 转换为时间日期格式
        /// </summary>
        /// <param name="timeStamp">时间戳</param>
        /// <returns>格式化后本地DateTime时间</returns>
        public static DateTime GetTime(string timeStamp)
        {
            // The Unix epoch 1970-01-01 is moved to local time first, so the result is given in
            // the machine's time zone.
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)); //当地时区
            // Adding seven zeros multiplies the seconds by 10,000,000 to get 100-nanosecond ticks:
            // "60" becomes 600000000 ticks, which is one minute; text that is not a number makes
            // long.Parse throw.
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            return dateTimeStart.Add(toNow);
        }
        #endregion

        #region 计算商出天数差
        /// <summary>
        /// DateTime型的计算天数差
        /// </summary>
        /// <param name="DateTime1"></param>
        /// <param name="DateTime2"></param>
        /// <returns>天数差</returns>
        private string DateDiff(DateTime DateTime1, DateTime DateTime2)
        {
            // Returns null only if the subtraction throws, because the catch swallows the error
            // and leaves dateDiff unset.
            string dateDiff = null;
            try
            {
                TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
                TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
                // Duration makes the order of the two arguments irrelevant, and Days drops any
                // part of a day: Jan 1 00:00 to Jan 3 12:00 gives "2".
                TimeSpan ts = ts1.Subtract(ts2).Duration();
                dateDiff = ts.Days.ToString();
            }
            catch { }
            return dateDiff;
        }
        #endregion
    }
}
