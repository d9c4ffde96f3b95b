/*
 * Shows the warehousing-fee lines of one client bill and lets the user open, modify or delete
 * them. Query loads every fee row of the bill whose id is in Id, joined with the bill and client
 * tables, into ItemData. The ItemData setter totals the amount column into BillingAmount, and
 * Query copies bill-level fields from the first row into the header properties. Details dispatches
 * on a command parameter. "Detailed" opens a detail dialog for the current Row, "Modify" posts
 * each checked row to the update endpoint one at a time, and "Delete" posts all checked ids in one
 * request and removes those rows locally on success.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System.Data;
using System.Collections.Generic;
using WELRINO.Base.Include.DataAccess;
using Common;
using Newtonsoft.Json;
using WELRINO.Base.Views.FinanceManage;

using Common.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    class WarehouseBillInquiryViewModel : NotificationObject
    {
        private Visibility _ModifyVisible = Visibility.Collapsed;
        public DelegateCommand<Window> CloseCommand { get; private set; }
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand<string> DetailedCommand { get; private set; }
        public Visibility ModifyVisible
        {
            get { return _ModifyVisible; }
            set
            {
                _ModifyVisible = value;
                RaisePropertyChanged("ModifyVisible");
            }
        }

        #region Property定义
        /// <summary>
        /// Bill id used as the filter in Query; Query also reassigns it from the first row's
        /// BILL_ID.
        /// </summary>
        private int? _id;
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        private int? _clientId;
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }

        private string _clientName;
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }
        private string _depotCode;
        /// <summary>
        /// 仓库
        /// </summary>
        public string DepotCode
        {
            get { return _depotCode; }
            set
            {
                _depotCode = value;
                this.RaisePropertyChanged("DepotCode");
            }
        }
        private decimal? _billingAmount;
        /// <summary>
        /// 金额合计
        /// </summary>
        public decimal? BillingAmount
        {
            get { return _billingAmount; }
            set
            {
                _billingAmount = value;
                this.RaisePropertyChanged("BillingAmount");
            }
        }

        private int? _billingStatus;
        /// <summary>
        /// 状态
        /// </summary>
        public int? BillingStatus
        {
            get { return _billingStatus; }
            set
            {
                _billingStatus = value;
                this.RaisePropertyChanged("BillingStatus");
            }
        }

        private DateTime? _deductionDate;
        /// <summary>
        /// 账单日期
        /// </summary>
        public DateTime? DeductionDate
        {
            get { return _deductionDate; }
            set
            {
                _deductionDate = value;
                this.RaisePropertyChanged("DeductionDate");
            }
        }

        private string _managerName;
        /// <summary>
        /// 客户经理
        /// </summary>
        public string ManagerName
        {
            get { return _managerName; }
            set
            {
                _managerName = value;
                this.RaisePropertyChanged("ManagerName");
            }
        }

        private string _billNumber;
        /// <summary>
        /// 账单号
        /// </summary>
        public string BillNumber
        {
            get { return _billNumber; }
            set
            {
                _billNumber = value;
                this.RaisePropertyChanged("BillNumber");
            }
        }
        private string _deductionInstructions;
        /// <summary>
        /// 扣款说明
        /// </summary>
        public string DeductionInstructions
        {
            get { return _deductionInstructions; }
            set
            {
                _deductionInstructions = value;
                this.RaisePropertyChanged("DeductionInstructions");
            }
        }

        private string _memo;
        public string Memo
        {
            get { return _memo; }
            set
            {
                _memo = value;
                this.RaisePropertyChanged("Memo");
            }
        }
        private string _Memo1;
        /// <summary> 
        /// 备注1
        /// </summary>
        public string Memo1
        {
            get { return _Memo1; }
            set
            {
                _Memo1 = value;
                this.RaisePropertyChanged("Memo1");
            }
        }
        private string _Memo2;
        /// <summary> 
        /// 备注2
        /// </summary>
        public string Memo2
        {
            get { return _Memo2; }
            set
            {
                _Memo2 = value;
                this.RaisePropertyChanged("Memo2");
            }
        }
        private int _quantityOfOrder;
        public int QuantityOfOrder
        {
            get { return _quantityOfOrder; }
            set
            {
                _quantityOfOrder = value;
                this.RaisePropertyChanged("QuantityOfOrder");
            }
        }


        private int? _paymentStatus;
        /// <summary>
        /// 付款状态:0未付款1已付款
        /// </summary>
        public int? PaymentStatus
        {
            get { return _paymentStatus; }
            set
            {
                _paymentStatus = value;
                this.RaisePropertyChanged("PaymentStatus");
            }
        }
        private int? _paymentMethod;
        /// <summary>
        /// 付款方式 1 正数 2 负数
        /// </summary>
        public int? PaymentMethod
        {
            get { return _paymentMethod; }
            set
            {
                _paymentMethod = value;
                this.RaisePropertyChanged("PaymentMethod");
            }
        }
        string _isShowC = "Collapsed";
        /// <summary>
        /// 多个不可确认操作
        /// </summary>
        public string IsShowC
        {
            get { return _isShowC; }
            set
            {
                _isShowC = value;
                this.RaisePropertyChanged("IsShowC");
            }
        }
        bool _isReadonly = false;
        public bool IsReadonly
        {
            get { return _isReadonly; }
            set
            {
                _isReadonly = value;
                this.RaisePropertyChanged("IsReadonly");
            }
        }

        private DataTable _itemData;
        public DataTable ItemData
        {
            get { return _itemData; }
            set
            {
                _itemData = value;
                // Compute sums the amount column over every row, since the filter "true" matches
                // all of them; rows of 1.5 and 2 give 3.5. A null table short-circuits to null
                // through ?. before conversion, and an empty table makes Compute return DBNull.
                // Every reassignment refreshes the total, including the one in Query.
                this.BillingAmount = Converter.Convert<decimal?>(_itemData?.Compute("sum(amount)", "true"));
                this.RaisePropertyChanged("ItemData");
            }
        }


        /// <summary>
        /// Current grid row; Details requires it for every action and uses its ID for the detail
        /// dialog.
        /// </summary>
        private DataRowView _Row;
        public DataRowView Row
        {
            get { return _Row; }
            set
            {
                _Row = value;
                this.RaisePropertyChanged("Row");
            }
        }
        private string _RrowDetailVisible;
        public string RrowDetailVisible
        {
            get { return _RrowDetailVisible; }
            set
            {
                _RrowDetailVisible = value;
                this.RaisePropertyChanged("RrowDetailVisible");
            }
        }
        #endregion

        #region 构造函数
        private DataRowView _paraRow;
        public DataRowView ParaRow
        {
            get { return _paraRow; }
            set
            {
                _paraRow = value;
                this.RaisePropertyChanged("ParaRow");
            }
        }

        /// <summary>
        /// DetailedCommand carries the action name ("Detailed", "Modify" or "Delete") into Details
        /// as its string parameter.
        /// </summary>
        public WarehouseBillInquiryViewModel()
        {
            this.QueryCommand = new DelegateCommand(Query);
            this.DetailedCommand = new DelegateCommand<string>(Details);
            this.CloseCommand = new DelegateCommand<Window>(CloseWindown);
        }
        #endregion

        #region 函数
        /// <summary>
        /// Loads the fee lines of bill Id. Both branches build the same select, weight_volume and
        /// range included, and differ only in SQL comments; the branch is chosen by whether
        /// DepotCode contains the literal text in the condition. DepotCode must be non-null because
        /// Contains is called on it directly, and Id is formatted straight into "cb.id = {0}".
        /// </summary>
        private void Query()
        {
            string sql = "";
            if (DepotCode.Contains("俄罗斯"))
            {
                // weight_volume: decode compares sign(volume-1) with itself, which always matches
                // (decode also matches null to null), so the first result is used. That result is
                // volume rounded up to one decimal: 0.05 gives ceil(0.5)/10 = 0.1, and 0.101 gives
                // ceil(1.01)/10 = 0.2. range turns sku_age_range codes 1 to 6 into the text labels
                // that Details maps back, with 0 for any other code.
                sql = string.Format(@"
                                        select t.id,
                                                t.bill_id,
                                                t.warehousing_fee_date,
                                                t.amount,
                                                t.create_user,
                                                t.create_date,
                                                t.modify_user,
                                                t.modify_date,
                                                t.status,
                                                t.memo,
                                                t.sku,
                                                t.sku_age,
                                                t.volume,
				                                decode(sign(t.volume-1),sign(t.volume-1),ceil(t.volume*10)/10,ceil(t.volume)) weight_volume,--我司决定从9月1日起下调俄罗斯海外仓仓储费。仓储费体积最低0.1m³起，
                                                t.quantity,
                                                decode(t.sku_age_range, 1, '91～180', 2, '181～270', 3, '>=271',4, '31～60',5, '61～90',6, '>=91', 0) range,
                                                t.sku_age_range,
                                                c.name as client_name,
                                                cb.bill_date,
                                                cb.bill_num,
                                                cb.payment_status,
                                                cb.memo as bill_memo,
                                                cb.status as bill_status
                                           from t_client_bill_warehousing_fee t, t_client_bill cb, t_client c
                                          where t.bill_id = cb.id
                                            and cb.client_id = c.id
                                            and cb.id = {0} order by t.warehousing_fee_date", Id);
            }
            else {
                // Same select as the branch above apart from comments, so the same weight_volume
                // rounding and range labels apply.
                sql = string.Format(@"
                                        select t.id,
                                                t.bill_id,
                                                t.warehousing_fee_date,
                                                t.amount,
                                                t.create_user,
                                                t.create_date,
                                                t.modify_user,
                                                t.modify_date,
                                                t.status,
                                                t.memo,
                                                t.sku,
                                                t.sku_age,
                                                t.volume,
				                                decode(sign(t.volume-1),sign(t.volume-1),ceil(t.volume*10)/10,ceil(t.volume)) weight_volume,--计费体积 2·不足0.1方按0.1算，最低1元起收，同时保留1位小数（只进不舍）。
                                                                                                                                            --例：计算体积0.05m³=0.1m³ 计费0.1*5=0.5元（按1算）。
                                                                                                                                            --计算体积0.101m³=0.2m³  计费0.2*5=1元（按1算）。
                                                t.quantity,
                                                decode(t.sku_age_range, 1, '91～180', 2, '181～270', 3, '>=271',4, '31～60',5, '61～90',6, '>=91', 0) range,
                                                t.sku_age_range,
                                                c.name as client_name,
                                                cb.bill_date,
                                                cb.bill_num,
                                                cb.payment_status,
                                                cb.memo as bill_memo,
                                                cb.status as bill_status
                                           from t_client_bill_warehousing_fee t, t_client_bill cb, t_client c
                                          where t.bill_id = cb.id
                                            and cb.client_id = c.id
                                            and cb.id = {0} order by t.warehousing_fee_date", Id);
            }
            // Three extra columns from DataColumnUtils are passed along with the SQL. Details
            // later filters rows with bool.Parse on an IsSelected column, so every row must carry
            // "True" or "False" text there. Assigning ItemData also recomputes BillingAmount
            // through its setter.
            ItemData = DataRequest.Query(sql,
                        new DataColumn[]{ DataColumnUtils.CHECK_RESULT,
                        DataColumnUtils.RowResult,
                        DataColumnUtils.IsSelectedDefaultFalse},true);
            // With no rows, the header properties keep their previous values. Otherwise all rows
            // belong to one bill because of the cb.id filter, so the first row supplies the
            // bill-level fields and the row count becomes QuantityOfOrder.
            if (ItemData != null && ItemData.Rows.Count > 0)
            {
                this.QuantityOfOrder = ItemData.Rows.Count;
                var row = ItemData.Rows[0];
                this.ClientName = Converter.Convert<string>(row["CLIENT_NAME"] == null ? "" : row["CLIENT_NAME"]);
                this.DeductionDate = Converter.Convert<DateTime?>(row["BILL_DATE"] == null ? null : row["BILL_DATE"]);
                this.BillNumber = Converter.Convert<string>(row["BILL_NUM"] == null ? "" : row["BILL_NUM"]);
                // BILL_ID equals the Id just queried, because of the cb.id filter.
                this.Id = Converter.Convert<int?>(row["BILL_ID"] == null ? 0 : row["BILL_ID"]);
                this.BillingStatus = Converter.Convert<int?>(row["BILL_STATUS"] == null ? null : row["BILL_STATUS"]);
                this.PaymentStatus = Converter.Convert<int?>(row["PAYMENT_STATUS"] == null ? "" : row["PAYMENT_STATUS"]);
                // MEMO is the first fee line's own t.memo; the bill's memo arrives separately as
                // BILL_MEMO and is not read here.
                this.Memo = Converter.Convert<string>(row["MEMO"] == null ? "" : row["MEMO"]);
            }
        }
        /// <summary>
        /// The Row check runs first for every type, so Modify and Delete, which act on checked rows
        /// rather than Row, also need a current row. A type matching none of the three strings does
        /// nothing after that check.
        /// </summary>
        private void Details(string type)
        {
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                return;
            }
            if (type == "Detailed")
            {
                var win = new WarehouseFeeDetailsWindow();
                var viewModel = win.DataContext as WarehouseFeeDetailsViewModel;
                // The detail dialog gets the fee line's ID before ShowDialog. After it closes,
                // Query reloads the bill so edits made there show in the grid and in
                // BillingAmount.
                viewModel.ItemId = Converter.Convert<int?>(Row["ID"]);
                win.ShowDialog();
                Query();
            }
            if (type == "Modify")
            {
                // ToList fixes the selection before posting, so the loop keeps its DataRow objects
                // even when Query inside it replaces ItemData.
                List<DataRow> Rows = ItemData.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (Rows.Count > 0)
                {
                    foreach (var row in Rows)
                    {
                        int agerange = 0;
                        // Turns the range label back into the sku_age_range code produced by the
                        // decode in Query: "181～270" gives 2. The label for code 0, or any
                        // unmatched text, leaves agerange at 0.
                        switch (row["RANGE"] as string)
                        {
                            case "91～180":
                                agerange = 1;
                                break;
                            case "181～270":
                                agerange = 2;
                                break;
                            case ">=271":
                                agerange = 3; break;
                            case "31～60":
                                agerange = 4; break;
                            case "61～90":
                                agerange = 5; break;
                            case ">=91":
                                agerange = 6; break;
                        }
                        // Sends the row's current column values; the anonymous type serializes as
                        // {"id":..,"amount":..,"status":..,"memo":..,"agerange":..,"volume":..}.
                        var reqBill = new
                        {
                            id = row["ID"],
                            amount = row["AMOUNT"],
                            status = row["STATUS"],
                            memo = row["MEMO"],
                            agerange = agerange,
                            volume = row["VOLUME"]
                        };
                        try
                        {
                            string postdata = JsonConvert.SerializeObject(reqBill);
                            // One request per checked row. Each success shows a message and
                            // reloads through Query, so three checked rows mean up to three
                            // messages and three reloads. A failed status shows the error and
                            // moves on to the next row.
                            Result<object> result = DataRequest.Post<object>("/fm/clientBill/updateWarehousingBill", postdata, 300000);
                            if (result.Status == "success")
                            {
                                MessageBox.Show(Language.Get("Lang.UpdateSuccess"));
                                Query();
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + EH.Parse(result.Message));
                            }
                        }
                        catch (Exception e)
                        {
                            // An exception stops the loop, so rows after it are not sent; rows
                            // already updated stay updated.
                            MessageBox.Show(e.Message);
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
            if (type == "Delete")
            {
                // Delete also works from the IsSelected column but sends all checked rows in one
                // request.
                List<DataRow> delItemRows = ItemData.AsEnumerable().Where(i =>
                bool.Parse(i["IsSelected"].ToString())).ToList();
                if (delItemRows.Count > 0)
                {
                    if (MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.ConfirmDeleteSelected", "Lang.WarehousingFee"), WELRINO.Base.Data.Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<object> ids = new List<object>();
                        List<DataRow> deleteRowList = new List<DataRow>();
                        foreach (var row in delItemRows)
                        {
                            // Each id becomes a one-entry dictionary, so the body serializes as an
                            // array like [{"id":5},{"id":7}].
                            var dict = new Dictionary<string, long>() { { "id", long.Parse(row["ID"].ToString()) } };
                            ids.Add(dict);
                            deleteRowList.Add(row);
                        }
                        try
                        {
                            string postdata = JsonConvert.SerializeObject(ids);
                            Result<object> result = DataRequest.Post<object>("/fm/clientBill/deleteWarehousingBill", postdata, 300000);
                            if (result.Status == "success")
                            {
                                MessageBox.Show(WELRINO.Base.Data.Language.Get("Lang.DeleteSuccess"));
                                // Rows are removed from the current table only after the server
                                // reports success. ItemData is not reassigned, so its setter does
                                // not run and BillingAmount is not recomputed here.
                                foreach (var row in deleteRowList)
                                {
                                    ItemData.Rows.Remove(row);
                                }
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + EH.Parse(result.Message));
                            }
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(e.Message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
        }
        #endregion

        /// <summary>
        /// Closes the window passed as the command parameter with DialogResult false. Setting
        /// DialogResult needs the window to have been opened with ShowDialog.
        /// </summary>
        public void CloseWindown(Window win)
        {
            win.DialogResult = false;
        }
    }
}
