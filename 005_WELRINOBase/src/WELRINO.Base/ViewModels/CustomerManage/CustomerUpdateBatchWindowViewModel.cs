/*
 * Drives a batch-update grid for clients: rows of client name, settler, customer service and memo
 * are entered by adding lines, importing an Excel file or pasting tab-separated clipboard text.
 * Save then posts one /client/update request per row and writes the outcome back into that row.
 * Each row's client name is resolved to an id against a client list loaded in the constructor;
 * rows with unknown names are marked failed without a request. The DataGrid reaches the view model
 * through LoadedCommand, and KeyDownPaste and DeleteRow rely on it having run first. Which fields
 * are sent depends on column settings stored per grid id, with built-in defaults when none exist.
 */
using Common.Export;
using Common.Ext;
using Common.Ext.Models;
using Common.Utils;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using WELRINO.Base.Models;
using static System.Net.Mime.MediaTypeNames;
using MK=Common.Ext.ColumnManager;

namespace WELRINO.Base.ViewModels.CustomerManage
{
    public class CustomerUpdateBatchWindowViewModel : NotificationObject
    {
        public DelegateCommand KeyDownPasteCommand { get; set; }
        public DelegateCommand DeleteRowCommand { get; set; }
        public DelegateCommand<DataGrid> LoadedCommand { get; set; }
        public DelegateCommand<DataGrid> DownLoadTemplateCommand { get; set; }
        public DelegateCommand<DataGrid> SaveCommand { get; set; }
        public DelegateCommand<string> MenuCommand { get; set; }
        /// <summary>
        /// Cached client list used to turn names into ids; SelectIdByName reloads it when it is
        /// null.
        /// </summary>
        private IList<ClientModel> ClientData;
        private DataGrid _dataGrid;
        /// <summary>
        /// Backing table for Data; the row-editing methods work on it directly, and replacing it
        /// through the Data setter is what makes the grid rebind.
        /// </summary>
        public  DataTable _data;
        /// <summary>
        /// Bound setting read by Save for each mapped field; it starts false.
        /// </summary>
        public bool? IsChecked
        {
            get => _IsChecked;
            set { _IsChecked = value; RaisePropertyChanged("IsChecked"); }
        }
        bool? _IsChecked = false;
        public DataTable Data
        {
            get => _data;
            set { _data = value; RaisePropertyChanged("Data"); }
        }



        /// <summary>
        /// Builds the grid's table with a selection column, the four editable text columns and the
        /// two result columns that Save fills in, then loads the client list once for name lookup.
        /// </summary>
        public CustomerUpdateBatchWindowViewModel()
        {
            DownLoadTemplateCommand = new DelegateCommand<DataGrid>(DownLoadTemplate);
            MenuCommand=new DelegateCommand<string>(Meun);
            SaveCommand = new DelegateCommand<DataGrid>(Save);
            KeyDownPasteCommand = new DelegateCommand(KeyDownPaste);
            DeleteRowCommand = new DelegateCommand(DeleteRow);
            LoadedCommand=new DelegateCommand<DataGrid>(Loaded);
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add(DataColumnUtils.IsSelected);
            dataTable.Columns.Add("ClientName",typeof(string));
            dataTable.Columns.Add("Settler",typeof(string));
            dataTable.Columns.Add("CustomerService1", typeof(string));
            dataTable.Columns.Add("ClientMemo", typeof(string));
            dataTable.Columns.Add("RunResult",typeof(string));
            dataTable.Columns.Add("RunResultMsg",typeof(string));
            this.Data  = dataTable;
            this.ClientData = new Data.Client().ProvideValue();
        }
        /// <summary>
        /// Keeps the grid so paste and delete can read its selection and column order; until this
        /// runs, KeyDownPaste has no grid to use and DeleteRow does nothing.
        /// </summary>
        private void Loaded(DataGrid dg)
        {
            this._dataGrid = dg;
        }
        /// <summary>
        /// Handles the menu actions by their string parameter: AddLine, Import and Clear; any other
        /// value does nothing.
        /// </summary>
        public void Meun(string parameter)
        {
            if (parameter == "AddLine")
            {
                DataRow row = this.Data.NewRow();
                row["IsSelected"] = false;
                this.Data.Rows.Add(row);
                // Copying the view into a new table and assigning it through the setter raises the
                // Data notification, so the grid rebinds and shows the added row.
                this.Data = this.Data.DefaultView.ToTable();
            }
            if (parameter == "Import")
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = "Excel文件|*.xls;*.xlsx";
                if (openFileDialog.ShowDialog() == true)
                {
                    // Maps each localised Excel header to the internal column name ExcelHelper
                    // should produce, so the sheet must use the headers of the current language.
                    var dic = new Dictionary<string, string>();
                    dic.Add(Language.Get("Lang.ClientName"), "ClientName");
                    dic.Add(Language.Get("Lang.Settler"), "Settler");
                    dic.Add(Language.Get("Lang.CustomerService1"), "CustomerService1");
                    dic.Add(Language.Get("Lang.CustomerFeature"), "Feature");
                   dic.Add(Language.Get("Lang.ClientMemo"), "ClientMemo");

                    DataTable collection = ExcelHelper.ExcelToTable(openFileDialog.FileName, dic, "");

                    try
                    {
                        // Import replaces the grid contents instead of appending. Only the four
                        // text columns are copied, so a Feature value read from the sheet is not
                        // kept, and if a row fails, rows already copied stay in the table.
                        this.Data?.Clear();
                        for (int i = 0; i < collection.Rows.Count; i++)
                        {
                            DataRow rows = this.Data.NewRow();
         

                            rows["ClientName"] = collection.Rows[i]["ClientName"] == null ? "" : collection.Rows[i]["ClientName"].ToString();
                            rows["Settler"] = collection.Rows[i]["Settler"] == null ? "" : collection.Rows[i]["Settler"].ToString();
                            rows["CustomerService1"] = collection.Rows[i]["CustomerService1"] == null ? "" : collection.Rows[i]["CustomerService1"].ToString();
                            rows["ClientMemo"] = collection.Rows[i]["ClientMemo"] == null ? "" : collection.Rows[i]["ClientMemo"].ToString();
                            rows["IsSelected"] = false;
                      
                            this.Data.Rows.Add(rows);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(Language.Get("Lang.ExcelError") + ex.Message);
                        return;
                    }
                }
            }
            // Clear empties the rows but keeps the same table instance and columns.
            if (parameter == "Clear")
            {
                this.Data.Clear();
            }
        }
        /// <summary>
        /// Exports an empty Excel template whose columns come from the saved column settings for
        /// this grid's id, falling back to five built-in columns when there are none.
        /// </summary>
        public void DownLoadTemplate(DataGrid grid)
        {
            string id = (string)grid.GetValue(ColumnManager.IdProperty);
            ColumnSettingModel model = SerializeUtils.Deserialize<ColumnSettingModel>();
            List<Column> columns = new List<Column>();
            if (model != null && id != null && model.Setting.ContainsKey(id))
            {
                columns = model.Setting[id];
            }
            List<ExcelGridTextColumn> excelgridTextColumn = new List<ExcelGridTextColumn>();
            foreach (Column item in columns)
            {
                excelgridTextColumn.Add(new ExcelGridTextColumn(item.Header, item.Path));
            }
            if (excelgridTextColumn.Count.Equals(0))
            {
                excelgridTextColumn.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientName"), "ClientName"));
                excelgridTextColumn.Add(new ExcelGridTextColumn(Language.Get("Lang.Settler"), "SettlementPerson"));
                excelgridTextColumn.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerService1"), "CustomerService1"));
                excelgridTextColumn.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerFeature"), "Feature"));
                excelgridTextColumn.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientMemo"), "Memo"));

            }
            Common.Utils.ExportUtils.DownloadTemplate(excelgridTextColumn, Language.Get("Lang.CustomerMixedChangeTemplate"));
        }
        /// <summary>
        /// Builds a map from request field names to table columns. For each row it then resolves
        /// the client id, posts only the mapped fields plus id, and records RunResult "1" with a
        /// success text or "2" with the reason. An exception anywhere in the loop stops the
        /// remaining rows and shows the full exception text.
        /// </summary>
        public void Save(DataGrid grid)
        {
            try
            {


                string id = (string)grid.GetValue(ColumnManager.IdProperty);

                ColumnSettingModel columnModel = SerializeUtils.Deserialize<ColumnSettingModel>();
                List<Column> columns = new List<Column>();
                if (columnModel != null && id != null && columnModel.Setting.ContainsKey(id))
                {
                    columns = columnModel.Setting[id];
                }
                List<ExcelGridTextColumn> excelTextColumns = new List<ExcelGridTextColumn>();
                foreach (Column item in columns)
                {
                    excelTextColumns.Add(new ExcelGridTextColumn(item.Header, item.Path));
                }
                // Without saved settings the defaults give settler, customer service, feature and
                // memo; client name is not in the list because it is used only to find the id.
                if (excelTextColumns.Count.Equals(0))
                {
                    excelTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.Settler"), "SettlementPerson"));
                    excelTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerService1"), "CustomerService1"));
                    excelTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.CustomerFeature"), "Feature"));
                    excelTextColumns.Add(new ExcelGridTextColumn(Language.Get("Lang.ClientMemo"), "Memo"));
                }
              
                // Mapping goes by header text, so a configured column is sent only when its header
                // equals one of these localised names; for example a settings list holding only
                // the memo header yields just memo.
                var columnMapper = new Dictionary<string, string>();
                foreach(ExcelGridTextColumn column in excelTextColumns)
                {
                    if (((ExcelGridColumn)column).ColumnName == Language.Get("Lang.Settler"))
                    {
                        columnMapper.Add("settlerName", "Settler");
                    }
                    if (((ExcelGridColumn)column).ColumnName == Language.Get("Lang.CustomerService1"))
                    {
                        columnMapper.Add("serviceUserName", "CustomerService1");
                    }
                    // feature is mapped only when Data has a Feature column, which the table built
                    // in the constructor does not have.
                    if (((ExcelGridColumn)column).ColumnName == Language.Get("Lang.CustomerFeature") && this.Data.Columns.Contains("Feature"))
                    {
                        columnMapper.Add("feature", "Feature");
                    }
                    if (((ExcelGridColumn)column).ColumnName == Language.Get("Lang.ClientMemo"))
                    {
                        columnMapper.Add("memo", "ClientMemo");
                    }
                }
                foreach (DataRow dw in this.Data.Rows)
                {

                 
                    var name  =Converter.Convert<string>(dw["ClientName"]);
                   
                    // Rows whose name matches no client get RunResult "2" and no request is sent.
                    var clientId = SelectIdByName(name);
                    if (clientId==null)
                    {
                        dw["RunResult"] = "2";
                        dw["RunResultMsg"] = Language.Get("Lang.Alert.NotExist",Language.Get("Lang.ClientName"));
                        continue;
                      
                    }
                
                  

                    // Each request carries the resolved id plus one entry per mapped field, so
                    // with the defaults a row sends id, settlerName, serviceUserName and memo.
                    var dic = new Dictionary<string, object>();
                        dic.Add("id", clientId);

                   foreach(var item in columnMapper)
                    {
                        // IsChecked picks how a null cell value is sent: false keeps it as JSON
                        // null, true replaces it with an empty string.
                        if (IsChecked == false)
                        {
                            dic.Add($"{item.Key}", (Converter.Convert<string>(dw[$"{item.Value}"]) == null ? null : Converter.Convert<string>(dw[$"{item.Value}"])));
                        }
                        else {
                            dic.Add($"{item.Key}", (Converter.Convert<string>(dw[$"{item.Value}"]) == null ? "" : Converter.Convert<string>(dw[$"{item.Value}"])));
                       
                        }
                    }

                  

                    string json = JsonConvert.SerializeObject(dic);
                    var ret = DataRequest.Post<int?>("/client/update", json,300000);
                    // A null response is recorded as a timeout; otherwise the server's own message
                    // is stored for a failed row.
                    if (ret==null)
                    {
                        dw["RunResult"] = "2";
                        dw["RunResultMsg"] = "连接超时";
                    }
                   
                    else if (ret.Status == "success")
                    {
                        dw["RunResult"] = "1";
                        dw["RunResultMsg"] = Language.Get("Lang.RunSuccess");
                    }
                    else
                    {
                        dw["RunResult"] = "2";
                        dw["RunResultMsg"] = ret.Message;
                       
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the id of the first client whose Name equals name exactly and case-sensitively,
        /// in list order, or null when no client matches.
        /// </summary>
        public int? SelectIdByName(string name)
        {
            // Loads the list on demand when the cached copy is null.
            if (ClientData == null)
            {
                ClientData = new Data.Client().ProvideValue();
            }
            var data = ClientData?.Where(i => i.Name == (name ?? "")).ToArray();
            if (data.Length < 0)
            {
                return null;
            }
            var hasData = ClientData.Where(i => i.Name == name).ToArray();
            if (hasData.Count() > 0)
            {
                return Converter.Convert<int?>(hasData[0].Id);
            }


            return null;
        }
        /// <summary>
        /// Pastes clipboard text into the table starting at the first selected cell, or at row 0,
        /// column 0 when nothing is selected, adding rows as needed and marking each pasted row.
        /// </summary>
        public  void KeyDownPaste()
        {

            // Reorders the table's columns to the grid's display order, matching by
            // SortMemberPath, so the column indexes used below follow what the user sees.
            foreach (var cc in _dataGrid.Columns)
            {
                foreach (DataColumn dd in Data.Columns)

                {
                    if (dd.ColumnName == cc.SortMemberPath)
                    {
                        
                        dd.SetOrdinal(cc.DisplayIndex);
                        break;
                       
                    }
                }
            }


            var data= GetExcelPaste();
            if (data!=null)
            {
                int rowindex = 0;
                var colindex = 0;
                var cell = _dataGrid.SelectedCells;

                if (cell.Count>0)
                {

                    var currentCell = cell[0];
                  
                     rowindex = Data.Rows.IndexOf((currentCell.Item as DataRowView).Row);
                     colindex = currentCell.Column.DisplayIndex;

                    
                }
                // Each clipboard line fills one table row. For example, with the first selected
                // cell on row 2 at display index 1, the text A tab B, newline, C tab D writes A
                // and B into columns 2 and 3 of row 2, and C and D into the same columns of row 3.
                for (int i = 0; i < data.Count; i++)
                {
                    // Past the last row a new empty row is appended, so a paste near the bottom
                    // grows the table.
                    if (rowindex >= Data.Rows.Count)
                    {
                        Data.Rows.Add(Data.NewRow());
                    }
              var currentCol = colindex;

                    // Index 0 gets True to mark the row, and cell values go one index to the right
                    // of currentCol.
                    Data.Rows[rowindex][0] = "True";

                        for (int j = 0; j < data[i].Length; j++)
                    {
                        try
                        {

                            if (currentCol >= Data.Columns.Count)
                                break;
                           
                            // Trim also removes the carriage return left at line ends when the
                            // clipboard uses CRLF breaks.
                            Data.Rows[rowindex][currentCol+1] = data[i][j].Trim();
                        }
                        catch (Exception e) 
                        {
                            MessageBox.Show(e.ToString());
                        }
                        currentCol++;
                    }
                  

                    rowindex += 1;
                }
            }
        }
        /// <summary>
        /// Splits clipboard text into rows on newline and cells on tab, the layout Excel puts on
        /// the clipboard; returns null for empty text or on any clipboard error.
        /// </summary>
        public  List<string[]> GetExcelPaste()

        {
            try {
                string text = Clipboard.GetText();
                if (string.IsNullOrEmpty(text))
                {
                    return null;
                }
                // Trimming first drops the trailing line break so no empty last row is produced.
                string[] data = text.Trim().Split('\n');
                List<string[]> excelData = new List<string[]>();

                for (int i = 0; i < data.Length; i++)
                {
                    string[] cells = data[i].Split('\t');
                    excelData.Add(cells);
                }
                return excelData;
            }catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }


        }
        /// <summary>
        /// Removes every row that has at least one selected cell; does nothing when the grid has
        /// not been set.
        /// </summary>
        public void DeleteRow()
        {
            // A row with several selected cells appears once in the set, and rows are collected
            // before removal so the selection is not read while the table changes.
            HashSet<DataRow> deleteRow = new HashSet<DataRow>();
            var cells = _dataGrid?.SelectedCells;
            if (cells == null)
                return;
            foreach (var item in cells)
            {
                DataRow row = (item.Item as DataRowView).Row;
                if (!deleteRow.Contains(row))
                    deleteRow.Add(row);
            }
            foreach (var item in deleteRow)
            {
                this.Data.Rows.Remove(item);
            }

        }
    }
}
