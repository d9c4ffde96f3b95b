/*
 * Backs a window where the user assembles waybill indemnity rows, then submits the ticked ones to
 * the "/fm/compensation" endpoint and records each outcome on its row. Rows can come from an Excel
 * import, be added blank, or be deleted. All of these operate on the one DataTable built in the
 * constructor, and its column names are also the keys used by Import's header map, Run's payload
 * and Export's column list. RunStatus moves from 1 (imported) to 3 on success or 2 on failure. Run
 * queues one thread-pool item per row from a separate thread, and that thread waits on a countdown
 * until every item has signalled.
 */
using Common;
using Common.Export;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.ViewModels
{
    class IndemnityOfWelrinoWindowViewModel : NotificationObject
    {
        public DelegateCommand RunCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }

        public IndemnityOfWelrinoWindowViewModel()
        {
            // This column set is the shared contract: Import, Run and Export address columns by
            // these exact names. IsSelected is typed bool, so the string "False" written by
            // AddLine is converted on assignment.
            DataTable = new DataTable();
            DataTable.Columns.Add("IsSelected", typeof(bool));
            DataTable.Columns.Add("WaybillNumber", typeof(string));
            DataTable.Columns.Add("IndemnityAmount", typeof(decimal));
            DataTable.Columns.Add("IndemnityType", typeof(string));
            DataTable.Columns.Add("Memo", typeof(string));
            DataTable.Columns.Add("RunStatus", typeof(int));
            DataTable.Columns.Add("RunResult", typeof(string));
            RunCommand = new DelegateCommand(Run);
            ExportCommand = new DelegateCommand(Export);
            ImportCommand = new DelegateCommand(Import);
            AddLineCommand = new DelegateCommand(AddLine);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
        }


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


        private DataTable _dataTable;

        /// <summary>
        /// The setter raises PropertyChanged because AddLine replaces the table instance; a bound
        /// grid only picks up the new instance through this notification.
        /// </summary>
        public DataTable DataTable
        {
            get { return _dataTable; }
            set
            {
                _dataTable = value;
                RaisePropertyChanged("DataTable");
            }
        }

        private DataRowView _row;

        public DataRowView Row
        {
            get { return _row; }
            set
            {
                _row = value;
                RaisePropertyChanged("Row");
            }
        }
        /// <summary>
        /// 批量生成运输明细  多线程
        /// </summary>
        public void Run()
        {
            if (DataTable == null)
                return;
            // Nothing is sent unless the user confirms with OK; Cancel leaves the table untouched.
            if (MessageBox.Show($"{Language.Get("Lang.Alert.AreYouSure", "Lang.Indemnity")}", Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // Import sets IsSelected to false and AddLine sets it to "False", so rows created
                // by those methods have a value that bool.Parse can read.
                List<DataRow> RunList = DataTable.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
                if (RunList.Count == 0 || RunList == null)
                {
                    MessageBox.Show($"{Language.Get("Lang.PleaseCheckTheSata")}");
                    return;
                }
                try
                {

                    // A dedicated thread is used so the UI thread never blocks on countdown.Wait
                    // while the posts run.
                    Thread thread = new Thread(() =>
                    {
                        // SetMaxThreads(3, 3) caps the process-wide pool at three worker threads,
                        // so at most three compensation posts run at the same time.
                        ThreadPool.SetMinThreads(1, 1);
                        ThreadPool.SetMaxThreads(3, 3);
                        // The countdown starts at the number of selected rows. Each work item
                        // signals exactly once in its finally block, so Wait returns only after
                        // every row has finished, including rows whose post threw. For example, 5
                        // rows give a count of 5, and Wait returns after the fifth Signal.
                        CountdownEvent countdown = new CountdownEvent(RunList.Count);
                        foreach (var data in RunList)
                        {
                            var wayBillNumber = data["WaybillNumber"].Convert<string>();
                            ThreadPool.QueueUserWorkItem(item =>
                            {
                                try
                                {

                                    // Each row is serialized on its own. IndemnityAmount becomes a
                                    // nullable decimal, so a DBNull cell is sent as null rather
                                    // than 0.
                                    var args = JsonConvert.SerializeObject(new
                                    {
                                        WaybillNumber = data["WaybillNumber"].Convert<string>(),
                                        IndemnityAmount = data["IndemnityAmount"].Convert<decimal?>(),
                                        IndemnityType = data["IndemnityType"].Convert<string>(),
                                        Memo = data["Memo"].Convert<string>()
                                    });
                                    var result = DataRequest.Post<string>("/fm/compensation", args);
                                    // Pool threads complete concurrently, so writes to the shared
                                    // table are serialized on the table object.
                                    lock (DataTable)
                                    {
                                        if (result.Status == EnumStatus.success.ToString())
                                        {
                                            // 3 marks success and 2 marks failure; the server's
                                            // message is kept on failure so the user can see why.
                                            data["RunStatus"] = 3;
                                            data["RunResult"] = Language.Get("Lang.RunSuccess");
                                        }
                                        else
                                        {
                                            data["RunStatus"] = 2;
                                            data["RunResult"] = result.Message;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception during serialization or the post is recorded as
                                    // a failure on that row, so one bad row does not stop the
                                    // others.
                                    lock (DataTable)
                                    {
                                        data["RunStatus"] = 2;
                                        data["RunResult"] = ex.Message;
                                    }
                                }
                                finally
                                {
                                    countdown.Signal();
                                }
                            }, wayBillNumber);
                        }
                        countdown.Wait();
                    });
                    // Run returns as soon as the thread starts. The outer catch only sees errors
                    // from creating or starting the thread; per-row errors land in RunResult.
                    thread.Start();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }



        /// <summary>
        /// 导出
        /// </summary>
        public void Export()
        {
            // Export lists three columns (waybill, amount and memo), with localized headers, and
            // leaves out IndemnityType, RunStatus and RunResult. It passes the whole table,
            // selected or not.
            List<ExcelGridTextColumn> columnList = new List<ExcelGridTextColumn>();
            columnList.Add(new ExcelGridTextColumn($"{Language.Get("Lang.WaybillNumber")}", "WaybillNumber"));
            columnList.Add(new ExcelGridTextColumn($"{Language.Get("Lang.IndemnityAmount")}", "IndemnityAmount"));
            columnList.Add(new ExcelGridTextColumn($"{Language.Get("Lang.Memo")}", "Memo"));
            // The export window is shown non-modally and receives the live DataTable instance.
            ExportWindow win = new ExportWindow();
            win.DataContext.As<ExportViewModel>().DataSouce = DataTable;
            win.DataContext.As<ExportViewModel>().Columns = columnList;
            win.DataContext.As<ExportViewModel>().Name = $"{Language.Get("Lang.Indemnity")}";
            win.Show();
        }


        /// <summary>
        /// 导入
        /// </summary>
        public void Import()
        {
            OpenFileDialog file = new OpenFileDialog();
            file.Filter = "Excel文件|*.xls;*.xlsx";
            var result = file.ShowDialog();
            if (result == true)
            {
                // Keys are the localized header texts, so an imported sheet must use the same
                // headers that DownloadTemplate writes in the current language.
                Dictionary<string, string> map = new Dictionary<string, string>();
                map.Add($"{Language.Get("Lang.WaybillNumber")}", "WaybillNumber");
                map.Add($"{Language.Get("Lang.IndemnityAmount")}", "IndemnityAmount");
                map.Add($"{Language.Get("Lang.IndemnityType")}", "IndemnityType");
                map.Add($"{Language.Get("Lang.Memo")}", "Memo");
                var table = ExcelHelper.ExcelToTable(file.FileName, map, "");//表头
                //将数据写入table中
                try
                {
                    // The current rows are cleared before copying. If a row fails partway through,
                    // the rows already copied stay and the error is shown.
                    DataTable?.Clear();
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow dr = DataTable.NewRow();
                        // A DBNull cell passes the null check, and DBNull.ToString() yields an
                        // empty string.
                        dr["WaybillNumber"] = table.Rows[i]["WaybillNumber"] == null ? "" : table.Rows[i]["WaybillNumber"].ToString();
                        // A blank amount is stored as DBNull. Other text is assigned to the
                        // decimal column, which converts it; text that cannot be converted throws
                        // and is reported by the catch below.
                        dr["IndemnityAmount"] = string.IsNullOrWhiteSpace(Convert.ToString(table.Rows[i]["IndemnityAmount"])) ? (object)DBNull.Value : table.Rows[i]["IndemnityAmount"].ToString();
                        dr["IndemnityType"] = table.Rows[i]["IndemnityType"] == null ? "" : table.Rows[i]["IndemnityType"].ToString();
                        dr["Memo"] = table.Rows[i]["Memo"] == null ? "" : table.Rows[i]["Memo"].ToString();
                        // RunStatus 1 marks a row that has not been run. Rows start unticked, so
                        // the user must select them before Run.
                        dr["RunStatus"] = 1;
                        dr["IsSelected"] = false;
                        DataTable.Rows.Add(dr);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"{Language.Get("Lang.ExcelError")}" + ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// 新增行
        /// </summary>
        public void AddLine()
        {
            // IsSelected is set because Run and DeleteLine read it from every row; other columns
            // stay DBNull until edited.
            DataRow row = DataTable.NewRow();
            row["IsSelected"] = "False";
            DataTable.Rows.Add(row);
            // ToTable copies the rows into a new instance. Assigning it through the property
            // raises the change notification so the grid rebinds.
            DataTable = DataTable.DefaultView.ToTable();
        }

        /// <summary>
        /// 删除行
        /// </summary>
        public void DeleteLine()
        {
            // Rows are collected first and removed afterwards, because removing from Rows while
            // enumerating it throws InvalidOperationException.
            List<DataRow> removeList = new List<DataRow>();
            foreach (DataRow row in DataTable.Rows)
            {
                // A bool cell's ToString() gives "True" or "False", so this matches ticked rows.
                // Removal is local only; no server call is made.
                if (row["IsSelected"].ToString().Equals("True"))
                {
                    removeList.Add(row);
                }
            }
            foreach (DataRow row in removeList)
            {
                DataTable.Rows.Remove(row);
            }
        }

        /// <summary>
        /// 下载模板
        /// </summary>
        public void DownloadTemplate()
        {
            // These four headers match Import's map exactly, so a filled-in template can be
            // imported back directly.
            ExportUtils.DownloadTemplate(new List<ExcelGridTextColumn>
            {
                new ExcelGridTextColumn($"{Language.Get("Lang.WaybillNumber")}", "WaybillNumber"),
                new ExcelGridTextColumn($"{Language.Get("Lang.IndemnityAmount")}", "IndemnityAmount"),
                new ExcelGridTextColumn($"{Language.Get("Lang.IndemnityType")}", "IndemnityType"),
                new ExcelGridTextColumn($"{Language.Get("Lang.Memo")}", "Memo"),
            }, $"{Language.Get("Lang.IndemnityTemplate")}");
        }


    }
}
