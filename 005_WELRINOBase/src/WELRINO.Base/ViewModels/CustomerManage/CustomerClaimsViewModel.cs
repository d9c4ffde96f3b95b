/*
 * Backs a WPF screen listing each client's compensation agreement from a joined SQL query, and
 * lets the user search, add, edit, batch-delete, batch-import from Excel, export to Excel and
 * download the stored agreement file. Query and Search run the SQL on a BackgroundWorker and
 * replace the bound DataTable when the worker completes. UpdateRow instead patches matching rows
 * in place. Add, Import and a successful Delete call Query again afterwards. The shared state is
 * DataTable (the grid rows), Row (the selected row) and a client list cache used only during
 * import. The constructor wires the commands and starts the first load, so DataTable stays unset
 * until that load finishes.
 */
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include;
using DataAccess = WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using System.ComponentModel;
using Common.Views;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    /// <summary>
    /// View model whose commands act on DataTable and Row; every change either reloads the whole
    /// table through Query or refreshes one client's rows through UpdateRow.
    /// </summary>
    class CustomerClaimsViewModel : NotificationObject
    {
        /// <summary>
        /// Assigned to Search in the constructor, so invoking it with a name starts an asynchronous
        /// reload filtered by that name.
        /// </summary>
        public Action<string> SearchAction { get; private set; }
        public DelegateCommand DownloadProtocol { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        public DelegateCommand DeleteCommand { get; private set; }
        /// <summary>
        /// Export works from DataTable rather than from the grid it is handed.
        /// </summary>
        public DelegateCommand<System.Windows.Controls.DataGrid> ExportCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand UpdateCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        /// <summary>
        /// Each property setter raises PropertyChanged with the property's own name so that
        /// bindings on the view refresh.
        /// </summary>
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
        /// <summary>
        /// Replaced whole by the completion handlers of Query and Search. Export, Delete and
        /// UpdateRow read it and rely on its CLIENT_ID column; Delete also relies on an IsSelected
        /// column.
        /// </summary>
        private DataTable _dataTable;
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }
        /// <summary>
        /// Set to true inside the worker and back to false in its completion handler, so it covers
        /// only the time the query is running.
        /// </summary>
        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; RaisePropertyChanged("IsLoading"); }
        }
        /// <summary>
        /// The grid's selected row; Download and Update read CLIENT_ID and NAME from it.
        /// </summary>
        private DataRowView _row;
        public DataRowView Row
        {
            get { return _row; }
            set { _row = value; RaisePropertyChanged("Row"); }
        }
        /// <summary>
        /// Client list cache, loaded on the first call to SelectIdByName and never reloaded within
        /// this class, so it keeps the clients as they were at that moment.
        /// </summary>
        IList<ClientModel> ClientData;
        /// <summary>
        /// Commands are created before Query runs. Query returns at once, so the view first binds
        /// to a null DataTable, which gets its value later.
        /// </summary>
        public CustomerClaimsViewModel()
        {
            SearchAction = Search;
            DownloadProtocol = new DelegateCommand(Download);
            DeleteCommand = new DelegateCommand(Delete);
            ExportCommand = new DelegateCommand<System.Windows.Controls.DataGrid>(Export);
            ImportCommand = new DelegateCommand(Import);
            DownloadTemplateCommand = new DelegateCommand(DownLoadTemplate);

            UpdateCommand = new DelegateCommand(Update);
            AddCommand = new DelegateCommand(Add);
            Query();

        }
        /// <summary>
        /// 下载协议
        /// </summary>
        public void Download()
        {
            

            try
            {

                // With no selected row the method returns without a message.
                if (Row != null)
                {
                    // The file server base URL comes from app settings. Each stored agreement key
                    // is appended to it after a "/".
                    string FileServerURL = ConfigurationManager.AppSettings["server.file.url"];
                    // A cache folder under the application directory is created if missing, but
                    // the download itself is written to the path the user picks.
                    string filepathName = AppDomain.CurrentDomain.BaseDirectory + @"cache\";


                    // Returns the agreement column for every agreement row of the selected client.
                    // The CLIENT_ID value is placed directly into the SQL text.
                    string sql = string.Format(@" SELECT t.agreement FROM  tt_compensation_agreement t where t.client_id={0}", Row["CLIENT_ID"]);
                    List<string> imgs = DataAccess.DataRequest.QueryList<string>(sql);
                    // Only the first entry is checked, and null means nothing was uploaded. An
                    // empty list makes imgs[0] throw, and the outer catch then shows the exception
                    // message.
                    if (imgs[0] == null)
                    {
                        System.Windows.MessageBox.Show(Language.Get("Lang.CustomerNoUpload"));
                        return;
                    }
                    // The default file name is the client name plus a localized suffix;
                    // AddExtension adds ".pdf" when the user omits it.
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.DefaultExt = "pdf";
                    saveFileDialog.Filter = "pdf files|*.pdf";
                    saveFileDialog.FileName = Row["NAME"].ToString() + Language.Get("Lang.Agreement");
                    saveFileDialog.AddExtension = true;
                    saveFileDialog.RestoreDirectory = true;
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        // The download runs on a worker thread so the window stays responsive
                        // while WebClient fetches the file.
                        var worker = new BackgroundWorker();
                        worker.DoWork += (ee, se) =>
                        {
                            // Every key is downloaded to the same chosen path, so with two entries
                            // the second overwrites the first, and the open-now prompt appears
                            // once per entry.
                            foreach (var item in imgs)
                            {
                                if (!System.IO.Directory.Exists(filepathName))
                                {
                                    System.IO.Directory.CreateDirectory(filepathName);
                                }
                                WebClient wc = new WebClient();
                                wc.DownloadFile(FileServerURL + "/" + item, saveFileDialog.FileName);

                                if (MessageBox.Show(Language.Get("Lang.DownloadCompletedOpenNow"), Language.Get("Lang.Title.Alert"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    System.Diagnostics.Process.Start(saveFileDialog.FileName);
                                }
                            }
                        };
                        // Exceptions thrown inside DoWork do not reach the outer try; they arrive
                        // here as sw.Error and are shown in a message box.
                        worker.RunWorkerCompleted += (ew, sw) =>
                        {
                            if (sw.Error != null) MessageBox.Show(sw.Error.Message, Language.Get("Lang.Title.Alert"));
                        };
                        worker.RunWorkerAsync();
                    }
                }

            }
            catch (Exception e)
            {
                // This covers only the synchronous part: the query, the empty-list case and the
                // save dialog.
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Writes an empty Excel template whose header texts are the localized names. Import
        /// matches columns by header text, so these headers have to agree with the mapping keys
        /// there for a filled-in template to import.
        /// </summary>
        public void DownLoadTemplate()
        {
            var columns = new List<ExcelGridTextColumn>()
            {
                new ExcelGridTextColumn(Language.Get("Lang.ClientName"),"NAME"),
                   new  ExcelGridTextColumn(Language.Get("Lang.TotalCompensation"),"TOTALAMOUNT"),
                   new ExcelGridTextColumn(Language.Get("Lang.Damages"),"PCAMOUNT"),
                   new ExcelGridTextColumn(Language.Get("Lang.Compensation"),"BCAMOUNT"),
                   new ExcelGridTextColumn(Language.Get("Lang.StartDateDebitNote"),"DEDUCTIONAMOUNT"),
                   new ExcelGridTextColumn(Language.Get("Lang.EndDateDebitNote"),"DEDUCTIONBEGINDATE"),
                   new ExcelGridTextColumn(Language.Get("Lang.DeductibleAmount"),"DEDUCTIONAMOUNT"),
                   new ExcelGridTextColumn(Language.Get("Lang.Memo"),"MEMO"),
                   new ExcelGridTextColumn(Language.Get("Lang.State"),"STATE"),
                   new ExcelGridTextColumn(Language.Get("Lang.AmountArrears"),"ARREARS_AMOUNT"),
                   new ExcelGridTextColumn(Language.Get("Lang.IsCanShip"),"IS_CAN_SHIP"),

            };
            // Hands the column list and the localized file name to the shared template helper.
            Common.Utils.ExportUtils.DownloadTemplate(columns, Language.Get("Lang.SettlementClaimsTemplate"));
        }

        public void Export(System.Windows.Controls.DataGrid dg)
        {
            // Refuses to export when no load has finished or the last load produced no table.
            if (DataTable == null || DataTable.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // The keys must match DataTable column names; "STUTE" corresponds to the stute alias
            // that the query uses for the status text.
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "NAME"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TotalCompensation"), "TOTAL_AMOUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Damages"), "PC_AMOUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Compensation"), "BC_AMOUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.AmountArrears"), "ARREARS_AMOUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.IsCanShip"), "IS_CAN_SHIP"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.StartDateDebitNote"), "DEDUCTION_BEGIN_DATE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.EndDateDebitNote"), "DEDUCTION_END_DATE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.DeductibleAmount"), "DEDUCTION_AMOUNT"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.State"), "STUTE"));
            // The export window is modeless and receives the live DataTable, together with the
            // column list and a localized sheet name.
            ExportWindow exportWindow = new ExportWindow();
            (exportWindow.DataContext as ExportViewModel).DataSouce = DataTable;
            (exportWindow.DataContext as ExportViewModel).Columns = columns;
            (exportWindow.DataContext as ExportViewModel).Name = Language.Get("Lang.SettlementClaims");
            exportWindow.Show();
        }
        /// <summary>
        /// 导入
        /// </summary>
        public void Import()
        {
            // Only .xls and .xlsx files are offered.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Excel文件|*.xls;*.xlsx";
            var result = openFileDialog.ShowDialog();
            // Import proceeds only when a file was chosen and the user confirms with OK.
            if (result == true && MessageBox.Show(Language.Get("Lang.Alert.AreYouSure", "Lang.ImportData"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // Maps localized header text to internal column names for ExcelToTable.
                // Dictionary.Add throws ArgumentException if two of these headers localize to the
                // same text.
                Dictionary<string, string> mapping = new Dictionary<string, string>();
                mapping.Add(Language.Get("Lang.ClientName"), "NAME");
                mapping.Add(Language.Get("Lang.TotalCompensation"), "TOTAL_AMOUNT");
                mapping.Add(Language.Get("Lang.Damages"), "PC_AMOUNT");
                mapping.Add(Language.Get("Lang.Compensation"), "BC_AMOUNT");
                mapping.Add(Language.Get("Lang.AmountArrears"), "ARREARS_AMOUNT");
                mapping.Add(Language.Get("Lang.IsCanShip"), "IS_CAN_SHIP");
                mapping.Add(Language.Get("Lang.StartDateDebitNote"), "DEDUCTION_BEGIN_DATE");
                mapping.Add(Language.Get("Lang.EndDateDebitNote"), "DEDUCTION_END_DATE");
                mapping.Add(Language.Get("Lang.DeductibleAmount"), "DEDUCTION_AMOUNT");
                mapping.Add(Language.Get("Lang.Memo"), "MEMO");


                DataTable dataTable = new DataTable();
                dataTable = ExcelHelper.ExcelToTable(openFileDialog.FileName, mapping);
                var message = "";

                // Holds only rows that pass every check. Rejected rows add a line to message and
                // are not sent.
                List<object> postData = new List<object>();
                // Reset for each row so that one row's value cannot carry over to the next.
                int? isCanShip = null;

                foreach (DataRow item in dataTable.Rows)
                {
                    isCanShip = null;
                    // Looks the client name up in the cached list by exact match. An unknown name
                    // is reported and the row is skipped before any conversion.
                    if (SelectIdByName(item["NAME"].ToString()) == null)
                    {
                        message += Language.Get("Lang.Alert.Required", "Lang.ClientName");
                        message += "\r\n";
                        continue;
                    }
                    // Accepts the two texts the query itself produces for is_can_ship, plus two
                    // other yes/no words, mapping each to 1 or 0. Any other value, blank included,
                    // leaves null, and the row is rejected below. An exported sheet therefore
                    // re-imports this column unchanged.
                    switch (item["IS_CAN_SHIP"] as string)
                    {
                        case "可以":
                            isCanShip = 1;
                            break;
                        case "不可以":
                            isCanShip = 0;
                            break;
                        case "是":
                            isCanShip = 1;
                            break;
                        case "否":
                            isCanShip = 0;
                            break;
                        default:
                            break;
                    }

                    // The payload is built before the required-field checks, so blank amounts and
                    // dates have already gone through Converter. The cl flag is always 1, and
                    // SelectIdByName runs a second time for the same name.
                    var par = new { clientid = SelectIdByName(item["NAME"].ToString()), totalAmount = Converter.Convert<decimal>(item["TOTAL_AMOUNT"].ToString()), pcAmount = Converter.Convert<decimal>(item["PC_AMOUNT"].ToString()), bcAmount = Converter.Convert<decimal>(item["BC_AMOUNT"].ToString()), deductionAmount = Converter.Convert<decimal>(item["DEDUCTION_AMOUNT"].ToString()), deductionBeginDate = Converter.Convert<DateTime>(item["DEDUCTION_BEGIN_DATE"]), deductionEndDate = Converter.Convert<DateTime>(item["DEDUCTION_END_DATE"]), memo = item["MEMO"].ToString(), cl = 1, arrearsAmount = Converter.Convert<decimal?>(item["ARREARS_AMOUNT"].ToString()), isCanShip = isCanShip };
                    // The checks run in order and only the first missing field of a row is
                    // reported. A row lacking both the total amount and the deduction amount
                    // yields only the total-amount message. Memo, end date and arrears amount are
                    // not required.
                    if (string.IsNullOrWhiteSpace(item["TOTAL_AMOUNT"].ToString()))
                    {
                        message += Language.Get("Lang.Alert.Required", "Lang.TotalMoney");
                        message += "\r\n";
                    }
                    else if (string.IsNullOrWhiteSpace(item["PC_AMOUNT"].ToString()))
                    {
                        message += Language.Get("Lang.Alert.Required", "Lang.Damages");
                        message += "\r\n";
                    }
                    else if (string.IsNullOrWhiteSpace(item["BC_AMOUNT"].ToString()))
                    {
                        message += Language.Get("Lang.Alert.Required", "Lang.Compensation");
                        message += "\r\n";
                    }
                    else if (string.IsNullOrWhiteSpace(item["DEDUCTION_AMOUNT"].ToString()))
                    {
                        message += Language.Get("Lang.Alert.Required", "Lang.DeductibleAmount"); ;
                    }
                    else if (string.IsNullOrWhiteSpace(item["DEDUCTION_BEGIN_DATE"].ToString()))
                    {
                        message += Language.Get("Lang.Alert.Required", "Lang.DateDebitNote");
                    }
                    else if (par.isCanShip == null)
                    {
                        message += Language.Get("Lang.Alert.Required", "Lang.IsCanShip");
                    }
                    else
                    {
                        postData.Add(par);
                    }
                }
                

                // The whole batch goes in one JSON array with a timeout of 5*60*1000 = 300000 ms.
                // The post is sent even when no row passed.
                string parm = JsonConvert.SerializeObject(postData);
                var result1 = DataAccess.DataRequest.Post<int?>("/compensationAgreement/addBatch", parm, 5 * 60 * 1000);
                // A server failure is added to the same message as the row errors.
                if (result1.Status != "success")
                {
                    message += Language.Get("Lang.SaveFailed") + result1.Message;
                }
                // Any validation or server text opens the text window instead of the success
                // toast, so a partly accepted import still shows the window.
                if (!string.IsNullOrEmpty(message))
                {
                    new TextWindow() { Text = message }.ShowDialog();
                }
                else
                {
                    Toast.Show(Language.Get("Lang.ImportSuccess"));
                }
                // Reloads in every case, so rows the server did accept become visible.
                Query();
            }
        }
        //修改
        public void Update()
        {
            if (Row != null)
            {
                WELRINO.Base.Views.CustomerManage.CustomerClaimsAddWindow w = new WELRINO.Base.Views.CustomerManage.CustomerClaimsAddWindow();
                if (Row != null)
                {
                    (w.DataContext as CustomerClaimsAddViewModel).Id = Converter.Convert<int>(Row["CLIENT_ID"].ToString());
                    (w.DataContext as CustomerClaimsAddViewModel).ClientName = Row["NAME"].ToString();
                }

                var result = w.ShowDialog();
                if (result == true)
                {
                    // CLIENT_ID is read from Row again after the dialog closes, to pick the rows
                    // to refresh.
                    UpdateRow(Converter.Convert<int>(Row["CLIENT_ID"].ToString()));
                }
            }
            else
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
            }
        }

        /// <summary>
        /// 根据主键更新datatable某一条的值
        /// </summary>
        public void UpdateRow(int? id)
        {

            if (id == null)
            {
                return;
            }
            // The id is an int, so the formatted SQL holds only digits, for example "where
            // t.client_id=42".
            string sql = string.Format(@"SELECT t.client_id,
                                           t.total_amount,
                                           t.pc_amount,
                                           t.bc_amount,
                                           t.deduction_amount,
                                           t.deduction_begin_date,
                                           t.deduction_end_date,
                                           t.agreement,
                                           t.memo,
                                           t.arrears_amount,
                                           c.name,
                                           (case t.status
                                             when 1 then
                                              '新建'
                                             when 2 then
                                              '同意'
                                             when 3 then
                                              '已处理'
                                           end) stute,
                                           (case t.is_can_ship when 0 then '不可以' when 1 then '可以' end) is_can_ship
                                      FROM tt_compensation_agreement t
                                     inner join t_client c
                                        on t.client_id = c.id where t.client_id={0}", id);
            var temp = DataTable.Clone();
            // Passes IsSelectedDefaultTrue where Query passes IsSelectedDefaultFalse, so the
            // refreshed row takes whatever selection default that option gives. ItemArray
            // assignment needs the same column order as DataTable, which the identical select list
            // provides.
            temp = DataAccess.DataRequest.Query(sql, Common.Utils.DataColumnUtils.IsSelectedDefaultTrue);
            // If the client has no row left, Rows[0] throws, and nothing in this method catches
            // it.
            var dRow = temp?.Rows[0];
            // DataTable.Select uses a filter expression, for example "[CLIENT_ID] = 42". Rows are
            // updated in place, so the grid refreshes them without a reload.
            DataTable.Select(string.Format("[CLIENT_ID] = {0}", id)).ToList().ForEach(r =>
            {
                r.ItemArray = dRow.ItemArray;
            });

        }
        /// <summary>
        /// Opens the add window with no preset client and reloads the whole table when it returns
        /// true.
        /// </summary>
        public void Add()
        {
            WELRINO.Base.Views.CustomerManage.CustomerClaimsAddWindow w = new WELRINO.Base.Views.CustomerManage.CustomerClaimsAddWindow();
            var result = w.ShowDialog();
            if (result == true)
            {
                Query();
            }
        }



        //删除数据
        public void Delete()
        {
            try
            {
                // Collects CLIENT_ID from each row whose IsSelected text parses as true.
                // bool.Parse throws on any other text, and a null DataTable throws too; both land
                // in the outer catch.
                List<string> ids = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).Select(i => i["CLIENT_ID"].ToString()).ToList();
                if (ids.Count > 0)
                {   
                    if (MessageBox.Show(Language.Get("Lang.Alert.ConfirmDeleteSelected","Lang.Data"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        var para = new List<object>();
                        foreach (string item in ids)
                        {
                            // Each id becomes its own {"id": n} object; ids "7" and "9" serialize
                            // as [{"id":7},{"id":9}].
                            Dictionary<string, long> p = new Dictionary<string, long>();
                            p.Add("id", long.Parse(item.ToString()));
                            para.Add(p);
                        }
                        try { 
                        
                            string parm = JsonConvert.SerializeObject(para);

                            // Posted with a 300000 ms timeout. Only a "success" status shows the
                            // toast and reloads; any other status shows the server message.
                            var result1 = DataAccess.DataRequest.Post<int?>("/compensationAgreement/delete", parm, 5 * 60 * 1000);
                            if (result1.Status == "success")
                            {
                                Toast.Show(Language.Get("Lang.DeleteSuccess"));
                                Query();
                            }
                            else
                            {
                                MessageBox.Show(Language.Get("Lang.DeleteFailed") + " " + result1.Message);
                            }
                        }
                        catch (Exception e)
                        {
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
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

        }

        /// <summary>
        /// Loads every agreement joined to its client name. The status and can-ship codes are
        /// turned into display text in SQL, and status is aliased stute.
        /// </summary>
        public void Query()
        {
            try
            {
                string sql = @"SELECT t.client_id,
                               t.total_amount,
                               t.pc_amount,
                               t.bc_amount,
                               t.deduction_amount,
                               t.deduction_begin_date,
                               t.deduction_end_date,
                               t.agreement,
                               t.memo,
                               t.arrears_amount,
                               c.name,
                               (case t.status
                                 when 1 then
                                  '新建'
                                 when 2 then
                                  '同意'
                                 when 3 then
                                  '已处理'
                               end) stute,
                               (case t.is_can_ship when 0 then '不可以' when 1 then '可以' end) is_can_ship
                          FROM tt_compensation_agreement t
                         inner join t_client c
                            on t.client_id = c.id
                            ";
                if (!string.IsNullOrEmpty(sql))
                {
                    // Empties the bound rows at once so the grid shows nothing while the worker
                    // runs.
                    DataTable?.Clear();
                    var worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            // A failed query is caught inside DoWork, so e.Result stays null and
                            // the completion handler sets DataTable to null. Export then asks for
                            // data, and Delete goes to its catch.
                            var result = DataAccess.DataRequest.Query(sql, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse);
                            e.Result = result;
                        }
                        catch (Exception ee)
                        {
                            MessageBox.Show(ee.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {

                        // Runs after the worker finishes. The table is replaced rather than
                        // merged, so earlier row selections are dropped.
                        DataTable = e.Result as DataTable;
                        IsLoading = false;
                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Same select as Query with a LIKE filter on the client name; an empty or null name gives
        /// '%%', which matches every non-null name.
        /// </summary>
        public void Search(string name)
        {
            try
            {
                string sql = string.Format(@"SELECT t.client_id,
                                               t.total_amount,
                                               t.pc_amount,
                                               t.bc_amount,
                                               t.deduction_amount,
                                               t.deduction_begin_date,
                                               t.deduction_end_date,
                                               t.agreement,
                                               t.memo,
                                               t.arrears_amount,
                                               c.name,
                                               (case t.status
                                                 when 1 then
                                                  '新建'
                                                 when 2 then
                                                  '同意'
                                                 when 3 then
                                                  '已处理'
                                               end) stute,
                                               (case t.is_can_ship when 0 then '不可以' when 1 then '可以' end) is_can_ship
                                          FROM tt_compensation_agreement t
                                         inner join t_client c
                                on t.client_id = c.id where c.name like '%{0}%'
                            ", (name ?? "").Replace("'", "''"));
                if (!string.IsNullOrEmpty(sql))
                {
                    DataTable?.Clear();
                    var worker = new BackgroundWorker();
                    worker.DoWork += (sender, e) =>
                    {
                        try
                        {
                            IsLoading = true;
                            var result = DataAccess.DataRequest.Query(sql, Common.Utils.DataColumnUtils.IsSelectedDefaultFalse);
                            e.Result = result;
                        }
                        catch (Exception ee)
                        {
                            MessageBox.Show(ee.Message);
                        }
                    };
                    worker.RunWorkerCompleted += (sender, e) =>
                    {

                        DataTable = e.Result as DataTable;
                        IsLoading = false;
                    };
                    worker.RunWorkerAsync();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Fetches the client list on first use, finds clients whose Name equals the given text
        /// exactly and case-sensitively, and returns the first match's Id as int?, or null when
        /// none match.
        /// </summary>
        public int? SelectIdByName(string name)
        {
            if (ClientData == null)
            {
                // Only this first call loads the list; later calls reuse it for the rest of the
                // view model's life.
                ClientData = new WELRINO.Base.Data.Client().ProvideValue();
            }
            var temp = ClientData?.Where(i => i.Name == (name ?? ""))?.ToArray();
            if (temp.Length < 0)
            {
                return null;
            }
            var client = ClientData.Where(i => i.Name == name).ToArray();

            // When duplicate names exist, the first one in the cached order wins.
            if (client.Count() > 0)
            {
                return Converter.Convert<int?>(client[0].Id);
            }
            return null;
        }

    }



}
