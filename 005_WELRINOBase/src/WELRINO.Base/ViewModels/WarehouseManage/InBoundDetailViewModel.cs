/*
 * Backs the detail window of one T_SENDIN_ORDER record, identified by Row["ID"]. The constructor
 * fills Data from a query on the order and client tables that matches no row. Loaded then replaces
 * Data with the real order joined to its client, reads the insurance and tax-refund flags from the
 * TRANSPORT_PARAM JSON, and fills tab 0. Each tab index maps to one or two DataTable properties
 * that LoadData queries only while they are null, so returning to a tab reuses its tables. save
 * posts the five memo fields and both flags as JSON to the edit endpoint and closes on success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Common.Models;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    public class InBoundDetailViewModel : NotificationObject
    {
        #region Commands
        public DelegateCommand LoadedCommand { get; private set; }
        public DelegateCommand SelectionChangedCommand { get; private set; }
        public DelegateCommand<Window> SaveCommand { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand<TabControl> SelectedCommand { get; private set; }
        #endregion Commands
        #region Bind Properties

        /// <summary>
        /// The order being shown; its ID drives Loaded and every LoadData query.
        /// </summary>
        private DataRowView _row;
        /// <summary>
        /// Row picked in a box grid; SelectionChanged uses its ID as a sendin_packing_id to load
        /// PreInfoData.
        /// </summary>
        private DataRowView _selectRow;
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

        /// <summary> 数据行 </summary>
        public DataRowView SelectRow
        {
            get { return this._selectRow; }
            set
            {
                this._selectRow = value;
                this.RaisePropertyChanged("SelectRow");

              
            }
        }

        /// <summary>
        /// 数据项
        /// </summary>
        private Dictionary<string, object> _data;
        /// <summary>
        /// Keys are column names as the query returns them. Loaded reads TRANSPORT_PARAM, and save
        /// reads ID and MEMO1 to MEMO5.
        /// </summary>
        public Dictionary<string, object> Data
        {
            get { return this._data; }
            set
            {
                this._data = value;
                this.RaisePropertyChanged("Data");
            }
        }

        private DataTable _operLogData;
        /// <summary> 日志DataTable </summary>
        public DataTable OperLogData
        {
            get { return this._operLogData; }
            set
            {
                this._operLogData = value;
                this.RaisePropertyChanged("OperLogData");
            }
        }

        private DataTable _trackData;
        /// <summary> trackData </summary>
        public DataTable TrackData
        {
            get { return this._trackData; }
            set
            {
                this._trackData = value;
                this.RaisePropertyChanged("TrackData");
            }
        }



        /// <summary>
        /// Tab 0 data: per-SKU comparison of packed, sent and received quantities.
        /// </summary>
        private DataTable _SummaryData;
        /// <summary> SummaryData </summary>
        public DataTable SummaryData
        {
            get { return this._SummaryData; }
            set
            {
                this._SummaryData = value;
                this.RaisePropertyChanged("SummaryData");
            }
        }
        /// <summary>
        /// Tab 0 data: the order's t_sendin_processing entries, newest first.
        /// </summary>
        private DataTable _SummaryInfoData;
        /// <summary> SummaryInfoData </summary>
        public DataTable SummaryInfoData
        {
            get { return this._SummaryInfoData; }
            set
            {
                this._SummaryInfoData = value;
                this.RaisePropertyChanged("SummaryInfoData");
            }
        }

        /// <summary>
        /// Tab 1 data: one row per packed box with its size and contents.
        /// </summary>
        private DataTable _PreData;
        /// <summary> PreData </summary>
        public DataTable PreData
        {
            get { return this._PreData; }
            set
            {
                this._PreData = value;
                this.RaisePropertyChanged("PreData");
            }
        }
        /// <summary>
        /// Goods lines of the box selected in SelectRow, refreshed on every selection change.
        /// </summary>
        private DataTable _PreInfoData;
        /// <summary> PreInfoData </summary>
        public DataTable PreInfoData
        {
            get { return this._PreInfoData; }
            set
            {
                this._PreInfoData = value;
                this.RaisePropertyChanged("PreInfoData");
            }
        }

        /// <summary>
        /// Tab 2 data: scanned boxes with their sku=quantity contents.
        /// </summary>
        private DataTable _ReceiveData;
        /// <summary> ReceiveData </summary>
        public DataTable ReceiveData
        {
            get { return this._ReceiveData; }
            set
            {
                this._ReceiveData = value;
                this.RaisePropertyChanged("ReceiveData");
            }
        }
        private DataTable _ReceiveInfoData;
        /// <summary> ReceiveInfoData </summary>
        public DataTable ReceiveInfoData
        {
            get { return this._ReceiveInfoData; }
            set
            {
                this._ReceiveInfoData = value;
                this.RaisePropertyChanged("ReceiveInfoData");
            }
        }

        /// <summary>
        /// Tabs 3 to 5 (Diff, Transfer, Shift) are filled from select ''sku,0 qty from dual. In
        /// Oracle that yields one row with a null sku and qty 0.
        /// </summary>
        private DataTable _DiffData;
        /// <summary> DiffData </summary>
        public DataTable DiffData
        {
            get { return this._DiffData; }
            set
            {
                this._DiffData = value;
                this.RaisePropertyChanged("DiffData");
            }
        }

        private DataTable _DiffInfoData;
        /// <summary> DiffInfoData </summary>
        public DataTable DiffInfoData
        {
            get { return this._DiffInfoData; }
            set
            {
                this._DiffInfoData = value;
                this.RaisePropertyChanged("DiffInfoData");
            }
        }


        private DataTable _TransferData;
        /// <summary> TransferData </summary>
        public DataTable TransferData
        {
            get { return this._TransferData; }
            set
            {
                this._TransferData = value;
                this.RaisePropertyChanged("TransferData");
            }
        }

        private DataTable _TransferInfoData;
        /// <summary> TransferInfoData </summary>
        public DataTable TransferInfoData
        {
            get { return this._TransferInfoData; }
            set
            {
                this._TransferInfoData = value;
                this.RaisePropertyChanged("TransferInfoData");
            }
        }

        private DataTable _ShiftData;
        /// <summary> ShiftData </summary>
        public DataTable ShiftData
        {
            get { return this._ShiftData; }
            set
            {
                this._ShiftData = value;
                this.RaisePropertyChanged("ShiftData");
            }
        }

        private DataTable _ShiftInfoData;
        /// <summary> ShiftInfoData </summary>
        public DataTable ShiftInfoData
        {
            get { return this._ShiftInfoData; }
            set
            {
                this._ShiftInfoData = value;
                this.RaisePropertyChanged("ShiftInfoData");
            }
        }


     

        /// <summary>
        /// Nullable flag starting at false. save sends 1 only when it is exactly true, so both null
        /// and false become 0.
        /// </summary>
        private bool? _insuraned = false;
        /// <summary>
        /// 是否投保
        /// </summary>
        public bool? Insuraned
        {
            get { return this._insuraned; }
            set
            {
                this._insuraned = value;
                this.RaisePropertyChanged("Insuraned");
            }
        }

        private bool? _refundTax = false;
        /// <summary>
        /// 是否退税
        /// </summary>
        public bool? RefundTax
        {
            get { return this._refundTax; }
            set
            {
                this._refundTax = value;
                this.RaisePropertyChanged("RefundTax");
            }
        }


        #endregion Bind Properties

        #region Constructor
        public InBoundDetailViewModel()
        {
            this.LoadedCommand = new DelegateCommand(Loaded);
            this.SelectionChangedCommand = new DelegateCommand(SelectionChanged);
            this.SaveCommand = new DelegateCommand<Window>(save);
            this.CloseCommand = new DelegateCommand<Window>(CloseWindown);
            this.SelectedCommand = new DelegateCommand<TabControl>(Selecte);

            // Ensures Data is non-null even before the query below assigns it.
            this.Data = new Dictionary<string, object>();


            try
            {
                // The 1=2 condition matches no row, so no order data is read. Whatever
                // QueryDictionary builds from the empty result replaces the empty dictionary until
                // Loaded runs.
                string sql = String.Format(@"select s.*,c.name from T_SENDIN_ORDER s,t_client c where  1=2");
                this.Data = DataRequest.QueryDictionary(sql);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // The error is logged and rethrown, so a failed query makes construction itself
                // fail.
                throw;
            }

        }
        #endregion Constructor


        #region UIEvent

        private void SelectionChanged()
        {
            try
            {
              
                // A null SelectRow or missing ID column throws here. The error is caught and only
                // logged, so PreInfoData keeps its previous value.
                int orderId =   SelectRow["ID"] .Convert<int>();

                string sqlPreInfo
                    = string.Format(
                                    @"select g.sku,d.quantity,g.goods_cn_name from T_SENDIN_PACKING_DETAIL d,t_goods g  where d.goods_id = g.id and  d.sendin_packing_id = {0}", orderId);

                // Unlike the tab tables, this one is queried again on every selection change.
                PreInfoData = DataRequest.Query(sqlPreInfo, DataColumnUtils.IsSelectedDefaultFalse, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// 选项卡选择命令
        /// </summary>
        /// <param name="obj"> The object. </param>
        private void Selecte(TabControl tc)
        {
            // The selected tab's index picks the case in LoadData, so tab order in the view must
            // match cases 0 to 5. Any other index loads nothing.
            LoadData(tc.SelectedIndex);
        }

        public void LoadData(int index)
        {

            // Every query string is built up front from this id, although a call runs only the
            // queries of one tab.
            int orderId =   (Row?["ID"]).Convert<int>();
            // pre sums packing-detail quantities per SKU over the order's packing lists, and pack
            // sums send_qty and receive_qty per SKU over its packages. The full join keeps SKUs
            // found on only one side, and nvl takes whichever sku is present. ZT is '0' when
            // send_qty equals pre_qty, otherwise '1'. For example, pre 10 and send 8 gives '1'. A
            // SKU missing on one side gives a null difference, which decode also maps to '1'.
            string sqlSummaryInfo
                        = string.Format(
                                        @"
                               SELECT nvl(pre.sku,pack.sku) sku,
                                    pre.pre_qty,
                                    pack.send_qty,
                                    pack.receive_qty,
                                    pre.goods_cn_name,
                                    decode(pack.send_qty - pre.pre_qty,
                                           0,
                                           '0',
                                           '1') ZT
                               FROM (SELECT g.sku,
                                            g.goods_cn_name,nvl(sum(dd.quantity), 0) pre_qty
                                       FROM t_sendin_packing_detail dd,
                                            t_sendin_packing_list   ii,
                                            t_goods                 g
                                      where dd.sendin_packing_id = ii.id(+)
                                        and dd.goods_id = g.id
                                        and ii.sendin_order_id = {0}
                                      group by g.sku,g.goods_cn_name) pre
                               full join (select ii.sku,
                                                 nvl(sum(ii.send_qty), 0) send_qty,
                                                 nvl(sum(ii.receive_qty), 0) receive_qty
                                            from t_package_detail ii,
                                                 t_package        pp
                                           where ii.package_id = pp.id(+)
                                             and pp.sendin_order_id = {0}
                                           group by ii.sku) pack
                                 on pre.sku = pack.sku order by pre.sku
                           ",
                                        orderId);

            string sqlSummaryInfoData
                       = string.Format(
                                       @"SELECT * FROM t_sendin_processing t where sendin_order_id = {0} order by create_date desc",
                                       orderId);

            // One row per box ordered by box_no, with weight and a length*width*height string
            // where missing sizes show as 0 (e.g. 30*20*0). info lists sku=quantity pairs joined
            // by commas in SKU order.
            string sqlPreInfo
                     = string.Format(
                                     @" SELECT p.id, p.box_no,
         p.weight,
         nvl(p.length, 0) || '*' || nvl(p.width, 0) || '*' ||
         nvl(p.height, 0) goodsize,
         (SELECT listagg(g.sku||'='||d.quantity, ',')  within group(order by g.sku)
            FROM T_SENDIN_PACKING_DETAIL d
            left join t_goods g
              on d.goods_id = g.id
           where d.sendin_packing_id = p.id) info
    FROM T_SENDIN_PACKING_LIST p   where p.sendin_order_id = {0} order by  p.box_no ",
                                     orderId);

            // wm_concat joins sku=quantity pairs per scanned box with commas; missing quantities
            // show as 0.
            string sqlReceiveData
                       = string.Format(
                                       @"select t.box_no,
                                                   (select wmsys.wm_concat(g.sku || '=' || nvl(s.quantity, 0))
                                                      from t_sendin_scan_detail s, t_goods g
                                                     where s.sendin_scan_id = t.id
                                                       and g.id = s.goods_id) wp
                                              from t_sendin_scan_list t
                                             where t.sendin_order_id = {0}  order by  box_no ",
                                       orderId);

            string sqlDiffData = "select ''sku,0 qty from dual";
            string sqlDiffInfoData = "select ''sku,0 qty from dual";


            string sqlTransferData = @"select ''sku,0 qty from dual";

            string sqlTransferInfoData = @"select ''sku,0 qty from dual";

            string sqlShiftData = @"select ''sku,0 qty from dual";

            string sqlShiftInfoData = @"select ''sku,0 qty from dual";




            try
            {
                // A case queries only while its properties are null, so each tab fetches once. To
                // refresh, set them back to null. Changing Row later does not clear them, so tabs
                // already loaded keep the earlier order's rows.
                switch (index)
                {
                    case 0:
                        if (SummaryData == null)
                        {
                            SummaryData = DataRequest.Query(sqlSummaryInfo, DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        if (SummaryInfoData == null)
                        {
                            SummaryInfoData = DataRequest.Query(sqlSummaryInfoData, DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        break;
                    case 1:
                        if (PreData == null)
                        {
                            PreData = DataRequest.Query(sqlPreInfo, DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        break;
                    case 2:
                        if (ReceiveData == null)
                        {
                            ReceiveData = DataRequest.Query(sqlReceiveData, DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        break;
                    case 3:
                        if (DiffData == null)
                        {
                            DiffData = DataRequest.Query(sqlDiffData, DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        if (DiffInfoData == null)
                        {
                            DiffInfoData = DataRequest.Query(sqlDiffInfoData, DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        break;
                    case 4:
                        if (TransferData == null)
                        {
                            TransferData = DataRequest.Query(sqlTransferData, DataColumnUtils.IsSelectedDefaultFalse, true);

                        }
                        if (TransferInfoData == null)
                        {
                            TransferInfoData = DataRequest.Query(sqlTransferInfoData, DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        break;
                    case 5:
                        if (ShiftData == null)
                        {
                            ShiftData = DataRequest.Query(sqlShiftData, DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        if (ShiftInfoData == null)
                        {
                            ShiftInfoData = DataRequest.Query(sqlShiftInfoData, DataColumnUtils.IsSelectedDefaultFalse, true);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // Logged, then rethrown to the command's caller.
                throw;
            }


        }
        #endregion UIEvent

        #region Commands
        /// <summary>
        /// 窗口加载
        /// </summary>
        public void Loaded()
        {
            // With no Row nothing loads, and Data keeps what the constructor put there.
            if (Row != null)
            {
                try
                {
                    // The id is concatenated into the text before String.Format. Convert<int>
                    // makes it an integer, so the SQL receives only its digits.
                    string sql = String.Format(@"select s.*,c.name from T_SENDIN_ORDER s,t_client c where s.client_id = c.id and  s.id = " + Row["ID"].Convert<int>());

                    this.Data = DataRequest.QueryDictionary(sql, true);


                    TransportParam param = JsonConvert.DeserializeObject<TransportParam>(this.Data["TRANSPORT_PARAM"].ToString());
                    // A null result from deserialization leaves both flags at their current
                    // values.
                    if (param != null)
                    {

                        this.Insuraned = param.insuraned.Convert<bool?>();
                        this.RefundTax = param.refundTax.Convert<bool?>();




                    }
                    // Only tab 0 is filled here; the other tabs load when SelectedCommand reports
                    // them.
                    LoadData(0);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="win">The win.</param>
        public void save(Window win)
        {
            // Without Data there is nothing to send.
            if (this.Data == null)
                return;


            try
            {
                // Data must contain ID and MEMO1 to MEMO5. A missing key throws
                // KeyNotFoundException, which the catch below shows as a message.
                int? id = this.Data["ID"].Convert<int?>();
                string memo1 = this.Data["MEMO1"].Convert<string>();
                string memo2 = this.Data["MEMO2"].Convert<string>();
                string memo3 = this.Data["MEMO3"].Convert<string>();
                string memo4 = this.Data["MEMO4"].Convert<string>();
                string memo5 = this.Data["MEMO5"].Convert<string>();

                // The anonymous object is serialized with its property names as written. For
                // example, Insuraned true and RefundTax null give
                // "transportparam":{"Insuraned":1,"RefundTax":0}.
                var sendInOrder
                    = new {
                              Id = id,
                              Memo1 = memo1,
                              Memo2 = memo2,
                              Memo3 = memo3,
                              Memo4 = memo4,
                              Memo5 = memo5,
                              transportparam = new { Insuraned = Insuraned==true?1:0, RefundTax =RefundTax==true?1:0 }
                          };



                string postData = JsonConvert.SerializeObject(sendInOrder);
                var result = DataRequest.Post<int?>("/welrino/sendin/edit", postData, 300 * 1000);
                // Only a Status of exactly "success" counts. Any other status shows the returned
                // Message and leaves the window open.
                if (result.Status == "success")
                {
                    Toast.Show(Language.Get("Lang.UpdateSuccess"));
                    // On a modal window, setting DialogResult closes it and makes ShowDialog
                    // return true.
                    win.DialogResult = true;
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.UpdateFailed")+":"+result.Message);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        public void CloseWindown(Window win)
        {
            // Closes without DialogResult, so a modal ShowDialog returns false.
            win.Close();
        }

        #endregion


    }
}
