/*
 * Drives the cost inquiry screen. Query builds a parameterized filter from the search fields and
 * runs it on a BackgroundWorker over provider bill items joined to orders, clients and goods. The
 * result either replaces DataList or appends the next block of rows, using paging values held on
 * Common.Model.PageArgument. After a load or a row removal, the count and the sums of amount,
 * weight and profit are recomputed from DataList. RemoveSelectedItem and KeepSelectedItem trim
 * loaded rows by their IsSelected flag without querying again. CostInfo opens the per-order cost
 * dialog for the current Row and reruns the search when that dialog saves, while Export hands
 * DataList to an export window.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using DataAccess = WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Views.FM;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.FM
{
    internal class CostInquiryViewModel : NotificationObject
    {
        public DelegateCommand<string> QueryCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand<string> SelectLineCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand CostInfoCommand { get; private set; } 
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }//删除所选项目
        public DelegateCommand KeepSelectedItemCommand { get; private set; }//保留所选项目


        private IList<UserModel> _saveUser;
        public IList<UserModel> SaveUser
        {
            get { return _saveUser; }
            set
            { _saveUser = value; RaisePropertyChanged("SaveUser"); }
        }

        private IList<UserModel> _dataUser;
        public IList<UserModel> DataUser
        {
            get { return _dataUser; }
            set
            { _dataUser = value; RaisePropertyChanged("DataUser"); }
        }

        /// <summary>
        /// SaveLine holds the full express-model list and DataLine the part that SelectLine leaves
        /// after filtering by name.
        /// </summary>
        private List<ExpressModel> _saveLine;
        public List<ExpressModel> SaveLine
        {
            get { return _saveLine; }
            set
            {
                _saveLine = value; RaisePropertyChanged("SaveLine");
            }
        }
        private List<ExpressModel> _dataLine;
        public List<ExpressModel> DataLine
        {
            get { return _dataLine; }
            set
            {
                _dataLine = value; RaisePropertyChanged("DataLine");
            }
        }

        private Visibility _isVisibity;
        public Visibility IsVisibity
        {
            get { return _isVisibity; }
            set { _isVisibity = value; RaisePropertyChanged("IsVisibity"); }
        }

        private int _totalCount;
        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; RaisePropertyChanged("TotalCount"); }
        }

        /// <summary>
        /// The totals are strings because they hold DataTable.Compute results passed through
        /// ToString; summing an empty DataList gives DBNull, which prints as an empty string.
        /// </summary>
        private string _totalFee = "0";
        public string TotalFee
        {
            get { return _totalFee; }
            set { _totalFee = value; RaisePropertyChanged("TotalFee"); }
        }

        private string _totalWeight = "0";
        public string TotalWeight
        {
            get { return _totalWeight; }
            set { _totalWeight = value; RaisePropertyChanged("TotalWeight"); }
        }
        private string _totolProfit = "0";
        public string TotalProfit
        {
            get { return _totolProfit; }
            set { _totolProfit = value; RaisePropertyChanged("TotalProfit"); }
        }

        /// <summary>
        /// Set true inside the worker and false in the completion handler, so it stays true for the
        /// whole background query.
        /// </summary>
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }

        private DataTable _dataList;
        public DataTable DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }

        /// <summary>
        /// Current grid row; CostInfo reads its ORDER_ID.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value; RaisePropertyChanged("Row");
            }
        }

        private int? _clientId;
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value; RaisePropertyChanged("ClientId");
            }
        }

        /// <summary>
        /// Query filters on ClientName only; ClientId is filled by Client but Query does not read
        /// it.
        /// </summary>
        private string _clientName;
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value; RaisePropertyChanged("ClientName");
            }
        }

        private DateTime? _beginDate;
        public DateTime? BeginDate
        {
            get { return _beginDate; }
            set
            {
                _beginDate = value; RaisePropertyChanged("BeginDate");
            }
        }

        private DateTime? _endDate;
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value; RaisePropertyChanged("EndDate");
            }
        }

        private int? _modelId;
        public int? ModelId
        {
            get { return _modelId; }
            set { _modelId = value; RaisePropertyChanged("ModelId"); }
        }

        private string _waybillNum;
        public string WaybillNum
        {
            get { return _waybillNum; }
            set { _waybillNum = value; RaisePropertyChanged("WaybillNum"); }
        }

        private string _transferNum;
        public string TransferNum
        {
            get { return _transferNum; }
            set { _transferNum = value; RaisePropertyChanged("TransferNum"); }
        }

        private string _des;
        public string Des
        {
            get { return _des; }
            set { _des = value; RaisePropertyChanged("Des"); }
        }

        /// <summary>
        /// Matched through t_user: it keeps orders whose manager_name equals the name of the user
        /// with this id.
        /// </summary>
        private int? _managerNameId;
        public int? ManagerNameId
        {
            get { return _managerNameId; }
            set { _managerNameId = value; RaisePropertyChanged("ManagerNameId"); }
        }

        public string _depotList;
        public string DepotList
        {
            get { return _depotList; }
            set { _depotList = value; RaisePropertyChanged("DepotList"); }
        }


        private Visibility _menuVisible;
        public Visibility MenuVisible
        {
            get { return _menuVisible; }
            set
            {
                _menuVisible = value;
                RaisePropertyChanged("MenuVisible");
            }
        }
        /// <summary>
        /// Becomes RowsStart when Query runs with type "1".
        /// </summary>
        private int _pageCount;
        public int PageCount
        {
            get
            {
                return _pageCount;
            }
            set
            {
                _pageCount = value;
                RaisePropertyChanged("PageCount");
            }
        }
        public CostInquiryViewModel()
        {
            // Users without the W_Cost permission get the menu collapsed.
            if (Common.UserPermition.HasPermition("W_Cost"))
            {
                MenuVisible = Visibility.Visible;
            }
            else{
                MenuVisible = Visibility.Collapsed;
            }
            SaveUser = new UserData().ProvideValue();
            DataUser = new UserData().ProvideValue();
            QueryCommand = new DelegateCommand<string>(Query);
            ClientCommand = new DelegateCommand(Client);
            SelectLineCommand = new DelegateCommand<string>(SelectLine);
            ExportCommand = new DelegateCommand(Export); 
            CostInfoCommand = new DelegateCommand(CostInfo); 
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            IsVisibity = Visibility.Collapsed;
        }

        /// <summary>
        /// Type "1" starts a new search and replaces DataList, while type "2" fetches the next
        /// block and appends it. Each condition is added to item and its value to parameters in the
        /// same order, because every "?" is bound by position.
        /// </summary>
        public void Query(string type)
        {
            try
            { 
               List<object> parameters = new List<object>();         

                 string item = "";
                // Both sides are compared upper-case, so case is ignored, but the whole client
                // name must match.
                if (!string.IsNullOrEmpty(ClientName))
                {
                    parameters.Add(ClientName.ToUpper());
                    item += " and upper(c.name) = ?";
                }
                if (BeginDate != null)
                {
                    // Dates are sent as invariant yyyy-MM-dd text and compared with the truncated
                    // create date, so both ends of the range include the whole day.
                    var startDate = BeginDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(startDate);
                    item += " and trunc(o.create_date)>=to_date(?,'yyyy-MM-dd')";
                }
                if (EndDate != null)
                {

                    var endDate = EndDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    parameters.Add(endDate);
                    item += " and trunc(o.create_date)<=to_date(?,'yyyy-MM-dd')";
                }

                if (!string.IsNullOrWhiteSpace(WaybillNum))
                {
                    // Several numbers may be typed, separated by any whitespace, and trimming
                    // first avoids an empty token. For "A1  B2" this adds two parameters, and the
                    // clause becomes "in (?,?)" once Substring drops the leading comma.
                    var inStr = Regex.Split(WaybillNum.Trim(), "[\\s]+");

                    var ifor = "";
                    foreach (var key in inStr)
                    {
                        parameters.Add(key);
                        ifor += ",?";
                    }
                    item += string.Format(" and o.waybill_num in ({0}) ", ifor.Substring(1));
                }

                if (!string.IsNullOrWhiteSpace(TransferNum))
                {
                    var inStr = Regex.Split(TransferNum.Trim(), "[\\s]+");

                    var ifor = "";
                    foreach (var key in inStr)
                    {
                        parameters.Add(key);
                        ifor += ",?";
                    }
                    item += string.Format("and o.transfer_num in ({0}) ", ifor.Substring(1));
                }

                if (DepotList != null)
                {
                    parameters.Add(DepotList);
                    item += " and o.depot_code  = ?";
                }
                if (!string.IsNullOrEmpty(Des))
                {

                    parameters.Add(Des);
                    // The value is wrapped in '%' wildcards inside the SQL, so Des matches
                    // anywhere within o.des.
                    item += string.Format(" and o.des like '%'||?||'%'", "");
                }
  
                if (ManagerNameId != null)
                {
                    parameters.Add(ManagerNameId);
                    item += " and o.manager_name in (select u.name from t_user u where u.id =? )";
                }
                
                if (!string.IsNullOrEmpty(DepotList))
                {
                    parameters.Add(DepotList);
                    item += " and o.depot_code =?";
                }

                // Paging values passed to SqlUtils.ConvertSql. With PageCount 5000, type "1" sets
                // RowsStart 5000 and RowsEnd 0; a following type "2" moves them to 10000 and 5000,
                // and the next one to 15000 and 10000.
                if (type == "1")
                {
                    Common.Model.PageArgument.RowsStart = PageCount;
                    Common.Model.PageArgument.RowsEnd = 0;
                }
                if (type == "2")
                {
                    Common.Model.PageArgument.RowsEnd = Common.Model.PageArgument.RowsStart;

                    Common.Model.PageArgument.RowsStart = Common.Model.PageArgument.RowsStart + 5000;
                }

                // Bill items drive the join, so only waybills that appear on a provider bill item
                // are listed. Profit is the order amount minus that bill item's provider amount.
                var sql = SqlUtils.ConvertSql(string.Format(@"
                                             select o.id as ORDER_ID,
                       o.create_date,
                       c.name CLIENT_NAME,
                       g.weight,
                       o.depot_code,
                       o.waybill_num,
                       o.transfer_num,
                       o.amount,
                       bill.service_provider_amount TOTAL_COST,
                       o.amount - bill.service_provider_amount as profit
                  from t_service_provider_bill_item bill left join
                       t_sendout_order         o on  bill.waybill_num = o.waybill_num
                       left join 
                       t_client        c on o.client_id = c.id
                       left join t_goods g
                       on o.sku=g.sku
                where 1=1 {0}", item), Common.Model.PageArgument.RowsStart, Common.Model.PageArgument.RowsEnd);
                if (!string.IsNullOrEmpty(sql))
                {
                    // The database call runs on a worker thread so the window stays responsive;
                    // results are applied in RunWorkerCompleted.
                    BackgroundWorker bg = new BackgroundWorker();
                    bg.DoWork += (sender, e) =>
                    {
                        try
                        {
                            if (type == "1")
                            {
                                // DataList is bound to the UI, so clearing it for a new search is
                                // marshalled to the dispatcher thread.
                                Application.Current.Dispatcher.Invoke(new Action(() => DataList?.Clear()));
                            }
                            IsLoading = true;
                            var dt = DataAccess.DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                            e.Result = dt;
                        }
                        catch (Exception ex)
                        {
                            // If the query throws, e.Result stays null, so the completion handler
                            // leaves DataList unchanged and only clears IsLoading.
                            MessageBox.Show(ex.Message);
                        }
                    };
                    bg.RunWorkerCompleted += (sender, e) =>
                    {
                        var dataTable = (DataTable)e.Result;
                        if (dataTable != null)
                        {
                            // A first search, or a next-block request with no earlier results,
                            // takes the new table as it is.
                            if (type == "1" || DataList == null)
                            {
                                DataList = dataTable;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow line in dataTable.Rows)
                                {
                                    // Rows are copied by ItemArray because a DataRow cannot belong
                                    // to two tables; both tables come from the same SELECT, so the
                                    // column order matches.
                                    DataList.Rows.Add(line.ItemArray);
                                }
                            }

                            TotalCount = DataList.Rows.Count;
                            // The filter "true" selects every row, so each total covers all loaded
                            // rows, earlier blocks included.
                            TotalFee = DataList.Compute("sum(amount)", "true").ToString();
                            TotalWeight = DataList.Compute("sum(weight)", "true").ToString();
                            TotalProfit = DataList.Compute("sum(profit)", "true").ToString();
                        }
                        IsLoading = false;
                    };
                    bg.RunWorkerAsync();
                }
               
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void SelectLine(string text)  
        {
            try
            {
                // Empty text shows the whole SaveLine list; otherwise names are matched with
                // case-sensitive Contains. A null text throws here and ends in the message box.
                if (string.IsNullOrEmpty(text.ToString()))
                {
                    DataLine = SaveLine;
                }
                else
                {
                    DataLine = SaveLine
                       .Where(p => p.Name.Contains(text))
                       .ToList();

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void CostInfo()
        {
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }

            // The dialog's view model receives this row's ORDER_ID. When its Save succeeds,
            // ShowDialog returns true and the search is rerun with type "1".
            var costInfoWindow = new CostInfoWindow();

            (costInfoWindow.DataContext as CostInfoViewModel).OrderId = Converter.Convert<int?>(Row["ORDER_ID"]);

            var result = costInfoWindow.ShowDialog();


            if (result == true)
            {
                Query("1");
            }
        }
        public void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                // bool.Parse is applied to each row's IsSelected text, so a flag that is not
                // "True" or "False" raises an error shown below. The rows are listed before
                // removal so the table is not changed while it is being enumerated.
                var DataSouce = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (var item in DataSouce)
                {
                    DataList.Rows.Remove(item);
                }
                // Totals are recomputed the same way Query does after a load.
                TotalCount = DataList.Rows.Count;
                TotalFee = DataList.Compute("sum(amount)", "true").ToString();
                TotalWeight = DataList.Compute("sum(weight)", "true").ToString();
                TotalProfit = DataList.Compute("sum(profit)", "true").ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void KeepSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                    return;
                }
                var DataSouce = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();

                var dt = new DataTable();

                // Clone copies only the schema, and the selected rows are then copied in by value.
                // Assigning DataList raises the change notification, so the grid shows just those
                // rows.
                dt = DataList.Clone();

                foreach (var item in DataSouce)
                {
                    dt.Rows.Add(item.ItemArray);
                }
                DataList = dt;
                TotalCount = DataList.Rows.Count;
                TotalFee = DataList.Compute("sum(amount)", "true").ToString();
                TotalWeight = DataList.Compute("sum(weight)", "true").ToString();
                TotalProfit = DataList.Compute("sum(profit)", "true").ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// ClientId and ClientName change only when the picker window returns true.
        /// </summary>
        public void Client()
        {   
            var wind = new ClientSelectWindow();

            var resultValue = wind.ShowDialog();

            if (resultValue == true)
            {
                ClientId = wind.ClientId;

                ClientName = wind.ClientName;
            }
        }
        public void Export()
        {
            // A table with no columns is treated like a null table, as having no data.
            if (DataList == null || DataList.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // Each column pairs a localized header with the DataList field it reads.
            var columns = new List<Common.Export.ExcelGridTextColumn>();
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.CreateTime"), "CREATE_DATE"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ClientName"), "CLIENT_NAME"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.TransportNumber"), "TRANSFER_NUM"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Weight"), "WEIGHT"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Price"), "AMOUNT"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Depot"), "DEPOT_CODE"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Cost"), "TOTAL_COST"));
            columns.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ExpressModel"), "EXPRESS_NAME"));

            var wind = new Common.Export.ExportWindow();
            (wind.DataContext as Common.Export.ExportViewModel).DataSouce = DataList;
            (wind.DataContext as Common.Export.ExportViewModel).Columns = columns;
            (wind.DataContext as Common.Export.ExportViewModel).Name = Language.Get("Lang.CostInquiry");
            // Opened with Show, so the export window is not modal and the inquiry screen stays
            // usable.
            wind.Show();
        }
    }
}
