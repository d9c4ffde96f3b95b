/*
 * Exports a WPF DataGrid bound to a DataView to a CSV file by copying the grid through the
 * clipboard. If any row has IsSelected true, the grid's current selection is copied as it stands;
 * otherwise, after the user confirms, all cells are copied. The user's earlier clipboard text is
 * saved first and put back once the CSV text has been read. If anything throws, the error is shown
 * and ToExcelNPOI runs instead. That method builds an export column list from the grid's text
 * columns, filtered by the saved column settings for the grid's ColumnManager id, and hands the
 * table to ExportUtils.ToExcel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Ext;
using Common.Ext.Models;
using Common.Utils;
using Microsoft.Win32;
using WELRINO.Base.Data;

namespace WELRINO.Base.Utils
{
    public class ExportAnotherUtils
    {
        public static void ToExcel(DataGrid dg, string defaultFileName)
        {
            // Read before any Copy command overwrites the clipboard, so the user's text can be
            // restored after the CSV payload is read.
            string clip = (string)Clipboard.GetData(DataFormats.Text);
            DataTable dt = (dg.ItemsSource as DataView)?.Table;
            // An unbound grid, a source that is not a DataView, or a table with no rows all stop
            // here with the check-data message.
            if (dt == null || dt.Rows.Count == 0)
            {
                MessageBox.Show(Language.Get("Lang.PleaseCheckTheSata"));
                return;
            }
            try
            {
                // DataTable.Select filters on the IsSelected column; a table without that column
                // makes Select throw, which sends control to the catch and the NPOI fallback.
                if (dt.Select("IsSelected = True").Length == 0)
                {
                    if (MessageBox.Show(Language.Get("Lang.ConfirmExportAll"), Language.Get("Lang.Title.Alert"), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        // Selects every cell, copies it with headers through the standard Copy
                        // command, then clears the selection so the grid looks as before.
                        dg.SelectAllCells();
                        dg.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
                        ApplicationCommands.Copy.Execute(null, dg);
                        dg.UnselectAllCells();
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // Copies whatever cells the grid has selected right now, with the header row.
                    dg.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
                    ApplicationCommands.Copy.Execute(null, dg);
                }
                // With defaultFileName "Orders" the suggested name becomes Orders- followed by
                // today's date as yyyyMMdd; with a blank name it is the date alone.
                string s = DateTime.Now.ToString("yyyyMMdd");

                if (!string.IsNullOrWhiteSpace(defaultFileName))
                {
                    //如果自定义文件名不为空的话
                    s = defaultFileName + "-" + DateTime.Now.ToString("yyyyMMdd");
                }

                //导出
                SaveFileDialog sfd = new SaveFileDialog();

                sfd.FileName = s;
                // AddExtension with DefaultExt appends .csv when the user types a name without an
                // extension.
                sfd.DefaultExt = "csv";
                sfd.Filter = "excel|*.csv";
                sfd.AddExtension = true;
                sfd.RestoreDirectory = true;
                if (sfd.ShowDialog() == true && !string.IsNullOrWhiteSpace(sfd.FileName))
                {
                    // The Copy command put a CSV form on the clipboard; it is read first, then the
                    // earlier text is restored, with null restored as an empty string.
                    string copy = (string)Clipboard.GetData(DataFormats.CommaSeparatedValue);
                    Clipboard.SetText(clip ?? "");
                    string r = "";
                    r = copy;
                    // File.WriteAllText with Encoding.UTF8 writes a byte-order mark at the start
                    // of the file.
                    System.IO.File.WriteAllText(sfd.FileName, r, System.Text.Encoding.UTF8);
                    if (MessageBox.Show(Language.Get("Lang.ExportCompletedOpenNow"), Language.Get("Lang.Title.Alert"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // Process.Start with a file path opens the file in the program associated
                        // with .csv.
                        System.Diagnostics.Process.Start(sfd.FileName);
                    }
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                MessageBox.Show(Language.Get("Lang.ExportFailed") + ":" + Language.Get("Lang.CloseFile") + ":" + msg);
                // Any failure in the clipboard path, such as the target file being held open by
                // another program, falls through to the NPOI export.
                ToExcelNPOI(dg, defaultFileName);

            }
        }


        public static void ToExcelNPOI(DataGrid dg, string defaultFileName)
        {
            try
            {
                DataGrid grid = dg;
                var selectedItems = grid.SelectedItems;

                // Unlike ToExcel, this method does not check the source first; a non-DataView
                // source throws here and ends in the catch.
                DataTable dt = ((DataView)grid.ItemsSource).Table;
                List<Common.Export.ExcelGridTextColumn> exportCols = new List<Common.Export.ExcelGridTextColumn>();
                //获取列配置信息
                string keyValue = (string)grid.GetValue(ColumnManager.IdProperty);
                // The saved column settings are deserialized on each call; when the grid has an id
                // with a stored entry, only the listed columns are exported, and otherwise columns
                // stays empty.
                ColumnSettingModel viewModel2 = SerializeUtils.Deserialize<ColumnSettingModel>();
                List<Column> columns = new List<Column>();
                if (keyValue != null && viewModel2 != null && viewModel2.Setting.ContainsKey(keyValue))
                {
                    //选中的显示字段
                    columns = viewModel2.Setting[keyValue];
                }

                //获取DataGrid列
                foreach (DataGridColumn col in grid.Columns)
                {
                    if (col is DataGridTextColumn)
                    {
                        var column = col as DataGridTextColumn;
                        // The header text becomes the export caption, and the binding path names
                        // the DataTable column whose values are exported.
                        string name = col.Header?.ToString();
                        string head = "";
                        if (column != null) head = (column.Binding as System.Windows.Data.Binding).Path.Path.ToString();

                        if (columns != null && columns.Count > 0)
                        {
                            foreach (var item in columns)
                            {
                                // Matching is by substring, so a saved header "Name" also matches
                                // a grid header "Account Name".
                                if (name.Contains(item.Header.ToString()))
                                {
                                    exportCols.Add(new Common.Export.ExcelGridTextColumn(name, head));
                                }
                            }

                        }
                        else
                        {
                            // With no saved settings, every text column is exported; columns of
                            // other types are skipped in both cases.
                            exportCols.Add(new Common.Export.ExcelGridTextColumn(name, head));
                        }


                    }
                }
                ExportUtils.ToExcel(dt, exportCols, Language.Get("Lang.ExportData"));
            }
            catch (Exception ee)
            {
                string msg = ee.Message;
                MessageBox.Show(Language.Get("Lang.ExportFailed") + ":" + Language.Get("Lang.CloseFile") + ":" + msg);
            }
        }




    }
}
