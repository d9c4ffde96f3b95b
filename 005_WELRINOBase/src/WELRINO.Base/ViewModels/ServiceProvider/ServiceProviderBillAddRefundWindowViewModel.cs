/*
 * Backs a dialog that adds or edits one service-provider refund and its item rows. Init either
 * copies the header fields from RefundRow and loads its items through Query, or builds an empty
 * item table with the same columns. Items are added by Excel import, where each row is matched
 * against bill items by GetOrderPrice, and removed by Delete. Cal sums the item columns into Money
 * and RefundAmount. Save posts the header and items as JSON to the add or update endpoint, chosen
 * by whether RefundRow is null. RefundRow must be set before InitCommand runs, because Init, Query
 * and Save all branch on it.
 */
namespace WELRINO.Base.ViewModels.ServiceProvider
{
    using Common.Utils;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using WELRINO.Base.Include.DataAccess;
    using Converter = Common.Utils.Converter;

    /// <summary>
    /// 服务商付款申请-添加/编辑退款弹窗界面ViewModel
    /// </summary>
    internal class ServiceProviderBillAddRefundWindowViewModel : NotificationObject
    {
        #region "绑定到命令"
        /// <summary>
        /// 初始化会话数据
        /// </summary>
        public DelegateCommand InitCommand { get; private set; }
        /// <summary>
        /// 反算申请金额与退款金额
        /// </summary>
        public DelegateCommand CalCommand { get; private set; }
        /// <summary>
        /// 生成点击命令
        /// </summary>
        public DelegateCommand BatchNumClickCommand { get; private set; }
        /// <summary>
        /// 生成退款日期点击命令
        /// </summary>
        public DelegateCommand DateClickCommand { get; private set; }
        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// 保存命令
        /// </summary>
        public DelegateCommand<System.Windows.Window> SaveCommand { get; private set; }
        /// <summary>
        /// 模板下载命令
        /// </summary>
        public DelegateCommand DownloadTmpltCommand { get; private set; }
        /// <summary>
        /// 导入订单明细命令
        /// </summary>
        public DelegateCommand ImportDetailCommand { get; private set; }
        /// <summary>
        /// 删除命令
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }
        #endregion

        #region "绑定到组件的属性"
        /// <summary>
        /// Query sets this to true just before its background load starts, and the load's
        /// completion handler sets it back to false.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// 是否正在获取数据...
        /// </summary>
        public bool IsLoading { get { return _isLoading; } set { _isLoading = value; RaisePropertyChanged("IsLoading"); } }
        /// <summary>
        /// 行数据
        /// </summary>
        private DataRowView _refundRow;
        /// <summary>
        /// 行数据
        /// </summary>
        public DataRowView RefundRow { get { return _refundRow; } set { _refundRow = value; RaisePropertyChanged("RefundRow"); } }
        /// <summary>
        /// 查询的表格
        /// </summary>
        private DataTable _dataTable;
        /// <summary>
        /// 查询的表格
        /// </summary>
        public DataTable DataTable { get { return _dataTable; } set { _dataTable = value; RaisePropertyChanged("DataTable"); } }
        /// <summary>
        /// 选择行
        /// </summary>
        private DataRowView row;
        /// <summary>
        /// 选择行
        /// </summary>
        public DataRowView Row { get { return row; } set { row = value; RaisePropertyChanged("Row"); } }
        /// <summary>
        /// 退款单id
        /// </summary>
        private int? refundId;
        /// <summary>
        /// 退款单id
        /// </summary>
        public int? RefundId { get { return refundId; } set { refundId = value; RaisePropertyChanged("RefundId"); } }
        /// <summary>
        /// 服务商
        /// </summary>
        private int? _serviceProviderId;
        /// <summary>
        /// 服务商
        /// </summary>
        public int? ServiceProviderId { get { return _serviceProviderId; } set { _serviceProviderId = value; RaisePropertyChanged("ServiceProviderId"); } }
        /// <summary>
        /// 批次号
        /// </summary>
        private string _batchNumber = DateTime.Now.ToString("yyyyMMddHHmmss");
        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchNumber { get { return _batchNumber; } set { _batchNumber = value; RaisePropertyChanged("BatchNumber"); } }
        /// <summary>
        /// 申请金额
        /// </summary>
        private double? _money;
        /// <summary>
        /// 申请金额
        /// </summary>
        public double? Money { get { return _money; } set { _money = value; RaisePropertyChanged("Money"); } }
        /// <summary>
        /// 退款金额
        /// </summary>
        private double? _refundAmount;
        /// <summary>
        /// 退款金额
        /// </summary>
        public double? RefundAmount { get { return _refundAmount; } set { _refundAmount = value; RaisePropertyChanged("RefundAmount"); } }
        /// <summary>
        /// 退款日期
        /// </summary>
        private DateTime? _refundDate = DateTime.Now;
        /// <summary>
        /// 退款日期
        /// </summary>
        public DateTime? RefundDate { get { return _refundDate; } set { _refundDate = value; RaisePropertyChanged("RefundDate"); } }
        /// <summary>
        /// 备注
        /// </summary>
        private string _memo;
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get { return _memo; } set { _memo = value; RaisePropertyChanged("Memo"); } }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public ServiceProviderBillAddRefundWindowViewModel()
        {
            QueryCommand = new DelegateCommand(() => Query());
            DateClickCommand = new DelegateCommand(() => DateClick());
            BatchNumClickCommand = new DelegateCommand(() => BatchNum());
            CalCommand = new DelegateCommand(() => Cal());
            InitCommand = new DelegateCommand(() => Init());
            // SaveCommand takes the window as its parameter so that Save can set DialogResult,
            // which closes the dialog on success.
            SaveCommand = new DelegateCommand<System.Windows.Window>(Save);
            DownloadTmpltCommand = new DelegateCommand(() => DownloadTmplt());
            ImportDetailCommand = new DelegateCommand(() => ImportDetail());
            DeleteCommand = new DelegateCommand(() => Delete());
        }
        /// <summary>
        /// 生成批次号
        /// </summary>
        private void BatchNum()
        {
            // A 14-digit local time stamp down to the second, so clicks within the same second
            // give the same batch number.
            BatchNumber = DateTime.Now.ToString("yyyyMMddHHmmss");
        }
        /// <summary>
        /// 反算
        /// </summary>
        private void Cal()
        {
            // Both totals are reset to 0 before the loop. Nullable arithmetic makes null plus any
            // number null, so starting from a null property would keep the total null.
            RefundAmount = 0.0;
            Money = 0.0;
            foreach (DataRow dr in DataTable.Rows)
            {
                // Null cells count as 0, so rows with refund amounts 12.5, null and 7.5 give 20.0.
                // Money is summed from ORDERAMOUNT, the looked-up order amount, not from the
                // refund column.
                RefundAmount = RefundAmount + (Converter.Convert<double?>(dr["REFUND_AMOUNT"]) ?? 0.0);
                Money = Money + (Converter.Convert<double?>(dr["ORDERAMOUNT"]) ?? 0.0);
            }
        }
        /// <summary>
        /// 生成日期点击命令
        /// </summary>
        private void DateClick()
        {
            RefundDate = DateTime.Now;
        }
        /// <summary>
        /// 加载退款数据
        /// </summary>
        private void Init()
        {
            // A non-null RefundRow means edit mode: the header fields are copied from the row's
            // columns, and its items are loaded afterwards.
            if (RefundRow != null)
            {
                RefundId = Converter.Convert<int>(RefundRow["ID"]);
                ServiceProviderId = Converter.Convert<int>(RefundRow["SERVICE_PROVIDER_ID"]);
                BatchNumber = Converter.Convert<string>(RefundRow["BATCH_NUM"]);
                Money = Converter.Convert<double?>(RefundRow["AMOUNT"]);
                RefundDate = Converter.Convert<DateTime?>(RefundRow["REFUND_DATE"]);
                RefundAmount = Converter.Convert<double?>(RefundRow["REFUND_AMOUNT"]);
                Memo = Converter.Convert<string>(RefundRow["MEMO"]);
                // Query loads on a background worker, so DataTable is filled only after this
                // method has returned.
                Query();
            }
            else
            {
                // The condition 1=2 returns no rows, but it gives the table the same columns as
                // Query, including the ORDERAMOUNT and RESULT placeholders, so imported rows can
                // be written into it.
                var sql = string.Format(@"
                SELECT t.id,
       t.refund_id,
       t.waybill_num,
       t.transfer_num,
       t.refund_amount,
       t.description,
       t.create_user,
       t.create_date,
       t.modify_user,
       t.modify_date,
       t.status,
       null ORDERAMOUNT,
       '' RESULT,
       t.memo FROM T_SERVICE_PROVIDER_REFUND_ITEM t where 1=2");
                // The table is requested with DataColumnUtils.IsSelectedDefaultFalse, and Delete
                // later reads an IsSelected column from these rows.
                DataTable = Include.DataAccess.DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        private void Delete()
        {
            if (DataTable == null){ return; }
            // Selected rows are gathered first and removed afterwards, because removing from Rows
            // inside a foreach over Rows throws an InvalidOperationException.
            var list = new List<DataRow>();
            foreach (DataRow dr in DataTable.Rows)
            {
                // Only a value whose text is exactly "True", which is how a boolean true prints,
                // counts as selected. A DBNull prints as an empty string and so stays unselected.
                if (dr["IsSelected"].ToString().Equals("True"))
                {
                    list.Add(dr);
                }
            }
            foreach (var temp in list)
            {
                DataTable.Rows.Remove(temp);
            }
        }
        /// <summary>
        /// 导入订单明细
        /// </summary>
        private void ImportDetail()
        {
            // A provider is required because every imported row is checked against this provider
            // in GetOrderPrice.
            if (ServiceProviderId == null)
            {
                MessageBox.Show(Data.Language.Get("Lang.Alert.Select", "Lang.Supply"));
                return;
            }
            // The keys are localized header texts mapped to column names, so the spreadsheet's
            // header row must match the current UI language.
            var headers = new Dictionary<string, string>() { { Data.Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM" }, { Data.Language.Get("Lang.TransportNumber"), "TRANSFER_NUM" },
            { Data.Language.Get("Lang.ServiceOrderAmount"), "ORDERAMOUNT" }, { Data.Language.Get("Lang.RefundAmount"), "REFUND_AMOUNT" },
            { Data.Language.Get("Lang.RefundInstruction"), "DESCRIPTION" },{ Data.Language.Get("Lang.Memo"), "MEMO" }};
            DataTable importTable = ExportUtils.ImportExcel(headers);
            foreach (DataRow dataRow in importTable.Rows)
            {
                // Each new row uses DataTable's schema, so the table built by Init must already
                // exist.
                DataRow dr = DataTable.NewRow();
                string waynum = Converter.Convert<string>(dataRow["WAYBILL_NUM"]);
                string transnum = Converter.Convert<string>(dataRow["TRANSFER_NUM"]);
                // The values are read by property name through reflection, so the names price,
                // waynum, transnum and msg must match the anonymous object built in GetOrderPrice.
                // A renamed property makes GetProperty return null.
                var item = GetOrderPrice(ServiceProviderId, waynum, transnum);
                dr["WAYBILL_NUM"] = item.GetType().GetProperty("waynum").GetValue(item, null);
                dr["TRANSFER_NUM"] = item.GetType().GetProperty("transnum").GetValue(item, null);
                // ORDERAMOUNT comes from the matched bill item, while REFUND_AMOUNT, DESCRIPTION
                // and MEMO come from the spreadsheet.
                dr["ORDERAMOUNT"] = item.GetType().GetProperty("price").GetValue(item, null);
                dr["REFUND_AMOUNT"] = Converter.Convert<string>(dataRow["REFUND_AMOUNT"]);
                dr["DESCRIPTION"] = Converter.Convert<string>(dataRow["DESCRIPTION"]);
                dr["MEMO"] = Converter.Convert<string>(dataRow["MEMO"]);
                // RESULT holds the per-row match message. Rows are added whether or not they
                // matched the provider.
                dr["RESULT"] = item.GetType().GetProperty("msg").GetValue(item, null);
                // The totals are not recalculated here, so Money and RefundAmount change only when
                // CalCommand runs.
                DataTable.Rows.Add(dr);
            }
        }
        /// <summary>
        /// 通过单号获取订单金额
        /// </summary>
        /// <param name="pid">服务商id</param>
        /// <param name="waynum">运单号</param>
        /// <param name="transnum">追踪号</param>
        private dynamic GetOrderPrice(int? pid, string waynum, string transnum)
        {
            // A bill item matches on either the transfer number or the waybill number. The
            // positional placeholders are bound in order, so transnum must come first, then
            // waynum.
            var sql = string.Format(@"select t.*,b.SERVICE_PROVIDER_ID from T_SERVICE_PROVIDER_BILL_ITEM t,t_service_provider_bill b where t.bill_id = b.id and (t.transfer_num =? or  t.waybill_num= ?) ");
            Dictionary<string, dynamic> dic = new Dictionary<string, dynamic>();
            dic = Include.DataAccess.DataRequest.QueryDictionary(sql, new dynamic[] { transnum, waynum }, true);
            double? price = null;
            string w = "";
            string t = "";
            string result = "";
            // The price stays null when the matched item has no SERVICE_PROVIDER_AMOUNT.
            if (dic["SERVICE_PROVIDER_AMOUNT"] != null)
            {
                price = Converter.Convert<double?>(dic["SERVICE_PROVIDER_AMOUNT"]);
            }
            // The numbers returned are those of the found bill item, not the spreadsheet input, so
            // a row matched on only one number gets the other filled in.
            w = Converter.Convert<string>(dic["WAYBILL_NUM"]);
            t = Converter.Convert<string>(dic["TRANSFER_NUM"]);
            // Nullable Equals is true only when both values match. With pid 5, an item of provider
            // 7 or one with no provider gets the not-an-order message.
            if (Converter.Convert<int?>(dic["SERVICE_PROVIDER_ID"]).Equals(pid))
            {
                result = Data.Language.Get("Lang.ImportSuccess");
            }
            else
            {
                result = Data.Language.Get("Lang.ThisOrderIsNotAnOrder");
            }
            // ImportDetail reads these property names by reflection.
            return new { price = price, waynum = w, transnum = t, msg = result };
        }
        /// <summary>
        /// 模板下载
        /// </summary>
        private void DownloadTmplt()
        {
            var fileName = Data.Language.Get("Lang.RefundTemplete");
            // The localized template name is used both as the download name and as the file name
            // under ExcelTemplate in the application folder.
            var filePath = System.AppDomain.CurrentDomain.BaseDirectory + string.Format("{0}{1}", "ExcelTemplate\\", Data.Language.Get("Lang.RefundTemplete"));
            ExportUtils.DownloadTemplate(fileName, filePath);
        }
        /// <summary>
        /// 保存
        /// </summary>
        private void Save(System.Windows.Window win)
        {
            // An empty or missing item table makes Save return without any message.
            if (DataTable == null || DataTable.Rows.Count == 0) { return; }
            var list = new List<object>();
            foreach (DataRow dr in DataTable.Rows)
            {
                // Every item is sent with a null id. Its price is the row's REFUND_AMOUNT, not the
                // looked-up order amount.
                list.Add(new { id = (int?)null, waynum = dr["WAYBILL_NUM"], transnum = dr["TRANSFER_NUM"], price = dr["REFUND_AMOUNT"], desp = dr["DESCRIPTION"], memo = dr["MEMO"] });
            }
            // A null RefundRow means a new refund; otherwise the loaded refund is updated.
            if (RefundRow == null)
            {
                // Money and RefundAmount are sent as they stand and are not recomputed from the
                // items. A null RefundDate gives a null string, which fails the check below.
                var addModal = new { serviceProviderId = ServiceProviderId, batchNum = BatchNumber, refundDate = RefundDate?.ToString("yyyy-MM-dd HH:mm:ss"), amount = Money, refundAmount = RefundAmount, memo = Memo, items = list };
                if (addModal.serviceProviderId == null || addModal.amount == null ||
                    addModal.refundAmount == null || string.IsNullOrEmpty(addModal.batchNum) || string.IsNullOrEmpty(addModal.refundDate))
                {
                    System.Windows.MessageBox.Show(Data.Language.Get("Lang.PleasePerfectInfo"));
                    return;
                }
                var json = JsonConvert.SerializeObject(addModal);
                // The request counts as successful only when the response status is exactly
                // "success".
                var response = Include.DataAccess.DataRequest.Post<int?>("/serviceProviderBill/refund/add", json);
                if (response.Status == "success")
                {
                    Toast.Show(Data.Language.Get("Lang.AddSuccess"));
                    // Setting DialogResult closes the modal window and returns true to whoever
                    // opened it.
                    win.DialogResult = true;
                    return;
                }
                else
                {
                    System.Windows.MessageBox.Show(Data.Language.Get("Lang.AddFailed"));
                    return;
                }
            }
            else
            {
                // Update also needs RefundId, which only Init sets from RefundRow.
                var id = RefundId;
                var refundServiceProviderId = ServiceProviderId;
                var batchNum = BatchNumber;
                var refundDate = RefundDate?.ToString("yyyy-MM-dd HH:mm:ss");
                var updateModal = new { id = id, serviceProviderId = refundServiceProviderId, batchNum = batchNum, refundDate = refundDate, amount = Money, refundAmount = RefundAmount, memo = Memo, items = list };
                if (updateModal.id == null || updateModal.serviceProviderId == null || updateModal.amount == null ||
                    updateModal.refundAmount == null || string.IsNullOrEmpty(updateModal.batchNum) || string.IsNullOrEmpty(updateModal.refundDate))
                {
                    System.Windows.MessageBox.Show(Data.Language.Get("Lang.PleasePerfectInfo"));
                    return;
                }
                var json = JsonConvert.SerializeObject(updateModal);
                var response = Include.DataAccess.DataRequest.Post<int?>("/serviceProviderBill/refund/update", json);
                if (response.Status == "success")
                {
                    Toast.Show(Data.Language.Get("Lang.AddSuccess"));
                    win.DialogResult = true;
                    return;
                }
                else
                {
                    System.Windows.MessageBox.Show(Data.Language.Get("Lang.AddFailed"));
                    return;
                }

            }
        }
        /// <summary>
        /// 查询方法
        /// </summary>
        public void Query()
        {
            try
            {
                List<dynamic> parameters = new List<dynamic>();
                string whereStatement = "";
                // Without a RefundRow, 1=2 makes the query return no rows while keeping the same
                // columns.
                if (RefundRow == null)
                {
                    whereStatement += "and 1=2 ";
                }
                else
                {
                    whereStatement += " and t.refund_id = ?";
                    // The single placeholder is bound to the refund row's ID.
                    parameters.Add(Converter.Convert<int>(RefundRow["ID"]));
                }
                // ORDERAMOUNT is a subquery that picks at most one bill item matching either
                // number (rownum = 1). RESULT is an empty placeholder so the shape matches Init's
                // table.
                string sql = string.Format(@"
                 SELECT t.id,
        t.refund_id,
        t.waybill_num,
        t.transfer_num,
        t.refund_amount,
        t.description,
        t.create_user,
        t.create_date,
        t.modify_user,
        t.modify_date,
        t.status,
        (SELECT SERVICE_PROVIDER_AMOUNT
           FROM T_SERVICE_PROVIDER_BILL_ITEM
          where (WAYBILL_NUM = t.waybill_num or
                TRANSFER_NUM = t.transfer_num)
            and rownum = 1) ORDERAMOUNT,
        '' RESULT,
        t.memo
   FROM T_SERVICE_PROVIDER_REFUND_ITEM t
  where 1 = 1 {0}
        ", whereStatement);
                //检查参数
                if (!string.IsNullOrEmpty(sql))
                {
                    // DoWork runs on a worker thread. When the worker is started from the UI
                    // thread, RunWorkerCompleted is raised back on it, where DataTable can be
                    // replaced.
                    BackgroundWorker bgw = new BackgroundWorker();
                    bgw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            var table = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = table;
                        }
                        catch (Exception ex)
                        {
                            // After an exception e.Result stays null, so the completion handler
                            // sets DataTable to null.
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    };
                    bgw.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    // The old rows are cleared at once. The whole table reference is replaced when
                    // the load completes.
                    DataTable?.Clear();
                    IsLoading = true;
                    bgw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
