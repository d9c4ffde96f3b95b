/*
 * Backs a page that lists orders. The constructor wires only QueryCommand. It runs one fixed
 * select over t_order and stores the result in DataTable, whose setter raises a change
 * notification so bound views pick up the new table. Query then shows a message box with the
 * column and row counts.
 */
using Common.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Views;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Data;


namespace WELRINO.Base.ViewModels
{
    public class IndexPageViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand SelectClientCommand { get; private set; }

        public DelegateCommand<object> CallCommand3 { get; private set; }

        public IndexPageViewModel()
        {
            this.QueryCommand = new DelegateCommand(Query);
        }

        /// <summary>
        /// 渠道商型号
        /// </summary>
        private string _serviceProvider;
        public string ServiceProviderModel
        {
            get { return _serviceProvider; }
            set
            {
                _serviceProvider = value;
                this.RaisePropertyChanged("ServiceProviderModel");
            }
        }
        /// <summary>
        /// 物流型号
        /// </summary>
        private string _expressModel;
        public string ExpressModel
        {
            get { return _expressModel; }
            set
            {
                _expressModel = value;
                this.RaisePropertyChanged("ExpressModel");
            }
        }
        /// <summary>
        /// 查询结果
        /// </summary>
        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }

        /// <summary>
        /// Runs on the calling thread. An exception from DataRequest.Query leaves the method before
        /// DataTable is assigned or any message box appears.
        /// </summary>
        public void Query()
        {
            this.DataTable = DataRequest.Query("Select t.client_id,t.waybill_num,t.transfer_num,t.create_date,t.weight,t.status from t_order t");
            // Reads the counts from the table just assigned. The column count follows the select
            // list, so it reports 6 here, and the row count is however many orders came back.
            System.Windows.MessageBox.Show("查询结果 列数：" + DataTable.Columns.Count.ToString() + "\t行数：" + DataTable.Rows.Count.ToString());
        }
    }
}
