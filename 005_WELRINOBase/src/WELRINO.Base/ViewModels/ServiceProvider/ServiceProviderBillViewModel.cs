/*
 * Backs a WPF grid of service provider bills. The filter properties feed Query, which builds a
 * parameterised SQL statement, runs it on a BackgroundWorker through DataRequest.Query, and puts
 * the rows into DataTable together with row count, fee and weight totals. Rows carry an IsSelected
 * column that ManualModStatus, Delete, RemoveSelectedItem and KeepSelectedItem read to find the
 * checked bills. The first two post the IDs to the server and then reload page one, while the last
 * two only reshape the local table. Add, ImportWindow and Update open the import dialog, and
 * Export hands the current table to the export window.
 */
using Common;
using Common.Export;
using Common.Model;
using Common.Utils;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

using WELRINO.Base.Data;
using WELRINO.Base.Include;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.ServiceProvider;

namespace WELRINO.Base.ViewModels.ServiceProvider
{
    /// <summary>
    /// A Prism NotificationObject, so every setter below raises PropertyChanged with its own
    /// property name for the bound view; the command properties are assigned once in the
    /// constructor and have private setters.
    /// </summary>
    internal class ServiceProviderBillViewModel : NotificationObject
    {
        /// <summary>
        /// Carries a mode string to Query, which acts on "1" (fresh load) and "2" (next window).
        /// </summary>
        public DelegateCommand<string> QueryCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand<string> ManualModStatusCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand RemoveSelectedItemCommand { get; private set; }
        public DelegateCommand KeepSelectedItemCommand { get; private set; }
        private string _selectionFormat;
        /// <summary>
        /// Size of the first page: Query("1") puts it into PageArgument.RowsStart with RowsEnd 0,
        /// so by default the first request uses the window (5000, 0).
        /// </summary>
        private int _pageCount = 5000;
        private int _totalCount;
        /// <summary>
        /// Totals are strings because they come from DataTable.Compute(...).ToString(); they read
        /// "0" until a load or a local trim recomputes them.
        /// </summary>
        private string _totalFee = "0";
        private string _totalWeight = "0";
        /// <summary>
        /// Grid source. It is replaced on a fresh load or by KeepSelectedItem, and changed in place
        /// when paging, trimming or refreshing one row; the selection-based commands expect an
        /// IsSelected column, and UpdateRow and the server calls use ID.
        /// </summary>
        private DataTable _dataTable;
        private DateTime? _beginDate;
        private DateTime? _endDate;
        private string _billNum;
        private int? _serviceProviderId;
        private string _waybillNumber;
        private string _transportNumber;
        private bool _isLoading;
        /// <summary>
        /// Current grid row; Update reads its ID and shows a warning instead of opening the dialog
        /// when it is null.
        /// </summary>
        private DataRowView _row;
        private Visibility _menuVisible;

        public string SelectionFormat
        {
            get
            {
                return _selectionFormat;
            }
            set
            {
                _selectionFormat = value;
                RaisePropertyChanged("SelectionFormat");
            }
        }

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

        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                _totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        public string TotalFee
        {
            get
            {
                return _totalFee;
            }
            set
            {
                _totalFee = value;
                RaisePropertyChanged("TotalFee");
            }
        }

        public string TotalWeight
        {
            get
            {
                return _totalWeight;
            }
            set
            {
                _totalWeight = value;
                RaisePropertyChanged("TotalWeight");
            }
        }

        /// <summary>
        /// Set to true inside DoWork on the worker thread and back to false in RunWorkerCompleted,
        /// which runs whether or not the query succeeded because DoWork catches its own exceptions.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        public DateTime? BeginDate
        {
            get
            {
                return _beginDate;
            }
            set
            {
                _beginDate = value;
                RaisePropertyChanged("BeginDate");
            }
        }

        public DateTime? EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                _endDate = value;
                RaisePropertyChanged("EndDate");
            }
        }

        public string BillNum
        {
            get
            {
                return _billNum;
            }
            set
            {
                _billNum = value;
                RaisePropertyChanged("BillNum");
            }
        }

        public int? ServiceProviderId
        {
            get
            {
                return _serviceProviderId;
            }
            set
            {
                _serviceProviderId = value;
                RaisePropertyChanged("ServiceProviderId");
            }
        }

        public string WaybillNumber
        {
            get
            {
                return _waybillNumber;
            }
            set
            {
                _waybillNumber = value;
                RaisePropertyChanged("WaybillNumber");
            }
        }

        public string TransportNumber
        {
            get
            {
                return _transportNumber;
            }
            set
            {
                _transportNumber = value;
                RaisePropertyChanged("TransportNumber");
            }
        }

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

        public Visibility MenuVisible
        {
            get
            {
                return _menuVisible;
            }
            set
            {
                _menuVisible = value;
                RaisePropertyChanged("MenuVisible");
            }
        }

        /// <summary>
        /// Wires each command to its handler; QueryCommand and ManualModStatusCommand pass a string
        /// that the handlers interpret, "1"/"2" for Query and "Pay"/"NoPay" for ManualModStatus.
        /// </summary>
        public ServiceProviderBillViewModel()
        {
            AddCommand = new DelegateCommand(Add);
            QueryCommand = new DelegateCommand<string>(Query);
            UpdateCommand = new DelegateCommand(Update);
            DeleteCommand = new DelegateCommand(Delete);
            ImportCommand = new DelegateCommand(ImportWindow);
            ExportCommand = new DelegateCommand(Export);
            ManualModStatusCommand = new DelegateCommand<string>(ManualModStatus);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
        }

        /// <summary>
        /// Marks the checked bills as paid or unpaid on the server. It gathers the ID of every row
        /// whose IsSelected is true, asks for confirmation, posts the IDs with a type flag to
        /// /serviceProviderBill/update and, on success, reloads the first page so the grid shows
        /// the new status. Any exception, including a null DataTable before the first query, is
        /// only written to the console.
        /// </summary>
        private void ManualModStatus(string aOperType)
        {
            try
            {
                //获取选择的数据
                List<string> s = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                // Nothing checked: warn and stop without asking or posting.
                if (s.Count > 0)
                {
                    // The confirmation text uses one resource key for "Pay" and another for
                    // anything else, so "NoPay" and any unknown value share the no-pay wording.
                    if (MessageBox.Show(Language.Get("Lang.Alert.AreYouSure", (aOperType == "Pay" ? "Lang.ManualModStatus" : "Lang.ManualModStatusNoPay")), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        List<int> data = new List<int>();
                        foreach (var item in s)
                        {
                            // IDs come from the grid as strings; int.Parse throws for a
                            // non-numeric ID, which lands in the catch and aborts the whole
                            // request before anything is posted.
                            data.Add(int.Parse(item.ToString()));
                        }
                        // type starts at 0 and only "Pay" changes it, so an unrecognised aOperType
                        // is sent as 0, the same as "NoPay".
                        int type = 0;
                        if (aOperType.Equals("NoPay"))
                        {
                            type = 0;
                        }
                        if (aOperType.Equals("Pay"))
                        {
                            type = 1;
                        }
                        // Serialises to an object with a data array and a type number, e.g. IDs 12
                        // and 15 with "Pay" give {"data":[12,15],"type":1}.
                        string json = JsonConvert.SerializeObject(new { data, type });
                        var result = DataRequest.Post<int?>("/serviceProviderBill/update", json);
                        // Only the status string "success" counts as done; otherwise the server's
                        // message is appended to the failure text.
                        if (result.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.UpdateSuccess"));
                            Query("1");
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.UpdateFailed") + " " + result.Message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1);
            }
           
        }

        //剔除选中
        public void RemoveSelectedItem()
        {
            // Drops the checked rows from the local table only; nothing is sent to the server, so
            // the next Query brings them back.
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // The matches are materialised with ToList before removal, because deleting rows
                // while the table is still being enumerated would break the loop.
                foreach (DataRow datarow in DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList())
                {
                    DataTable.Rows.Remove(datarow);
                }
                // Totals are recomputed over what is left; a sum over an empty table yields
                // DBNull, which ToString turns into an empty string rather than "0".
                TotalCount = DataTable.Rows.Count;
                TotalFee = DataTable.Compute("sum(amount)", "true").ToString();
                TotalWeight = DataTable.Compute("sum(total_weight)", "true").ToString();
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }
        //保留勾选
        public void KeepSelectedItem()
        {
            // Keeps only the checked rows by copying them into a table with the same schema and
            // swapping it in, which raises the DataTable change notification so the grid rebinds;
            // like RemoveSelectedItem it is local only.
            try
            {
                if (DataTable == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                DataTable tempTable = new DataTable();
                List<DataRow> dataRows = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                tempTable = DataTable.Clone();
                foreach (DataRow datarow in dataRows)
                {
                    // A DataRow can belong to only one table, so the values are copied through
                    // ItemArray instead of adding the row object itself.
                    tempTable.Rows.Add(datarow.ItemArray);
                }
                DataTable = tempTable;
                TotalCount = DataTable.Rows.Count;
                TotalFee = DataTable.Compute("sum(amount)", "true").ToString();
                TotalWeight = DataTable.Compute("sum(total_weight)", "true").ToString();
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// Loads bills matching the filter properties. Type "1" starts from the first page and
        /// replaces the grid, and type "2" fetches the next window and appends it. Filters are
        /// appended as SQL text with ? placeholders, and each value is added to parameters in the
        /// same order as its placeholder, which positional binding depends on.
        /// </summary>
        public void Query(string type)
        {
            try
            {
                List<object> parameters = new List<object>();
                string sqlTemp = "";
                // Dates compare on the day only: trunc drops the time, so both ends are inclusive,
                // e.g. BeginDate and EndDate set to the same day return every bill created that
                // day.
                if (BeginDate != null)
                {
                    // Formatted with the invariant culture so the string always fits the
                    // 'yyyy-MM-dd' mask of to_date, whatever the UI culture.
                    var d = BeginDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    parameters.Add(d);
                    sqlTemp += " and trunc(spb.create_date)>=to_date(?,'yyyy-MM-dd')";
                }

                if (EndDate != null)
                {
                    var d = EndDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    parameters.Add(d);
                    sqlTemp += " and trunc(spb.create_date)<=to_date(?,'yyyy-MM-dd')";
                }

                if (!string.IsNullOrEmpty(BillNum))
                {
                    // Wildcards on both sides make this a contains match on the bill number.
                    parameters.Add("%" + BillNum + "%");
                    sqlTemp += "AND SPB.BILL_NUM like ?";
                }
                List<string> waybillNumbers = new List<string>();
                if (!string.IsNullOrEmpty(WaybillNumber))
                {
                    // One waybill per line. Trim also strips a trailing carriage return, so CRLF
                    // input works; blank lines are skipped and duplicates are kept.
                    var numbersArray = Regex.Split(WaybillNumber, "\n", RegexOptions.IgnoreCase); ;
                    foreach (var item in numbersArray)
                    {
                        if (!item.ToString().Trim().Equals(""))
                        {
                            string orderNum = item.ToString().Trim();
                            waybillNumbers.Add(orderNum);
                        }
                    }
                    // BuildInClause adds its values to parameters while this string is built,
                    // placing them after the bill number and before the transport number, matching
                    // placeholder order. A bill matches when any of its items carries one of the
                    // waybills; if every line was blank the clause becomes 1=0 and no bill is
                    // returned.
                    sqlTemp += $"and spb.id in (select spbi.bill_id from t_service_provider_bill_item spbi where ({BuildInClause("spbi.waybill_num", waybillNumbers, parameters)}))";
                }


                if (!string.IsNullOrEmpty(TransportNumber))
                {
                    parameters.Add(TransportNumber);
                    // The transport number is an exact match against the bill's items, unlike the
                    // contains match on the bill number.
                    sqlTemp += $" and spb.id in (select spbi.bill_id from t_service_provider_bill_item spbi where spbi.transfer_num = ?)";
                }
                if (ServiceProviderId != null)
                {
                    parameters.Add(ServiceProviderId);
                    sqlTemp += " and spb.service_provider_id=?";
                }

                sqlTemp += " order by spb.id desc";
                // Paging window in PageArgument: "1" resets it to (PageCount, 0), and "2" slides
                // it forward by a fixed 5000, e.g. (5000, 0) becomes (10000, 5000), then (15000,
                // 10000). Any other type leaves the window as it was.
                if (type == "1")
                {
                    PageArgument.RowsStart = PageCount;
                    PageArgument.RowsEnd = 0;
                }
                if (type == "2")
                {
                    PageArgument.RowsEnd = PageArgument.RowsStart;
                    PageArgument.RowsStart = PageArgument.RowsStart + 5000;
                }

                // diff_count counts a bill's items with a non-zero diff_weight and total_weight
                // sums their service_provider_weight, both defaulting to 0 through nvl.
                // payment_amount sums pay items with the same bill number and stays null when
                // there are none. The inner join on t_service_provider leaves out bills without a
                // matching provider. The text and window bounds then go through
                // SqlUtils.ConvertSql.
                string sql = SqlUtils.ConvertSql(
                $@"
                                select spb.id,
                                       spb.service_provider_id,
                                       sp.name as service_provider_name,
                                       spb.bill_num,
                                       spb.amount,
                                       spb.order_count,
                                       spb.original_amount,
                                       spb.currency,
                                       spb.exchange_rate,
                                       spb.create_user,
                                       to_char(spb.create_date, 'yyyy-mm-dd hh24:mi') as create_date,
                                       spb.status,
                                       spb.payment_status,
                                       spb.memo,
                                       (select nvl(sum(1), 0)
                                          from t_service_provider_bill_item spbi
                                         where spbi.diff_weight != 0
                                           and spbi.bill_id = spb.id) as diff_count,
                                       (select nvl(sum(spbi.service_provider_weight), 0)
                                          from t_service_provider_bill_item spbi
                                         where spbi.bill_id = spb.id) as total_weight,
                                         (select sum(tt.payment_amount) from t_service_provider_pay_item tt where tt.bill_num=spb.bill_num group by tt.bill_num) payment_amount
                                  from t_service_provider_bill spb, t_service_provider sp
                                    where sp.id = spb.service_provider_id {sqlTemp}", PageArgument.RowsStart, PageArgument.RowsEnd);

                // If ConvertSql returns an empty string, the load is skipped silently and
                // IsLoading is not touched.
                if (!string.IsNullOrEmpty(sql))
                {
                    // The database call runs off the UI thread. BackgroundWorker raises
                    // RunWorkerCompleted on the starting thread when that thread has a
                    // synchronization context, which is why the table and totals are changed
                    // there.
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            if (type == "1")
                            {
                                // Clearing goes through the dispatcher so the bound table is
                                // changed on the UI thread; the null-conditional covers the very
                                // first load.
                                Application.Current.Dispatcher.Invoke(() => DataTable?.Clear());
                            }
                            IsLoading = true;
                            DataTable oTable = DataRequest.Query(sql, parameters.ToArray(), DataColumnUtils.IsSelectedDefaultFalse);
                            e.Result = oTable;
                        }
                        catch (Exception e1)
                        {
                            // On failure e.Result stays null, so the completed handler leaves the
                            // table and totals unchanged and only clears IsLoading.
                            MessageBox.Show(e1.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable o = (DataTable)e.Result;
                        if (o != null)
                        {
                            // With no table yet, even type "2" replaces it, since there is nothing
                            // to append to.
                            if (type == "1" || DataTable == null)
                            {
                                DataTable = o;
                            }
                            else if (type == "2")
                            {
                                foreach (DataRow dr in o.Rows)
                                {
                                    // Appended value by value through ItemArray because these rows
                                    // belong to the fetched table o.
                                    DataTable.Rows.Add(dr.ItemArray);
                                }
                            }
                            // Totals cover every row now in the grid, earlier pages included, not
                            // only the latest window.
                            TotalCount = DataTable.Rows.Count;
                            TotalFee = DataTable.Compute("sum(amount)", "true").ToString();
                            TotalWeight = DataTable.Compute("sum(total_weight)", "true").ToString();
                        }
                        IsLoading = false;
                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// Builds an OR of IN lists with at most 1000 placeholders each and appends the values to
        /// parameters in placeholder order; e.g. 2500 values give three lists of 1000, 1000 and
        /// 500. An empty list gives 1=0, which matches nothing and adds no parameters. The caller
        /// wraps the result in parentheses so the ORs do not mix with the surrounding ANDs.
        /// </summary>
        private static string BuildInClause(string column, List<string> values, List<object> parameters)
        {
            if (values.Count == 0)
            {
                return "1=0";
            }
            List<string> parts = new List<string>();
            for (int i = 0; i < values.Count; i += 1000)
            {
                List<string> chunk = values.Skip(i).Take(1000).ToList();
                parts.Add($"{column} in ({string.Join(",", chunk.Select(v => "?"))})");
                parameters.AddRange(chunk);
            }
            return string.Join(" or ", parts);
        }

        /// <summary>
        /// Refreshes one bill after it is edited: it reloads that bill by ID and overwrites, by
        /// position, the values of each grid row with the same ID, so the loaded pages, order and
        /// other rows stay as they are. A null id does nothing. The copy relies on the reloaded
        /// columns lining up by position with those of DataTable.
        /// </summary>
        private void UpdateRow(int? id)
        {
            if (id == null)
            {
                return;
            }
            // id is an int?, so it is written straight into the text instead of being bound; this
            // query joins the provider with a left join.
            string sql = $@"
                                select spb.id,
                                       spb.service_provider_id,
                                       sp.name as service_provider_name,
                                       spb.bill_num,
                                       spb.amount,
                                       spb.order_count,
                                       spb.original_amount,
                                       spb.currency,
                                       spb.exchange_rate,
                                       spb.create_user,
                                       to_char(spb.create_date,'yyyy-mm-dd hh24:mi') as create_date,
                                       spb.status,
                                       spb.payment_status,
                                       spb.memo,
                                        (select  nvl(sum(1),0) from t_service_provider_bill_item  spbi where  spbi.diff_weight!=0 and spbi.bill_id = spb.id) as diff_count,
                                       (select nvl(sum(spbi.service_provider_weight),0) from t_service_provider_bill_item spbi where spbi.bill_id =spb.id ) as total_weight
                                       from t_service_provider_bill spb
                                       left join t_service_provider sp
                                            on sp.id = spb.service_provider_id
                                       where 1=1 and spb.id={id}
                                    and rownum<=100  
                                    ";

            DataTable dataTable = DataTable.Clone();
            dataTable = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultTrue);
            DataRow dRow = dataTable?.Rows[0];

            // Every row whose ID equals id receives the reloaded values; if none match, the grid
            // is unchanged.
            DataTable.Select($"[ID] = {id}").ToList().ForEach(r => r.ItemArray = dRow.ItemArray);
        }

        /// <summary>
        /// Opens the import dialog without setting its Id, unlike Update, and reloads page one only
        /// when the dialog returns true; cancel or close leaves the grid untouched.
        /// </summary>
        public void Add()
        {
            try
            {
                ServiceProviderBillImportWindow win = new ServiceProviderBillImportWindow();
                bool? bol = win.ShowDialog();
                if (bol == true)
                {
                    Query("1");
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// Edits the current Row. Its ID goes into the import window's view model before the dialog
        /// opens, and on true only that row is refreshed through UpdateRow instead of a full
        /// reload, which keeps the pages already loaded.
        /// </summary>
        public void Update()
        {
            int? id = null;
            if (Row != null)
            {
                // If the converted ID is null the dialog still opens with a null Id, and UpdateRow
                // then returns without doing anything.
                id = Converter.Convert<int?>(Row["ID"]);
                try
                {
                    ServiceProviderBillImportWindow win = new ServiceProviderBillImportWindow();
                    (win.DataContext as ServiceProviderBillImportWindowViewModel).Id = id;
                    bool? bol = win.ShowDialog();
                    if (bol == true)
                    {
                        UpdateRow(id);
                    }
                }
                catch (Exception e1)
                {
                    MessageBox.Show(e1.Message);
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        /// <summary>
        /// Deletes every checked bill on the server after confirmation and reloads page one on
        /// success. The body is a JSON array with one object per bill, e.g. [{"id":12},{"id":15}];
        /// IDs are parsed as long here, where ManualModStatus uses int.
        /// </summary>
        public void Delete()
        {
            try
            {
                //获取选择的数据
                List<string> s = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                // With nothing checked the user is told and nothing is sent.
                if (s.Count > 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected", "Lang.Order"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        //处理批量删除
                        List<object> list = new List<object>();

                        foreach (var item in s)
                        {
                            Dictionary<string, long> dic = new Dictionary<string, long>();
                            dic.Add("id", long.Parse(item.ToString()));
                            list.Add(dic);
                        }
                        string json = JsonConvert.SerializeObject(list);
                        var result = DataRequest.Post<int?>("/serviceProviderBill/delete", json);
                        if (result.Status == "success")
                        {
                            Toast.Show(Language.Get("Lang.DeleteSuccess"));
                            Query("1");
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result.Message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// Same flow as Add: a dialog result of true reloads from the first page, and exceptions
        /// from the dialog are shown in a message box.
        /// </summary>
        public void ImportWindow()
        {
            try
            {
                ServiceProviderBillImportWindow win = new ServiceProviderBillImportWindow();
                bool? bol = win.ShowDialog();
                if (bol == true)
                {
                    Query("1");
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// Hands the current table to a non-modal export window with a fixed list of
        /// header-to-column mappings; only the listed columns are exported, in this order.
        /// </summary>
        private void Export()
        {
            // No table, or a table without columns, means no query has produced a result yet.
            if (DataTable == null || DataTable.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            var columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.CreateTime"), "CREATE_DATE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.BillName"), "BILL_NUM"));

            // Each STATUS value is passed with the PaymentStatus key to ResourceUtils.Status to
            // produce the exported text.
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STATUS", value => ResourceUtils.Status("PaymentStatus", value)));

            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalBillWeight"), "TOTAL_WEIGHT"));

            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalBills"), "ORDER_COUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TheTotalAmountOfTheBill"), "AMOUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.BillCurrency"), "CURRENCY"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ExchangeRate"), "EXCHANGE_RATE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.LocalCurrencyAmount"), "ORIGINAL_AMOUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.DifferenceTicket"), "DIFF_COUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));

            // Show returns at once, and the export view model receives the DataTable object
            // itself, so the export works on the grid's current rows.
            ExportWindow win = new ExportWindow();
            (win.DataContext as ExportViewModel).DataSouce = DataTable;
            (win.DataContext as ExportViewModel).Columns = columns;
            (win.DataContext as ExportViewModel).Name = Language.Get("Lang.ServiceProviderBill");
            win.Show();
        }
    }
}
