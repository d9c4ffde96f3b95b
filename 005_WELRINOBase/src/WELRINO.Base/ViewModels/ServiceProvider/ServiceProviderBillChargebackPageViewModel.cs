/*
 * Lists service-provider payment records, filtered by payment date range, bill number and
 * provider, newest first and capped at 100 rows. The constructor runs an unfiltered query at once.
 * Query builds a parameterized SQL text whose placeholders are bound in the order its clauses are
 * appended, then loads it on a background worker. Add opens the add window modally and queries
 * again only when that window reports success.
 */
namespace WELRINO.Base.ViewModels.ServiceProvider
{
    using Common.Utils;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Windows;
    using WELRINO.Base.Include.DataAccess;
    using WELRINO.Base.Views.ServiceProvider;

    /// <summary>
    /// 服务商付款申请-付款
    /// </summary>
    internal class ServiceProviderBillChargebackPageViewModel : NotificationObject
    {
        #region "绑定到命令"
        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand QueryCommand { get; private set; }
        /// <summary>
        /// 添加命令
        /// </summary>
        public DelegateCommand AddCommand { get; private set; }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public ServiceProviderBillChargebackPageViewModel()
        {
            AddCommand = new DelegateCommand(() => Add());
            QueryCommand = new DelegateCommand(() => Query());
            // All filters start null, so the first load lists the 100 payments with the highest
            // ids.
            Query();
        }

        #region "绑定到组件的属性"
        

        /// <summary>
        /// Query sets this to true inside the worker and back to false when the load completes.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// 是否正在获取数据...
        /// </summary>
        public bool IsLoading { get { return _isLoading; } set { _isLoading = value; RaisePropertyChanged("IsLoading"); } }
        /// <summary>
        /// 查询的表格
        /// </summary>
        private DataTable _dataTable;
        /// <summary>
        /// 查询的表格
        /// </summary>
        public DataTable DataTable { get { return _dataTable; } set { _dataTable = value; RaisePropertyChanged("DataTable"); } }

        private DateTime? _beginDate;
        /// <summary>
        /// 起始日期
        /// </summary>
        public DateTime? BeginDate { get { return _beginDate; } set { _beginDate = value; RaisePropertyChanged("BeginDate"); } }

        private DateTime? _endDate;
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? EndDate { get { return _endDate; } set { _endDate = value; RaisePropertyChanged("EndDate"); } }

        private string _billNum;
        /// <summary>
        /// 对账单号
        /// </summary>
        public string BillNum { get { return _billNum; } set { _billNum = value; RaisePropertyChanged("BillNum"); } }
        private int? _serviceProviderId;
        /// <summary>
        /// 服务商
        /// </summary>
        public int? ServiceProviderId { get { return _serviceProviderId; } set { _serviceProviderId = value; RaisePropertyChanged("ServiceProviderId"); } }
        private string _waybillNumber;
        /// <summary>
        /// 运单号
        /// </summary>
        public string WaybillNumber { get { return _waybillNumber; } set { _waybillNumber = value; RaisePropertyChanged("WaybillNumber"); } }
        private string _transportNumber;
        /// <summary>
        /// 追踪号
        /// </summary>
        public string TransportNumber { get { return _transportNumber; } set { _transportNumber = value; RaisePropertyChanged("TransportNumber"); } }

        private DataRowView _row;
        /// <summary>
        /// 选择行
        /// </summary>
        public DataRowView Row { get { return _row; } set { _row = value; RaisePropertyChanged("Row"); } }
        private System.Windows.Visibility _menuVisible;
        /// <summary>
        /// 菜单是否可见
        /// </summary>
        public System.Windows.Visibility MenuVisible
        {
            get
            {
                return _menuVisible;
            }
            set
            {
                _menuVisible = value; 
                RaisePropertyChanged("MenuVisible");
            }
        }
        #endregion

        /// <summary>
        /// 查询方法
        /// </summary>
        public void Query()
        {
            try
            {
                List<dynamic> parameters = new List<dynamic>();
                string whereStatement = "";
                // Dates are formatted with the invariant culture and compared with
                // trunc(payment_date), so both bounds take whole days. An end date carrying any
                // time of day still includes every payment on that day.
                if (BeginDate != null)
                {
                    var beginDate = this.BeginDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(beginDate);
                    // Each filter adds its parameter in the same branch as its placeholder, which
                    // keeps the positional binding in step with the SQL text.
                    whereStatement += " and trunc(spb.payment_date)>=to_date(?,'yyyy-MM-dd')";
                }
                if (EndDate != null)
                {
                    var endDate = this.EndDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(endDate);
                    whereStatement += " and trunc(spb.payment_date)<=to_date(?,'yyyy-MM-dd')";
                }
                if (!string.IsNullOrEmpty(BillNum))
                {
                    // The bill number is wrapped in % for a substring match, so "12" matches any
                    // bill number containing 12.
                    parameters.Add("%" + BillNum + "%");
                    whereStatement += "AND SPB.BILL_NUM like ?";
                }
                if (ServiceProviderId != null)
                {
                    parameters.Add(ServiceProviderId);
                    whereStatement += " and spb.service_provider_id = ?";
                }
                // The ordering sits inside the subquery, so the outer rownum<=100 keeps the 100
                // highest ids rather than 100 arbitrary rows.
                whereStatement += " order by spb.id desc";
                string sql = string.Format(@"
                                select * from (
                                select spb.id,
                                       spb.service_provider_id,
                                       sp.name as service_provider_name,
                                       spb.bill_num,
                                       spb.amount,
                                       to_char(spb.payment_date,'yyyy-mm-dd hh24:mi') as payment_date,
                                       spb.description,
                                       spb.create_user,
                                       to_char(spb.create_date,'yyyy-mm-dd hh24:mi') as create_date,
                                       spb.status,
                                       spb.memo
                                       from t_service_provider_payment spb
                                       left join t_service_provider sp
                                            on sp.id = spb.service_provider_id
                                       where 1=1
                                    {0}) where rownum<=100
                                    ", whereStatement);
                //检查参数
                if (!string.IsNullOrEmpty(sql))
                {
                    BackgroundWorker bgw = new BackgroundWorker();
                    bgw.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // The second argument binds the collected parameters in order, and
                            // DataColumnUtils.IsSelectedDefaultFalse is passed as with the refund
                            // window's tables.
                            var table = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = table;
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                        }
                    };
                    bgw.RunWorkerCompleted += (sender, e) =>
                    {
                        // If the query threw, e.Result is null and the grid's table becomes null.
                        DataTable = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    // The existing rows are cleared before the load starts, so the grid is empty
                    // while it runs.
                    DataTable?.Clear();
                    bgw.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 增加退款页面调出
        /// </summary>
        public void Add()
        {
            try
            {
                ServiceProviderBillAddChargebackWindow win = new ServiceProviderBillAddChargebackWindow();
                // ShowDialog returns a nullable bool. Only an explicit true from the window
                // triggers a new query; false or null leaves the list as it was.
                if (win.ShowDialog() == true)
                {
                    Query();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
