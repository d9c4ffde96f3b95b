/*
 * Edits a batch of compensation entries held in a DataTable with fixed columns for waybill,
 * amount, type, memo, a selection flag and run outcome. Rows come from an Excel import or are
 * added and deleted by hand. Run posts every row as JSON to "/fm/compensation" on pool threads and
 * writes each outcome back into RunStatus and RunResult: 1 after import, 3 on success, 2 on
 * failure. Export writes three of the columns to Excel, and the template download has the four
 * importable columns.
 */
namespace WELRINO.Base.ViewModels.FinanceManage
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Common.Export;
    using Common.Utils;
    using Data;
    using Include.DataAccess;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System.Windows;
    using System.Linq;
    using System.Threading;

    internal class IndemnityWindowViewModel : NotificationObject
    {
        private string _selectionFormat;

        private DataTable _dataTable;

        private DataRowView _row;

        #region Commands

        public DelegateCommand RunCommand { get; private set; }

        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }

        public DelegateCommand DownloadTemplateCommand { get; private set; }

        public DelegateCommand AddLineCommand { get; private set; }

        public DelegateCommand DeleteLineCommand { get; private set; }
        #endregion



        public string SelectionFormat
        {
            get { return this._selectionFormat; }

            set
            {
                this._selectionFormat = value;
                this.RaisePropertyChanged("SelectionFormat");
            }
        }

        public DataTable DataTable
        {
            get { return this._dataTable; }

            set
            {
                this._dataTable = value;
                this.RaisePropertyChanged("DataTable");
            }
        }

        public DataRowView Row
        {
            get { return this._row; }

            set
            {
                this._row = value;
                this.RaisePropertyChanged("Row");
            }
        }

        /// <summary>
        /// The column names here must match the keys used by Import, Run, Export and the template,
        /// and the grid bindings.
        /// </summary>
        public IndemnityWindowViewModel()
        {
            DataTable = new DataTable();
            DataTable.Columns.Add("IsSelected", typeof(bool));
            DataTable.Columns.Add("WaybillNumber", typeof(string));
            DataTable.Columns.Add("IndemnityAmount", typeof(decimal));
            DataTable.Columns.Add("IndemnityType", typeof(string));
            DataTable.Columns.Add("Memo", typeof(string));
            DataTable.Columns.Add("RunStatus", typeof(int));
            DataTable.Columns.Add("RunResult", typeof(string));

            this.RunCommand = new DelegateCommand(this.Run);
            this.ExportCommand = new DelegateCommand(Export);
            this.ImportCommand = new DelegateCommand(Import);
            this.AddLineCommand = new DelegateCommand(AddLine);
            this.DeleteLineCommand = new DelegateCommand(DeleteLine);
            this.DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);

        }

        /// <summary>
        /// Returns at once if the user cancels the confirmation.
        /// </summary>
        public void Run()
        {
            if (DataTable == null)
            {
                return;
            }

            if (MessageBox.Show(Language.Get("Lang.Alert.AreYouSure", "Lang.Indemnity"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                try
                {
                    // A separate thread runs the loop so that countdownEvent.Wait blocks that
                    // thread rather than the UI. The surrounding try only covers creating and
                    // starting the thread.
                    new Thread(() =>
                    {
                        //设置线程池中活动线程的最少、最大数目 
                        ThreadPool.SetMinThreads(1, 1);
                        // These limits apply to the whole process's thread pool, not just to this
                        // batch.
                        ThreadPool.SetMaxThreads(3, 3);

                        //根据行数创建线程计数器，任意线程完成，此计数器减一 
                        var countdownEvent = new CountdownEvent(DataTable.Rows.Count);

                        //每一行数据排入线程池处理 
                        foreach (DataRow item in DataTable.Rows)
                        {
                            string waybillnum = Converter.Convert<string>(item["WaybillNumber"]);
                            // Each row gets its own work item. The foreach variable is captured
                            // freshly on each pass, so every item writes back to its own row.
                            ThreadPool.QueueUserWorkItem((state) =>
                              {
                                  try
                                  {
                                      string requestJson = JsonConvert.SerializeObject(new
                                      {
                                          waybillNum = Converter.Convert<string>(item["WaybillNumber"]),
                                          amount = Converter.Convert<decimal?>(item["IndemnityAmount"]),
                                          type = Converter.Convert<string>(item["IndemnityType"]),
                                          memo = Converter.Convert<string>(item["Memo"])
                                      });
                                      var result = DataRequest.Post<string>("/fm/compensation", requestJson, 300000);
                                      // Writes into the shared DataTable are serialised with this
                                      // lock because several pool threads may finish at the same
                                      // time.
                                      lock (DataTable)
                                      {
                                          if (result.Status == "success")
                                          {
                                              item["RunStatus"] = 3;
                                              item["RunResult"] = Language.Get("Lang.RunSuccess"); ;
                                          }
                                          else
                                          {
                                              item["RunStatus"] = 2;
                                              item["RunResult"] = result.Message;
                                          }
                                      }

                                  }
                                  catch (Exception ex)
                                  {
                                      lock (DataTable)
                                      {
                                          item["RunStatus"] = 2;
                                          item["RunResult"] = ex.Message;
                                      }
                                  }
                                  finally
                                  {
                                      //完成一条数据后（无论正常抛出异常），计数器减一 
                                      countdownEvent.Signal();
                                  }
                              }, waybillnum);
                        }
                        //挂起当前线程，直到所有线程执行完毕
                        countdownEvent.Wait();
                    }).Start();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        /// <summary>
        /// The type column is not included in the export.
        /// </summary>
        public void Export()
        {
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WaybillNumber"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.IndemnityAmount"), "IndemnityAmount"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "Memo"));
            ExportUtils.ToExcel(DataTable, columns, Language.Get("Lang.Indemnity"));
        }

        /// <summary>
        /// The dictionary maps localized header text in the sheet to the internal column names, so
        /// a sheet's headers must match the current language.
        /// </summary>
        public void Import()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Excel文件|*.xls;*.xlsx";
            if (openFileDialog.ShowDialog() == true)
            {
                Dictionary<string, string> columnHeadersDic = new Dictionary<string, string>();
                columnHeadersDic.Add(Language.Get("Lang.WaybillNumber"), "WaybillNumber");
                columnHeadersDic.Add(Language.Get("Lang.IndemnityAmount"), "IndemnityAmount");
                columnHeadersDic.Add(Language.Get("Lang.IndemnityType"), "IndemnityType");
                columnHeadersDic.Add(Language.Get("Lang.Memo"), "Memo");
                DataTable table = ExcelHelper.ExcelToTable(openFileDialog.FileName, columnHeadersDic, "");

                try
                {
                    // Existing rows are discarded before the copy. If a row fails, the rows copied
                    // before it stay in the table.
                    DataTable?.Clear();
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow dr = DataTable.NewRow();

                        dr["WaybillNumber"] = table.Rows[i]["WaybillNumber"] == null ? "" : table.Rows[i]["WaybillNumber"].ToString();
                        // A blank amount becomes DBNull because the decimal column cannot take an
                        // empty string. Non-blank text is converted by the column, and text that
                        // is not a number throws into the catch below.
                        dr["IndemnityAmount"] = string.IsNullOrWhiteSpace(Convert.ToString(table.Rows[i]["IndemnityAmount"])) ? (object)DBNull.Value : table.Rows[i]["IndemnityAmount"].ToString();
                        dr["IndemnityType"] = table.Rows[i]["IndemnityType"] == null ? "" : table.Rows[i]["IndemnityType"].ToString();
                        dr["Memo"] = table.Rows[i]["Memo"] == null ? "" : table.Rows[i]["Memo"].ToString();
                        // Status 1 marks rows that are imported but not yet run.
                        dr["RunStatus"] = 1;
                        dr["IsSelected"] = false;
                        DataTable.Rows.Add(dr);
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + e.Message);
                }
            }
        }

        /// <summary>
        /// 新增一行
        /// </summary>
        public void AddLine()
        {
            DataRow dr = DataTable.NewRow();
            // The string "False" is converted to the column's bool type.
            dr["IsSelected"] = "False";
            DataTable.Rows.Add(dr);
            // ToTable builds a new table instance from the current view, so the assignment raises
            // DataTable's change notification and the grid rebinds.
            DataTable = DataTable.DefaultView.ToTable();
        }

        /// <summary>
        /// 删除选中行
        /// </summary>
        public void DeleteLine()
        {
            List<DataRow> deleteRows = new List<DataRow>();
            foreach (DataRow row in DataTable.Rows)
            {
                // The value is compared as text. A row whose IsSelected is DBNull gives an empty
                // string and is kept.
                if (row["IsSelected"].ToString().Equals("True"))
                {
                    deleteRows.Add(row);
                }
            }
            // Removal happens in a second loop because removing rows while enumerating
            // DataTable.Rows would break the enumeration.
            foreach (DataRow deleteRow in deleteRows)
            {
                DataTable.Rows.Remove(deleteRow);
            }
        }
        /// <summary>
        /// 下载导入模板
        /// </summary>
        public void DownloadTemplate()
        {
            // Unlike Export, the template includes the type column, so it matches the headers
            // Import expects.
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>() {
                new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WaybillNumber"),
                new ExcelGridTextColumn(Language.Get("Lang.IndemnityAmount"), "IndemnityAmount"),
                new ExcelGridTextColumn(Language.Get("Lang.IndemnityType"), "IndemnityType"),
                new ExcelGridTextColumn(Language.Get("Lang.Memo"), "Memo")
            };
            ExportUtils.DownloadTemplate(columns, Language.Get("Lang.IndemnityTemplate"));

        }
    }
}
