/*
 * Loads order-tracking rows for display by building one SQL statement that pairs each inbound or
 * outbound order with its newest track entry and its client name, then running that query on a
 * BackgroundWorker. The constructor wires QueryCommand to Query and runs it at once, so loading
 * starts as soon as the view model is created. Each property raises a change notification when
 * set, so bound views see IsLoading turn true while the query runs and DataTable get replaced when
 * it finishes.
 */
namespace WELRINO.Base.ViewModels.Service
{
    using Common.Utils;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Windows;
    using WELRINO.Base.Data;
    using WELRINO.Base.Include.DataAccess;
    using WELRINO.Base.Models;
    /// <summary>
    /// 订单跟踪管理中心主视图模型
    /// </summary>
    internal class OrderTrackMainViewModel : NotificationObject
    {
        private bool _isLoading;
        private DataRowView _row;
        private DataTable _dataTable;

        public DelegateCommand QueryCommand { get; private set; }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Holds a row view and notifies on change; nothing in this class reads or sets it.
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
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

        public OrderTrackMainViewModel()
        {
            // Executing right after wiring means a new instance starts its first load without any
            // user action.
            QueryCommand = new DelegateCommand(Query);
            QueryCommand.Execute();
        }

        public void Query()
        {
            // Spliced into the final WHERE clause after the client join; while it is empty, every
            // joined row is returned.
            string strWhere = "";
            // Each half numbers the T_ORDER_TRACK rows per SEND_ORDER_ID from newest CREATE_DATE
            // down and keeps rn 1, so an order with tracks created at 09:00, 10:00 and 11:00
            // yields only the 11:00 row. The inbound half takes SHIPPING_NUM as ORDER_NUM and tags
            // 'IN'; the outbound half takes WAYBILL_NUM and tags 'OUT'. Both halves alias their
            // columns identically so UNION can stack them before the join to t_Client adds name.
            string sql = string.Format(@"
                                SELECT o.*, c.name
                  FROM (SELECT t.ID TRACK_ID,
                               t.SEND_ORDER_ID,
                               t.POS,
                               t.PLACE,
                               t.INFO,
                               t.STATUS TRACK_STATUS,
                               t.MEMO TRACK_MEMO,
                               t.CREATE_USER TRACK_CUSER,
                               t.CREATE_DATE TRACK_CDATE,
                               t.MODIFY_USER TRACK_MUSER,
                               t.MODIFY_DATE TRACK_MDATE,
                               s.ID ORDER_ID,
                               S.SHIPPING_NUM ORDER_NUM,
                               S.CLIENT_ID,
                               S.DEPOT_CODE,
                               S.STATUS,
                               S.MEMO,
                               S.CREATE_USER,
                               S.CREATE_DATE,
                               S.MODIFY_USER,
                               S.MODIFY_DATE,
                               S.SOURCE,
                               'IN' ORDER_TYPE
                          from (SELECT *
                                  FROM (select t.*,
                                               row_number() over(partition by T.SEND_ORDER_ID order by T.CREATE_DATE desc) rn
                                          from T_ORDER_TRACK t)
                                 where rn = '1') t,
                               T_SENDIN_ORDER s
                         where t.send_order_id = s.id
                        union
                        SELECT t.ID TRACK_ID,
                               t.SEND_ORDER_ID,
                               t.POS,
                               t.PLACE,
                               t.INFO,
                               t.STATUS TRACK_STATUS,
                               t.MEMO TRACK_MEMO,
                               t.CREATE_USER TRACK_CUSER,
                               t.CREATE_DATE TRACK_CDATE,
                               t.MODIFY_USER TRACK_MUSER,
                               t.MODIFY_DATE TRACK_MDATE,
                               s.ID ORDER_ID,
                               S.WAYBILL_NUM ORDER_NUM,
                               S.CLIENT_ID,
                               S.DEPOT_CODE,
                               S.STATUS,
                               S.MEMO,
                               S.CREATE_USER,
                               S.CREATE_DATE,
                               S.MODIFY_USER,
                               S.MODIFY_DATE,
                               S.SOURCE,
                               'OUT' ORDER_TYPE
                          from (SELECT *
                                  FROM (select t.*,
                                               row_number() over(partition by T.SEND_ORDER_ID order by T.CREATE_DATE desc) rn
                                          from T_ORDER_TRACK t)
                                 where rn = '1') t,
                               T_SENDOUT_ORDER s
                         where t.send_order_id = s.id) o,
                       t_Client c
                 where o.Client_id = c.id {0}
                ", strWhere);

            if (!string.IsNullOrEmpty(sql))
            {
                // A new worker is created on each call, so repeated queries each run their own
                // load and the last to complete sets DataTable.
                BackgroundWorker worker = new BackgroundWorker();

                worker.DoWork += (sender, e) =>
                {
                    try
                    {
                        // Clearing the table first and raising IsLoading lets bound views drop the
                        // old rows and show loading while the request runs.
                        this.DataTable = null;
                        this.IsLoading = true;
                        // Passes DataColumnUtils.IsSelectedDefaultFalse to DataRequest.Query along
                        // with the SQL; the returned table becomes the worker result handed to the
                        // completion handler.
                        DataTable data = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
                        e.Result = data;
                    }
                    catch (Exception ex)
                    {
                        // On an exception e.Result is never assigned, so the completion handler
                        // receives null and DataTable ends up null.
                        MessageBox.Show(ex.Message);
                    }
                };

                worker.RunWorkerCompleted += (sender, e) =>
                {
                    // Runs after DoWork finishes, whether it succeeded or caught an exception;
                    // IsLoading is reset in both cases.
                    this.DataTable = (DataTable)e.Result;
                    this.IsLoading = false;
                };

                worker.RunWorkerAsync();
            }
        }
    }
}
