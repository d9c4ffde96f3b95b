/*
 * Shows the transaction records of one service provider and derives balance figures from them.
 * When the view loads with ServiceId set, Query reads that provider's rows from
 * T_SERVICE_PROVIDER_TRANSACTION on a BackgroundWorker and assigns the result to DataList. That
 * setter sums the amount column into PreChage, adds ToRefund to get Balance, and sets ShouldPay to
 * ToPay minus Balance, rounded to two decimals. Add opens the add window seeded with ServiceId and
 * the current Balance, and re-runs Query after a confirmed dialog so the totals are recomputed.
 */
#region

using System;
using System.ComponentModel;
using System.Data;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views.ServiceProvider;
using MessageBox = System.Windows.MessageBox;

#endregion

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    internal class ServiceProviderPayDetailViewModel: NotificationObject
    {
        private DataTable _dataList;
        private DataRowView _row;
        private int? _selectedIndex;

        #region Constructors
        
        /// <summary>
        /// Bound busy flag: it is set true inside the background work and false when the query
        /// completes.
        /// </summary>
        private bool? _isLoading;
        
        /// <summary>
        /// Provider whose transactions are listed. It must be set before the view's Loaded command
        /// runs, or nothing is queried.
        /// </summary>
        private int? _serviceId;
        
        private string _serviceName;
        
        private double? _balance = 0;
        
        /// <summary>
        /// Sum of the amount column of the current DataList. It is 0 when there is no table or the
        /// sum gives no value.
        /// </summary>
        private double? _preChage= 0;
        
        /// <summary>
        /// Added to PreChage to form Balance each time DataList is assigned; this class only reads
        /// it.
        /// </summary>
        private double? _toRefund= 0;
        
        /// <summary>
        /// ToPay is the amount Balance is subtracted from to get ShouldPay; this class only reads
        /// it.
        /// </summary>
        private double? _toPay= 0;
        
        /// <summary>
        /// ToPay minus Balance, rounded to two decimals and recomputed in the DataList setter.
        /// </summary>
        private double? _shouldPay= 0;

        public ServiceProviderPayDetailViewModel()
        {
            //初始化
            LoadedCommand = new DelegateCommand(Loaded);

            UnLoadedCommand = new DelegateCommand(UnLoaded);

            RefreshCommand = new DelegateCommand(Refresh);

            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);

            AddCommand = new DelegateCommand(Add);

            SearchAction = Search;
        }

        #endregion

        #region Properties
        #endregion

        #region Commands
        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand UnLoadedCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }
        public DelegateCommand RowDoubleClickCommand { get; set; }
        public DelegateCommand AddCommand { get; set; }

        #endregion

        #region CommandMethods
        /// <summary>
        /// Runs from the view's Loaded event. Without a ServiceId there is no provider to filter
        /// on, so the grid keeps whatever it already shows.
        /// </summary>
        private void Loaded()
        {
            //加载
            if (!ServiceId.HasValue) return;
            Query();
        }

        private void UnLoaded()
        {
        }

        private void Refresh()
        {
        }

        /// <summary>
        ///     查询条的功能
        /// </summary>
        /// <param name="str"></param>
        public void Search(string str)
        {
        }

        private void RowDoubleClick()
        {

        }

        #endregion

        #region EventHandle

        private void Query()
        {
            try
            {
                //查询SQL
                var sql = string.Format(@" 
                               SELECT t.amount,
       t.create_user,
       to_char(t.create_date,'yyyy-mm-dd hh24:mi:ss')create_date,
       t.memo,
       t.reference_no,
       t.system_account,
       t.other_account, 
to_char(t.transfer_date,'yyyy-mm-dd')transfer_date
  FROM T_SERVICE_PROVIDER_TRANSACTION t where t.service_provider_id ={0}  
                             ", ServiceId);

                if (!string.IsNullOrEmpty(sql))
                {
                    DataList?.Clear();
                    // Clearing the old table empties the bound grid at once. The worker then
                    // fetches the rows off the UI thread, and the completed handler swaps in the
                    // new table through the DataList setter, so the totals are recalculated.
                    var backgroundWorker = new BackgroundWorker();
                    //执行查询操作
                    backgroundWorker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            var test = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = test;
                        }
                        catch (Exception exception) { MessageBox.Show(exception.Message); }
                    };
                    //查询操作完成
                    backgroundWorker.RunWorkerCompleted += (sender, e) =>
                    {
                        // If the query threw inside DoWork, e.Result is still null, so DataList
                        // becomes null and PreChage falls back to 0.
                        DataList = (DataTable)e.Result;
                        IsLoading = false;
                    };
                    //开始异步查询
                    DataList?.Clear();
                    backgroundWorker.RunWorkerAsync();
                }
            }
            catch (Exception exception) { MessageBox.Show(exception.Message); }
        }

      
        private void Add()
        {
            // The window's view model receives the provider and the current Balance as its
            // starting amount; only a dialog result of true triggers a reload.
            var window = new ServiceAddWindow();
            (window.DataContext as ServiceAddWindowViewModel).ServiceProviderId = ServiceId;
            (window.DataContext as ServiceAddWindowViewModel).BeforeAmount =Balance;
            window.ShowDialog();
            if (window.DialogResult == true)
                Query();
        }
        #endregion

        #region Publics
        public Action<string> SearchAction { get; set; }

        public DataTable DataList
        {
            get => _dataList;
            set
            {
                _dataList = value;

                // The filter "true" selects every row, so Compute returns the sum of amount over
                // the whole table; for example, rows of 100 and 50.5 give 150.5.
                if (_dataList != null && _dataList.Compute("sum(amount)", "true").Convert<double?>().HasValue)
                {
                    PreChage = _dataList.Compute("sum(amount)", "true").Convert<double?>();

                }
                else
                {
                    PreChage = 0;
                }
                // Continuing the example with ToRefund 0 and ToPay 0: Balance is 150.5 and
                // ShouldPay is 0 − 150.5 = −150.5. Nullable arithmetic makes Balance null if
                // ToRefund is null.
                Balance = PreChage+ToRefund;
                
                  // ToString("0.00") rounds to two decimals before the text is converted back, so
                  // −150.5 passes through as "-150.50" and a value like 1.005 loses its third
                  // decimal.
                  var data = (ToPay - Balance)?.ToString("0.00");
                  ShouldPay = data.Convert<double>();
                RaisePropertyChanged("DataList");
            }
        }

        public DataRowView Row
        {
            get => _row;
            set
            {
                _row = value;
                RaisePropertyChanged("Row");//Row属性发生变化推送
            }
        }
        //获取选定的索引
        public int? SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }
        public bool? IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }
        public int? ServiceId
        {
            get => _serviceId;
            set
            {
                _serviceId = value;
                RaisePropertyChanged("ServiceId");
            }
        }
        public string ServiceName
        {
            get => _serviceName;
            set
            {
                _serviceName = value;
                RaisePropertyChanged("ServiceName");
            }
        }
        public double? Balance
        {
            get => _balance;
            set
            {
                _balance = value;
                RaisePropertyChanged("Balance");
            }
        }
        public double? PreChage
        {
            get => _preChage;
            set
            {
                _preChage = value;
                RaisePropertyChanged("PreChage");
            }
        }
        public double? ToRefund
        {
            get => _toRefund;
            set
            {
                _toRefund = value;
                RaisePropertyChanged("ToRefund");
            }
        }
        public double? ToPay
        {
            get => _toPay;
            set
            {
                _toPay = value;
                RaisePropertyChanged("ToPay");
            }
        }
        public double? ShouldPay
        {
            get => _shouldPay;
            set
            {
                _shouldPay = value;
                RaisePropertyChanged("ShouldPay");
            }
        }
        #endregion
    }
}
