/*
 * Backs the inventory record window. Query loads into DataList every t_inventory_history row for
 * the SKU, newest id first, with the depot code and SKU joined in, and shows any error in a
 * message box.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Data;
using System.Windows;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    /// <summary>
    /// 库存记录窗口: 按 SKU(和仓库)列出 t_inventory_history 的出入库记录
    /// </summary>
    public class InventoryRecWindowViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }

        private string _sku;
        public string SKU
        {
            get { return _sku; }
            set { _sku = value; RaisePropertyChanged("SKU"); }
        }

        private string _depot;
        public string Depot
        {
            get { return _depot; }
            set { _depot = value; RaisePropertyChanged("Depot"); }
        }

        /// <summary>
        /// 调用方("OTHER"=库存查询页)
        /// </summary>
        public string Caller { get; set; }

        private DataTable _dataList;
        public DataTable DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }

        public InventoryRecWindowViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
        }

        private void Query()
        {
            try
            {
                // Depot is bound twice. When it is null, the '? IS NULL' test lets rows from every
                // depot through; otherwise only that depot matches. SKU is compared with equality,
                // so a null SKU returns no rows.
                DataList = DataRequest.Query(@"SELECT ih.*, i.DEPOT_CODE, g.SKU
                                                 FROM t_inventory_history ih
                                                 JOIN t_inventory i ON ih.inventory_id = i.id
                                                 JOIN t_goods g ON i.goods_id = g.id
                                                WHERE g.sku = ? AND (? IS NULL OR i.depot_code = ?)
                                                ORDER BY ih.id DESC",
                    new object[] { SKU, Depot, Depot }, DataColumnUtils.IsSelectedDefaultFalse, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
