/*
 * A WPF page model for shipping fees. It lists outbound orders from T_SENDOUT_ORDER, leaving out
 * orders with status 1 or 4, orders with a nonzero STATUS_PAYMENT, and orders whose waybill
 * already appears as a type 1 client bill item. Query turns the filter properties into a SQL
 * fragment and a positional parameter list, places them in BaseSql, and loads the rows on a
 * BackgroundWorker into DataList. The DataList setter recalculates the totals. Every row action
 * works on rows whose IsSelected cell parses as true: keep, remove, snapshot, mark and generate
 * bill. SaveData holds a snapshot of selected rows that Return later restores into DataList.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Data;


namespace WELRINO.Base.ViewModels.FinanceManage
{
    /// <summary>
    /// Prism NotificationObject, so each bound property raises PropertyChanged by name when it is
    /// set.
    /// </summary>
    class ShippingFeeManagementPageViewModel : NotificationObject
    {
        /// <summary>
        /// The command takes the DataGrid itself, because Export looks up the saved column layout
        /// through the grid's ColumnManager id.
        /// </summary>
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }
        public DelegateCommand DateCommand { get; set; }
        public DelegateCommand LoadedCommand { get; set; }
        public DelegateCommand UnLoadedCommand { get; set; }
        public DelegateCommand RefreshCommand { get; set; }
        /// <summary>
        /// The string argument selects the mode: "1" runs a fresh query and "2" appends the next
        /// block of rows to the current list.
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; set; }
        public DelegateCommand RowDoubleClickCommand { get; set; }
        public Action<string> SearchAction { get; set; }
        public DelegateCommand<string> MenuCommand { get; set; }

        public DelegateCommand ClientCommand { get; set; }

        /// <summary>
        /// Save, Return, Keep and Remove act only on rows whose IsSelected cell is true. They work
        /// on DataList and on the SaveData snapshot.
        /// </summary>
        public DelegateCommand SaveSelectedCommand { get; private set; }
        public DelegateCommand ReturnCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        /// <summary>
        /// A composite format string. {0} takes the filter fragment and {1} takes the ORDER BY
        /// clause, and Query and UpdateRow both fill it.
        /// </summary>
        string BaseSql;
        string BaseSqlOrder;
        /// <summary>
        /// Query sets this after every completed load to the number of rows in DataList, including
        /// appended rows.
        /// </summary>
        public int TotalCount { get { return _totalCount; } set { _totalCount = value; RaisePropertyChanged("TotalCount"); } }
        private int _totalCount;

        /// <summary>
        /// Query type "1" copies this value into PageArgument.RowsStart before it builds the paged
        /// SQL.
        /// </summary>
        public int PageCount { get { return _pageCount; } set { _pageCount = value; RaisePropertyChanged("PageCount"); } }
        private int _pageCount;

        /// <summary>
        /// Recalculated only in the DataList setter, as the sum of the AMOUNT column.
        /// </summary>
        public double? TotalMoney { get { return _totalMoney; } set { _totalMoney = value; RaisePropertyChanged("TotalMoney"); } }
        private double? _totalMoney = 0;
        public string SelectionFormat { get { return _selectionFormat; } set { _selectionFormat = value; RaisePropertyChanged("SelectionFormat"); } }
        private string _selectionFormat;


        public double? TatalWeight { get { return _tatalWeight; } set { _tatalWeight = value; RaisePropertyChanged("TatalWeight"); } }
        private double? _tatalWeight = 0;

        /// <summary>
        /// Set to DataList's row count by the DataList setter, so it does not change when rows are
        /// removed in place.
        /// </summary>
        public double TotalOrder { get { return _totalOrder; } set { _totalOrder = value; RaisePropertyChanged("TotalOrder"); } }
        private double _totalOrder;

        /// <summary>
        /// Holds a Visibility name as a string. It changes to "Visible" when SaveData receives rows
        /// and back to "Collapsed" in Return.
        /// </summary>
        public string Visible { get { return _visible; } set { _visible = value; RaisePropertyChanged("Visible"); } }
        private string _visible = "Collapsed";

        /// <summary>
        /// The setter shows the snapshot area only when the new table has at least one row. An
        /// empty or null snapshot leaves Visible as it was.
        /// </summary>
        public DataTable SaveData
        {
            get { return _saveData; }
            set
            {
                _saveData = value;
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    // Writes the backing field directly, so the notification for Visible has to be
                    // raised by hand on the next line.
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }
        }
        private DataTable _saveData;
        /// <summary>
        /// The setter calls Compute on the value without checking it, so callers must assign a
        /// table. Totals are refreshed only when the property is assigned, never when rows are
        /// edited in place.
        /// </summary>
        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                // The filter "true" matches every row, so this sums AMOUNT over the whole table.
                // DataTable column lookup ignores case, so "amount" finds AMOUNT. For example, two
                // rows with amounts 10.5 and 4.5 give 15.
                TotalMoney = Common.Utils.Converter.Convert<double?>(value.Compute("sum(amount)", "true"));
                TotalOrder = value.Rows.Count;
                RaisePropertyChanged("DataList");
            }
        }
        DataTable _dataList;

        public DataRowView Row { get { return _row; } set { _row = value; RaisePropertyChanged("Row"); } }
        DataRowView _row;
        public int? SelectedIndex { get => _selectedIndex; set { _selectedIndex = value; RaisePropertyChanged("SelectedIndex"); } }
        private int? _selectedIndex;

        /// <summary>
        /// Set to true inside the worker before the database call, and back to false when the
        /// worker completes.
        /// </summary>
        public bool? IsLoading { get { return _isLoading; } set { _isLoading = value; RaisePropertyChanged("IsLoading"); } }
        private bool? _isLoading = false;


        /// <summary>
        /// Holds the visibility flags for menu items. MenuInit fills it in during construction.
        /// </summary>
        public MenuPermition Permition { get { return _permition; } set { _permition = value; RaisePropertyChanged("Permition"); } }
        private MenuPermition _permition = new MenuPermition();

        #region 查询条件
        /// <summary>
        /// Filters on create_date only. Both dates give an inclusive day range, and a single date
        /// gives an exact day.
        /// </summary>
        public DateTime? BeginDate { get => _beginDate; set { _beginDate = value; RaisePropertyChanged("BeginDate"); } }
        private DateTime? _beginDate;
        public DateTime? EndDate { get => _endDate; set { _endDate = value; RaisePropertyChanged("EndDate"); } }
        private DateTime? _endDate;

        /// <summary>
        /// Starts as the localized creation-date label. DateClick switches it, and it decides
        /// whether StartTime and EndTime filter create_date or out_date.
        /// </summary>
        public string DateText { get => _dateText; set { _dateText = value; RaisePropertyChanged("DateText"); } }
        private string _dateText = Language.Get("Lang.CreationDate");

        /// <summary>
        /// Set from ClientSelectWindow. Query matches it as a substring of the client name.
        /// </summary>
        public string ClientName { get => _clientName; set { _clientName = value; RaisePropertyChanged("ClientName"); } }
        private string _clientName;

        /// <summary>
        /// 产品
        /// </summary>
        public string SKU { get => _sku; set { _sku = value; RaisePropertyChanged("SKU"); } }
        /// <summary>
        /// Backs SKU. Query reads the text one line per value and matches the values against the
        /// order's own sku column.
        /// </summary>
        private string _sku;

        /// <summary>
        /// 仓库
        /// </summary>
        public string DepotCode { get => _deptCode; set { _deptCode = value; RaisePropertyChanged("DepotCode"); } }
        /// <summary>
        /// Backs DepotCode, which Query compares to t.depot_code for exact equality.
        /// </summary>
        private string _deptCode;

        /// <summary>
        /// 运单号
        /// </summary>
        public string WaybillNum { get => _waybillNum; set { _waybillNum = value; RaisePropertyChanged("WaybillNum"); } }
        private string _waybillNum;

        /// <summary>
        /// Compared for exact equality with t.model_code.
        /// </summary>
        public string ModelCode { get => _modelCode; set { _modelCode = value; RaisePropertyChanged("ModelCode"); } }
        private string _modelCode;

        /// <summary>
        /// Inclusive day bounds, written into the SQL as TO_DATE literals. DateText decides whether
        /// they apply to create_date or out_date.
        /// </summary>
        public DateTime? StartTime { get => _startTime; set { _startTime = value; RaisePropertyChanged("StartTime"); } }
        private DateTime? _startTime;
        public DateTime? EndTime { get => _endTime; set { _endTime = value; RaisePropertyChanged("EndTime"); } }
        private DateTime? _endTime;
        public int? Status { get => _status; set { _status = value; RaisePropertyChanged("Status"); } }
        private int? _status;
        /// <summary>
        /// 账单状态
        /// </summary>
        public int? StatusBill { get => _statusBill; set { _statusBill = value; RaisePropertyChanged("StatusBill"); } }
        public int? _statusBill;

        /// <summary>
        /// Settler is matched as a substring of c.settler_name. SettlementMode must equal
        /// c.settlement_mode exactly.
        /// </summary>
        public string Settler { get => _settler; set { _settler = value; RaisePropertyChanged("Settler"); } }
        private string _settler;

        public string SettlementMode { get => _settlementMode; set { _settlementMode = value; RaisePropertyChanged("SettlementMode"); } }
        private string _settlementMode;
        #endregion
        /// <summary>
        /// Binds each command to its handler, sets menu visibility from the user's permissions, and
        /// stores the base SQL and its ORDER BY clause.
        /// </summary>
        public ShippingFeeManagementPageViewModel()
        {
            ExportCommand = new DelegateCommand<DataGrid>(new Action<DataGrid>(Export));
            DateCommand = new DelegateCommand(new Action(DateClick));

            LoadedCommand = new DelegateCommand(new Action(Loaded));
            UnLoadedCommand = new DelegateCommand(new Action(UnLoaded));

            RefreshCommand = new DelegateCommand(new Action(Refresh));
            QueryCommand = new DelegateCommand<string>(new Action<string>(Query));
            RowDoubleClickCommand = new DelegateCommand(new Action(RowDoubleClick));
            ClientCommand = new DelegateCommand(Client);
            SearchAction = new Action<string>(Search);
            MenuCommand = new DelegateCommand<string>(new Action<string>(Menu));
            RemoveSelectedItemCommand = new DelegateCommand(this.RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(this.KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(this.SaveSelected);
            ReturnCommand = new DelegateCommand(this.Return);
            MarkCommand = new DelegateCommand<string>(new Action<string>(Mark));
            MenuInit();
            // The inner select provides status_bill and a billing_check that defaults to 0.
            // QUANTITY and ALL_WEIGHT total the order's items, using quantity and weight times
            // quantity. SKU joins each item as SKU=QUANTITY, in SKU order, so items A×2 and B×1
            // become "A=2,B=1,". Because {0} follows "STATUS_PAYMENT = 0", every fragment passed
            // in must begin with AND.
            BaseSql = @"
                       select 
t.id order_id,
t.waybill_num,
       t.client_id,
       t.depot_code,
       --t.sku,
       --t.quantity,
       t.amount,
       t.ship_fee,
       t.insurance,
       t.other_fee,
       t.refer_no,
       t.memo,
       t.oper_memo,
       t.create_user,
       t.create_date,
       t.out_date,
       t.sign_date,
       t.modify_user,
       t.modify_date,
       t.status,
       t.status_ship,
       t.status_fail,
       t.receiver_name,
       t.receiver_addr,
       t.receiver_city,
       t.receiver_postcode,
       t.receiver_province,
       t.receiver_country,
       t.receiver_phone,
       t.receiver_sms,
       t.receiver_idnumber,
       t.receiver_taxnumber,
       t.insuraned,
       t.model_code,
       t.source,
       --t.order_id,
       t.TRANSFER_NUM,
       --d.name depot,
       t.depot_code depot,
       t.billing_check,
       t.status_bill,
       e.name model,
       c.name cname,
       c.settlement_mode,
       c.settler_name,
       nvl((select sum(s.quantity)
             from t_sendout_item s
            where s.sendout_order_id = t.id),
           0) QUANTITY,
       nvl((select sum(s.weight * s.quantity)
             from t_sendout_item s
            where s.sendout_order_id = t.id),
           0) all_weight,
       (SELECT xmlagg(xmlparse(content SKU || '=' || QUANTITY || ',' wellformed) order by SKU).getclobval() SKUQ
          FROM t_sendout_item
         where sendout_order_id = t.id) SKU
  from (select t.id,
               t.waybill_num,
               t.client_id,
               t.amount,
               t.ship_fee,
               t.insurance,
               t.other_fee,
               t.refer_no,
               t.memo,
               t.oper_memo,
               t.create_user,
               t.create_date,
               t.out_date,
               t.sign_date,
               t.modify_user,
               t.modify_date,
               t.status,
               t.status_ship,
               t.status_fail,
               t.receiver_name,
               t.receiver_addr,
               t.receiver_city,
               t.receiver_postcode,
               t.receiver_province,
               t.receiver_country,
               t.receiver_phone,
               t.receiver_sms,
               t.receiver_idnumber,
               t.receiver_taxnumber,
               t.insuraned,
               t.model_code,
               t.source,
               t.TRANSFER_NUM,
               t.depot_code,
               t.STATUS_PAYMENT,t.sku,
               decode(t.billing_check, null, 0, t.billing_check) billing_check,
               decode(t.billing_check, null, 0, 10, 1, 5, 3, 2) status_bill
          from T_SENDOUT_ORDER t) t,
       t_express_model e,
       t_client c
 where t.status not in (1, 4)
   and t.model_code = e.code
   and t.client_id = c.id
   and not exists (SELECT null
          FROM t_client_bill_item i
         where i.type = 1
           and i.waybill_num = t.waybill_num)
   and t.STATUS_PAYMENT = 0  {0} {1}";
            // Passed as {1}, so every query lists the newest created orders first.
            BaseSqlOrder = @"  order by t.CREATE_DATE desc";
        }
        /// <summary>
        /// Exports the whole DataList, not only the selected rows. It needs a table with columns,
        /// and the grid argument must not be null.
        /// </summary>
        private void Export(DataGrid grid)
        {
            if (this.DataList == null || this.DataList.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // The grid's ColumnManager id is the key into the saved column settings. A null id
            // means no saved layout is used.
            string str1 = (string)grid.GetValue(Common.Ext.ColumnManager.IdProperty);
            Common.Ext.Models.ColumnSettingModel columnSettingModel = Common.Utils.SerializeUtils.Deserialize<Common.Ext.Models.ColumnSettingModel>();
            List<Common.Ext.Models.Column> columnList = new List<Common.Ext.Models.Column>();
            if (columnSettingModel != null && str1 != null && columnSettingModel.Setting.ContainsKey(str1))
                columnList = columnSettingModel.Setting[str1];
            List<Common.Export.ExcelGridTextColumn> source = new List<Common.Export.ExcelGridTextColumn>();
            foreach (Common.Ext.Models.Column column in columnList)
            {
                // Saved columns are matched by their localized header text. The state and
                // settlement-mode columns get converters that turn stored codes into enum text
                // through ResourceUtils.Enum.
                if (column.Header.Equals(Language.Get("Lang.State")))
                    source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", new Common.Export.ExcelGridConverter(value => Utils.ResourceUtils.Enum("OutboundStatus", value))));
                else if (column.Header.Equals(Language.Get("Lang.SettlementMode")))
                    source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.SettlementMode"), "SETTLEMENT_MODE", new Common.Export.ExcelGridConverter(value => Utils.ResourceUtils.Enum("BillingMode", value))));
                else
                    source.Add(new Common.Export.ExcelGridTextColumn(column.Header, column.Path));
            }
            // When no saved layout exists, or it has no columns, a fixed list of columns is
            // exported in this order.
            if (source.Count.Equals(0))
            {
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Client"), "CNAME"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.SKU"), "SKU"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Quantity"), "QUANTITY"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Money"), "AMOUNT"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.SHIP_FEE"), "SHIP_FEE"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Insurance"), "INSURANCE"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.OTHER_FEE"), "OTHER_FEE"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ReferenceNo"), "REFER_NO"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.OPER_MEMO"), "OPER_MEMO"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.CREATE_USER"), "CREATE_USER"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.OUT_DATE"), "OUT_DATE"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.CreationTime"), "CREATE_DATE"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.SIGN_DATE"), "SIGN_DATE"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.MODIFY_USER"), "MODIFY_USER"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.MODIFY_DATE"), "MODIFY_DATE"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", new Common.Export.ExcelGridConverter(value => Utils.ResourceUtils.Enum("OutboundStatus", value))));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.RECEIVER_NAME"), "RECEIVER_NAME"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.RECEIVER_ADDR"), "RECEIVER_ADDR"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.RECEIVER_CITY"), "RECEIVER_CITY"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.RECEIVER_POSTCODE"), "RECEIVER_POSTCODE"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.RECEIVER_PROVINCE"), "RECEIVER_PROVINCE"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.RECEIVER_PHONE"), "RECEIVER_PHONE"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.RECEIVER_IDNUMBER"), "RECEIVER_IDNUMBER"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.RECEIVER_TAXNUMBER"), "RECEIVER_TAXNUMBER"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ISINSURANED"), "INSURANED"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Model_CODE"), "MODEL_CODE"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.SOURCE"), "SOURCE"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.DISPATCH_NUMBER"), "TRANSFER_NUM"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Depot"), "DEPOT"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Model"), "MODEL"));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.SettlementMode"), "SETTLEMENT_MODE", new Common.Export.ExcelGridConverter(value => Utils.ResourceUtils.Enum("BillingMode", value))));
                source.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Settler"), "SETTLER_NAME"));
            }
            // The export window receives the live DataList table, the column list and a localized
            // sheet name.
            Common.Export.ExportWindow window = new Common.Export.ExportWindow();
            (window.DataContext as Common.Export.ExportViewModel).DataSouce = (object)this.DataList;
            (window.DataContext as Common.Export.ExportViewModel).Columns = source;
            (window.DataContext as Common.Export.ExportViewModel).Name = Language.Get("Lang.ShippingFeeManagement");
            window.Show();
        }
        /// <summary>
        /// Replaces DataList with a copy that holds only the selected rows, so the totals are
        /// recalculated through the setter. A DBNull IsSelected cell becomes "", which
        /// Boolean.Parse rejects, and the catch shows that error.
        /// </summary>
        private void KeepSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                var qu = DataList.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dt = new DataTable();
                dt = DataList.Clone();
                foreach (var d in qu)
                {
                    // Clone copies only the schema, so each selected row's values are added again
                    // as a new row.
                    dt.Rows.Add(d.ItemArray);
                }
                DataList = dt;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Removes the selected rows from the current table in place. It does not go through the
        /// DataList setter, so TotalMoney and TotalOrder keep their old values.
        /// </summary>
        private void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // ToList collects the matches first, because removing rows while the query is
                // still enumerating the table would throw.
                var qu = DataList.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                foreach (var d in qu)
                {
                    DataList.Rows.Remove(d);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Takes a snapshot of the selected rows into SaveData and leaves DataList unchanged. If no
        /// row is selected, SaveData becomes an empty table and the snapshot area stays as it was.
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                var qu = DataList.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                DataTable dt = new DataTable();
                dt = DataList.Clone();
                foreach (var d in qu)
                {
                    dt.Rows.Add(d.ItemArray);
                }
                SaveData = dt;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Restores the snapshot as the list and hides the snapshot area. If SaveData is null, the
        /// DataList setter throws first, so Visible is not changed and the catch shows the message.
        /// </summary>
        public void Return()
        {
            try
            {
                DataList = this.SaveData;
                Visible = "Collapsed";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// The command argument "MarkAsChecked" posts status_bill 10. Any other value, including
        /// null, posts 1.
        /// </summary>
        public DelegateCommand<string> MarkCommand { get; private set; }
        public void Mark(string Parameters)
        {
            int? age = Parameters == "MarkAsChecked" ? 10 : 1;
            string error = "";
            if (DataList == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            // Mark needs at least one selected row, otherwise it shows a hint and stops before
            // making any request.
            var qu = DataList.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
            if (qu.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.SelectedItemRequired"));
                return;
            }
            // Sends one request per row. A failure on one row is added to the error text and does
            // not stop the remaining rows.
            foreach (var d in qu)
            {
                var orderObj = new { id = d["ORDER_ID"], status_bill = age };
                try
                {
                    string PostData = Newtonsoft.Json.JsonConvert.SerializeObject(orderObj);
                    Common.Result<int?> result = Include.DataAccess.DataRequest.Post<int?>("/welrino/sendout/edit", PostData, 300000);
                    if (result.Status == "success")
                    {
                        // On success the row is read again from the database. An exception here,
                        // after the server accepted the change, goes to the catch below and is
                        // reported as a failed save for that waybill.
                        UpdateRow((int?)int.Parse(orderObj.id.ToString()));
                    }
                    else
                    {
                        error += Language.Get("Lang.SaveFailed") + d["WAYBILL_NUM"].ToString() + result.Message;
                    }
                }
                catch (Exception ex)
                {
                    error += Language.Get("Lang.SaveFailed") + d["WAYBILL_NUM"].ToString() + ex.Message;
                }
            }

            // All failures are shown together in one text window. The success toast appears only
            // when every row succeeded.
            if (!string.IsNullOrEmpty(error))
            {
                new Common.Views.TextWindow() { Text = error }.ShowDialog();
            }
            else
            {
                Common.Utils.Toast.Show(Language.Get("Lang.SaveSuccess"));
            }
        }
        /// <summary>
        /// 更新列表行
        /// </summary>
        /// <param name="id"></param>
        private void UpdateRow(int? id)
        {
            // Reloads one order with BaseSql and copies its values over every row in DataList that
            // has the same ORDER_ID. A null id does nothing.
            if (!id.HasValue) return;
            // The id is an integer, so it is written into the {0} fragment directly instead of
            // being passed as a parameter.
            string whereClause = String.Format("and t.id={0}", id);
            string sql = String.Format(BaseSql, whereClause, BaseSqlOrder);
            // Passes 10 and 0 as the bounds, where Query passes the values from PageArgument.
            sql = Include.SqlUtils.ConvertSql(sql, 10, 0);
            DataTable newDataTable = DataList.Clone();
            // Uses the IsSelectedDefaultTrue option, where Query uses IsSelectedDefaultFalse.
            newDataTable = Include.DataAccess.DataRequest.Query(sql, Common.Utils.DataColumnUtils.IsSelectedDefaultTrue, true);
            // If the query returns no rows, Rows[0] throws. When called from Mark, that exception
            // is reported as a failed save for the row.
            var addRow = newDataTable?.Rows[0];
            // Both tables come from the same SQL, so their columns line up and copying the whole
            // ItemArray is safe. This also overwrites the row's IsSelected value.
            DataList.Select(String.Format("[ORDER_ID] = {0}", id)).ToList().ForEach(r => { r.ItemArray = addRow.ItemArray; });
        }
        void Loaded()
        {
        }
        /// <summary>
        /// Switches between the creation-date and out-date labels. Any other text is left as it is.
        /// </summary>
        void DateClick()
        {
            if (DateText == Language.Get("Lang.CreationDate"))
            {
                DateText = Language.Get("Lang.OUT_DATE");
            }
            else if (DateText == Language.Get("Lang.OUT_DATE"))
            {
                DateText = Language.Get("Lang.CreationDate");
            }
        }
        /// <summary>
        /// Opens the client picker as a modal dialog. ClientName changes only when the dialog
        /// returns true.
        /// </summary>
        public void Client()
        {
            WELRINO.Base.Views.WIN.ClientSelectWindow wIN = new Views.WIN.ClientSelectWindow();
            if (wIN.ShowDialog() == true)
            {
                this.ClientName = wIN.ClientName;
            }
        }
        /// <summary>
        /// Each "?" in the fragment must line up with the parameter at the same position in the
        /// list. Settler and SettlementMode add their value before their text, but their relative
        /// order is still correct. The waybill and SKU values are appended by BuildInClause after
        /// the date values, matching where their placeholders appear in the text.
        /// </summary>
        private void Query(string type)
        {
            try
            {
                // Both fields are rebuilt on every call. The worker reads them from the fields
                // when it runs, so they must not change before it has read them.
                parameter = "";
                parameters = new List<object>();
                if (!String.IsNullOrEmpty(ClientName))
                {
                    // Oracle's || operator wraps the bound value, so "ab" becomes the pattern
                    // '%ab%' without putting user text into the SQL.
                    parameter = parameter + " and c.name like '%'||?||'%'";
                    parameters.Add(ClientName);
                }
                if (StatusBill != null)
                {
                    parameter = parameter + " and t.status_bill = ?";
                    parameters.Add(StatusBill);
                }
                if (!String.IsNullOrEmpty(Settler))
                {
                    parameters.Add(Settler);
                    parameter = parameter + string.Format(" and c.settler_name like '%'||?||'%'");
                }
                if (!String.IsNullOrEmpty(SettlementMode))
                {
                    parameters.Add(SettlementMode);
                    parameter = parameter + string.Format(" and c.settlement_mode=?");
                }
                //运单号
                List<string> list1 = new List<string>();
                if (!string.IsNullOrWhiteSpace(WaybillNum))
                {
                    // Splits on CRLF or on a lone CR and drops blank lines. "W1\r\nW2\r\n\r\n"
                    // gives W1 and W2. Text separated only by LF stays as a single value.
                    string[] Waybills = Regex.Split(WaybillNum, "\r\n|\r", RegexOptions.IgnoreCase);
                    foreach (String W in Waybills)
                    {
                        if (!W.ToString().Trim().Equals(""))
                        {
                            string Waybill = W.ToString().Trim();
                            list1.Add(Waybill);
                        }
                    }
                }
                //SKU
                List<string> list2 = new List<string>();
                if (!string.IsNullOrWhiteSpace(SKU))
                {
                    string[] S = Regex.Split(SKU, "\r\n|\r", RegexOptions.IgnoreCase);
                    foreach (String SK in S)
                    {
                        if (!SK.ToString().Trim().Equals(""))
                        {
                            string s = SK.ToString().Trim();
                            list2.Add(s);
                        }
                    }
                }
                // Compares yyyy-MM-dd strings. That format sorts in the same order as the dates,
                // so >= and <= give an inclusive range of days.
                if (BeginDate != null && EndDate != null)
                {
                    parameters.Add(BeginDate?.ToString("yyyy-MM-dd"));
                    parameter = parameter + " and to_char(t.create_date,'yyyy-MM-dd')>= ?";
                    parameters.Add(EndDate?.ToString("yyyy-MM-dd"));
                    parameter = parameter + " and to_char(t.create_date,'yyyy-MM-dd') <= ?";
                }
                else if (BeginDate != null || EndDate != null)
                {
                    // With only one of the two dates set, the query matches that exact day.
                    String datetime = (BeginDate ?? EndDate)?.ToString("yyyy-MM-dd");
                    parameters.Add(datetime);
                    parameter = parameter + " and to_char(t.create_date,'yyyy-MM-dd') = ? ";
                }
                // Non-whitespace text always leaves at least one value in list1, so BuildInClause
                // never receives an empty list here.
                if (!string.IsNullOrWhiteSpace(WaybillNum))
                {
                    parameter = parameter + string.Format("and ({0})", BuildInClause(list1, "t .waybill_num", parameters));
                }
                if (!string.IsNullOrWhiteSpace(SKU))
                {
                    // Matches the order's own sku column from the inner select, not the
                    // SKU=QUANTITY column built in the outer select.
                    parameter = parameter + string.Format("and ({0})", BuildInClause(list2, "t .SKU", parameters));
                }

                if (!String.IsNullOrEmpty(DepotCode))
                {
                    parameter = parameter + " and   t.depot_code  = ?";
                    parameters.Add(DepotCode);
                }
                if (!String.IsNullOrEmpty(ModelCode))
                {
                    parameter = parameter + " and   t.model_code  = ?";
                    parameters.Add(ModelCode);
                }
                // The date is formatted with the invariant culture and written as a TO_DATE
                // literal. trunc removes the time, so the lower bound includes the whole start
                // day.
                if (StartTime != null)
                {
                    string sss = StartTime.ToString();
                    string str = StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    if (DateText == Language.Get("Lang.CreationDate"))
                    {
                        var aa = String.Format("{0}{1}{2}", "TO_DATE('", str, "','yyyy-MM-dd')");
                        parameter = parameter + String.Format(" AND trunc(t.create_date)>={0}", aa);

                    }
                    else
                    {
                        var aa = String.Format("{0}{1}{2}", "TO_DATE('", str, "','yyyy-MM-dd')");
                        parameter = parameter + String.Format(" AND trunc(t.out_date)>={0}", aa);
                    }
                }
                // The upper bound works like StartTime. Because of trunc, orders from anywhere on
                // the end day are included.
                if (EndTime != null)
                {
                    string ss = EndTime.ToString();
                    string str1 = EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    if (DateText == Language.Get("Lang.CreationDate"))
                    {
                        var bb = String.Format("{0}{1}{2}", "TO_DATE('", str1, "','yyyy-MM-dd')");
                        parameter = parameter + String.Format(" AND trunc(t.create_date)<={0}", bb);
                    }
                    else
                    {
                        var aa = String.Format("{0}{1}{2}", "TO_DATE('", str1, "','yyyy-MM-dd')");
                        parameter = parameter + String.Format(" AND trunc(t.out_date)<={0}", aa);
                    }

                }

                // With PageCount 5000, type "1" sets the bounds to (5000, 0). The next "2" sets
                // them to (10000, 5000), and the one after that to (15000, 10000). Any other type
                // leaves PageArgument unchanged.
                switch (type)
                {
                    case "1":
                        PageArgument.RowsStart = PageCount;
                        PageArgument.RowsEnd = 0;
                        break;
                    case "2":
                        PageArgument.RowsEnd = PageArgument.RowsStart;
                        PageArgument.RowsStart += 5000;
                        break;
                }
                QuerySql = String.Format(Include.SqlUtils.ConvertSql(String.Format(BaseSql, parameter, BaseSqlOrder), PageArgument.RowsStart, PageArgument.RowsEnd));
                if (!String.IsNullOrEmpty(QuerySql))
                {
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (object sender, DoWorkEventArgs e) =>
                    {
                        try
                        {
                            // DataList is bound to the view, so the fresh-query clear runs on the
                            // UI thread through the Dispatcher.
                            if (type == "1") { Application.Current.Dispatcher.Invoke(new Action(() => DataList?.Clear())); }
                            IsLoading = true;
                            // The table travels through e.Result to RunWorkerCompleted. That
                            // handler runs on the thread that called RunWorkerAsync, which is the
                            // UI thread when the command fires.
                            DataTable d = Include.DataAccess.DataRequest.Query(QuerySql, parameters.ToArray(), Common.Utils.DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = d;
                        }
                        catch (Exception ex)
                        {
                            // After an exception e.Result stays null, so the completion handler
                            // leaves DataList untouched.
                            MessageBox.Show(ex.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        DataTable data = (DataTable)e.Result;
                        if (data != null)
                        {
                            if (type == "1")
                            {
                                // Type "1" replaces the list through the setter. Type "2" appends
                                // with Rows.Add, which refreshes TotalCount but not TotalMoney or
                                // TotalOrder.
                                DataList = data;
                            }
                            if (type == "2" && DataList == null)
                            {
                                DataList = data;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow dr in data.Rows)
                                {
                                    DataList.Rows.Add(dr.ItemArray);
                                }
                            }
                            TotalCount = DataList.Rows.Count;
                        }
                        // A toast is shown when the list ends up missing or empty, including when
                        // the load failed.
                        if (DataList == null || DataList.Rows.Count.Equals(0))
                        {
                            Common.Utils.Toast.Show(Language.Get("Lang.Validate.NoData"));
                        }
                        IsLoading = false;
                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Only "GenerateBill" is handled. It posts all selected waybills as a single bill request
        /// and removes those rows from the list when the request succeeds.
        /// </summary>
        private void Menu(string aOperType)
        {
            if (aOperType.Equals("GenerateBill"))
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                var qu = DataList.AsEnumerable().Where(i => Boolean.Parse(i["IsSelected"].ToString())).ToList();
                if (qu.Count() > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.ConfirmCreateBillsSelected", "Lang.ShipingFee"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        string WaybillNum = "";
                        long? clientId = null;
                        foreach (var d in qu)
                        {
                            // Builds a comma-terminated list of waybills, so W1 and W2 become
                            // "W1,W2,".
                            WaybillNum = WaybillNum + d["WAYBILL_NUM"].ToString() + ",";
                            long rowClientId;
                            // Every selected row must have a CLIENT_ID that parses as a long, and
                            // all must share one client. Clients 7 and 7 pass. With 7 then 8, the
                            // method stops at the second row before making any request.
                            if (!long.TryParse(d["CLIENT_ID"].ToString(), out rowClientId) || (clientId != null && clientId != rowClientId))
                            {
                                MessageBox.Show(Language.Get("Lang.PleaseCheckTheOneUser"));
                                return;
                            }
                            clientId = rowClientId;
                        }
                        var param = new { Waybillnum = WaybillNum, ClientId = clientId };
                        try
                        {
                            string PostData = Newtonsoft.Json.JsonConvert.SerializeObject(param); ;
                            Common.Result<int?> result = Include.DataAccess.DataRequest.Post<int?>("/pay/deliveryBill", PostData, 300000);
                            if (result.Status == "success")
                            {
                                foreach (var d in qu)
                                {
                                    // Removing rows in place does not pass through the DataList
                                    // setter, so the totals stay as they were.
                                    DataList.Rows.Remove(d);
                                }
                                MessageBox.Show(Language.Get("Lang.CreateBillSuccess"));
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.CreateBillFailed") + ":" + Utils.EH.Parse(result.Message));
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                }
            }
        }

        void UnLoaded()
        {
        }
        /// <summary>
        /// Runs a fresh query, type "1", with the current filters.
        /// </summary>
        void Refresh()
        {
            Query("1");
        }
        public void Search(string str)
        {
        }
        void RowDoubleClick()
        {
        }

        void MenuInit()
        {
            // The permission is checked only once, when the model is constructed.
            if (Common.UserPermition.HasPermition("BillSendoutAdd"))
            {
                Permition.GenerateBillVisible = Visibility.Visible;
            }
        }
        /// <summary>
        /// Holds the final paged SQL. The worker reads it from this property when it runs.
        /// </summary>
        public string QuerySql
        {
            get { return _querySql; }
            set
            {
                _querySql = value;
                RaisePropertyChanged("QuerySql");
            }
        }
        private string _querySql;
        /// <summary>
        /// The filter fragment that Query builds. Its "?" placeholders line up with the entries in
        /// parameters.
        /// </summary>
        private string parameter;
        private List<object> parameters;

        /// <summary>
        /// Oracle allows at most 1000 expressions in one IN list, so the values are split into
        /// groups joined with OR. For example, 2500 values become three IN lists of 1000, 1000 and
        /// 500 placeholders. The values are appended to args in the same order. An empty list
        /// returns an empty string.
        /// </summary>
        private static string BuildInClause(List<string> values, string column, List<object> args)
        {
            var groups = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                var chunk = values.Skip(i).Take(1000).ToList();
                groups.Add(column + " in (" + string.Join(",", chunk.Select(v => "?")) + ")");
                args.AddRange(chunk);
            }
            return string.Join(" or ", groups);
        }

        /// <summary>
        /// Bindable visibility flags for the page's menu items. Query and MenuInit share one
        /// instance through Permition.
        /// </summary>
        public class MenuPermition : Microsoft.Practices.Prism.ViewModel.NotificationObject
        {
            public Visibility GenerateBillVisible
            {
                get { return _generateBillVisible; }
                set { _generateBillVisible = value; RaisePropertyChanged("GenerateBillVisible"); }
            }
            private Visibility _generateBillVisible;
        }
    }
}
