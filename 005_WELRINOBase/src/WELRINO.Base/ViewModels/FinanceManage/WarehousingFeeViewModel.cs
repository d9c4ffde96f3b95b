/*
 * Lists warehousing-fee records that are not yet attached to a bill, filtered by client, date
 * range, payment status and depot, and turns selected records into a bill. Query builds WHERE
 * fragments from the bound filter properties, adds them to a fixed join over fee, goods, inventory
 * and client tables, and loads the result into DataList. IsSelectAll writes the IsSelected column
 * of every row, and CreateBill, Delete and Detailed read it to find their rows. After a successful
 * action or when a child window closes, Query runs again, so billed or deleted fees leave the
 * grid.
 */
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using NPOI.SS.Formula.Functions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;
using WELRINO.Base.Views.FinanceManage;
using WELRINO.Base.Views.WIN;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    /// <summary>
    /// 仓储费账单
    /// </summary>
    class WarehousingFeeViewModel : NotificationObject
    {
        public DelegateCommand QueryCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand ClientCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        public DelegateCommand DetailedCommand { get; private set; }
        public DelegateCommand CreateBillCommand { get; private set; }
        private Visibility _isLoading = Visibility.Collapsed;
        /// <summary>
        /// Starts as false rather than null, so the first binding shows an unchecked box.
        /// </summary>
        private bool? _IsSelectAll = false;
        public WarehousingFeeViewModel()
        {
            QueryCommand = new DelegateCommand(Query);
            ClientCommand = new DelegateCommand(Client);
            CreateBillCommand = new DelegateCommand(CreateBill);
        }
        public Visibility IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                this.RaisePropertyChanged(() => IsLoading);
            }
        }

        /// <summary>
        /// A null value (the indeterminate checkbox state) leaves the rows unchanged. True or false
        /// is written into every row's IsSelected cell, and this is skipped while no list is
        /// loaded.
        /// </summary>
        public bool? IsSelectAll
        {
            get { return _IsSelectAll; }
            set
            {
                _IsSelectAll = value;
                if (_IsSelectAll != null && DataList != null)
                {
                    foreach (DataRow i in DataList.Rows)
                    {
                        i["IsSelected"] = value;
                    }
                }
                this.RaisePropertyChanged(() => IsSelectAll);
            }
        }

        private DataTable _dataList;

        public DataTable DataList
        {
            get { return _dataList; }
            set
            {
                _dataList = value;
                this.RaisePropertyChanged(() => DataList);
            }
        }
        private int? _clientId;
        public int? ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                this.RaisePropertyChanged(() => ClientId);
            }
        }

        private string _clientName;

        public string ClientName
        {
            get { return _clientName; }
            set
            {
                // Clearing the text to empty also clears ClientId, so the client filter disappears
                // with the name. Setting the name to null keeps ClientId.
                if (value == "")
                {
                    ClientId = null;
                }
                _clientName = value;
                this.RaisePropertyChanged(() => ClientName);
            }
        }

        private DateTime? _beginDate;

        public DateTime? BeginDate
        {
            get { return _beginDate; }
            set
            {
                _beginDate = value;
                this.RaisePropertyChanged(() => BeginDate);
            }
        }
        private DateTime? _endDate;

        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                this.RaisePropertyChanged(() => EndDate);
            }
        }
        private int? _paymentStatus;

        public int? PaymentStatus
        {
            get { return _paymentStatus; }
            set
            {
                _paymentStatus = value;
                this.RaisePropertyChanged(() => PaymentStatus);
            }
        }
        private string _depotCode;

        public string DepotCode
        {
            get { return _depotCode; }
            set
            {
                _depotCode = value;
                this.RaisePropertyChanged(() => DepotCode);
            }
        }
        #region 查询
        public void Query()
        {
            // Each fragment begins with AND so that it can follow the "1=1" in the base query. The
            // ORDER BY is added after all filters.
            string where = "";
            if (ClientId != null)
            {
                where += $"AND   ( b.client_id = '{ClientId}') ";
            }
            // trunc removes the time from warehousing_date, and the begin date is sent with its
            // own time part for the >= comparison.
            if (BeginDate != null)
            {
                where += $"AND trunc(t.warehousing_date) >= to_date('{BeginDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}','YYYY-MM-DD HH24:MI:SS') ";
            }
            if (EndDate != null)
            {
                // The end date is moved to midnight of the following day and compared with <. This
                // includes the whole chosen end day, whatever time of day was picked.
                var time = DateTime.Parse(EndDate.ToString());
                time = time.Date.AddDays(1);
                string times = time.ToString("yyyy-MM-dd HH:mm:ss");
                where += $"AND trunc(t.warehousing_date) < to_date('{times}','YYYY-MM-DD HH24:MI:SS') ";
            }
            if (PaymentStatus != null)
            {
                where += $"and t.status =  '{PaymentStatus}'";
            }
            // Single quotes in the depot code are doubled so that they stay inside the SQL string
            // literal.
            if (DepotCode != null)
            {
                where += $"and i.depot_code =  '{DepotCode.Replace("'", "''")}'";
            }
            where += "  order by t.id desc";
            // The left joins keep fee rows that have no matching goods, inventory or client.
            // BILL_WAREHOUSING_FEE_ID is null limits the list to fees not yet billed, which is why
            // a created bill removes its fees on the next query.
            string sql = $@"
                                 SELECT T.ID, 
         T.SKU,
         T.QUANTITY,
         T.VOLUME, 
         to_char(T.WAREHOUSING_DATE, ' yyyy-MM-dd HH24:mm:ss')WAREHOUSING_DATE,
         T.FEE,
         T.CREATE_USER,
         T.CREATE_DATE,
         T.MODIFY_USER,
         T.MODIFY_DATE,
         T.STATUS,
         T.MEMO,
         i.depot_code,
         --d.name depot_name,
i.depot_code depot_name,
         c.name client_name,
         b.client_id
         FROM T_WAREHOUSING_FEE T 
          left join t_goods b
          on t.sku = b.sku
          left join T_INVENTORY i
          on b.id = i.goods_id
          --LEFT JOIN t_Depot d
          --on i.depot_code = d.code
          left join t_client c
          on b.client_id = c.id
       where   1=1 and T.BILL_WAREHOUSING_FEE_ID is null {where} 
                ";
            // The whole table is replaced on each query. IsSelectAll and the action methods parse
            // an IsSelected column on every row, so the rows are loaded with the
            // IsSelectedDefaultFalse option.
            DataList = DataRequest.Query(sql, DataColumnUtils.IsSelectedDefaultFalse);
            // An empty or null result only shows a toast; DataList is still replaced, so the grid
            // empties.
            if (DataList == null || DataList.Rows.Count == 0)
            {
                Toast.Show(Language.Get("Lang.QueryEmpty"));
            }
            Console.WriteLine(DataList);
        }
        public void Client()
        {
            var win = new ClientSelectWindow();
            if (win.ShowDialog() == true)
            {
                this.ClientId = win.ClientId;
                this.ClientName = win.ClientName;
            }
        }
        #endregion
        /// <summary>
        /// 生成账单
        /// </summary>
        public void CreateBill()
        {
            // The selection is read by parsing each row's IsSelected text as a bool, the same way
            // Delete and Detailed do.
            EnumerableRowCollection<DataRow> rows = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()));
            if (rows.Count() > 0)
            {
                if (MessageBox.Show(Language.Get("Lang.ConfirmCreateBillsSelected", "Lang.WarehousingFee"), Language.Get("Lang.Title.Hint"), System.Windows.MessageBoxButton.OKCancel, MessageBoxImage.Question) == System.Windows.MessageBoxResult.OK)
                {
                    // The ids are joined with a trailing comma, so rows with ID 7 and 9 give
                    // "7,9,". Each loop pass overwrites Id, so the request carries the CLIENT_ID
                    // of the last selected row.
                    string ids = "";
                    long? Id = null;
                    foreach (DataRow i in rows)
                    {
                        ids += i["ID"].ToString() + ",";
                        Id = long.Parse(i["CLIENT_ID"].ToString());
                    }
                    // This serializes as {"fees": "7,9,", "clientId": n}.
                    var b = new { fees = ids, clientId = Id };
                    try
                    {
                        string content = JsonConvert.SerializeObject(b);
                        // The timeout is 300000 ms, which is five minutes. On success, the
                        // confirmation appears first and then Query reloads the list.
                        Common.Result<int?> result = DataRequest.Post<int?>("/pay/warehouseBill", content, 300000);
                        if (result.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.CreateBillSuccess"));
                            Query();
                        }
                        else
                        {
                            MessageBox.Show(Language.Get("Lang.CreateBillFailed") + " " + EH.Parse(result.Message));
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
        /// <summary>
        /// The Closed handler is attached before ShowDialog, so the list reloads however the window
        /// closes, whether saved or cancelled.
        /// </summary>
        public void Add()
        {
            AddChargebackWindow win = new AddChargebackWindow();
            win.Closed += (sender, e) =>
            {
                Query();
            };
            win.ShowDialog();
        }
        /// <summary>
        /// Each selected row becomes a {"id": n} object in a JSON array posted in one request. A
        /// row ID that is not a valid long makes long.Parse throw before the try block.
        /// </summary>
        public void Delete()
        {
            EnumerableRowCollection<DataRow> rows = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString()));
            if (rows.Count() > 0)
            {
                if (MessageBox.Show(Language.Get("Lang.ConfirmDeleteSelected", "Lang.Order"), Language.Get("Lang.Title.Hint"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    List<object> list = new List<object>();
                    foreach (DataRow i in rows)
                    {
                        Dictionary<string, long> c = new Dictionary<string, long>();
                        c.Add("id", long.Parse(i["ID"].ToString()));
                        list.Add(c);
                    }
                    try
                    {
                        string content = JsonConvert.SerializeObject(list);
                        Common.Result<int?> result = DataRequest.Post<int?>("/fm/clientBill/delete", content, 300000);
                        if (result.Status == "success")
                        {
                            MessageBox.Show(Language.Get("Lang.DeleteSuccess"));
                            Query();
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
        /// <summary>
        /// Exactly one selected row is required: none or more than one shows an alert and returns.
        /// Any exception inside, such as an unparsable IsSelected value, shows the same check-data
        /// message.
        /// </summary>
        public void Detailed()
        {
            try
            {
                List<string> ids = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["ID"].ToString()).ToList();
                if (ids.Count == 0)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }
                if (ids.Count > 1)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseSelectedOne"));
                    return;
                }
                int Id = Converter.Convert<int>(ids[0] == null ? null : ids[0]);
                // The row's ID is set on the detail view model through the window's DataContext
                // before ShowDialog, so the detail window has it when it opens. Its Closed handler
                // reloads this list.
                var DetailedWin = new DetailedBillInquiryWindow();
                (DetailedWin.DataContext as DetailedBillInquiryViewModel).Id = Id;
                DetailedWin.Closed += (sender, e) =>
                {
                    Query();
                };
                DetailedWin.ShowDialog();
            }
            catch (Exception)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }
    }
}
