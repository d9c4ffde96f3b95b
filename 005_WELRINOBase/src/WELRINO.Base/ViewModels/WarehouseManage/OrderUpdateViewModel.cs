/*
 * Backs a grid window where outbound orders, keyed by waybill number, have their memo, receiver
 * and status fields edited in bulk. Rows reach the Data table through Add, Loaded (from ParaRows),
 * clipboard paste and Excel import, and leave it through Export and DownloadTemplate. Run walks
 * every row on a background worker, turns each row into a JSON request and posts it to
 * "/welrino/sendout/edit", then writes that row's outcome back into its RunResult columns. Loaded
 * must run before DeleteRow, KeyDownPaste or Export, because those read the DataGrid that Loaded
 * stores. The column names defined in the constructor are the keys that Run, Import,
 * DownloadTemplate and the paste logic all rely on.
 */
using Common.Export;
using Common.Ext.Models;
using Common.Models;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Utils;

namespace WELRINO.Base.ViewModels.WarehouseManage
{
    /// <summary>
    /// Each public setter raises PropertyChanged through NotificationObject with a hard-coded
    /// property name, so renaming a property also means changing that string.
    /// </summary>
    public class OrderUpdateViewModel : NotificationObject
    {
        private string _selectionFormat;
        /// <summary>
        /// Backing field for ParaRows; its rows are read only once, when Loaded seeds the table
        /// with their waybill numbers.
        /// </summary>
        private DataRowCollection _paraRows;
        /// <summary>
        /// Backing field for IsLoading; it is written from the worker thread in Run and again in
        /// the worker's completion handler.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Backing field for IsChecked; Run reads it once for each row while building requests.
        /// </summary>
        private bool _isChecked;


        /// <summary>
        /// Grid handed in by LoadedCommand; it stays null until Loaded runs, so DeleteRow,
        /// KeyDownPaste and Export depend on that call having happened first.
        /// </summary>
        private DataGrid _dataGrid;

        /// <summary>
        /// 添加按钮命令
        /// </summary>
        public DelegateCommand AddCommand { get; set; }
        /// <summary>
        /// 执行按钮命令
        /// </summary>
        public DelegateCommand RunCommand { get; set; }
        /// <summary>
        /// 取消按钮命令
        /// </summary>
        public DelegateCommand<Window> CancelCommand { get; set; }
        /// <summary>
        /// 加载按钮命令
        /// </summary>
        public DelegateCommand<DataGrid> LoadedCommand { get; private set; }

        /// <summary>
        /// 键盘按下事件
        /// </summary>
        public DelegateCommand KeyDownPasteCommand { get; private set; }


        /// <summary>
        /// 删除选中行
        /// </summary>
        public DelegateCommand DeleteRowCommand { get; private set; }
        /// <summary>
        /// 列设置
        /// </summary>
        public DelegateCommand SettingCommand { get; private set; }
        /// <summary>
        /// 清空数据
        /// </summary>
        public DelegateCommand ClearCommand { get; private set; }
        /// <summary>
        /// 导出数据
        /// </summary>
        public DelegateCommand ExportCommand { get; private set; }
        /// <summary>
        /// 导入数据
        /// </summary>
        public DelegateCommand ImportCommand { get; private set; }
        /// <summary>
        /// 下载模板
        /// </summary>
        public DelegateCommand DownloadTemplateCommand { get; private set; }

        /// <summary>
        /// Table behind the grid; its schema is fixed in the constructor and only its rows change
        /// afterwards.
        /// </summary>
        private DataTable _data ;


        /// <summary>
        /// 选中格式
        /// </summary>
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
        /// 进件数据
        /// </summary>
        public DataRowCollection ParaRows
        {
            get { return _paraRows; }
            set
            {
                _paraRows = value;
                RaisePropertyChanged("ParaRows");
            }
        }

        /// <summary>
        /// Set to true when Run's worker starts and back to false in RunWorkerCompleted, so it also
        /// resets after an early return or an exception.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }
        /// <summary>
        /// When true, Run sends updateType 1 for every row and clears any field whose header is not
        /// among the configured grid columns; when false it sends updateType 0 with all fields
        /// taken as they are.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

     

        /// <summary>
        /// 数据
        /// </summary>
        public DataTable Data
        {
            // Replacing the whole table through this setter notifies the view; the methods here
            // only add, change or remove rows of the existing table.
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        /// <summary>
        /// Wires each command to its method, then builds the table schema; SettingCommand is not
        /// assigned here, so it stays null.
        /// </summary>
        public OrderUpdateViewModel()
        {
            AddCommand = new DelegateCommand(Add);
            RunCommand = new DelegateCommand(Run);

            DeleteRowCommand = new DelegateCommand(DeleteRow);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            // The view passes its DataGrid as the command parameter, and that one call supplies
            // the grid every later grid-based command uses.
            LoadedCommand = new DelegateCommand<DataGrid>(Loaded);
            KeyDownPasteCommand = new DelegateCommand(KeyDownPaste);

            ClearCommand = new DelegateCommand(Clear);
            ExportCommand = new DelegateCommand(Export);
            ImportCommand = new DelegateCommand(Import);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);


            // Column names must match those used in Run, Import, DownloadTemplate and the grid
            // bindings; the paste logic also reorders these columns by name to follow the grid's
            // display order.
            DataTable data = new DataTable();

            // Only typed column; pasted text that cannot be converted to Boolean fails for that
            // cell and is skipped by the per-cell catch in KeyDownPaste.
            data.Columns.Add("IsSelected", typeof(Boolean));
            data.Columns.Add("WAYBILL_NUM", typeof(string));
            data.Columns.Add("MEMO1", typeof(string));
            data.Columns.Add("MEMO2", typeof(string));
            data.Columns.Add("MEMO3", typeof(string));
            data.Columns.Add("MEMO4", typeof(string));
            data.Columns.Add("MEMO5", typeof(string));
            data.Columns.Add("MEMO", typeof(string));
            data.Columns.Add("OPER_MEMO", typeof(string));
            data.Columns.Add("RECEIVER_NAME", typeof(string));
            data.Columns.Add("RECEIVER_ADDR", typeof(string));
            data.Columns.Add("RECEIVER_CITY", typeof(string));
            data.Columns.Add("RECEIVER_POSTCODE", typeof(string));
            data.Columns.Add("RECEIVER_PROVINCE", typeof(string));
            data.Columns.Add("RECEIVER_COUNTRY", typeof(string));
            data.Columns.Add("RECEIVER_PHONE", typeof(string));
            data.Columns.Add("RECEIVER_SMS", typeof(string));
            data.Columns.Add("RECEIVER_IDNUMBER", typeof(string));
            data.Columns.Add("RECEIVER_TAXNUMBER", typeof(string));
            // RunResult receives "1" on success or "2" on failure after Run, and RunResulCWMg
            // receives the message shown next to it.
            data.Columns.Add("RunResult", typeof(string));
            data.Columns.Add("RunResulCWMg", typeof(string));
            // Holds a status name as text; Run maps it to a numeric value through GetStatus before
            // sending.
            data.Columns.Add("STATUS", typeof(string));






            // Assigned through the property so the bound grid picks up the new table.
            Data = data;
        }
      

        /// <summary>
        /// Appends one blank row at the end of the table for manual entry.
        /// </summary>
        public void Add()
        {
            var  drAdd = Data.NewRow();
            // Initialised explicitly so the selection checkbox starts as false rather than DBNull.
            drAdd["IsSelected"] = false;
            Data.Rows.Add(drAdd);
          
        }
        /// <summary>
        /// 执行
        /// </summary>
        public void Run()
        {
            // Requests are sent off the UI thread; rows are handled one after another, and each
            // row's result is written back before the next request is sent.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                try
                {
                    IsLoading = true;
                    // The saved column settings decide which fields stay in the request when
                    // IsChecked is set; if the settings hold no "OrderUpdateWindowDataGrid" entry,
                    // the worker ends without sending anything.
                    ColumnSettingModel columnSetting = SerializeUtils.Deserialize<ColumnSettingModel>();
                    if (columnSetting.Setting.ContainsKey("OrderUpdateWindowDataGrid"))
                    {
                        List<Column> columns = columnSetting.Setting["OrderUpdateWindowDataGrid"];
                        // With no configured columns nothing is sent; the return only leaves the
                        // worker delegate, and RunWorkerCompleted still clears IsLoading.
                        if (columns == null || columns.Count == 0)
                        {
                            return;
                        }
                        // Not added to inside the loop, so the failure message box below is not
                        // reached; per-row failures are shown only in the RunResult columns.
                        string strFail = "";

                        //准备数据，获取checkbox是否选中
                        //选中时按列设置修改所有字段
                        int? updateType = 0;


                        // Goes through every row in the table, whether or not its IsSelected box
                        // is ticked.
                        foreach (DataRow dr in Data.Rows)
                        {
                            // updateType starts at 0 and is only ever raised to 1, so once
                            // IsChecked is seen true it stays 1 for the rest of the loop.
                            if (IsChecked)
                            {
                                updateType = 1;
                            }
                            // First pass fills every request field from the matching table column;
                            // waybillNum is the row's key and is kept in every mode.
                            UpdateBatch stockOutStatus = new UpdateBatch
                            {
                                waybillNum = dr["WAYBILL_NUM"] == "" ? null : dr["WAYBILL_NUM"].Convert<string>(),
                                memo1 = dr["MEMO1"] == "" ? null : dr["MEMO1"].Convert<string>(),
                                memo2 = dr["MEMO2"] == "" ? null : dr["MEMO2"].Convert<string>(),
                                memo3 = dr["MEMO3"] == "" ? null : dr["MEMO3"].Convert<string>(),
                                memo4 = dr["MEMO4"] == "" ? null : dr["MEMO4"].Convert<string>(),
                                memo5 = dr["MEMO5"] == "" ? null : dr["MEMO5"].Convert<string>(),
                                memo = dr["MEMO"] == "" ? null : dr["MEMO"].Convert<string>(),
                                operMemo = dr["OPER_MEMO"] == "" ? null : dr["OPER_MEMO"].Convert<string>(),
                                receiverName = dr["RECEIVER_NAME"] == "" ? null : dr["RECEIVER_NAME"].Convert<string>(),
                                receiverAddr = dr["RECEIVER_ADDR"] == "" ? null : dr["RECEIVER_ADDR"].Convert<string>(),
                                receiverCity = dr["RECEIVER_CITY"] == "" ? null : dr["RECEIVER_CITY"].Convert<string>(),
                                receiverPostcode = dr["RECEIVER_POSTCODE"] == "" ? null : dr["RECEIVER_POSTCODE"].Convert<string>(),
                                receiverProvince = dr["RECEIVER_PROVINCE"] == "" ? null : dr["RECEIVER_PROVINCE"].Convert<string>(),
                                receiverCountry = dr["RECEIVER_COUNTRY"] == "" ? null : dr["RECEIVER_COUNTRY"].Convert<string>(),
                                receiverPhone = dr["RECEIVER_PHONE"] == "" ? null : dr["RECEIVER_PHONE"].Convert<string>(),
                                receiverSms = dr["RECEIVER_SMS"] == "" ? null : dr["RECEIVER_SMS"].Convert<string>(),
                                receiverIdnumber = dr["RECEIVER_IDNUMBER"] == "" ? null : dr["RECEIVER_IDNUMBER"].Convert<string>(),
                                receiverTaxnumber = dr["RECEIVER_TAXNUMBER"] == "" ? null : dr["RECEIVER_TAXNUMBER"].Convert<string>(),
                                updateType = updateType
                            };
                            // STATUS is sent as the numeric value that GetStatus finds for the
                            // status name, or null when no name matches.
                            stockOutStatus.status = dr["STATUS"] == "" ? null : GetStatus(dr["STATUS"].Convert<string>());
                            // In full-update mode each field is read from the row again, with an
                            // empty string rather than null in the fallback branch, and then any
                            // field not among the configured columns is nulled below.
                            if (stockOutStatus.updateType == 1)
                            {
                                stockOutStatus.memo1 = dr["MEMO1"] == "" ? "" : dr["MEMO1"].Convert<string>();
                                stockOutStatus.memo2 = dr["MEMO2"] == "" ? "" : dr["MEMO2"].Convert<string>();
                                stockOutStatus.memo3 = dr["MEMO3"] == "" ? "" : dr["MEMO3"].Convert<string>();
                                stockOutStatus.memo4 = dr["MEMO4"] == "" ? "" : dr["MEMO4"].Convert<string>();
                                stockOutStatus.memo5 = dr["MEMO5"] == "" ? "" : dr["MEMO5"].Convert<string>();
                                stockOutStatus.memo = dr["MEMO"] == "" ? "" : dr["MEMO"].Convert<string>();
                                stockOutStatus.operMemo = dr["OPER_MEMO"] == "" ? "" : dr["OPER_MEMO"].Convert<string>();
                                stockOutStatus.receiverName = dr["RECEIVER_NAME"] == "" ? "" : dr["RECEIVER_NAME"].Convert<string>();
                                stockOutStatus.receiverAddr = dr["RECEIVER_ADDR"] == "" ? "" : dr["RECEIVER_ADDR"].Convert<string>();
                                stockOutStatus.receiverCity = dr["RECEIVER_CITY"] == "" ? "" : dr["RECEIVER_CITY"].Convert<string>();
                                stockOutStatus.receiverPostcode = dr["RECEIVER_POSTCODE"] == "" ? "" : dr["RECEIVER_POSTCODE"].Convert<string>();
                                stockOutStatus.receiverProvince = dr["RECEIVER_PROVINCE"] == "" ? "" : dr["RECEIVER_PROVINCE"].Convert<string>();
                                stockOutStatus.receiverCountry = dr["RECEIVER_COUNTRY"] == "" ? "" : dr["RECEIVER_COUNTRY"].Convert<string>();
                                stockOutStatus.receiverPhone = dr["RECEIVER_PHONE"] == "" ? "" : dr["RECEIVER_PHONE"].Convert<string>();
                                stockOutStatus.receiverSms = dr["RECEIVER_SMS"] == "" ? "" : dr["RECEIVER_SMS"].Convert<string>();
                                stockOutStatus.receiverIdnumber = dr["RECEIVER_IDNUMBER"] == "" ? "" : dr["RECEIVER_IDNUMBER"].Convert<string>();
                                stockOutStatus.receiverTaxnumber = dr["RECEIVER_TAXNUMBER"] == "" ? "" : dr["RECEIVER_TAXNUMBER"].Convert<string>();
                                stockOutStatus.status = dr["STATUS"] == "" ? null : GetStatus(dr["STATUS"].Convert<string>());

                                // Localized headers of all updatable fields, in table order, plus
                                // the State header; they are compared with the grid headers from
                                // the column settings, so both must come from the same language
                                // strings.
                                string[] fileNames = new List<string>()
                                {
                                    Language.Get("Lang.WaybillNumber"),
                                    Language.Get("Lang.Memo1"),
                                    Language.Get("Lang.Memo2"),
                                    Language.Get("Lang.Memo3"),
                                    Language.Get("Lang.Memo4"),
                                    Language.Get("Lang.Memo5"),
                                    Language.Get("Lang.Memo"),
                                    Language.Get("Lang.OPER_MEMO"),
                                    Language.Get("Lang.ReceivePName"),
                                    Language.Get("Lang.ReceiveAddress"),
                                    Language.Get("Lang.ReceiveCity"),
                                    Language.Get("Lang.ReceivePostCode"),
                                    Language.Get("Lang.ReceiveProvince"),
                                    Language.Get("Lang.ReceiveCountry"),
                                    Language.Get("Lang.RECEIVER_PHONE"),
                                    Language.Get("Lang.RECEIVER_SMS"),
                                    Language.Get("Lang.RECEIVER_IDNUMBER"),
                                    Language.Get("Lang.ReceiverTaxNumber")
                                    ,Language.Get("Lang.State")
                                }.ToArray();
                                // Removes duplicates in case two language keys resolve to the same
                                // text.
                                List<string> arrFileNames = new List<string>();
                                foreach (var item in fileNames)
                                {
                                    if (!arrFileNames.Contains(item))
                                    {
                                        arrFileNames.Add(item);
                                    }
                                }
                                // Toggles each configured header: one already in the list is
                                // removed and one not in it is added. Example: columns with
                                // headers Memo1 and State leave every fixed header except those
                                // two, so all other fields are nulled and memo1 and status are
                                // sent. A header configured twice is removed and then added back,
                                // so its field is nulled.
                                foreach (var item in columns)
                                {
                                    if (!arrFileNames.Contains(item.Header.ToString()))
                                    {
                                        arrFileNames.Add(item.Header.ToString());
                                    }
                                    else
                                    {
                                        arrFileNames.Remove(item.Header.ToString());
                                    }
                                }
                                // Any header left in the list nulls the field it names; headers
                                // from the column settings that match no field are ignored, and
                                // waybillNum has no branch here, so it is never nulled.
                                foreach (var item in arrFileNames)
                                {
                                    if (item.ToString() == Language.Get("Lang.Memo1"))
                                    {
                                        stockOutStatus.memo1 = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.Memo2"))
                                    {
                                        stockOutStatus.memo2 = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.Memo3"))
                                    {
                                        stockOutStatus.memo3 = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.Memo4"))
                                    {
                                        stockOutStatus.memo4 = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.Memo5"))
                                    {
                                        stockOutStatus.memo5 = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.Memo"))
                                    {
                                        stockOutStatus.memo = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.OPER_MEMO"))
                                    {
                                        stockOutStatus.operMemo = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.ReceivePName"))
                                    {
                                        stockOutStatus.receiverName = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.ReceiveAddress"))
                                    {
                                        stockOutStatus.receiverAddr = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.ReceiveCity"))
                                    {
                                        stockOutStatus.receiverCity = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.ReceivePostCode"))
                                    {
                                        stockOutStatus.receiverPostcode = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.ReceiveProvince"))
                                    {
                                        stockOutStatus.receiverProvince = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.ReceiveCountry"))
                                    {
                                        stockOutStatus.receiverCountry = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.RECEIVER_PHONE"))
                                    {
                                        stockOutStatus.receiverPhone = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.RECEIVER_SMS"))
                                    {
                                        stockOutStatus.receiverSms = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.RECEIVER_IDNUMBER"))
                                    {
                                        stockOutStatus.receiverIdnumber = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.ReceiverTaxNumber"))
                                    {
                                        stockOutStatus.receiverTaxnumber = null;
                                    }
                                    if (item.ToString() == Language.Get("Lang.State"))
                                    {
                                        stockOutStatus.status = null;
                                    }
                                }
                            }

                            // The request is serialized with Json.NET under the UpdateBatch member
                            // names, so renaming those members changes the JSON the endpoint
                            // receives.
                            string strJson = JsonConvert.SerializeObject(stockOutStatus);
                            // The call blocks this worker thread until it returns; 60000 * 5
                            // evaluates to 300000, passed as the last argument.
                            var result = DataRequest.Post<string>("/welrino/sendout/edit", strJson, 60000 * 5);
                            // Row values are written on the UI thread through the dispatcher
                            // because the table is bound to the grid; Invoke waits, so the result
                            // is in place before the next row is processed.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // Only the exact status "success" counts as success; any other
                                // status writes "2" and the message from EH.Parse.
                                if (result.Status == "success")
                                {
                                    dr["RunResult"] = "1";
                                    dr["RunResulCWMg"] = Language.Get("Lang.RunSuccess");
                                }
                                else
                                {
                                    dr["RunResult"] = "2";
                                    dr["RunResulCWMg"] = EH.Parse(result.Message);
                                }
                            }));

                        }
                        if (!string.IsNullOrEmpty(strFail))
                        {
                            MessageBox.Show(Language.Get("Lang.RunFailed") + strFail);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // An exception stops the loop at the current row; rows handled earlier keep
                    // their written results and later rows keep their old values.
                    MessageBox.Show(exception.Message);
                }
            };
            // Runs after DoWork ends in every case, including the early return and the caught
            // exception.
            worker.RunWorkerCompleted += (sender, e) =>
            {
                IsLoading = false; return;
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Scans the OutboundStatus entries and returns the Value of the first one whose Name
        /// equals the given text exactly; it returns null when there is no match, including for a
        /// null or empty string.
        /// </summary>
        private int? GetStatus(string status)
        {
            foreach (var item in new OutboundStatus().ProvideValue())
            {
                if (item.Name == status)
                {
                    return item.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// 加载事件
        /// </summary>
        public void Loaded(DataGrid dg)
        {
            // Stored for the grid-based commands; calling Loaded again replaces the grid and
            // appends the ParaRows waybills a second time.
            _dataGrid = dg;

            // ParaRows has to be set before the window loads; if it is set later, no rows are
            // seeded.
            if (ParaRows != null)
            {
                foreach (DataRow item in ParaRows)
                {
                    // Only the waybill number is copied into each new row; every other column,
                    // IsSelected included, is left DBNull until it is edited.
                    DataRow newDR = this.Data.NewRow();
                    newDR["WAYBILL_NUM"] = item["WAYBILL_NUM"];
                    this.Data.Rows.Add(newDR);

                }

            }
        }

        /// <summary>
        /// 取消及关闭窗体
        /// </summary>
        /// <param name="win"></param>
        public void Cancel(Window win)
        {
            // Closes the window that the view passes as the command parameter; nothing is sent and
            // the table is left as it is.
            win.Close();
        }
        /// <summary>
        /// 删除多行
        /// </summary>
        public void DeleteRow()
        {
            // Selection is by cell, so a row with several selected cells shows up several times;
            // the set keeps one entry for each row.
            HashSet<DataRow> rows = new HashSet<DataRow>();
            foreach (DataGridCellInfo item in _dataGrid.SelectedCells)
            {
                // Each grid item is a DataRowView over Data, and its Row is the actual table row
                // to remove.
                DataRow row = (item.Item as DataRowView).Row;
                if (!rows.Contains(row)) { rows.Add(row); }
            }
            // Rows are removed only after the selection has been read completely, since each
            // removal changes the grid and its selected cells.
            foreach (DataRow item in rows)
            {
                Data.Rows.Remove(item);

            }
        }
        /// <summary>
        /// 键盘粘贴
        /// </summary>
        public void KeyDownPaste()
        {
            // Reorders the table's columns to match the grid's display order by pairing each grid
            // column's SortMemberPath with a column name; after this, a DisplayIndex can be used
            // directly as a column ordinal in the paste below.
            foreach (var item in _dataGrid.Columns)
            {
                foreach (DataColumn columnItem in Data.Columns)
                {
                    if (columnItem.ColumnName == item.SortMemberPath)
                    {
                        // Grid columns whose SortMemberPath matches no table column are skipped
                        // and leave the order of the remaining columns unchanged.
                        columnItem.SetOrdinal(item.DisplayIndex);
                        break;
                    }

                }


            }
            // Null means the clipboard was empty or could not be read, and then nothing is pasted.
            var excelList = GetExcelPaste();

            if (excelList != null)
            {

                // With no selected cell, pasting starts at the first row and first column.
                int dataIndex = 0;
                int coulumnIndex = 0;
                var cellInfoList = _dataGrid.SelectedCells;

                if (cellInfoList.Count > 0)
                {
                    var cellInfo = cellInfoList[0];
                    // The first selected cell anchors the paste: its row position in the table and
                    // its grid display index, which matches the table ordinal after the reordering
                    // above.
                    dataIndex = Data.Rows.IndexOf((cellInfo.Item as DataRowView).Row);
                    coulumnIndex = cellInfo.Column.DisplayIndex;
                }


                // Example: anchor at row 2, display index 1, clipboard "A\tB\nC\tD" writes A and B
                // to row 2 columns 1 and 2, then C and D to row 3; if the table has only three
                // rows, one row is added for the second line.
                for (int i = 0; i < excelList.Count; i++)
                {
                    // Rows are added on demand, so a paste longer than the table extends it
                    // instead of failing; the new rows are blank, with IsSelected DBNull.
                    if (dataIndex >= Data.Rows.Count)
                    {
                        Data.Rows.Add(Data.NewRow());
                    }
                    // Every clipboard line starts again at the anchor column.
                    int columnIndex = coulumnIndex;
                    for (int j = 0; j < excelList[i].Length; j++)
                    {
                        try
                        {
                            // Cells that go past the last table column are dropped for that line,
                            // and pasting moves on to the next line.
                            if (columnIndex >= Data.Columns.Count)
                            {
                                break;
                            }

                            // Trim also removes the "\r" left at the end of each line when the
                            // clipboard text uses "\r\n" line breaks and is split only on "\n".
                            Data.Rows[dataIndex][columnIndex] = excelList[i][j].Trim();

                        }
                        catch (Exception)
                        {

                        }
                        // Still advances after a failed cell, so later cells on the same line land
                        // in their own columns.
                        columnIndex++;

                    }
                    dataIndex++;
                }
            }
        }


        /// <summary>
        /// 清楚数据
        /// </summary>
        public void Clear()
        {
            // Removes every row but keeps the columns, so the grid binding and the schema stay
            // intact.
            Data.Clear();
        }


        /// <summary>
        /// 导出excel
        /// </summary>
        public void Export()
        {
            // Exports only what the grid shows as text columns; any failure is written to the
            // console, and no message is shown to the user.
            try
            {
                var grid = _dataGrid;
                System.Collections.IList selectItems = grid.SelectedItems;

                // The exported table is the one behind the grid's DataView, so all of its rows are
                // included whatever the grid selection.
                DataTable data = (grid.ItemsSource as DataView).Table;

                List<ExcelGridTextColumn> columns = new List<ExcelGridTextColumn>();
                // Checkbox and other non-text columns are left out of the export.
                foreach (System.Windows.Controls.DataGridColumn item in grid.Columns)
                {
                    if (item is System.Windows.Controls.DataGridTextColumn)
                    {
                        DataGridTextColumn textColumn = item as DataGridTextColumn;
                        string header = item.Header.ToString();
                        string path = "";
                        // The binding path names the table column, and the grid header becomes the
                        // sheet header for it.
                        if (textColumn != null) path = (textColumn.Binding as System.Windows.Data.Binding).Path.Path.ToString();
                        columns.Add(new ExcelGridTextColumn(header, path));
                    }
                }

                // The localized "ExportData" text is passed as the third argument to
                // ExportUtils.ToExcel.
                ExportUtils.ToExcel(data, columns, Language.Get("Lang.ExportData"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

        }

        /// <summary>
        /// 导入excel
        /// </summary>
        public void Import()
        {
            var openFileDlg = new Microsoft.Win32.OpenFileDialog();
            // Only .xls and .xlsx files are offered; a cancelled dialog returns false or null and
            // nothing happens.
            openFileDlg.Filter = "Excel文件|*.xls;*.xlsx";
            bool? selected = openFileDlg.ShowDialog();
            if (selected == true)
            {
                // Maps localized sheet headers to table column names; these are the same header
                // and column pairs DownloadTemplate writes, so a filled-in template imports back
                // into the same columns. STATUS is in neither list, so status is entered only by
                // typing or pasting.
                Dictionary<string, string> columnName = new Dictionary<string, string>();
                columnName.Add(Language.Get("Lang.WaybillNumber"), "WAYBILL_NUM");
                columnName.Add(Language.Get("Lang.Memo1"), "MEMO1");
                columnName.Add(Language.Get("Lang.Memo2"), "MEMO2");
                columnName.Add(Language.Get("Lang.Memo3"), "MEMO3");
                columnName.Add(Language.Get("Lang.Memo4"), "MEMO4");
                columnName.Add(Language.Get("Lang.Memo5"), "MEMO5");
                columnName.Add(Language.Get("Lang.Memo"), "MEMO");
                columnName.Add(Language.Get("Lang.OPER_MEMO"), "OPER_MEMO");
                columnName.Add(Language.Get("Lang.ReceivePName"), "RECEIVER_NAME");
                columnName.Add(Language.Get("Lang.ReceiveAddress"), "RECEIVER_ADDR");
                columnName.Add(Language.Get("Lang.ReceiveCity"), "RECEIVER_CITY");
                columnName.Add(Language.Get("Lang.ReceivePostCode"), "RECEIVER_POSTCODE");
                columnName.Add(Language.Get("Lang.ReceiveProvince"), "RECEIVER_PROVINCE");
                columnName.Add(Language.Get("Lang.ReceiveCountry"), "RECEIVER_COUNTRY");
                columnName.Add(Language.Get("Lang.RECEIVER_PHONE"), "RECEIVER_PHONE");
                columnName.Add(Language.Get("Lang.RECEIVER_SMS"), "RECEIVER_SMS");
                columnName.Add(Language.Get("Lang.RECEIVER_IDNUMBER"), "RECEIVER_IDNUMBER");
                columnName.Add(Language.Get("Lang.ReceiverTaxNumber"), "RECEIVER_TAXNUMBER");
                // Dictionary.Add above and this read both run outside the try block, so an error
                // here is not reported through the ExcelError message.
                DataTable dataTale = ExcelHelper.ExcelToTable(openFileDlg.FileName, columnName, "");
                try
                {
                    // Imported rows are appended after the existing ones; nothing already in the
                    // table is replaced.
                    for (int i = 0; i < dataTale.Rows.Count; i++)
                    {
                        DataRow drAdd = Data.NewRow();
                        // Each of the 18 mapped columns is copied as text into a new row;
                        // IsSelected, the result columns and STATUS are left DBNull.
                        drAdd["WAYBILL_NUM"] = dataTale.Rows[i]["WAYBILL_NUM"] == null ? "" : dataTale.Rows[i]["WAYBILL_NUM"].ToString();
                        drAdd["MEMO1"] = dataTale.Rows[i]["MEMO1"] == null ? "" : dataTale.Rows[i]["MEMO1"].ToString();
                        drAdd["MEMO2"] = dataTale.Rows[i]["MEMO2"] == null ? "" : dataTale.Rows[i]["MEMO2"].ToString();
                        drAdd["MEMO3"] = dataTale.Rows[i]["MEMO3"] == null ? "" : dataTale.Rows[i]["MEMO3"].ToString();
                        drAdd["MEMO4"] = dataTale.Rows[i]["MEMO4"] == null ? "" : dataTale.Rows[i]["MEMO4"].ToString();
                        drAdd["MEMO5"] = dataTale.Rows[i]["MEMO5"] == null ? "" : dataTale.Rows[i]["MEMO5"].ToString();
                        drAdd["MEMO"] = dataTale.Rows[i]["MEMO"] == null ? "" : dataTale.Rows[i]["MEMO"].ToString();
                        drAdd["OPER_MEMO"] = dataTale.Rows[i]["OPER_MEMO"] == null ? "" : dataTale.Rows[i]["OPER_MEMO"].ToString();
                        drAdd["RECEIVER_NAME"] = dataTale.Rows[i]["RECEIVER_NAME"] == null ? "" : dataTale.Rows[i]["RECEIVER_NAME"].ToString();
                        drAdd["RECEIVER_ADDR"] = dataTale.Rows[i]["RECEIVER_ADDR"] == null ? "" : dataTale.Rows[i]["RECEIVER_ADDR"].ToString();
                        drAdd["RECEIVER_CITY"] = dataTale.Rows[i]["RECEIVER_CITY"] == null ? "" : dataTale.Rows[i]["RECEIVER_CITY"].ToString();
                        drAdd["RECEIVER_POSTCODE"] = dataTale.Rows[i]["RECEIVER_POSTCODE"] == null ? "" : dataTale.Rows[i]["RECEIVER_POSTCODE"].ToString();
                        drAdd["RECEIVER_PROVINCE"] = dataTale.Rows[i]["RECEIVER_PROVINCE"] == null ? "" : dataTale.Rows[i]["RECEIVER_PROVINCE"].ToString();
                        drAdd["RECEIVER_COUNTRY"] = dataTale.Rows[i]["RECEIVER_COUNTRY"] == null ? "" : dataTale.Rows[i]["RECEIVER_COUNTRY"].ToString();
                        drAdd["RECEIVER_PHONE"] = dataTale.Rows[i]["RECEIVER_PHONE"] == null ? "" : dataTale.Rows[i]["RECEIVER_PHONE"].ToString();
                        drAdd["RECEIVER_SMS"] = dataTale.Rows[i]["RECEIVER_SMS"] == null ? "" : dataTale.Rows[i]["RECEIVER_SMS"].ToString();
                        drAdd["RECEIVER_IDNUMBER"] = dataTale.Rows[i]["RECEIVER_IDNUMBER"] == null ? "" : dataTale.Rows[i]["RECEIVER_IDNUMBER"].ToString();
                        drAdd["RECEIVER_TAXNUMBER"] = dataTale.Rows[i]["RECEIVER_TAXNUMBER"] == null ? "" : dataTale.Rows[i]["RECEIVER_TAXNUMBER"].ToString();
                        Data.Rows.Add(drAdd);
                    }
                }
                catch (Exception ex)
                {
                    // A failure partway through keeps the rows already added before it.
                    MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);

                }

            }
        }
        /// <summary>
        /// 下载模拟
        /// </summary>
        public void DownloadTemplate()
        {
            // Writes an empty workbook whose headers are the localized names of the 18 importable
            // columns, in the same order as the Import mapping, under the localized
            // "BatchUpdateTemplate" name.
            ExportUtils.DownloadTemplate(
                new List<ExcelGridTextColumn>(){
                    new ExcelGridTextColumn(Language.Get("Lang.WaybillNumber"),"WAYBILL_NUM"),
                    new ExcelGridTextColumn(Language.Get("Lang.Memo1"),"MEMO1"),
                    new ExcelGridTextColumn(Language.Get("Lang.Memo2"),"MEMO2"),
                    new ExcelGridTextColumn(Language.Get("Lang.Memo3"),"MEMO3"),
                    new ExcelGridTextColumn(Language.Get("Lang.Memo4"),"MEMO4"),
                    new ExcelGridTextColumn(Language.Get("Lang.Memo5"),"MEMO5"),
                    new ExcelGridTextColumn(Language.Get("Lang.Memo"),"MEMO"),
                    new ExcelGridTextColumn(Language.Get("Lang.OPER_MEMO"),"OPER_MEMO"),
                    new ExcelGridTextColumn(Language.Get("Lang.ReceivePName"),"RECEIVER_NAME"),
                    new ExcelGridTextColumn(Language.Get("Lang.ReceiveAddress"),"RECEIVER_ADDR"),
                    new ExcelGridTextColumn(Language.Get("Lang.ReceiveCity"),"RECEIVER_CITY"),
                    new ExcelGridTextColumn(Language.Get("Lang.ReceivePostCode"),"RECEIVER_POSTCODE"),
                    new ExcelGridTextColumn(Language.Get("Lang.ReceiveProvince"),"RECEIVER_PROVINCE"),
                    new ExcelGridTextColumn(Language.Get("Lang.ReceiveCountry"),"RECEIVER_COUNTRY"),
                    new ExcelGridTextColumn(Language.Get("Lang.RECEIVER_PHONE"),"RECEIVER_PHONE"),
                    new ExcelGridTextColumn(Language.Get("Lang.RECEIVER_SMS"),"RECEIVER_SMS"),
                    new ExcelGridTextColumn(Language.Get("Lang.RECEIVER_IDNUMBER"),"RECEIVER_IDNUMBER"),
                    new ExcelGridTextColumn(Language.Get("Lang.ReceiverTaxNumber"),"RECEIVER_TAXNUMBER")
                }
            , Language.Get("Lang.BatchUpdateTemplate"));
        }
        /// <summary>
        /// 获取剪粘板的中数据
        /// </summary>
        /// <returns></returns>
        public List<string[]> GetExcelPaste()
        {
            // Turns clipboard text into rows of cells: lines split on "\n" and cells on tab, which
            // is how spreadsheet copies are laid out.
            try
            {
                List<string[]> list = new List<string[]>();
                string transferedString1 = System.Windows.Clipboard.GetText();
                // An empty clipboard returns null rather than an empty list, and KeyDownPaste
                // checks for that.
                if (string.IsNullOrEmpty(transferedString1))
                {
                    return null;
                }
                // Trimming the whole text first drops the line break at the end of a spreadsheet
                // copy, so no empty last row is pasted. Example: "a\tb\r\nc\td\r\n" becomes the
                // lines "a\tb\r" and "c\td".
                string[] array_Store = transferedString1.Trim().Split('\n');

                for (int i = 0; i < array_Store.Length; i++)
                {
                    // Every line is kept even when its cell count differs from the others;
                    // KeyDownPaste writes as many cells as each line has.
                    string[] strs = array_Store[i].Split('\t');
                    list.Add(strs);
                }
                return list;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }
    }
}
