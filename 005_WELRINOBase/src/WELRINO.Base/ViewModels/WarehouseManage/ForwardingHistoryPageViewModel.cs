/*
 * Shows the forwarding history of one waybill. Row must hold a record with a WAYBILL_NUM column
 * before QueryCommand runs. Query then loads every t_order_forward row whose client_number equals
 * that value, newest request_time first, into DataList.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Data;

using Common.Models;
using Common.Utils;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    class ForwardingHistoryPageViewModel : NotificationObject
    {
        #region Commands
        public DelegateCommand QueryCommand { get; private set; }
        #endregion Commands

        #region Properites

       

        private DataRowView _row;
        /// <summary> 数据行 </summary>
        public DataRowView Row
        {
            get { return this._row; }
            set
            {
                this._row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        private DataTable _dataList;
        /// <summary> 数据集 </summary>
        public DataTable DataList
        {
            get { return this._dataList; }
            set
            {
                this._dataList = value;
                this.RaisePropertyChanged("DataList");
            }
        }

     

        #endregion

        #region Constructor
        public ForwardingHistoryPageViewModel()
        {
            this.QueryCommand = new DelegateCommand(Query);
          
        }
        #endregion

        /// <summary>
        /// 查询色货转寄
        /// </summary>
        private void Query()
        {

            // Quotes in the waybill number are doubled to keep it inside the SQL literal. A null
            // Row throws out of the command, because this method has no catch.
            string sql = string.Format(@"SELECT * FROM t_order_forward t where client_number = '{0}' order by request_time desc", Row["WAYBILL_NUM"].ToString().Replace("'", "''"));

            // Runs on the calling thread and replaces DataList as a whole, so the grid shows only
            // the latest query.
            DataList = DataRequest.Query(sql);

        }

      

    }
}
