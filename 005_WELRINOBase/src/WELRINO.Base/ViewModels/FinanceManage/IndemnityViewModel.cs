/*
 * Shows compensation records in a grid, filtered by client name, waybill numbers and a
 * creation-date range, and lets the user prune the loaded rows by their selection checkbox. Query
 * builds a SQL filter with positional parameters and runs it on a BackgroundWorker. The completion
 * handler either replaces DataList or appends a further block of rows to it, then recomputes the
 * row count and the fee total. The paging window lives in the static PageArgument properties,
 * which every instance shares. The add and client-pick dialogs feed back into these properties,
 * and a confirmed add triggers a fresh query.
 */
namespace WELRINO.Base.ViewModels.FinanceManage
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using Common;
    using Common.Utils;
    using Include.DataAccess;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using Views.FinanceManage;
    using Data;
    using System.ComponentModel;
    using Views.WIN;

    internal class IndemnityViewModel : NotificationObject
    {
        #region 定义变量

        /// <summary>
        /// Start value for a fresh query: Query copies it into PageArgument.RowsStart when type is
        /// "1".
        /// </summary>
        private int _pageCount;

        private int _totalCount;

        private bool _isLoading;

        private string _waybillNumber;

        private int? _clientId;

        private string _clientName;

        private DateTime? _beginDate;

        private DateTime? _endDate;

        /// <summary>
        /// Kept as display strings and recomputed from DataList; "0" shows before any rows are
        /// loaded.
        /// </summary>
        private string _totalFee = "0";

        private string _totalWeight = "0";

        private DataTable _dataList;

        private int? _billNumber;

        private Visibility _menuVisible;

        public DelegateCommand<string> QueryCommand { get; private set; }

        public DelegateCommand AddCommand { get; private set; }

        public DelegateCommand ClientCommand { get; private set; }

        public DelegateCommand RemoveSelectedItemCommand { get; private set; }

        public DelegateCommand KeepSelectedItemCommand { get; private set; }

        public DelegateCommand AddDataCommand { get; private set; }

        #endregion

        #region 实例化变量

        public int PageCount
        {
            get { return _pageCount; }

            set
            {
                _pageCount = value;
                this.RaisePropertyChanged("PageCount");
            }
        }

        public int TotalCount
        {
            get { return _totalCount; }

            set
            {
                _totalCount = value;
                this.RaisePropertyChanged("TotalCount");
            }
        }

        public string TotalFee
        {
            get { return _totalFee; }

            set
            {
                _totalFee = value;
                this.RaisePropertyChanged("TotalFee");
            }
        }

        public string TotalWeight
        {
            get { return _totalWeight; }

            set
            {
                _totalWeight = value;
                this.RaisePropertyChanged("TotalWeight");
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }

            set
            {
                _isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        public string WaybillNumber
        {
            get { return _waybillNumber; }
            set
            {
                _waybillNumber = value;
                this.RaisePropertyChanged("WaybillNumber");
            }
        }

        public DataTable DataList
        {
            get { return _dataList; }

            set
            {
                _dataList = value;
                this.RaisePropertyChanged("DataList");
            }
        }

        public int? ClientId
        {
            get
            {
                return _clientId;
            }

            set
            {
                _clientId = value;
                this.RaisePropertyChanged("ClientId");
            }
        }

        public int? BillNumber
        {
            get { return _billNumber; }
            set
            {
                _billNumber = value;
                this.RaisePropertyChanged("BillNumber");
            }
        }

        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                this.RaisePropertyChanged("ClientName");
            }
        }

        public DateTime? BeginDate
        {
            get { return _beginDate; }
            set
            {
                _beginDate = value;
                this.RaisePropertyChanged("BeginDate");
            }
        }

        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                this.RaisePropertyChanged("EndDate");
            }
        }

        public Visibility MenuVisible
        {
            get { return _menuVisible; }
            set
            {
                _menuVisible = value;
                this.RaisePropertyChanged("MenuVisible");
            }
        }
        #endregion
        public IndemnityViewModel()
        {
            AddCommand = new DelegateCommand(this.Add);
            QueryCommand = new DelegateCommand<string>(this.Query);
            ClientCommand = new DelegateCommand(Client);
            RemoveSelectedItemCommand = new DelegateCommand(RemoveSelectedItem);
            KeepSelectedItemCommand = new DelegateCommand(KeepSelectedItem);
            AddDataCommand = new DelegateCommand(AddData);
        }

        /// <summary>
        /// type "1" starts a new result set and replaces DataList; type "2" fetches the next block
        /// of 5000 and appends it. Parameters go into param in the same order as their "?"
        /// placeholders (client, waybills, begin date, end date), because the placeholders are
        /// positional.
        /// </summary>
        public void Query(string type)
        {
            var param = new List<dynamic>();
            string filter = "";
            if (!string.IsNullOrEmpty(ClientName))
            {
                param.Add(ClientName);
                filter += " and c.name = ?";
            }
            // The waybill box may hold many numbers separated by any whitespace; each becomes its
            // own parameter, so the list is never spliced into the SQL text.
            if (!string.IsNullOrWhiteSpace(WaybillNumber))
            {
                string[] arr = Regex.Split(WaybillNumber.Trim(), @"[\s]+");
                string ss = "";
                // For input "A1  B2" the split gives two items, ss becomes ",?,?", and
                // Substring(1) drops the leading comma, giving "in (?,?)".
                foreach (var item in arr)
                {
                    param.Add(item);
                    ss += ",?";
                }
                filter += string.Format("and t.waybill_num in ({0})", ss.Substring(1));
            }
            if (BeginDate.HasValue)
            {
                // The invariant "yyyy-MM-dd" text matches the to_date mask in the SQL. Because
                // create_date is truncated to a day, the end date includes its whole day.
                string begindate = BeginDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                param.Add(begindate);
                filter += " and trunc(t .create_date)>=to_date(?,'yyyy-MM-dd')";
            }
            if (EndDate.HasValue)
            {
                string enddate = EndDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                param.Add(enddate);
                filter += " and trunc(t .create_date)<=to_date(?,'yyyy-MM-dd')";
            }
            // Worked example with PageCount 5000: type "1" sets RowsStart 5000 and RowsEnd 0. A
            // following type "2" sets RowsEnd 5000 and RowsStart 10000, and the next one gives
            // 10000 and 15000.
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
            // Each compensation row needs a matching client row. The (+) marks the shipment-order
            // side as Oracle outer-join syntax. The finished SQL and the two paging values are
            // handed to ConvertSql together.
            string sql = Include.SqlUtils.ConvertSql(string.Format(@"
                                               select c.name,
                                               t.waybill_num,
                                               t.amount,
                                               t.create_user,
                                               t.create_date,
                                               t.modify_user,
                                               t.modify_date,
                                               t.memo,
                                               t.type,
                                               o.insurance,
                                               m.name        expressname,
                                               o.create_date ordertime
                                          from T_COMPENSATION t, t_sendout_order o, t_client c, t_express_model m
                                         where t.waybill_num = o.waybill_num(+)
                                           and t.client_id = c.id
                                           and o.model_code = m.code {0}
                                         order by t.create_date desc", filter), PageArgument.RowsStart, PageArgument.RowsEnd);
            {
                if (!string.IsNullOrEmpty(sql))
                {
                    BackgroundWorker worker = new BackgroundWorker();
                    // If the query throws, the error is shown and e.Result stays null, so the
                    // completion handler skips all table updates and only clears IsLoading.
                    worker.DoWork += (sender, e) =>
                   {
                       try
                       {
                           IsLoading = true;
                           DataTable dt = DataRequest.Query(sql, param.ToArray(), DataColumnUtils.IsSelectedDefaultFalse, true);
                           e.Result = dt;
                       }
                       catch (Exception ex)
                       {
                           MessageBox.Show(ex.Message);
                       }
                   };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {
                        DataTable table = (DataTable)e.Result;
                        if (table != null)
                        {
                            // Appending copies each row's ItemArray into DataList, because a
                            // DataRow cannot be added to a second table. When nothing was loaded
                            // yet, Clone supplies the schema without any rows.
                            if (type == "1")
                            {
                                DataList = table;
                            }
                            if (type == "2")
                            {
                                if (DataList == null)
                                {
                                    DataList = table.Clone();
                                }
                                foreach (DataRow item in table.Rows)
                                {
                                    DataList.Rows.Add(item.ItemArray);
                                }
                            }
                            TotalCount = DataList.Rows.Count;
                            // The filter expression "true" makes Compute sum the amount column
                            // over every row.
                            TotalFee = DataList.Compute("sum(amount)", "true").ToString();
                        }
                        IsLoading = false;
                    };
                    // On a fresh query the old rows are cleared before the worker starts, so the
                    // grid is empty while the query is loading.
                    if (type == "1")
                    {
                        DataList?.Clear();
                    }
                    worker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Reloads only when the dialog returns true, that is, when the user confirmed it.
        /// </summary>
        public void Add()
        {
            IndemnityWindow iw = new IndemnityWindow();
            if (iw.ShowDialog() == true)
            {
                Query("1");
            }
        }

        /// <summary>
        /// Both the id and the name are copied from the dialog, but Query filters only by
        /// ClientName.
        /// </summary>
        public void Client()
        {
            ClientSelectWindow csw = new ClientSelectWindow();
            if (csw.ShowDialog() == true)
            {
                ClientId = csw.ClientId;
                ClientName = csw.ClientName;

            }
        }

        #region 选择数据，根据选择项保留数据或清除数据
        /// <summary>
        /// Depends on an IsSelected column whose text bool.Parse can read; any other value throws
        /// and ends up in the message box.
        /// </summary>
        public void RemoveSelectedItem()
        {
            try
            {
                if (DataList == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // The matches are collected into a list before removal, because removing rows
                // while enumerating the table would break the enumeration.
                var DeleteRows = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                foreach (var item in DeleteRows.ToList())
                {
                    DataList.Rows.Remove(item);
                }
                TotalCount = DataList.Rows.Count;
                TotalFee = DataList.Compute("sum(amount)", "true").ToString();
                // The weight total is only recomputed when the loaded result has a scale_weight
                // column.
                if (DataList.Columns.Contains("scale_weight"))
                {
                    TotalWeight = DataList.Compute("sum(scale_weight)", "true").ToString();
                }
            }
            catch (System.Exception ex)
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
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                // Clone copies only the schema; the selected rows are copied in by value. DataList
                // is then replaced as a whole, which raises its change notification.
                var KeepSelectedRows = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                DataTable table = new DataTable();
                table = DataList.Clone();
                foreach (var Item in KeepSelectedRows)
                {
                    table.Rows.Add(Item.ItemArray);
                }
                DataList = table;
                TotalCount = DataList.Rows.Count;
                TotalFee = DataList.Compute("sum(amount)", "true").ToString();
                if (DataList.Columns.Contains("scale_weight"))
                {
                    TotalWeight = DataList.Compute("sum(scale_weight)", "true").ToString();
                }

            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void AddData()
        {
            
        }
        #endregion

    }
    /// <summary>
    /// Static, so the paging position is shared by every IndemnityViewModel instance and persists
    /// between queries.
    /// </summary>
    public class PageArgument
    {
        /// <summary>
        /// 后台操作数据的顺序排列一格数
        /// </summary>
        public static int RowsStart { get; set; }

        /// <summary>
        ///  后台操作数据的顺序排列始值
        /// </summary>
        public static int RowsEnd { get; set; }
    }
}
