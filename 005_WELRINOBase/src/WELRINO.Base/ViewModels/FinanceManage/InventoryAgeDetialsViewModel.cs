/*
 * Backs the inventory-age detail window. Query finds the inventory id, from InventoryId or by
 * lookup on GoodsID and DepotCode. It then loads one table into DataList: that inventory's
 * shelving records on the ShiftDate day, and the quantities taken off from those records before
 * the end of StatisticalDate. Any error is shown in a message box.
 */
using System;
using System.Data;
using System.Windows;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    /// <summary>
    /// 库龄明细: 某批次(上架日期 ShiftDate)的入库和截至统计日期从该批次扣减的出库
    /// </summary>
    public class InventoryAgeDetialsViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }

        private string _sku;
        public string SKU
        {
            get { return _sku; }
            set { _sku = value; RaisePropertyChanged("SKU"); }
        }

        /// <summary>
        /// Read only when InventoryId is null, together with DepotCode, to look the inventory row
        /// up.
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// When set, Query skips the lookup by goods and depot.
        /// </summary>
        public int? InventoryId { get; set; }

        private string _depotCode;
        public string DepotCode
        {
            get { return _depotCode; }
            set { _depotCode = value; RaisePropertyChanged("DepotCode"); }
        }

        private DateTime _shiftDate;
        public DateTime ShiftDate
        {
            get { return _shiftDate; }
            set { _shiftDate = value; RaisePropertyChanged("ShiftDate"); }
        }

        private int? _shiftNum;
        public int? ShiftNum
        {
            get { return _shiftNum; }
            set { _shiftNum = value; RaisePropertyChanged("ShiftNum"); }
        }

        private int? _surplusNum;
        public int? SurplusNum
        {
            get { return _surplusNum; }
            set { _surplusNum = value; RaisePropertyChanged("SurplusNum"); }
        }

        /// <summary>
        /// Defaults to the moment the view model is created; Query uses only its date part.
        /// </summary>
        private DateTime _statisticalDate = DateTime.Now;
        public DateTime StatisticalDate
        {
            get { return _statisticalDate; }
            set { _statisticalDate = value; RaisePropertyChanged("StatisticalDate"); }
        }

        private DataTable _dataList;
        public DataTable DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }

        public InventoryAgeDetialsViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
        }

        private void Query()
        {
            try
            {
                // Boxed into object so the looked-up column value, whatever its type, can take its
                // place.
                object id = InventoryId;
                if (id == null)
                {
                    var row = DataRequest.QueryDictionary("SELECT id FROM t_inventory WHERE goods_id = ? AND depot_code = ?", GoodsID, DepotCode);
                    // No matching inventory clears the grid instead of leaving the previous rows.
                    if (row == null) { DataList = null; return; }
                    id = row["ID"];
                }
                // All bounds are midnights used as half-open ranges. With ShiftDate D at 14:30 and
                // StatisticalDate E, shelving rows fall in [D, D+1) and outbound rows before E+1,
                // so the whole statistical day counts. The seven values fill the placeholders in
                // order: id and the day range for the first branch, then id, the day range and end
                // for the second.
                DateTime day = ShiftDate.Date, nextDay = day.AddDays(1), end = StatisticalDate.Date.AddDays(1);
                // 入库: 当天的上架(NormUp/CheckUp); 出库: 下架明细中来自这些上架记录的数量
                DataList = DataRequest.Query(@"SELECT ic.sys_date SYS_DATE, ic.type TYPE, ic.quantity IN_QTY, 0 OUT_QTY
                                                 FROM t_inventory_change ic
                                                WHERE ic.inventory_id = ? AND ic.type IN ('NormUp', 'CheckUp')
                                                  AND ic.sys_date >= ? AND ic.sys_date < ?
                                               UNION ALL
                                               SELECT dc.sys_date, dc.type, 0, nvl(d.from_quantity, 0)
                                                 FROM t_inventory_down_detail d
                                                 JOIN t_inventory_change ic ON ic.id = d.from_id
                                                 JOIN t_inventory_change dc ON dc.id = d.down_id
                                                WHERE ic.inventory_id = ? AND ic.type IN ('NormUp', 'CheckUp')
                                                  AND ic.sys_date >= ? AND ic.sys_date < ? AND dc.sys_date < ?
                                                ORDER BY 1",
                    new object[] { id, day, nextDay, id, day, nextDay, end }, DataColumnUtils.IsSelectedDefaultFalse, true);
            }
            catch (Exception ex)
            {
                // Shows only the exception message, and DataList keeps its previous value.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
