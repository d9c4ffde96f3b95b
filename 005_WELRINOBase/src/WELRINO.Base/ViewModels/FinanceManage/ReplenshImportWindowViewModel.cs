/*
 * Runs a WPF window for batch replenishment charges. Rows are imported from Excel or added by hand
 * into one DataTable, and the selected rows are then posted to the server, one thread-pool work
 * item per row. Init must run first, because it creates DataList and the column schema that every
 * other command reads and writes by name. Import fills client id, name and manager by looking up
 * each waybill's order. Save fills any client id that is still missing by looking up the client
 * name, then validates and posts each row, writing the outcome back into RunStatus and RunResult
 * under a lock on DataList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using NPOI.SS.Formula.Functions;
using Smith.WPF.HtmlEditor;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels.FinanceManage
{
    /// <summary>
    /// NotificationObject supplies RaisePropertyChanged, which the DataList and Row setters use so
    /// the bound view refreshes when either is replaced.
    /// </summary>
    class ReplenshImportWindowViewModel : NotificationObject
    {
        /// <summary>
        /// Backing table for the grid; it stays null until Init runs, and Save is the only command
        /// that checks for that.
        /// </summary>
        private DataTable _dataList;
        /// <summary>
        /// Exposed for binding only; no method in this class reads it.
        /// </summary>
        private DataRowView _row;

        /// <summary>
        /// 窗口初始化命令
        /// </summary>
        public DelegateCommand InitCommand { get; private set; }

        /// <summary>
        /// 保存命令
        /// </summary>
        public DelegateCommand SaveCommand { get; private set; }

        /// <summary>
        /// 导入命令
        /// </summary>
        public DelegateCommand ImportCommand { get; private set; }

        /// <summary>
        /// 导出命令
        /// </summary>
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }

        /// <summary>
        /// 模板下载命令
        /// </summary>
        public DelegateCommand DownloadTemplateCommand { get; private set; }

        /// <summary>
        /// 增加行命令
        /// </summary>
        public DelegateCommand AddLineCommand { get; private set; }

        /// <summary>
        /// 删除行命令
        /// </summary>
        public DelegateCommand DeleteLineCommand { get; private set; }

        /// <summary>
        /// 数据
        /// </summary>
        public DataTable DataList
        {
            get { return _dataList; }
            // Raising the change here lets AddLine hand the view a fresh table by reassignment.
            set { _dataList = value; this.RaisePropertyChanged("DataList"); }
        }

        /// <summary>
        /// 行
        /// </summary>
        public DataRowView Row
        {
            get { return _row; }

            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        /// <summary>
        /// Each command is bound to a private or public method of this class; nothing is loaded
        /// until the view fires InitCommand.
        /// </summary>
        public ReplenshImportWindowViewModel()
        {
            InitCommand = new DelegateCommand(Init);
            SaveCommand = new DelegateCommand(Save);
            ExportCommand = new DelegateCommand<DataGrid>(Export);
            ImportCommand = new DelegateCommand(Import);
            AddLineCommand = new DelegateCommand(AddLine);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {

            // RunStatus holds 1 for a successful post and 0 for any failure, and RunResult holds
            // the matching message. Amount is kept as text and converted to double? only when Save
            // builds the request.
            DataList = new DataTable();
            DataList.Columns.Add("IsSelected", typeof(bool));
            DataList.Columns.Add("RunStatus", typeof(int));
            DataList.Columns.Add("RunResult", typeof(string));
            DataList.Columns.Add("ClientName", typeof(string));
            DataList.Columns.Add("ClientId", typeof(int));
            DataList.Columns.Add("managerName", typeof(string));
            DataList.Columns.Add("WaybillNumber", typeof(string));
            DataList.Columns.Add("Amount", typeof(string));
            DataList.Columns.Add("Type", typeof(string));
            DataList.Columns.Add("Instructions", typeof(string));
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // Guards against Save firing before Init has created the table.
            if (DataList == null)
            {
                return;
            }

            if (MessageBox.Show(Language.Get("Lang.Alert.AreYouSure", "Lang.Save"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // Boolean.Parse needs a "True" or "False" text in every row, which is why both
                // Import and AddLine set IsSelected when they create a row.
                List<DataRow> rows = DataList.AsEnumerable().Where(i =>
                {
                    return Boolean.Parse(i["IsSelected"].ToString());
                }).ToList();

                if (rows.Count == 0 || rows == null)
                {
                    MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                    return;
                }

                try
                {
                    // The work runs on a separate thread so that the client lookups and the
                    // blocking Wait do not freeze the UI. Row results appear in the grid as they
                    // are written.
                    Thread thread = new Thread(() =>
                    {
                        // These limits apply to the whole process's thread pool, so at most three
                        // charge posts run at once here.
                        ThreadPool.SetMinThreads(1, 1);
                        ThreadPool.SetMaxThreads(3, 3);
                        // The count equals the number of selected rows. Each row signals exactly
                        // once: either in a lookup failure branch below or in the work item's
                        // finally. For example, with 5 rows where 1 client name is unknown, that
                        // row signals right away, the other 4 signal when their posts finish, and
                        // Wait returns.
                        CountdownEvent handler = new CountdownEvent(rows.Count);
                        foreach (DataRow row in rows)
                        {
                            // An empty ClientId (a DBNull prints as "") means Import found no
                            // order for the waybill, or the row was added by hand, so the client
                            // is looked up by name instead.
                            if (row["ClientId"].ToString() == "")
                            {
                                //获取客户id
                                Dictionary<string, object> client_result;
                                try
                                {
                                    // Single quotes are doubled so that a name containing an
                                    // apostrophe still forms a valid string literal.
                                    client_result = DataRequest.QueryDictionary(string.Format(@"select * from t_client where name = '{0}'", row["ClientName"].ToString().Replace("'", "''")));
                                }
                                catch (Exception ex)
                                {
                                    // DataTable writes are not thread-safe, so every write in this
                                    // method locks the same DataList instance as the worker
                                    // threads do.
                                    lock (DataList) { row["RunStatus"] = 0; row["RunResult"] = "Exception." + ex.Message; }
                                    handler.Signal();
                                    continue;
                                }
                                // A null result is treated as "no client with that name", and the
                                // row is skipped without being posted.
                                if (client_result == null)
                                {
                                    lock (DataList) { row["RunStatus"] = 0; row["RunResult"] = "Failed. Client name is not exsist"; }
                                    handler.Signal();
                                    continue;
                                }
                                // The id and manager found here are read later by the queued work
                                // item when it builds the request body.
                                lock (DataList) { row["ClientId"] = client_result["ID"]; row["managerName"] = client_result["MANAGER_NAME"]; }
                            }

                            //发送申请
                            ThreadPool.QueueUserWorkItem((p) =>
                            {
                                try
                                {
                                    // The anonymous object's property names become the JSON field
                                    // names sent to /charge/add. The fixed is_show value is sent
                                    // with every row.
                                    var data = new
                                    {
                                        client_id = row["ClientId"],
                                        waybill_num = Common.Utils.Converter.Convert<string>(row["WaybillNumber"]),
                                        amount = Common.Utils.Converter.Convert<double?>(row["Amount"]),
                                        type = Common.Utils.Converter.Convert<string>(row["Type"]),
                                        manager = Common.Utils.Converter.Convert<string>(row["managerName"]),
                                        instructions = Common.Utils.Converter.Convert<string>(row["Instructions"]),
                                        is_show = 1
                                    };
                                    // Type is checked before amount, so a row missing both reports
                                    // only the missing type. The early returns still reach the
                                    // finally block, so the countdown is signalled.
                                    if (data.type == null)
                                    {
                                        lock (DataList) { row["RunStatus"] = 0; row["RunResult"] = "Failed." + Language.Get("Lang.ReplenishmentType") + Language.Get("Lang.IsRequired"); }
                                        return;
                                    }
                                    else if (data.amount == null)
                                    {
                                        lock (DataList) { row["RunStatus"] = 0; row["RunResult"] = "Failed." + Language.Get("Lang.ReplenishmentAmount") + Language.Get("Lang.IsRequired"); }
                                        return;
                                    }
                                    string post_data = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                                    Common.Result<string> result = DataRequest.Post<string>("/charge/add", post_data, 300000);
                                    lock (DataList)
                                    {
                                        // Only the literal status "success" counts as success; any
                                        // other status copies the server's message into RunResult.
                                        if (result.Status == "success")
                                        {
                                            row["RunStatus"] = 1;
                                            row["RunResult"] = "Success.";
                                        }
                                        else
                                        {
                                            row["RunStatus"] = 0;
                                            row["RunResult"] = "Failed." + result.Message;
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    lock (DataList) { row["RunStatus"] = 0; row["RunResult"] = "Exception." + e.Message; }
                                }
                                finally
                                {
                                    // Signalling in finally keeps the countdown accurate even when
                                    // the conversion or the post throws.
                                    handler.Signal();
                                }
                            });
                        }
                        // This blocks only the background thread until every row has signalled.
                        handler.Wait();
                    
                    });
                    thread.Start();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="DataGrid"></param>
        private void Export(DataGrid DataGrid)
        {
            try
            {
                // Each entry pairs a localized header with a DataList column name, so only these
                // four columns are written to the workbook.
                List<ExcelGridTextColumn> column = new List<ExcelGridTextColumn>() { new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WaybillNumber"), new ExcelGridTextColumn(Language.Get("Lang.ReplenishmentAmount"), "Amount"), new ExcelGridTextColumn(Language.Get("Lang.ReplenishmentType"), "Type"), new ExcelGridTextColumn(Language.Get("Lang.Instructions"), "Instructions") };
                ExportUtils.ToExcel(DataList, column, Language.Get("Lang.ExportData"));
            }
            catch (Exception exception)
            {
                // Export failures are written only to the console and are not shown to the user.
                Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// 导入数据
        /// </summary>
        public void Import()
        {
            string err = null;
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Excel文件|*.xls;*.xlsx";
            if (fileDialog.ShowDialog() == true)
            {
                
                // The keys are localized header texts, so the file's header row must match the
                // current language's texts for the columns to map.
                Dictionary<string, string> cns = new Dictionary<string, string>();
                cns.Add(Language.Get("Lang.WaybillNumber"), "WaybillNumber");
                cns.Add(Language.Get("Lang.ReplenishmentAmount"), "Amount");
                cns.Add(Language.Get("Lang.ReplenishmentType"), "Type");
                cns.Add(Language.Get("Lang.Instructions"), "Instructions");
                DataTable data = ExcelHelper.ExcelToTable(fileDialog.FileName, cns, "");
                try
                {
                    // The old rows are cleared before reading, so a partial failure below leaves
                    // only the rows added so far.
                    DataList?.Clear();
                    
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        DataRow row = DataList.NewRow();
                        //获取客户信息
                        string sql = string.Format(@"SELECT id,name,MANAGER_NAME FROM t_client 
                           where id = (select client_id from t_sendout_order 
                           where waybill_num = '{0}')",data.Rows[i]["WaybillNumber"].ToString().Trim().Replace("'", "''"));
                        DataTable client_result = DataRequest.Query(sql);
                        // When nothing matches, the client columns stay empty, and Save later
                        // falls back to a lookup by name. When several rows match, the last one
                        // read is kept.
                        foreach (DataRow r in client_result.Rows)
                        {
                            row["ClientName"] = r["NAME"].ToString();
                            row["ClientId"] = Common.Utils.Converter.Convert<int?>(r["ID"]);
                            row["managerName"] = Common.Utils.Converter.Convert<string>(r["MANAGER_NAME"]);
                        }
                        row["WaybillNumber"] = data.Rows[i]["WaybillNumber"].ToString();
                        row["Amount"] = data.Rows[i]["Amount"].ToString();
                        row["Type"] = data.Rows[i]["Type"].ToString();
                        row["Instructions"] = data.Rows[i]["Instructions"].ToString();
                        // Imported rows start unselected, so the user must tick them before Save
                        // will post them.
                        row["IsSelected"] = false;
                        DataList.Rows.Add(row);
                       
                    }
                    if (err != null)
                    {
                        MessageBox.Show(err);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }
            }
        }

        /// <summary>
        /// 增加行
        /// </summary>
        public void AddLine()
        {
            DataRow newRow = DataList.NewRow();
            // The text "False" is converted into the bool column, which gives Save and DeleteLine
            // a parseable value for the row.
            newRow["IsSelected"] = "False";
            DataList.Rows.Add(newRow);
            // Copying the default view into a new table and reassigning it raises DataList's
            // change notification, so the grid rebinds and shows the added row.
            DataList = DataList.DefaultView.ToTable();
        }

        /// <summary>
        /// 删除行
        /// </summary>
        public void DeleteLine()
        {
            // Matching rows are collected first and removed afterwards, because removing rows
            // while iterating DataList.Rows would break the enumeration.
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in DataList.Rows)
            {
                // A bool true prints as "True", so this picks only ticked rows. An empty value
                // does not match, so that row is kept.
                if (row["IsSelected"].ToString().Equals("True"))
                {
                    rows.Add(row);
                }
            }
            foreach (DataRow row in rows)
            {
                DataList.Rows.Remove(row);
            }
        }

        /// <summary>
        /// 模板下载
        /// </summary>
        public void DownloadTemplate()
        {
            string name = string.Format("{0}", Language.Get("Lang.ReplenishBatchImportTemplate"));
            // The template is expected in an ExcelTemplate folder under the application's base
            // directory, with the localized template name as its file name.
            string path =System.AppDomain.CurrentDomain.BaseDirectory + string.Format("{0}{1}", "ExcelTemplate\\", Language.Get("Lang.ReplenishBatchImportTemplate"));
            ExportUtils.DownloadTemplate(name, path);
        }
    }
}
