/*
 * Backs a batch-edit grid for problem records. Rows are typed in, pasted from the clipboard or
 * imported from Excel into the shared Data table. Run then sends each row to "/problem/update" on
 * a background worker and writes the outcome into RunResult and RunResultMsg. Loaded must run
 * before DeleteRow or KeyDownPaste, because both read the grid it stores. AddLine replaces the
 * Data instance, while the other commands edit it in place. After the per-row updates, Run groups
 * successful rows with status value 11 by the client id the server returns, and posts one
 * notification request per client.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Ext.Models;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels
{
    public class OrderProblemUpdateWindowViewModel : NotificationObject
    {
        /// <summary>
        /// Set true by Run's worker once it starts processing rows, and cleared in
        /// RunWorkerCompleted, so the view can show a busy state.
        /// </summary>
        private bool _isLoading;

        public DelegateCommand AddLineCommand { get; set; }
        public DelegateCommand RunCommand { get; set; }
        public DelegateCommand<DataGrid> LoadedCommand { get; private set; }
        public DelegateCommand KeyDownPasteCommand { get; private set; }
        public DelegateCommand DeleteRowCommand { get; private set; }
        public DelegateCommand ClearCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        public DelegateCommand ImportCommand { get; private set; }

        public DelegateCommand<DataGrid> DownloadTemplateCommand { get; private set; }

        /// <summary>
        /// When true, Run sends IsAllPiecesEntry as 1 for every row it posts; otherwise it sends 0.
        /// </summary>
        private bool _isChecked;

        /// <summary>
        /// Captured by Loaded; DeleteRow and KeyDownPaste dereference it, so they need Loaded to
        /// have run first.
        /// </summary>
        private DataGrid _dataGrid;

        /// <summary>
        /// IsSelected and the two result columns exist only for the view: Run fills the results,
        /// and Export and Import leave all three out.
        /// </summary>
        private DataTable _data;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        public DataTable Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        public OrderProblemUpdateWindowViewModel()
        {
            AddLineCommand = new DelegateCommand(AddLine);
            RunCommand = new DelegateCommand(Run);
            DeleteRowCommand = new DelegateCommand(DeleteRow);
            LoadedCommand = new DelegateCommand<DataGrid>(Loaded);
            KeyDownPasteCommand = new DelegateCommand(KeyDownPaste);
            ClearCommand = new DelegateCommand(Clear);
            ExportCommand = new DelegateCommand(Export);
            ImportCommand = new DelegateCommand(Import);
            DownloadTemplateCommand = new DelegateCommand<DataGrid>(DownloadTemplate);

            // Run, Export and Import read these columns by name. KeyDownPaste matches them to grid
            // columns through each grid column's SortMemberPath, so renaming a column means
            // changing every one of those places.
            var dt = new DataTable();
            dt.Columns.Add("IsSelected", typeof (bool));
            dt.Columns.Add("WAYBILL_NUM", typeof (string));
            dt.Columns.Add("TYPE", typeof (string));
            dt.Columns.Add("STATUS", typeof (string));
            dt.Columns.Add("DEADLINE", typeof (DateTime));
            dt.Columns.Add("PRINCIPAL", typeof (string));
            dt.Columns.Add("MEMO", typeof (string));
            dt.Columns.Add("RunResult", typeof (string));
            dt.Columns.Add("RunResultMsg", typeof (string));
            Data = dt;
        }

        public void AddLine()
        {
            var row = Data.NewRow();
            // The DataTable converts the string "False" to the bool column type, so new rows start
            // unticked instead of DBNull.
            row["IsSelected"] = "False";
            Data.Rows.Add(row);
            // ToTable builds a new table from the view, and the assignment raises the Data change
            // notification so the grid rebinds; a DataRow held from the old table no longer
            // belongs to Data.
            Data = Data.DefaultView.ToTable();
        }

        public void DeleteRow()
        {
            // Several selected cells in one row yield that row several times; the set keeps each
            // row once, so it is removed only once.
            var list = new HashSet<DataRow>();
            foreach (var dataGridCellInfo in _dataGrid.SelectedCells)
            {
                var row = (dataGridCellInfo.Item as DataRowView).Row;
                if (!list.Contains(row))
                {
                    list.Add(row);
                }
            }
            foreach (var dr in list)
            {
                Data.Rows.Remove(dr);
            }
        }
        public void Run()
        {
            // Rows are snapshotted on the calling thread before the worker starts. A row removed
            // from Data afterwards becomes Detached and is skipped in the loop below.
            List<DataRow> rows = Data.Rows.Cast<DataRow>().ToList();
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (sender, e) =>
            {
                try
                {
                    DataTable data2 = new DataTable();
                    data2.Columns.Add("clientId", typeof(int));
                    data2.Columns.Add("type", typeof(int));
                    data2.Columns.Add("num", typeof(int));
                    // An empty grid returns before IsLoading is set; RunWorkerCompleted still sets
                    // it to false.
                    if (Data.Rows.Count < 1)
                    {
                        return;
                    }
                    IsLoading = true;

                    // Nothing is sent unless the saved column settings exist and hold a non-empty
                    // entry for this grid's key. A missing key skips the whole loop without a
                    // message; a missing settings object shows one.
                    var columnSetting = SerializeUtils.Deserialize<ColumnSettingModel>();
                    if (columnSetting == null)
                    {
                        
                        MessageBox.Show(Language.Get("Lang.ColumnExceptionInfo"));
                        return;
                    }
                    if (columnSetting.Setting.ContainsKey("OrderProblemUpdateWindowDataGrid"))
                    {
                        var columns = columnSetting.Setting["OrderProblemUpdateWindowDataGrid"];
                        if (columns == null || columns.Count == 0)
                        {
                            return;
                        }

                        // Starts at 0 and becomes 1 once IsChecked is seen, then stays 1 for the
                        // rest of the loop.
                        int? IsAllPiecesEntry = 0;
                        foreach (DataRow row in rows)
                        {
                            if (row.RowState == DataRowState.Detached)
                                continue;
                            // Both dates are cut to yyyy-MM-dd before comparing, so time of day is
                            // ignored. A deadline of today compares as 0 and passes, yesterday
                            // gives 1 and the row is rejected below, and an empty DEADLINE gives
                            // 0.
                            var IsDeadline = row["DEADLINE"].ToString() != "" ? DateTime.Now.ToString("yyyy-MM-dd").Convert<DateTime>().CompareTo(row["DEADLINE"].Convert<DateTime>().ToString("yyyy-MM-dd").Convert<DateTime>()) : 0;
                            // Each failed check marks the row with result 2 and a message and
                            // moves on, so one bad row does not stop the others.
                            if (string.IsNullOrEmpty(row["WAYBILL_NUM"].ToString()))
                            {
                                row["RunResult"] = 2;
                                row["RunResultMsg"] = Language.Get("Lang.Alert.Input", "Lang.WaybillNumber");
                                continue;
                            }
                            //出现时间早于当天
                            if (IsDeadline > 0)
                            {
                                row["RunResult"] = 2;
                                row["RunResultMsg"] = Language.Get("Lang.Alert.CannotBeLessThanTheDay");
                                continue;
                            }
                            //是否更改修改全部问题
                            if (IsChecked)
                                IsAllPiecesEntry = 1;
                            //问题类型
                            var typeMatches = new ProblemType().ProvideValue().Where(p => p.Name == row["TYPE"].ToString()).ToList();
                            // A blank TYPE is allowed and sent as null. A non-blank one must equal
                            // a Name in ProblemType, and the first match supplies the numeric
                            // value sent.
                            if (row["TYPE"].ToString() != "" && typeMatches.Count == 0)
                            {
                                row["RunResult"] = 2;
                                row["RunResultMsg"] = Language.Get("Lang.Alert.Input", "Lang.TypeOfProblem");
                                continue;
                            }
                            int? typeValue = row["TYPE"].ToString() != "" ? typeMatches[0].Value : null;
                            //状态
                            var statusMatches = new ProblemStatus().ProvideValue().Where(p => p.Name == row["STATUS"].ToString()).ToList();
                            // Same rule as TYPE, checked against the ProblemStatus list.
                            if (row["STATUS"].ToString() != "" && statusMatches.Count == 0)
                            {
                                row["RunResult"] = 2;
                                row["RunResultMsg"] = Language.Get("Lang.Alert.Input", "Lang.ProblemStatus");
                                continue;
                            }
                            int? statusValue = row["STATUS"].ToString() != "" ? statusMatches[0].Value : null;
                            //出现时间
                            var dateTime = row["DEADLINE"] == DBNull.Value ? null : row["DEADLINE"].Convert<DateTime>().ToString("yyyy-MM-dd").Convert<DateTime?>();
                            //填充数据
                            var model = new
                            {
                                waybillNum = row["WAYBILL_NUM"].ToString(),
                                type = typeValue,
                                status = statusValue,
                                deadline = dateTime,
                                principal = row["PRINCIPAL"].ToString(),
                                memo = row["MEMO"].ToString(),
                                IsAllPiecesEntry = IsAllPiecesEntry
                            };
                            // The deadline was reduced to a date-only value, or null when DEADLINE
                            // is DBNull. Principal and memo go as strings, empty when blank.
                            var json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                            // One blocking request per row, with the 300000 timeout argument. On
                            // success, result.Data is read as a client id, but only when the
                            // status is 11.
                            var result = DataRequest.Post<string>("/problem/update", json, 300000);
                            if (result.Status == "success")
                            {
                                // Counts per client id in data2. Example: three successful rows
                                // with status 11, two returning client 7 and one returning client
                                // 9, give rows (7, 4, 2) and (9, 4, 1). int.Parse throws on a
                                // non-numeric id, and the outer catch then ends the remaining
                                // rows.
                                if (model.status == 11)
                                {
                                    bool flag = true;
                                    if (data2.Rows.Count > 0)
                                    {
                                        foreach (DataRow dr in data2.Rows)
                                        {
                                            if (dr["clientId"].ToString().Convert<int>() == int.Parse(result.Data))
                                            {
                                                dr["num"] = dr["num"].ToString().Convert<int>() + 1;
                                                flag = false;
                                                break;
                                            }
                                        }
                                        if (flag)
                                        {
                                            DataRow dr = data2.NewRow();
                                            dr["clientId"] = int.Parse(result.Data);
                                            dr["type"] = 4;
                                            dr["num"] = 1;
                                            data2.Rows.Add(dr);
                                        }
                                    }
                                    else
                                    {
                                        DataRow dr = data2.NewRow();
                                        dr["clientId"] = int.Parse(result.Data);
                                        dr["type"] = 4;
                                        dr["num"] = 1;
                                        data2.Rows.Add(dr);
                                    }
                                }
                                // Success stores "1" and failure stores "2" as strings in
                                // RunResult; on failure the server message goes into RunResultMsg.
                                row["RunResult"] = "1";
                                row["RunResultMsg"] = Language.Get("Lang.RunSuccess");
                            }
                            else
                            {
                                row["RunResult"] = "2";
                                row["RunResultMsg"] = result.Message;
                            }
                        }

                        #region 线上通知
                        // Notifications are sent only after every row is processed, one per
                        // client. Failures are collected into a single message box instead of
                        // stopping the loop.
                        if (data2.Rows.Count > 0)
                        {
                            string outMsg = "";
                            foreach (DataRow dr in data2.Rows)
                            {
                                var model = new { clientId = int.Parse(dr["clientId"].ToString()), type = int.Parse(dr["type"].ToString()), num = int.Parse(dr["num"].ToString()) };
                                var jsonRow = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                                var result2 = DataRequest.Post<int?>("/problem/send/dingTalk", jsonRow, 300000);
                                if (result2.Status != "success")
                                {
                                    outMsg += Language.Get("Lang.RunFailed") + " " + result2.Message + "\r\n";
                                }
                            }
                            if (!string.IsNullOrEmpty(outMsg))
                            {
                                MessageBox.Show(outMsg);
                            }
                        }
                        #endregion
                    }
                }
                catch (Exception ex)
                {

                    // Any exception ends the remaining rows; rows already handled keep the results
                    // written to them.
                    MessageBox.Show(ex.Message);
                }
            };
            // Runs whether DoWork returned early, finished or caught an exception, so the busy
            // flag is always cleared.
            bw.RunWorkerCompleted += (sender, e) =>
            {
                IsLoading = false;
            };
            bw.RunWorkerAsync();
        }

        public void Loaded(DataGrid dg)
        {
            _dataGrid = dg;
        }

        /// <summary>
        /// 复制粘贴
        /// </summary>
        public void KeyDownPaste()
        {
            // Reorders Data's columns to match the grid's display order, so a grid column's
            // DisplayIndex can be used below as a column index into Data.
            foreach (var column in _dataGrid.Columns)
            {
                foreach (DataColumn column1 in Data.Columns)
                {
                    if (column1.ColumnName == column.SortMemberPath)
                    {
                        column1.SetOrdinal(column.DisplayIndex);
                        break;
                    }
                }
            }
            var listString = GetExcelPaste();
            if (listString != null)
            {
                // With no selected cell the paste starts at the first row and column; otherwise it
                // starts at the first selected cell.
                var rowIndex = 0;
                var columnIndex = 0;
                var list = _dataGrid.SelectedCells;
                if (list.Count > 0)
                {
                    var cell = list[0];
                    rowIndex = Data.Rows.IndexOf((cell.Item as DataRowView).Row);
                    columnIndex = cell.Column.DisplayIndex;
                }
                // Example: clipboard "a\tb\nc\td" pasted at row 2, display column 1, writes a and
                // b into columns 1 and 2 of row 2, and c and d into row 3, appending row 3 if it
                // is missing. Cells past the last column are dropped.
                for (var i = 0; i < listString.Count; i++)
                {
                    if (rowIndex >= Data.Rows.Count)
                    {
                        // rowIndex grows by one each pass, so adding a single row is enough to
                        // keep it in range.
                        Data.Rows.Add(Data.NewRow());
                    }
                    var j = columnIndex;
                    for (int k = 0; k < listString[i].Length; k++)
                    {
                        // A value the column type rejects, such as text in DEADLINE, shows the
                        // exception, and the paste carries on with the next cell.
                        try
                        {
                            if (j >= Data.Columns.Count)
                            {
                                break;
                            }
                            // Trim also removes the '\r' left on the last cell of each line, since
                            // lines are split on '\n' alone.
                            Data.Rows[rowIndex][j] = listString[i][k].Trim();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.ToString());
                        }
                        j++;
                    }
                    rowIndex++;
                }
            }
        }

        public List<string[]> GetExcelPaste()
        {
            try
            {
                string text = Clipboard.GetText();
                if (string.IsNullOrEmpty(text))
                {
                    return null;
                }
                // Trimming the whole text first drops a trailing line break, which would otherwise
                // give an empty last row; each line is then split on tabs into cells.
                string[] array = text.Trim().Split(new char[]
                {
                    '\n'
                });
                var list = new List<string[]>();
                for (int i = 0; i < array.Length; i++)
                {
                    string[] item = array[i].Split(new char[]
                    {
                        '\t'
                    });
                    list.Add(item);
                }
                return list;
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Empties the rows but keeps the same table instance and its columns.
        /// </summary>
        public void Clear()
        {
            Data.Clear();

        }

        public void Export()
        {
            // Only the six input columns are exported, under localized headers; the selection and
            // run results are left out.
            if (Data == null || Data.Rows.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.Tips.DataRequired"));
                return;
            }
            var list = new List<Common.Export.ExcelGridTextColumn>();
            list.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM"));
            list.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.TypeOfProblem"), "TYPE"));
            list.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ProblemStatus"), "STATUS"));
            list.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.ReceiptDate"), "DEADLINE"));
            list.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Responsible"), "PRINCIPAL"));
            list.Add(new Common.Export.ExcelGridTextColumn(Language.Get("Lang.Memo"), "MEMO"));
            // The export window gets the live Data table and is shown modeless, so the grid stays
            // usable while it is open.
            var window = new Common.Export.ExportWindow();
            (window.DataContext as Common.Export.ExportViewModel).DataSouce = Data;
            (window.DataContext as Common.Export.ExportViewModel).Columns = list;
            (window.DataContext as Common.Export.ExportViewModel).Name = Language.Get("Lang.ModifyMultipleBatch");
            window.Show();
        }

        public void Import()
        {
            // Imported rows are appended after any rows already in Data.
            Microsoft.Win32.OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Excel文件|*.xls;*.xlsx";
            bool? ok = fileDialog.ShowDialog();
            if (ok == true)
            {
                #region 列头
                // Maps the localized header texts to Data's column names for
                // ExcelHelper.ExcelToTable.
                var dictionary = new Dictionary<string, string>();
                dictionary.Add(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM");
                dictionary.Add(Language.Get("Lang.TypeOfProblem"), "TYPE");
                dictionary.Add(Language.Get("Lang.ProblemStatus"), "STATUS");
                dictionary.Add(Language.Get("Lang.ReceiptDate"), "DEADLINE");
                dictionary.Add(Language.Get("Lang.Responsible"), "PRINCIPAL");
                dictionary.Add(Language.Get("Lang.Memo"), "MEMO");
                #endregion
                var table = ExcelHelper.ExcelToTable(fileDialog.FileName, dictionary, "");
                // If one row fails, the rows added before it stay in Data, the rest of the file is
                // skipped, and the error is shown.
                try
                {
                    for (var i = 0; i < table.Rows.Count; i++)
                    {
                        // A numeric DEADLINE cell goes through ToDateTimeValue.ToDate. Any other
                        // value is read as a date and cut to its date part, and DBNull stays
                        // DBNull.
                        var row = Data.NewRow();
                        #region 赋值
                        //出现时间
                        if (table.Rows[i]["DEADLINE"] == DBNull.Value)
                            row["DEADLINE"] = DBNull.Value;
                        else
                        {
                            decimal d;
                            if (decimal.TryParse(table.Rows[i]["DEADLINE"].ToString(), out d)) //如果是数字类型，就转化为日期
                            {
                                row["DEADLINE"] = ToDateTimeValue.ToDate(d);
                            }
                            else //否则就转换为日期类型
                            {
                                row["DEADLINE"] = table.Rows[i]["DEADLINE"].Convert<DateTime>().ToString("yyyy-MM-dd").Convert<DateTime>();
                            }
                        }
                        //运单号
                        row["WAYBILL_NUM"] = table.Rows[i]["WAYBILL_NUM"] == null ? "" : table.Rows[i]["WAYBILL_NUM"].ToString();
                        //问题类型
                        row["TYPE"] = table.Rows[i]["TYPE"] == null ? "" : table.Rows[i]["TYPE"].ToString();
                        //问题状态
                        row["STATUS"] = table.Rows[i]["STATUS"] == null ? "" : table.Rows[i]["STATUS"].ToString();
                        //责任人
                        row["PRINCIPAL"] = table.Rows[i]["PRINCIPAL"] == null ? "" : table.Rows[i]["PRINCIPAL"].ToString();
                        //备注
                        row["MEMO"] = table.Rows[i]["MEMO"] == null ? "" : table.Rows[i]["MEMO"].ToString();
                        #endregion
                        Data.Rows.Add(row);
                    }
                }
                catch (Exception ex)
                {

                    MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                }

            }
        }

        public void DownloadTemplate(DataGrid grid)
        {
            string fileName = Language.Get("Lang.QuestionPieceEntryMixedChangeTemplate");
            // The template file is looked up under the application's ExcelTemplate folder by its
            // localized name, so each language needs its own file there.
            string path = System.AppDomain.CurrentDomain.BaseDirectory + string.Format("{0}{1}", "ExcelTemplate\\", fileName);
            ExportUtils.DownloadTemplate(fileName, path);
        }
    }
}
