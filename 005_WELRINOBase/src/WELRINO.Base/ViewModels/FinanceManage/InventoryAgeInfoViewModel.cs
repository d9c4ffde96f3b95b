/*
 * Lists one inventory record's stock-in batches, one row per calendar day, with each batch's
 * quantity, remaining quantity, age and any freeze mark, and opens a detail window for a chosen
 * row. Query fills the BaseSql template from the constructor with an inventory id and stores the
 * result in DataList. That id is InventoryId when it has a value; otherwise it is looked up from
 * GoodsID and DepotCode. SeeDetails and RowDoubleClick both read the selected Row, copy its values
 * and the current filter values onto the detail window's view model, and show that window modally,
 * so Query must have filled DataList before a row can be chosen.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Media3D;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using DataRequest = WELRINO.Base.Include.DataAccess.DataRequest;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    class InventoryAgeInfoViewModel : NotificationObject
    {
        #region 封装属性

        #region Query

        /// <summary>
        /// Composite format string whose placeholder {0} appears twice, once in the inner filter
        /// and once in the freeze join, and both take the same inventory id.
        /// </summary>
        private string BaseSql;
        /// <summary>
        /// Holds the last SQL that Query built.
        /// </summary>
        private string QuerySql;

        public DelegateCommand QueryCommand { get; set; }

        #endregion

        #region SeeDetails
        public DelegateCommand SeeDetailsCommand { get; private set; }

        #endregion

        #region RowDoubleClick
        public DelegateCommand RowDoubleClickCommand { get; set; }
        #endregion
        #endregion

        #region 实体属性

        private string _sku;
        public string SKU
        {
            get { return _sku; }
            set { _sku = value; RaisePropertyChanged("SKU"); }
        }

        /// <summary>
        /// Unlike SKU, these setters raise no change notification, so assigning them in code does
        /// not refresh bound controls.
        /// </summary>
        private int? _inventoryId;
        public int? InventoryId
        {
            get { return _inventoryId; }
            set { _inventoryId = value; }
        }

        private string _goodsID;
        public string GoodsID
        {
            get { return _goodsID; }
            set { _goodsID = value; }
        }

        private DateTime _statisticalDate;
        public DateTime StatisticalDate
        {
            get { return _statisticalDate; }
            set { _statisticalDate = value; RaisePropertyChanged("StatisticalDate"); }
        }

        private System.Data.DataTable _dataList;
        public System.Data.DataTable DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }

        private System.Data.DataRowView _row;
        public System.Data.DataRowView Row
        {
            get { return _row;}
            set { _row = value; RaisePropertyChanged("Row"); }
        }
        private string _depotCode;
        public string DepotCode
        {
            get { return _depotCode; }
            set { _depotCode = value; }
        }

        private DateTime _shiftDate;
        public DateTime ShiftDate
        {
            get { return _shiftDate; }
            set { _shiftDate = value; }
        }

        private int? _shiftNum;
        public int? ShiftNum
        {
            get { return _shiftNum; }
            set { _shiftNum = value; }
        }

        private int? _surplusNum;
        public int? SurplusNum
        {
            get
            {
                return _surplusNum;
            }
            set { _surplusNum = value; }
        }

        #endregion

        public InventoryAgeInfoViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            SeeDetailsCommand = new DelegateCommand(SeeDetails);
            RowDoubleClickCommand = new DelegateCommand(RowDoubleClick);

            // The inner query groups NormUp and CheckUp changes of one inventory by day. Total
            // sums their quantity, and surplus subtracts what drawdown details (matched on
            // from_id) took from them. Ids joins the change ids, each followed by a comma. Age
            // counts days to today while stock remains, else days to the latest drawdown. Example:
            // 10 units in on day X with 4 drawn gives surplus 6 and age today minus X; all 10
            // drawn, the last 5 days after X, gives age 5. The outer join adds that day's freeze
            // type as a label and its ratio, shown as 0% when absent.
            BaseSql = @"select to_char(t.sys_date, 'yyyy-mm-dd') SHIFTDATE,
                            t.total SHIFTNUM,
                            t.surplus SURPLUSNUM,
                            t.ids,
                            t.age SKUAGE,
                            (case when f.type='warn' then '预警' when f.type='freeze' then '冻结' when f.type='destroy' then '销毁' when f.type='mark' then '打标' end) type,
                            concat(nvl(f.ratio,0),'%') ratio,
                            to_char(f.create_date, 'yyyy-mm-dd') freeze_date
                            from (select trunc(i.sys_date) sys_date,
                            sum(i.quantity) total,
                            (sum(i.quantity) - nvl(sum(t.quantity), 0)) surplus,
                            xmlagg(xmlelement(e, i.id || ',')).extract('//text()').getclobval() ids,
                            case
                            when (sum(i.quantity) - nvl(sum(t.quantity), 0)) > 0 then
                            (trunc(sysdate) - trunc(i.sys_date))
                            else(trunc(max(t.down_last_date)) - trunc(i.sys_date)) end as age
                            from t_inventory_change i
                            left join (select from_id,
                            max(ic.sys_date) down_last_date,
                            sum(nvl(from_quantity, 0)) quantity
                            from t_inventory_down_detail d
                            left join t_inventory_change ic
                            on ic.id = d.down_id
                            group by d.from_id) t
                            on i.id = t.from_id
                            where i.inventory_id = {0}
                            and i.type in ('NormUp', 'CheckUp') group by trunc(i.sys_date)) t
                            left join t_inventory_freeze f on f.inventory_id = {0} and t.sys_date = f.shift_date";
        }

        public void Query()
        {
            try
            {
                // A null int? turns into an empty string through ToString, so this branch runs
                // only when InventoryId has a value.
                if (!string.IsNullOrEmpty(InventoryId.ToString()))
                {
                    // The number is put into the SQL text as it is, with no quoting.
                    string InventoryID = $"{InventoryId}";
                    QuerySql = string.Format(BaseSql, InventoryID);
                    DataList = DataRequest.Query(QuerySql, DataColumnUtils.IsSelectedDefaultFalse, true);
                }
                else
                {
                    // Single quotes are doubled so the values stay inside their SQL string
                    // literals.
                    string safeGoodsId = GoodsID?.Replace("'", "''");
                    string safeDepotCode = DepotCode?.Replace("'", "''");
                    string SelfSkuSql =
                        $@" (SELECT tic.inventory_id ticid
                                    FROM t_inventory ti
                                    LEFT JOIN t_inventory_change tic ON ti.id = tic.inventory_id
                                    WHERE  1 = 1 and ti.goods_id in ('{safeGoodsId}') and ti.depot_code = '{safeDepotCode}' GROUP  BY tic.inventory_id)";
                    // The result is read by the key TICID, the upper-case form Oracle gives the
                    // unquoted alias ticid.
                    var TICidDictionary = DataRequest.QueryDictionary(SelfSkuSql);
                    // This local shadows the InventoryId property, so the property stays null, and
                    // the detail window later gets that null, not the id found here.
                    string InventoryId = $"{Converter.Convert<Int64>(TICidDictionary["TICID"])}";
                    QuerySql = string.Format(BaseSql, InventoryId);
                    DataList = DataRequest.Query(QuerySql, DataColumnUtils.IsSelectedDefaultFalse, true);
                } 
              
            }
            catch (Exception ex)
            {
                // Any failure, including a lookup that finds nothing, ends up here, and DataList
                // keeps its earlier contents.
                MessageBox.Show(ex.Message);
            }
        }

        public void SeeDetails()
        {
            // Without a selected row there is nothing to read, so the user is prompted and no
            // window opens.
            if (Row == null)
            {
                MessageBox.Show( Language.Get("Lang.PleaseCheckTheSata")         );
                return;
            }
            // SHIFTDATE arrives as text in yyyy-mm-dd form from to_char in the query and is turned
            // back into a DateTime here.
            ShiftDate = Converter.Convert<DateTime>(Row["SHIFTDATE"]);
            ShiftNum = Converter.Convert<int?>(Row["SHIFTNUM"]);
            SurplusNum = Converter.Convert<int?>(Row["SURPLUSNUM"]);
            // The new window's DataContext is cast to InventoryAgeDetialsViewModel for each
            // assignment. StatisticalDate is set to the current time, not to this view model's own
            // StatisticalDate.
            var inventoryAgeDetialsWindow = new Views.FinanceManage.InventoryAgeDetialsWindow();
            (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).SKU = SKU;
            (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).GoodsID = GoodsID;
            (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).InventoryId = InventoryId;
            (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).DepotCode = DepotCode;
            (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).ShiftDate = ShiftDate;
            (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).StatisticalDate = DateTime.Now;
            (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).ShiftNum = ShiftNum;
            (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).SurplusNum = SurplusNum;
            // ShowDialog blocks until the detail window is closed.
            inventoryAgeDetialsWindow.ShowDialog();
        }

        /// <summary>
        /// Does the same work as SeeDetails but has no null check for Row. A missing selection
        /// throws inside the try, and its message is shown instead.
        /// </summary>
        private void RowDoubleClick()
        {
            try
            {
                ShiftDate = Converter.Convert<DateTime>(Row["SHIFTDATE"]);
                ShiftNum = Converter.Convert<int?>(Row["SHIFTNUM"]);
                SurplusNum = Converter.Convert<int?>(Row["SURPLUSNUM"]);
                var inventoryAgeDetialsWindow = new Views.FinanceManage.InventoryAgeDetialsWindow();
                (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).SKU = SKU;
                (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).GoodsID = GoodsID;
                (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).InventoryId = InventoryId;
                (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).DepotCode = DepotCode;
                (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).ShiftDate = ShiftDate;
                (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).StatisticalDate = DateTime.Now;
                (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).ShiftNum = ShiftNum;
                (inventoryAgeDetialsWindow.DataContext as InventoryAgeDetialsViewModel).SurplusNum = SurplusNum;
                inventoryAgeDetialsWindow.ShowDialog();
            }
            catch (Exception ex)
            {

                // Errors from conversion, from the window cast or from the detail window itself
                // are all shown only as their message text.
                MessageBox.Show(ex.Message);
            }
          
        }


        
    }
}
