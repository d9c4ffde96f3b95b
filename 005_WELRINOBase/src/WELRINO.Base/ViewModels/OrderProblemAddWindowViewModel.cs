/*
 * Lets a user enter problem records against waybills in an editable grid, then submit the selected
 * ones to a server and notify the affected clients. Init builds the DataTable schema that every
 * other command reads and writes, so it has to run before rows are added, imported or saved. Rows
 * come in through AddLine or an Excel Import, can get one attachment each, and are removed by
 * DeleteLine. Save checks each selected row, posts it, writes a status and message back into the
 * row, and counts successes per returned client id. It then sends one notification per client.
 */
using Common.Export;
using Common.Models;
using Common.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using WELRINO.Base.Utils;
using WELRINO.Base.Views;

namespace WELRINO.Base.ViewModels
{
    /// <summary>
    /// Uses Prism's NotificationObject and DelegateCommand. The view binds to DataList for the grid
    /// and to Row for the current row.
    /// </summary>
    class OrderProblemAddWindowViewModel : NotificationObject
    {
        public DelegateCommand InitCommand { get; private set; }
        public DelegateCommand SaveCommand { get; private set; }
        public DelegateCommand<DataGrid> ExportCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }
        public DelegateCommand DownloadTemplateCommand { get; private set; }
        public DelegateCommand AddLineCommand { get; private set; }
        public DelegateCommand UploadAttachmentsCommand { get; private set; }
        public DelegateCommand DeleteLineCommand { get; private set; }
        private DataTable _dataList;
        /// <summary>
        /// The whole table is often replaced instead of edited in place, as in AddLine and
        /// UploadAttachments. The setter raises the change event so the bound grid picks up the new
        /// instance.
        /// </summary>
        public DataTable DataList
        {
            get
            {
                return _dataList;
            }
            set
            {
                _dataList = value;
                this.RaisePropertyChanged("DataList");
            }
        }
        private DataRowView _row;
        /// <summary>
        /// The current grid row, set from outside this class. UploadAttachments uses it to decide
        /// which record gets the file.
        /// </summary>
        public DataRowView Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                this.RaisePropertyChanged("Row");
            }
        }
        public OrderProblemAddWindowViewModel()
        {
            InitCommand = new DelegateCommand(Init);
            SaveCommand = new DelegateCommand(Save);
            ExportCommand = new DelegateCommand<DataGrid>(Export);
            ImportCommand = new DelegateCommand(Import);
            AddLineCommand = new DelegateCommand(AddLine);
            UploadAttachmentsCommand = new DelegateCommand(UploadAttachments);
            DeleteLineCommand = new DelegateCommand(DeleteLine);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
        }
        private void Init()
        {
            // RunStatus and RunResult hold Save's outcome per row: 0 means the row was rejected or
            // failed, 1 means it was saved. ATTACHMENT holds the list of objects sent as-is in the
            // JSON request body.
            DataList = new DataTable();
            DataList.Columns.Add("IsSelected", typeof(bool));
            DataList.Columns.Add("RunStatus", typeof(int));
            DataList.Columns.Add("RunResult", typeof(string));
            DataList.Columns.Add("WAYBILLNUM", typeof(string));
            DataList.Columns.Add("TYPE", typeof(string));
            DataList.Columns.Add("TYPENAME", typeof(string));
            DataList.Columns.Add("DEADLINE", typeof(DateTime));
            DataList.Columns.Add("PRINCIPAL", typeof(string));
            DataList.Columns.Add("DESCRIPTION", typeof(string));
            DataList.Columns.Add("MEMO", typeof(string));
            DataList.Columns.Add("ATTACHMENT_NAME", typeof(string));
            DataList.Columns.Add("ATTACHMENT", typeof(List<object>));
        }
        public void Save()
        {
            // Collects one row per client id returned by successful posts. "type" is always 4
            // here, and "num" counts how many records that client received in this run.
            DataTable strTable = new DataTable();
            strTable.Columns.Add("clientId", typeof(int));
            strTable.Columns.Add("type", typeof(int));
            strTable.Columns.Add("num", typeof(int));

            if (DataList == null)
                return;
            // bool.Parse throws on an empty value, so every row needs IsSelected filled in.
            // AddLine and Import both set it to false.
            var rows = DataList.AsEnumerable().Where(i => bool.Parse(i["IsSelected"].ToString())).ToList();
            if (rows.Count == 0 || rows == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheData"));
                return;
            }
            MessageBoxResult answer = MessageBox.Show(Language.Get("Lang.Alert.AreYouSure", "Lang.Save"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (answer == MessageBoxResult.OK)
            {




                try
                {
                    foreach (var item in rows)
                    {
                        //若日期为当前日期，就不 < 
                        int i;
                        if (item["DEADLINE"].ToString() != "")
                        {
                            // Both sides go through a "yyyy-MM-dd" string, which removes the time
                            // of day, so only calendar days are compared. A deadline one day
                            // before today gives 1 and is rejected below. A deadline of today
                            // gives 0 and passes.
                            i = (DateTime.Compare(Common.Utils.Converter.Convert<DateTime>(DateTime.Now.ToString("yyyy-MM-dd")), Common.Utils.Converter.Convert<DateTime>(Common.Utils.Converter.Convert<DateTime>(item["DEADLINE"]).ToString("yyyy-MM-dd"))));
                        }
                        else
                        {
                            i = 0;
                        }

                        // The checks run in order, and only the first failing one is reported:
                        // type, then waybill number, then deadline. Rejected rows are never sent.
                        if (string.IsNullOrEmpty(item["TYPE"].ToString()))
                        {
                            item["RunStatus"] = 0;
                            item["RunResult"] = Language.Get("Lang.Alert.Select", "Lang.TypeOfProblem");
                        }
                        else if (string.IsNullOrEmpty(item["WAYBILLNUM"].ToString()))
                        {
                            item["RunStatus"] = 0;
                            item["RunResult"] = Language.Get("Lang.Alert.Input", "Lang.WaybillNumber");
                        }
                        else if (i > 0)
                        {
                            item["RunStatus"] = 0;
                            item["RunResult"] = Language.Get("Lang.Alert.CannotBeLessThanTheDay");
                        }
                        else
                        {
                            try
                            {

                                // The grid holds the problem type as a display name, and here it
                                // is looked up by name to get its numeric value. If no entry
                                // matches, type is sent as null, and the server decides what
                                // happens.
                                List<IntEntry> ie = new ProblemType().ProvideValue().Where(p => p.Name == item["TYPE"].ToString()).ToList();
                                int? problemType = ie.Count != 0 ? ie[0].Value : (int?)null;
                                // A missing deadline is sent as null. Otherwise it is cut to the
                                // date in the same way as the comparison above.
                                DateTime? deadline = item["DEADLINE"] == DBNull.Value ? (DateTime?)null : Common.Utils.Converter.Convert<DateTime>(Common.Utils.Converter.Convert<DateTime>(item["DEADLINE"]).ToString("yyyy-MM-dd"));
                                string postData = JsonConvert.SerializeObject(new
                                {
                                    waybillNumber = item["WAYBILLNUM"].ToString(),
                                    type = problemType,
                                    deadline = deadline,
                                    principal = item["PRINCIPAL"].ToString(),
                                    description = item["DESCRIPTION"].ToString(),
                                    memo = item["MEMO"].ToString(),
                                    attachments = item["ATTACHMENT"],
                                });
                                // On success, result1.Data must hold the client id as text,
                                // because it is parsed with int.Parse below. If parsing fails, the
                                // inner catch marks this row as an exception, even though the
                                // server already accepted it.
                                Common.Result<string> result1 = DataRequest.Post<string>("/problem/add", postData);
                                if (result1.Status == "success")
                                {
                                    item["RunStatus"] = 1;
                                    item["RunResult"] = "Success.";
                                    bool isSave = true;
                                    // This works like a group-by over client id. If client 7 comes
                                    // back for three rows, there is one row {7, 4, 3} rather than
                                    // three entries. Both branches that add a row build it in the
                                    // same way.
                                    if (strTable.Rows.Count > 0)
                                    {
                                        foreach (DataRow dr in strTable.Rows)
                                        {
                                            if (Common.Utils.Converter.Convert<int>(dr["clientId"].ToString()) == int.Parse(result1.Data))
                                            {
                                                dr["num"] = Common.Utils.Converter.Convert<int>(dr["num"].ToString()) + 1;
                                                isSave = false;
                                                break;
                                            }
                                        }
                                        if (isSave)
                                        {
                                            DataRow strDr = strTable.NewRow();
                                            strDr["clientId"] = int.Parse(result1.Data);
                                            strDr["type"] = 4;
                                            strDr["num"] = 1;
                                            strTable.Rows.Add(strDr);
                                        }
                                    }
                                    else
                                    {
                                        DataRow strDr = strTable.NewRow();
                                        strDr["clientId"] = int.Parse(result1.Data);
                                        strDr["type"] = 4;
                                        strDr["num"] = 1;
                                        strTable.Rows.Add(strDr);
                                    }


                                }
                                else
                                {
                                    item["RunStatus"] = 0;
                                    item["RunResult"] = "Failed." + result1.Message;
                                }

                            }
                            catch (Exception ex)
                            {
                                // A failure on one row is written to that row only, so the loop
                                // goes on with the rest.
                                item["RunStatus"] = 0;
                                item["RunResult"] = "Exception." + ex.Message;
                            }

                        }
                    }
                    // Runs once, after all rows are handled, so each client gets a single request
                    // carrying its total count rather than one request per record.
                    if (strTable.Rows.Count > 0)
                    {
                        string exceptionMsg = "";
                        foreach (DataRow dr in strTable.Rows)
                        {
                            string postData = JsonConvert.SerializeObject(new
                            {
                                clientId = int.Parse(dr["clientId"].ToString()),
                                type = int.Parse(dr["type"].ToString()),
                                num = int.Parse(dr["num"].ToString())
                            });
                            Common.Result<int?> result = DataRequest.Post<int?>("/problem/send/dingTalk", postData);
                            if (result.Status != "success")
                            {
                                // Failures are collected and shown together in one message box. If
                                // every request succeeds, nothing is shown.
                                exceptionMsg = exceptionMsg + Language.Get("Lang.RunFailed") + " " + result.Message + "\r\n";
                            }

                        }

                        if (!string.IsNullOrEmpty(exceptionMsg))
                        {
                            MessageBox.Show(exceptionMsg);
                        }
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }



            }
        }
        public void Export(DataGrid grid)
        {
            // Only checks that the schema exists, so a table with columns and no rows still opens
            // the export window.
            if (DataList == null || DataList.Columns.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            // Only the six user-facing fields are exported. The selection flag, run status, result
            // text and attachment columns are left out.
            List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();

            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILLNUM"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.TypeOfProblem"), "TYPE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ReceiptDate"), "DEADLINE"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Responsible"), "PRINCIPAL"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.ProblemDescription"), "DESCRIPTION"));
            columns.Add(new ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));

            // The export window receives the live table, not a copy, along with the column list
            // and a localized name.
            ExportWindow window = new ExportWindow();
            (window.DataContext as ExportViewModel).DataSouce = DataList;
            (window.DataContext as ExportViewModel).Columns = columns;
            (window.DataContext as ExportViewModel).Name = Language.Get("Lang.QuestionPieces");
            window.Show();
        }
        public void Import()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Excel文件|*.xls;*.xlsx";
            if (fileDialog.ShowDialog() == true)
            {

                // Maps localized header text to field names, using the same six pairs as Export's
                // columns. The header row of an Excel file must therefore match the current
                // language's labels for the cells to land in the right fields.
                Dictionary<string, string> dict = new Dictionary<string, string>();

                dict.Add(Language.Get("Lang.WaybillNumber"), "WAYBILLNUM");
                dict.Add(Language.Get("Lang.TypeOfProblem"), "TYPE");
                dict.Add(Language.Get("Lang.ReceiptDate"), "DEADLINE");
                dict.Add(Language.Get("Lang.Responsible"), "PRINCIPAL");
                dict.Add(Language.Get("Lang.ProblemDescription"), "DESCRIPTION");
                dict.Add(Language.Get("Lang.Memo"), "MEMO");
                DataTable table = ExcelHelper.ExcelToTable(fileDialog.FileName, dict);
                try
                {
                    // Import replaces the grid's contents instead of adding to them. Run status,
                    // result and attachment columns start empty for every imported row.
                    DataList?.Clear();
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow dr = DataList.NewRow();
                        if (table.Rows[i]["DEADLINE"] == DBNull.Value)
                        {
                            dr["DEADLINE"] = DBNull.Value;
                        }
                        else
                        {
                            // A deadline cell that reads as a number goes through ToDate. Any
                            // other value is converted to DateTime and cut to its date, the same
                            // way Save cuts it.
                            if (decimal.TryParse((table.Rows[i]["DEADLINE"].ToString()), out decimal decimalValue))
                            {
                                dr["DEADLINE"] = decimalValue.ToDate();
                            }
                            else { dr["DEADLINE"] = Common.Utils.Converter.Convert<DateTime>(Common.Utils.Converter.Convert<DateTime>(table.Rows[i]["DEADLINE"]).ToString("yyyy-MM-dd")); }
                        }
                        dr["WAYBILLNUM"] = Converter.Convert<string>(table.Rows[i]["WAYBILLNUM"]);
                        dr["TYPE"] = Converter.Convert<string>(table.Rows[i]["TYPE"]);
                        dr["PRINCIPAL"] = Converter.Convert<string>(table.Rows[i]["PRINCIPAL"]);
                        dr["DESCRIPTION"] = Converter.Convert<string>(table.Rows[i]["DESCRIPTION"]);
                        dr["MEMO"] = Converter.Convert<string>(table.Rows[i]["MEMO"]);
                        // Imported rows start unselected, so the user must tick them before Save
                        // will send them.
                        dr["IsSelected"] = false;
                        DataList.Rows.Add(dr);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }
            }



        }
        public void UploadAttachments()
        {
            if (Row == null)
            {
                MessageBox.Show(Language.Get("Lang.PleaseSelectRow"));
                return;
            }

            ObservableCollection<string> b = new ObservableCollection<string>();

            OpenFileDialog openFile = new OpenFileDialog() { Filter = "所有文件|*.*" };
            // Cancelling the dialog, or getting an empty file name, leaves the row unchanged.
            if (openFile.ShowDialog() == true && !string.IsNullOrEmpty(openFile.SafeFileName))
            {
                List<object> a = new List<object>();
                // type is fixed at 1. The suffix is everything after the first dot in the name, so
                // "photo.jpg" gives "jpg". The whole file is read into memory and Base64-encoded,
                // so its full content goes into the JSON that Save posts.
                var d = new
                {
                    type = 1,
                    fileName = openFile.SafeFileName,
                    suffix = openFile.SafeFileName.Substring(openFile.SafeFileName.IndexOf(".") + 1),
                    content = Convert.ToBase64String(File.ReadAllBytes(openFile.FileName))
                };
                a.Add(d);

                Row["ATTACHMENT_NAME"] = d.fileName;
                // A new one-item list replaces whatever was there, so each row holds at most one
                // attachment. Choosing again swaps the file.
                Row["ATTACHMENT"] = a;

                // Rebuilds the table from its default view and assigns it. This goes through the
                // setter, so the grid is rebound and shows the new attachment name.
                DataList = DataList.DefaultView.ToTable();
            }
        }
        public void AddLine()
        {
            DataRow drnew = DataList.NewRow();
            // The string is converted to the column's bool type. That gives the row a real false
            // value, which Save's bool.Parse and DeleteLine's comparison can read, instead of an
            // empty cell.
            drnew["IsSelected"] = "False";
            DataList.Rows.Add(drnew);
            // Replacing the table makes the grid rebind and show the new empty row.
            DataList = DataList.DefaultView.ToTable();
        }
        public void DeleteLine()
        {
            List<DataRow> drs = new List<DataRow>();
            foreach (DataRow dr in DataList.Rows)
            {
                // A ticked bool column gives "True" from ToString, so only ticked rows match. Rows
                // whose flag is empty are kept.
                if (dr["IsSelected"].ToString().Equals("True"))
                {
                    drs.Add(dr);
                }
            }
            // Rows are removed in a second pass because removing them from DataList.Rows during
            // the first foreach would change the collection it is enumerating.
            foreach (DataRow dr in drs)
            {
                DataList.Rows.Remove(dr);
            }
        }
        public void DownloadTemplate()
        {
            string excelName = Language.Get("Lang.QuestionPieceEntryTemplate");
            // The localized template name is used both as the file name under the application's
            // ExcelTemplate folder and as the name passed to the download helper. Each language
            // needs its own template file under the matching name.
            string rootPath = System.AppDomain.CurrentDomain.BaseDirectory + string.Format("{0}{1}", @"ExcelTemplate\", excelName);
            ExportUtils.DownloadTemplate(excelName, rootPath);
        }
    }
}
