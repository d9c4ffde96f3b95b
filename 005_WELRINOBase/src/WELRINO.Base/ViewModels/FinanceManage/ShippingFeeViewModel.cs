/*
 * View model behind a shipping-fee billing screen. Its filter properties are bound to the view,
 * and Query runs QueryData on a worker thread to build a SQL statement from whichever filters are
 * set and load unpaid send-out orders into DataList. Client fills the client filter from a modal
 * picker. CreateBill takes the rows the user ticked and posts their waybill numbers with their
 * single client id to the server. On success it re-runs Query so the list reflects the new state.
 * QueryData reads the filter properties on the worker thread, so the values in place when Query is
 * called decide the result.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.WIN;
using Newtonsoft.Json;
using Common;
using Common.Utils;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    class ShippingFeeViewModel : NotificationObject
    {
        private string _clientName;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                // Clearing the name to an empty string also drops the id, so the client filter
                // stops applying; a null name leaves ClientId unchanged.
                if (value == "") { this.ClientId = null; }
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }
        private int? _clientId;
        /// <summary>
        /// 客户Id
        /// </summary>
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }


        private DataTable _dataList;
        /// <summary>
        /// 查询数据集
        /// </summary>
        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                this.RaisePropertyChanged("DataList");
            }
        }

        private string _wayBillNum;
        /// <summary>
        /// 运单号
        /// </summary>
        public string WaybillNum
        {
            get { return _wayBillNum; }
            set
            {
                _wayBillNum = value;
                this.RaisePropertyChanged("WaybillNum");
            }
        }
        private string _sku;
        /// <summary>
        /// SKU
        /// </summary>
        public string SKU
        {
            get { return _sku; }
            set
            {
                _sku = value;
                this.RaisePropertyChanged("SKU");
            }
        }
        private DateTime? _beginDate;
        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? BeginDate
        {
            get { return _beginDate; }
            set
            {
                _beginDate = value;
                this.RaisePropertyChanged("BeginDate");
            }
        }
        private DateTime? _endDateData;
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? EndDate
        {
            get { return _endDateData; }
            set
            {
                _endDateData = value;
                this.RaisePropertyChanged("EndDate");
            }
        }
        private string _depotCode;
        /// <summary>
        /// 仓库代码
        /// </summary>
        public string DepotCode
        {
            get { return _depotCode; }
            set
            {
                _depotCode = value;
                this.RaisePropertyChanged("DepotCode");
            }
        }

        private string _modelCode;


        /// <summary>
        /// 运输方式代码
        /// </summary>
        public string ModelCode
        {
            get { return _modelCode; }
            set
            {
                _modelCode = value;
                this.RaisePropertyChanged("ModelCode");
            }
        }

        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand CreateBillCommand { get; private set; }
        private Visibility _isLoading = Visibility.Collapsed;
        public Visibility IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public ShippingFeeViewModel()
        {
            this.QueryCommand = new DelegateCommand(Query);
            this.ClientCommand = new DelegateCommand(Client);
            this.CreateBillCommand = new DelegateCommand(CreateBill);
        }
        /// <summary>
        /// Drives the busy indicator: Query shows it and CallBackMethod hides it when the worker
        /// finishes.
        /// </summary>
        private Visibility visible;
        public Visibility Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                RaisePropertyChanged("Visible");
            }
        }
        /// <summary>
        /// Returns at once; QueryData runs asynchronously and CallBackMethod runs when it ends,
        /// passing the delegate itself as state so the callback can call EndInvoke on it.
        /// </summary>
        void Query()
        {
            this.Visible = Visibility.Visible;
            delegateQuery dE = new delegateQuery(this.QueryData);//实例化委托对象，使方法作为参数传递到方法中
            AsyncCallback asyncCallback = new AsyncCallback(this.CallBackMethod);//实例化回调方法，使方法作为参数传递到方法中
            IAsyncResult result = dE.BeginInvoke(asyncCallback, dE);//启动异步调用

        }
        /// <summary>
        /// Runs after QueryData completes, not on the caller of Query. The indicator is hidden
        /// before EndInvoke, so it disappears even when the query threw; EndInvoke rethrows that
        /// exception and its message is shown.
        /// </summary>
        private void CallBackMethod(IAsyncResult ar)
        {
            this.Visible = Visibility.Hidden;
            try
            {
                ((delegateQuery)ar.AsyncState).EndInvoke(ar);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Doubles each single quote so the value stays inside the quoted SQL literal it is pasted
        /// into; for example O'Neil becomes O''Neil. Null passes through unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Each set filter appends one fragment beginning with AND, joined after the fixed
        /// status_payment&lt;&gt;1 condition; unset filters add nothing. For example, WaybillNum
        /// "A1" and SKU "x" give "AND ( t.waybill_num = 'A1') AND ( t.sku like '%x%')   order by
        /// t.waybill_num ".
        /// </summary>
        void QueryData() 
        {
            string sql = "";
            if (ClientId.HasValue)
            {
                // ClientId is a number, so it is formatted directly without escaping.
                sql = sql + string.Format("AND   ( t.client_id = '{0}') ", ClientId);
            }
            if (!string.IsNullOrEmpty(WaybillNum))
            {
                sql = sql+ string.Format("AND   ( t.waybill_num = '{0}') ", EscapeSql(WaybillNum));
            }
            if (!string.IsNullOrEmpty(SKU))
            {
                // SKU is matched as a substring anywhere in the column.
                sql = sql + string.Format("AND   ( t.sku like '%{0}%') ", EscapeSql(SKU));
            }
            if (!string.IsNullOrEmpty(DepotCode))
            {
                sql = sql + string.Format("AND   ( t.depot_code = '{0}') ", EscapeSql(DepotCode));
            }
            if (!string.IsNullOrEmpty(ModelCode))
            {
                sql = sql + string.Format("AND   ( t.model_code = '{0}') ", EscapeSql(ModelCode));
            }
            if (BeginDate.HasValue)
            {
                // The creation date is cut to its day by trunc and compared with the start value
                // formatted including its time of day.
                sql += string.Format("AND trunc(t.create_date) >= to_date('{0}','YYYY-MM-DD HH24:MI:SS') ", BeginDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (EndDate.HasValue)
            {
                // The end bound is exclusive and moved to the following day, so an EndDate of day
                // D at midnight yields "D+1 00:00:00" and orders created on D are kept.
                DateTime dtm = DateTime.Parse(EndDate.ToString());
                dtm = dtm.AddDays(1);
                string gettime = dtm.ToString("yyyy-MM-dd HH:mm:ss");
                sql += string.Format("AND trunc(t.create_date) < to_date('{0}','YYYY-MM-DD HH24:MI:SS') ", gettime);
            }
            // The ordering clause must come last, after every optional filter.
            sql = sql + "  order by t.waybill_num ";
            string querySql = string.Format(@"       
select t.waybill_num,
       t.client_id,
       t.depot_code,
       t.sku,
       t.quantity,
       t.amount,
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
       t.status_ship,
       t.status_fail,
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
       t.order_id,
       t.dispatch_number,
       --d.name depot,
t.depot_code depot,
       e.name model
  from T_SENDOUT_ORDER t /*left join t_depot d on t.depot_code = d.code*/ left join t_express_model e on t.model_code = e.code
 where t.status_payment<>1  {0}
                " , sql);
            // CreateBill later reads the IsSelected column of these rows to find what the user
            // ticked.
            DataList = DataRequest.Query(querySql, DataColumnUtils.IsSelectedDefaultFalse);
            if (DataList == null || DataList.Rows.Count == 0)
            {
                // A null result and a result with no rows are both reported as an empty query.
                Toast.Show(Language.Get("Lang.QueryEmpty"));
            }
            Console.WriteLine(DataList);
        }
        void Client()
        {
            // Only an OK result copies the choice. ClientId is set before ClientName, so a picker
            // returning an empty name would clear the id again through the ClientName setter.
            ClientSelectWindow win = new ClientSelectWindow();
            if (win.ShowDialog() == true)
            {
                this.ClientId = win.ClientId;
                this.ClientName = win.ClientName;
            }
        }
        public void CreateBill()
        {
            // A null DataList counts as no rows, which leads to the "please check the data"
            // message. Rows are kept only when their IsSelected text parses as true.
            var list = (DataList ?? new DataTable()).AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()));
            if (list.Count() > 0)
            {
                if (MessageBox.Show(Language.Get("Lang.ConfirmCreateBillsSelected", "Lang.WarehousingFee"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    // Waybill numbers are joined with a comma after each one, so W1 and W2 give
                    // "W1,W2,".
                    string waybillNums = "";
                    long? clientId = null;
                    foreach (DataRow row in list)
                    {
                        waybillNums += row["WAYBILL_NUM"].ToString()+",";
                        long rowClientId = long.Parse(row["CLIENT_ID"].ToString());
                        // Every selected row must share one client; at the first differing id a
                        // message is shown and nothing is posted.
                        if (clientId != null && clientId != rowClientId)
                        {
                            MessageBox.Show(Language.Get("Lang.PleaseCheckTheOneUser"));
                            return;
                        }
                        clientId = rowClientId;
                    }
                    var request = new
                    {
                        waybillNums = waybillNums,
                        clientId = clientId
                    };
                    try
                    {
                        string postdata = JsonConvert.SerializeObject(request);
                        // The body serializes to JSON such as
                        // {"waybillNums":"W1,W2,","clientId":7}.
                        Result<int?> result = DataRequest.Post<int?>("/pay/deliveryBill", postdata, 300000);
                        //默认300秒后超时，300秒以内没有响应断开连接，返回错误信息  
                        if (result.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.CreateBillSuccess"));
                            // Re-queries with the current filters so the list reflects the new
                            // bill.
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.CreateBillFailed") + " " + EH.Parse(result.Message));
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                    }
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
        /// <summary>
        /// Takes no arguments, matching QueryData, so its BeginInvoke needs only the callback and
        /// the state object.
        /// </summary>
        private delegate void delegateQuery();
    }
}
