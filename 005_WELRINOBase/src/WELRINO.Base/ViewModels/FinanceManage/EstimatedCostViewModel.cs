/*
 * Backs an estimated-cost grid. It builds a filtered Oracle query over the newest cost-budget
 * entry of each order, loads the rows on a background worker into Data, and keeps TotalCount and
 * TotalFee in step with those rows. Row commands read each row's IsSelected flag to drop rows,
 * keep rows, snapshot rows into SaveData or restore them from it. ReCalc posts each selected
 * waybill to a budget-cost endpoint and writes the re-queried figures into that row's *_old
 * columns. Paging state lives in PageArgument and moves between Query calls with type "1" (first
 * window, replaces rows) and type "2" (next window of 5000, appended), while Export hands Data and
 * the saved or default column list to an export window.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Common.Ext;
using Common.Ext.Models;
using Common.Utils;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.WIN;
using INotification = Common.Export.INotification;
using Common.Export;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
#endregion

namespace WELRINO.Base.ViewModels.FinanceManage
{
    /// <summary>
    /// 预估费用
    /// </summary>
    public  class EstimatedCostViewModel : NotificationObject
    {
        #region 列表分页预估费用
     
        private string _totalFee = "0";
        

        #region 选择内容类型

        private string _selectionFormat;

        public string SelectionFormat
        {
            get { return _selectionFormat; }
            set
            {
                _selectionFormat = value;
                RaisePropertyChanged("SelectionFormat");
            }
        }

        #endregion

        #region 控制下拉列表

        private bool _isDropDownOpensTwo;
        public bool IsDropDownOpensTwo
        {
            get { return this._isDropDownOpensTwo; }
            set
            {
                this._isDropDownOpensTwo = value;
                this.RaisePropertyChanged("IsDropDownOpensTwo");
            }
        }
        #endregion

        #region 查询
        /// <summary>
        /// The command parameter is the paging mode passed to Query: "1" loads from the first
        /// window and replaces Data, and "2" fetches the next window and appends its rows.
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; private set; }
        /// <summary>
        /// Oracle query with a {0} slot for extra "and …" conditions. The inner part turns each
        /// t_cost_budget row into a "name：amount" string, joins these with commas per order,
        /// modifier and modify time, and keeps only the newest modify time per order (rw = 1). That
        /// row drives outer joins to order, client, express model and service type, so only orders
        /// with budget rows appear. Example: an order with budget rows at T2 (freight 10, fuel 2)
        /// and T1 (freight 9) yields one row whose cost_name joins "freight：10" and "fuel：2". The
        /// *_old columns and the empty message start as copies for ReCalc.
        /// </summary>
        string baseSql =
                    @"select o.waybill_num,
                                    o.transfer_num,
                                  
                                
                           
                                   to_number(decode(o.amount, 0, 0, o.amount)) as total_amount,
                                   to_number(decode(o.amount, 0, 0, o.amount)) as total_amount_old,
                                   o.status,
                                   o.create_date,
                                   t.cost_name,
                                   t.cost_name cost_name_old,
                                    c.name,                                   
                                    e.code,
                                   e.name express_name,
                                   st.name service_type_name,
                                   t.modify_user,
                                   t.modify_date,
                                   '' message
                              from (select *
                                      from (select g.order_id,
                                                   g.modify_user,
                                                   g.modify_date,
                                                   g.cost_name,
                                                   row_number() over(partition by g.order_id order by g.modify_date desc) rw
                                              from (select c.order_id,
                                                           c.modify_user,
                                                           c.modify_date,
                                                           listagg(c.cost_name, ',') within group(order by c.order_id) cost_name
                                                      from (select gr.order_id,
                                                                   gr.modify_date,
                                                                   gr.modify_user,
                                                                   gr.cost_name || '：' || gr.amount as cost_name
                                                              from t_cost_budget gr) c
                                                     group by c.order_id, c.modify_user, c.modify_date) g) bb
                                     where bb.rw = 1) t,
                                   t_sendout_order o,
                                   t_client c,
                                   t_express_model e,
                                   t_service_type st
                             where t.order_id = o.id(+)
                               and o.client_id = c.id(+)
                               and o.model_code = e.code(+)
                               and e.service_type_id = st.id(+) {0}
                             order by t.modify_date desc";
        /// <summary>
        /// Stays "0" until a row operation finds a weight column to sum; Query itself never
        /// recomputes it.
        /// </summary>
        private string _totalWeight = "0";
        /// <summary>
        /// Wires the commands to their handlers, then loads the service-type and express lists
        /// synchronously, so constructing the view model runs two database queries before the view
        /// shows.
        /// </summary>
        public EstimatedCostViewModel()
        {
            QueryCommand = new DelegateCommand<string>(Query);
            ClientCommand = new DelegateCommand(Client);
            ExportCommand = new DelegateCommand<DataGrid>(Export);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            SaveSelectedCommand = new DelegateCommand(SaveSelected);
            ReturnCommand = new DelegateCommand(Return);
            ServiceTypeData = SelectServiceTypeData();
            ExpressData =selectExpressData();
            ReCalcCommand = new DelegateCommand(ReCalc);


        }
        #region 重新计算费用

        public DelegateCommand ReCalcCommand { get; private set; }
        /// <summary>
        /// Re-prices the selected rows one at a time on a background worker. Each waybill is posted
        /// to the budget-cost endpoint. On success that single order is re-read with baseSql, and
        /// its fresh amount and cost text are written into the grid row's *_old columns, with
        /// MESSAGE set to the status. Returns at once when no table is loaded.
        /// </summary>
        public void ReCalc()
        {
            if (Data == null)
            {
                return;
            }
            // Exceptions are caught inside DoWork, so RunWorkerCompleted always runs and clears
            // IsLoading, even after a failure.
            System.ComponentModel.BackgroundWorker recalcWorker = new BackgroundWorker();
            recalcWorker.DoWork += (sender, e) =>
            {
                try
                {
                    IsLoading = true;
                    //选中的DataRow集合
                    var selection = Data.AsEnumerable().Where(i =>
                            bool.Parse(i["IsSelected"].ToString()))
                        .ToList();

                    // Selection comes from bool.Parse on the string form of IsSelected, so a
                    // DBNull cell (empty string) throws FormatException, which the catch below
                    // reports. With nothing selected, the user is only asked to check the data.
                    if (selection.Count > 0)
                    {
                        foreach (var row in selection)
                        {
                            // The anonymous object serializes to a JSON body with a single
                            // waybillNum property, for example {"waybillNum":"A123"}.
                            var
                               s = new { waybillNum = Converter.Convert<string>(row["WAYBILL_NUM"]) };
                            string ss = (JsonConvert.SerializeObject(s));
                            // Each post completes before the next row is handled, so N selected
                            // rows mean N sequential round trips, each followed by its own query.
                            var result = DataRequest
                                .Post<Dictionary<string,object>>(
                                    "Primary/sendout/budgetCost", ss, 300000);
                            // Only a status of exactly "success" triggers the refresh. Any other
                            // status shows a failure message for that waybill, and the loop goes
                            // on with the next row.
                            if (result.Status == "success")
                            {
                                // Reuses baseSql with one parameterized waybill filter, so the
                                // refreshed rows have the same columns as Data.
                                var p = " and o.waybill_num=?";
                                var sql = string.Format(baseSql, p);
                                var dataAfter =
                             DataRequest.Query(sql, new object[] { s.waybillNum }, DataColumnUtils.IsSelectedDefaultFalse, true);
                                if (dataAfter != null)
                                {
                                    // Data is bound to the grid, so the writes are marshalled to
                                    // the UI thread with a blocking Invoke before the next waybill
                                    // is posted.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                    for (int i = 0; i < dataAfter.Rows.Count; i++)
                                    {
                                        for (int j = 0; j < Data.Rows.Count; j++)
                                        {

                                            // Matches refreshed rows to grid rows by waybill
                                            // number. Every grid row carrying that number is
                                            // updated, so duplicates in Data all receive the new
                                            // values.
                                            if (Converter.Convert<string>(dataAfter.Rows[i]["WAYBILL_NUM"]) == Converter.Convert<string>(Data.Rows[j]["WAYBILL_NUM"]))
                                            {
                                                // The new figure goes into total_amount_old and
                                                // TOTAL_AMOUNT stays as loaded; when the two amounts
                                                // are equal, total_amount_old keeps its value.
                                                // Example: the grid shows 12.5 and the refresh
                                                // returns 14, so total_amount_old becomes 14 and
                                                // TOTAL_AMOUNT stays 12.5.
                                                if (Converter.Convert<decimal?>(dataAfter.Rows[i]["TOTAL_AMOUNT"]) !=
                                                    Converter.Convert<decimal?>(Data.Rows[j]["TOTAL_AMOUNT"]))
                                                {
                       
                                                    // DataTable falls back to a case-insensitive column
                                                    // lookup when no exact-case match exists, so these
                                                    // lowercase names reach the same columns that the
                                                    // uppercase names read.
                                                    Data.Rows[j]["total_amount_old"] = Converter.Convert<decimal?>(dataAfter.Rows[i]["TOTAL_AMOUNT"]);
                                                }
                                                // Cost text is compared the same way; a changed
                                                // joined string, such as one with an added fee, goes
                                                // into cost_name_old.
                                                if (Converter.Convert<string>(dataAfter.Rows[i]["COST_NAME"]) !=
                                                    Converter.Convert<string>(Data.Rows[j]["COST_NAME"]))
                                                {
                                                    Data.Rows[j]["cost_name_old"] = Converter.Convert<string>(dataAfter.Rows[i]["COST_NAME"]);
                                                }
                                                // MESSAGE is written on every matched row, changed
                                                // or not, and in this branch always carries the
                                                // success status.
                                                Data.Rows[j]["MESSAGE"] = result.Status;
                                            
                                            }
                                        }
                                    }
                                    }));
                                }


                            }
                            else
                            {
                                MessageBox.Show(Converter.Convert<string>(row["WAYBILL_NUM"]) + Language.Get("Lang.RunFailed"));
                            }
                        }


                    }
                    else
                    {
                        MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    }



                }
                catch (Exception ex)
                {
                    // Any exception ends the whole loop, so rows after the failing one are not
                    // re-priced.
                    MessageBox.Show(ex.Message);
                }
            };

            recalcWorker.RunWorkerCompleted += (sender, e) =>
            {
                IsLoading = false;
            };

            recalcWorker.RunWorkerAsync();
        }

        #endregion

        #endregion

        #region 熔断按钮配置



        #region 数据操作按钮
        /// <summary>
        /// These four commands work on the same IsSelected flag; SaveData is the snapshot that
        /// SaveSelected fills and Return restores.
        /// </summary>
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        public DelegateCommand KeepSelectedItemCommand { get; private set; }

        public DelegateCommand SaveSelectedCommand { get; private set; }

        public DelegateCommand ReturnCommand { get; private set; }
        #endregion
        public DelegateCommand SelectServiceTypeNameCommand { get; private set; }

        public DelegateCommand ExpressCommand { get; private set; }


        #endregion

        // 数据表
        private DataTable _data;
        /// <summary>
        /// The grid's rows. Query (first window), KeepSelectedItem and Return replace the whole
        /// table. ReCalc, RemoveSelectedItem and appended pages edit it in place, which raises no
        /// Data change notification.
        /// </summary>
        public DataTable Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }



        // 服务种类
        private List<ServiceType> _serviceTypeData;

        /// <summary>
        /// Filled by SelectServiceTypeData in the constructor; Query filters by the chosen
        /// ServiceTypeName matched against st.name, not by id.
        /// </summary>
        public List<ServiceType> ServiceTypeData
        {
            get { return _serviceTypeData; }
            set
            {
                _serviceTypeData = value;
                RaisePropertyChanged("ServiceTypeData");
            }
        }
        // 快递公司
        private List<ExpressModel> _expressData;

        /// <summary>
        /// Filled by selectExpressData in the constructor; Query filters on ExpressName against
        /// e.name, and ExpressCode takes no part in the filter.
        /// </summary>
        public List<ExpressModel> ExpressData
        {
            get { return _expressData; }
            set
            {
                _expressData = value;
                RaisePropertyChanged("ExpressData");
            }
        }
        public string _dateType = "业务日期";

       
        //服务种类
        private string _serviceTypeName;
        public string ServiceTypeName
        {
            get { return _serviceTypeName; }
            set
            {
                _serviceTypeName = value;
                RaisePropertyChanged("ServiceTypeName");
            }
        }
        //快递公司code
        private string _expressCode;
        public string ExpressCode
        {
            get { return _expressCode; }
            set
            {
                _expressCode = value;
                RaisePropertyChanged("ExpressCode");
            }
        }
        //快递公司
        private string _expressName;
        public string ExpressName
        {
            get { return _expressName; }
            set
            {
                _expressName = value;
                RaisePropertyChanged("ExpressName");
            }
        }
        // 总数
        private int _totalCount;
        /// <summary>
        /// Row count of Data, refreshed after each load and after each remove, keep or return;
        /// ReCalc leaves it unchanged.
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }
        // 总金额
        public string TotalFee
        {
            get { return _totalFee; }
            set
            {
                _totalFee = value;
                this.RaisePropertyChanged("TotalFee");
            }
        }
        // 总重量
        public string TotalWeight
        {
            get { return _totalWeight; }
            set
            {
                _totalWeight = value;
                this.RaisePropertyChanged("TotalWeight");
            }
        }
        // 是否已经加载完毕
        private bool _isLoading;
        /// <summary>
        /// Set true inside the workers' DoWork handlers and false in their completion handlers, so
        /// it spans the whole background operation.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        //保存表格
        private DataTable _saveData;
        /// <summary>
        /// Setting a non-empty table flips Visible to "Visible" by writing the field and raising
        /// the notification. A null or empty table leaves Visible unchanged, and only Return sets
        /// it back to "Collapsed".
        /// </summary>
        public DataTable SaveData
        {
            get
            {
                return _saveData;
            }
            set
            {
                _saveData = value;
                if (_saveData != null && _saveData.Rows.Count > 0)
                {
                    _visible = "Visible";
                    RaisePropertyChanged("Visible");
                }
                RaisePropertyChanged("SaveData");
            }
        }
        /// <summary>
        /// Holds the WPF Visibility names as strings and starts collapsed until a non-empty
        /// selection is saved.
        /// </summary>
        private string _visible = "Collapsed";
        public string Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }
        private DataRowView _row;
        public DataRowView Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        #region 条件查询
        public string _clientName; //客户
        /// <summary>
        /// 客户
        /// </summary>
        public string ClientName
        {
            get
            {
                return _clientName;
            }
            set
            {
                _clientName = value;
                RaisePropertyChanged("ClientName");
            }
        }
        /// <summary>
        /// Set together with ClientName by Client(); Query matches on ClientName.
        /// </summary>
        public int? _clientId; //客户ID

        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                RaisePropertyChanged("ClientId");
            }
        }
        /// <summary>
        /// Query adds no number filter for any value other than 0, 1 or 2.
        /// </summary>
        private int _numberType;
        /// <summary>
        /// 单号方式 0:运单号 1:转单号 2:运1&转2...
        /// </summary>
        public int NumberType
        {
            get { return _numberType; }
            set
            {
                _numberType = value;
                RaisePropertyChanged("NumberType");
            }
        }

        /// <summary>
        /// One number per line; NumberType decides which column Query matches the numbers against.
        /// </summary>
        public string _number; // 单号
        /// <summary>
        /// 单号
        /// </summary>
        public string Number
        {
            get { return _number; }
            set
            {
                _number = value;
                RaisePropertyChanged("Number");
            }
        }
        public string DateType
        {
            get { return _dateType; }
            set
            {
                _dateType = value;
                RaisePropertyChanged("DateType");
            }
        }
        public DateTime? _startTime; // 下单开始日期

        /// <summary>
        /// Only the date part is used: Query compares trunc(o.create_date) inclusively, so orders
        /// from the start of that day onward are included.
        /// </summary>
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }
        public DateTime? _endTime; // 下单结束日期

        /// <summary>
        /// Includes the whole end day, because the order's create_date is truncated before the
        /// comparison.
        /// </summary>
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        public string _des = "";//描述
        public string Des
        {
            get { return _des; }
            set
            {
                _des = value;
                RaisePropertyChanged("Des");
            }
        }

        public int? _status; // 状态

        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }


        private Visibility _isReadOnly;

        public Visibility IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                _isReadOnly = value;
                RaisePropertyChanged("IsReadOnly");
            }
        }

        /// <summary>
        /// Query uses it as the RowsStart of the first window (type "1"), with RowsEnd reset to 0.
        /// </summary>
        private int _pageCount;

        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                _pageCount = value;
                RaisePropertyChanged("PageCount");
            }
        }
        #endregion

        #region 导出
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }

        /// <summary>
        /// 导出（默认列）
        /// </summary>
        private void Export(DataGrid grid)
        {
            // Refuses to export when no table is loaded; a loaded table with zero rows still
            // passes this check.
            if (this.Data == null || this.Data.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // Reads the grid's column-manager id, which is the key for the saved column list in
            // the deserialized settings.
            string guid =
                (string)
                    grid.GetValue(
                        ColumnManager.IdProperty);
            var setting = SerializeUtils.Deserialize<ColumnSettingModel>();
            var columns = new List<Common.Ext.Models.Column>();
            // With no saved settings, no id, or no entry for the id, columns stays empty and the
            // default set below is used.
            if (setting != null && guid != null)
            {
                if (setting.Setting.ContainsKey(guid))
                {
                    columns = setting.Setting[guid];
                }
            }
            var convertColumns = new List<Common.Export.ExcelGridTextColumn>();
            foreach (var column in columns)
            {
                // STATUS values are turned into display text through ResourceUtils.Status with the
                // "Order" category; other columns export their raw values.
                if (column.Path == "STATUS")
                {
                    convertColumns.Add(new Common.Export.ExcelGridTextColumn(column.Header, "STATUS", (value) => ResourceUtils.Status("Order", value)));
                }
                else
                {
                    convertColumns.Add(new Common.Export.ExcelGridTextColumn(column.Header, column.Path));
                }
            }
            // Default layout, used whenever no saved columns were found or the saved list was
            // empty.
            if (convertColumns.Count.Equals(0))
            {
                convertColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
                convertColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Client"), "NAME"));
                convertColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.PriceWeight"), "WEIGHT"));
                convertColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.OrderAmount"), "TOTAL_AMOUNT"));
                convertColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", (value) => ResourceUtils.Status("Order", value)));

                convertColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.BusinessDate"), "CREATE_DATE"));
                convertColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.EstimatedCost"), "COST_NAME"));
                convertColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ExpressModel"), "EXPRESS_NAME"));
                convertColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ServiceType"), "SERVICE_TYPE_NAME"));
                convertColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ModifiedPerson"), "MODIFY_USER"));
                convertColumns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ModifiedTime"), "MODIFY_DATE"));
            }
            // The export window is shown modeless, after the table, the column list and the sheet
            // name are set on its view model.
            Common.Export.ExportWindow export = new Common.Export.ExportWindow();
            ((export.DataContext) as Common.Export.ExportViewModel).DataSouce = this.Data;
            ((export.DataContext) as Common.Export.ExportViewModel).Columns = convertColumns;
            ((export.DataContext) as Common.Export.ExportViewModel).Name = Language.Get("Lang.EstimatedCost");
            export.Show();
        }

        #endregion

        #region 预估费用

        /// <summary>
        /// 删除选中行
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                if (this.Data == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }


                //从委托选中的数据源累加
                var selection = this.Data.AsEnumerable().Where(i =>
                        bool.Parse(i["IsSelected"].ToString()))
                    .ToList();
                // The selection was materialized with ToList, so removing rows here does not
                // disturb an enumeration over Data.
                foreach (var row in selection)
                {

                    this.Data.Rows.Remove(row);

                }
                TotalCount = this.Data.Rows.Count;
                // Compute with the filter "true" sums every row. On an empty table the result is
                // DBNull, whose string form is empty, so TotalFee becomes an empty string rather
                // than "0".
                TotalFee = this.Data.Compute("sum(total_amount)", "true").ToString();
                // Weight is summed only when the table has a weight column; otherwise the previous
                // TotalWeight stays.
                TotalWeight = this.Data.Columns.Contains("weight") ? this.Data.Compute("sum(weight)", "true").ToString() : TotalWeight;

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// 保留选中行
        /// </summary>
        public void KeepSelectedItem()
        {
            try
            {
                if (this.Data == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                //从委托选中的数据源累加
                var selection = this.Data.AsEnumerable().Where(i =>
                        bool.Parse(i["IsSelected"].ToString()))
                    .ToList();
                // Clone copies the schema without rows, and each selected row's ItemArray is added
                // as a new row, so the new table holds copies of the values and the old table
                // stays as it was.
                DataTable data = new DataTable();
                data = this.Data.Clone();
                foreach (var row in selection)
                {
                    data.Rows.Add(row.ItemArray);
                }
                // Assigning Data raises the change notification, so the grid rebinds to the
                // smaller table.
                this.Data = data;
                TotalCount = this.Data.Rows.Count;
                TotalFee = this.Data.Compute("sum(total_amount)", "true").ToString();
                TotalWeight = this.Data.Columns.Contains("weight") ? this.Data.Compute("sum(weight)", "true").ToString() : TotalWeight;

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }
        /// <summary>
        /// 保存选中
        /// </summary>
        public void SaveSelected()
        {
            try
            {
                if (this.Data == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                //从委托选中的数据源累加
                var selection = this.Data.AsEnumerable().Where(i =>
                        bool.Parse(i["IsSelected"].ToString()))
                    .ToList();
                // Makes the same copy as KeepSelectedItem, but the result goes to SaveData and
                // Data is left untouched.
                DataTable data = new DataTable();
                data = this.Data.Clone();
                foreach (var row in selection)
                {
                    data.Rows.Add(row.ItemArray);
                }
                // With at least one selected row this reveals the Visible-bound element; an empty
                // selection stores an empty table and leaves visibility as it is.
                this.SaveData = data;

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }
        /// <summary>
        /// 返回选中
        /// </summary>
        public void Return()
        {
            try
            {
                // Data takes the SaveData instance itself, so later in-place edits of Data also
                // change SaveData. When SaveData is null, the Rows access below throws and the
                // catch shows the message, with Data left null.
                this.Data = SaveData;
                Visible = "Collapsed";
                TotalCount = this.Data.Rows.Count;
                TotalFee = this.Data.Compute("sum(total_amount)", "true").ToString();
                TotalWeight = this.Data.Columns.Contains("weight") ? this.Data.Compute("sum(weight)", "true").ToString() : TotalWeight;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="type"></param>
        public void Query(string type)
        {
            try
            {
                // Builds the extra WHERE text and its positional ? parameters in lockstep; the
                // order in which conditions are appended must match the order of values in
                // parameterlist.
                var result = "";
                var parameterlist = new List<object>();
                if (!string.IsNullOrEmpty(ExpressName))
                {
                    result += "and e.name=? ";
                    parameterlist.Add(ExpressName);
                }
              
                if (!string.IsNullOrEmpty(ServiceTypeName))
                {
                    result += "and st.name = ? ";
                    parameterlist.Add(ServiceTypeName);
                }
                if (!string.IsNullOrEmpty(ClientName))
                {
                    // Case-insensitive contains match: the column is upper-cased in SQL and the
                    // parameter in C#, and the value is wrapped in % on both sides.
                    result += $"and upper(c. name) like '%'||?||'%'";
                    parameterlist.Add(ClientName.ToUpper());
                }

                //单号查询兼容处理
                var ltNumber = new List<string>();
                if (!string.IsNullOrWhiteSpace(Number))
                {
                    // Number is split on line feeds into one number per line; Trim removes
                    // trailing carriage returns, and blank lines are skipped.
                    string[] ss = Regex.Split(Number, "\n", RegexOptions.IgnoreCase);
                    foreach (var est in ss)
                    {
                        if (!est.ToString().Trim().Equals(""))
                        {
                            var num = est.ToString().Trim();
                            //判断是否是兼容单号
                            var noNum = WaybillNumberRule.ReturnNo(num);
                            if (!string.IsNullOrEmpty(noNum))
                            {
                                num = noNum;
                            }
                            ltNumber.Add(num);
                        }
                    }
                }
                // Mode 2 matches either column. BuildInCondition is called twice, waybill first,
                // and the arguments are evaluated left to right, so the waybill values enter
                // parameterlist before the transfer values, in the same order as their
                // placeholders.
                if (NumberType == 2)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        result +=
              string.Format("and ({0} or  {1}) ",
                  BuildInCondition(ltNumber, "o .waybill_num", parameterlist),
                BuildInCondition(ltNumber, "o .transfer_num", parameterlist));
                    }
                }
                else if (NumberType == 0)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        result +=
              string.Format("and ({0})", BuildInCondition(ltNumber, "o .waybill_num", parameterlist));
                    }
                }
                else if (NumberType == 1)
                {
                    if (!string.IsNullOrWhiteSpace(Number))
                    {
                        result +=
                string.Format("and ({0}) ", BuildInCondition(ltNumber, "o.transfer_num", parameterlist));
                    }
                }

                // Dates are formatted with the invariant culture and written into the SQL as
                // TO_DATE literals rather than parameters, so they add nothing to parameterlist.
                if (StartTime.HasValue)
                {
                    var start = StartTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    var startspli = "TO_DATE('" + start + "','yyyy-MM-dd')";
                    result += string.Format(" AND trunc(o.create_date)>={0}", startspli);
                }

                if (EndTime.HasValue)
                {
                    var end = EndTime.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    var endspli = "TO_DATE('" + end + "','yyyy-MM-dd')";
                    result += string.Format(" AND trunc(o.create_date)<={0}", endspli);

                }


                // Type "1" starts at PageCount with RowsEnd 0, and type "2" shifts the window by
                // 5000. Example: with PageCount 5000, the first query gets RowsStart 5000 and
                // RowsEnd 0; the next "2" gives RowsEnd 5000 and RowsStart 10000, and another
                // gives 10000 and 15000. Any other type reuses the current window.
                if (type == "1")
                {
                    PageArgument.RowsStart = PageCount;
                    PageArgument.RowsEnd = 0;
                }
                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart += 5000;
                }

                // ConvertSql receives the filled baseSql and both bounds; a null or empty result
                // skips the query entirely.
                var sql = SqlUtils.ConvertSql(string.Format(baseSql, result), PageArgument.RowsStart, PageArgument.RowsEnd);

                if (!string.IsNullOrEmpty(sql))
                {
                    System.ComponentModel.BackgroundWorker queryWorker = new BackgroundWorker();
                    queryWorker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            // For a first window the grid is emptied on the UI thread before
                            // fetching, so a failed fetch leaves an empty grid rather than old
                            // rows.
                            if (type == "1")
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() => this.Data?.Clear()));
                            }
                            IsLoading = true;
                            var data =
                                DataRequest.Query(sql, parameterlist.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);

                            // When an exception occurs, e.Result is never set, so the completion
                            // handler sees null and only clears IsLoading.
                            e.Result = data;

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    };

                    queryWorker.RunWorkerCompleted += (sender, e) =>
                    {
                        var data = (DataTable)e.Result;

                        if (data != null)
                        {
                            // A first window, or any load when no table exists yet, replaces Data.
                            // A type "2" window is appended by copying each row's values, which
                            // relies on both tables coming from the same baseSql column layout.
                            if (type == "1" || this.Data == null)
                            {
                                this.Data = data;
                            }
                            else if (type == "2")
                            {
                                foreach (var row in data.Rows)
                                {
                                    this.Data.Rows.Add(((DataRow)row).ItemArray);
                                }
                            }
                            // The totals cover all rows now in Data, including earlier windows;
                            // TotalWeight is not touched here.
                            TotalCount = this.Data.Rows.Count;
                            TotalFee = this.Data.Compute("sum(total_amount)", "true").ToString();

                        }

                        IsLoading = false;
                    };

                    queryWorker.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion

        /// <summary>
        /// 生成带参数占位符的 IN 条件（每组最多1000项）
        /// </summary>
        private static string BuildInCondition(List<string> values, string column, List<object> parameters)
        {
            // Splits values into groups of at most 1000 placeholders joined with "or", appending
            // the values to parameters in placeholder order. Example: 2500 numbers give three IN
            // lists of 1000, 1000 and 500 and add 2500 parameters. An empty list yields 1=0, which
            // matches nothing.
            var parts = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                var chunk = values.Skip(i).Take(1000).ToList();
                parts.Add(column + " in (" + string.Join(",", chunk.Select(v => "?")) + ")");
                parameters.AddRange(chunk);
            }
            return parts.Count > 0 ? string.Join(" or ", parts) : "1=0";
        }

        #region 客户选择
        public DelegateCommand ClientCommand { get; private set; }
        /// <summary>
        /// Opens the client picker modally. Only a true dialog result copies its id and name, so
        /// cancelling keeps the previous filter.
        /// </summary>
        public void Client()
        {
            var win = new ClientSelectWindow();
            var result = win.ShowDialog();
            if (result == true)
            {
                ClientId = win.ClientId;
                ClientName = win.ClientName;
            }
        }
        #endregion

        #region 服务种类
        /// <summary>
        /// 服务种类
        /// </summary>
        public List<ServiceType> SelectServiceTypeData()
        {
            // Sets ServiceTypeData itself and returns the same list, so the constructor's
            // assignment raises the change notification a second time with that list.
            var sql = "SELECT id,name FROM t_service_type";
            ServiceTypeData =
               DataRequest.QueryList<ServiceType>(sql);
            return ServiceTypeData;
        }
        #endregion


        #region 快递公司
        /// <summary>
        /// 快递公司SELECT code,name FROM t_express_model
        /// </summary>
        public List<ExpressModel> selectExpressData()
        {
            // Loads every express model's code and name; like SelectServiceTypeData, it sets the
            // property before returning the list.
            var sql = @" SELECT code,name FROM t_express_model";
            ExpressData =
                DataRequest.QueryList<ExpressModel>(sql);
            return ExpressData;
        }
        #endregion

        #endregion
    }
}
