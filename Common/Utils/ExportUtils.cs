/*
 * Offers export, template and import actions behind file dialogs. Saving asks for a path, then
 * calls ExcelHelper.TableToExcel. Importing asks for a file, then calls ExcelHelper.ExcelToTable.
 * Cancelling a dialog stops the action: exports write nothing and import returns an empty table
 * with the mapped columns.
 */
using Common.Export;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Common.Utils
{
    /// <summary>
    /// 导出、导入与模板下载(选择文件后用 ExcelHelper 读写)
    /// </summary>
    public static class ExportUtils
    {
        /// <summary>
        /// The .xlsx entry is listed first, so it is the dialog's default type.
        /// </summary>
        private const string ExcelFilter = "Excel 2007|*.xlsx|Excel 97-2003|*.xls";

        /// <summary>
        /// 把数据按导出列保存为用户选择的 Excel 文件; 取消时不做任何事。
        /// </summary>
        public static void ToExcel(DataTable data, List<ExcelGridTextColumn> columns, string name)
        {
            Export(data, columns, name);
        }

        /// <summary>
        /// Returns false when the user cancels; the name is both the suggested file name and the
        /// sheet name.
        /// </summary>
        internal static bool Export(object data, List<ExcelGridTextColumn> columns, string name)
        {
            string path = AskSavePath(name);
            if (path == null) return false;
            ExcelHelper.TableToExcel(data, columns, path, name);
            return true;
        }

        /// <summary>
        /// 生成只有表头(导出列的标题)的导入模板, 保存到用户选择的位置。
        /// </summary>
        public static void DownloadTemplate(List<ExcelGridTextColumn> columns, string name)
        {
            string path = AskSavePath(name);
            if (path == null) return;
            // Null data produces only the header row.
            ExcelHelper.TableToExcel(null, columns, path, name);
        }

        /// <summary>
        /// 把程序目录下现成的模板文件(path, 可不带扩展名)另存到用户选择的位置。
        /// </summary>
        public static void DownloadTemplate(string name, string path)
        {
            // Tries the path as given, then with .xlsx, then with .xls.
            string source = new[] { path, path + ".xlsx", path + ".xls" }.FirstOrDefault(File.Exists);
            if (source == null) throw new FileNotFoundException("Template not found: " + path, path);
            var dialog = new SaveFileDialog
            {
                FileName = name + Path.GetExtension(source),
                Filter = "Excel|*" + Path.GetExtension(source)
            };
            if (dialog.ShowDialog() != true) return;
            // Overwriting is allowed here, because the file was already chosen in the save dialog.
            File.Copy(source, dialog.FileName, true);
        }

        /// <summary>
        /// 让用户选择 Excel 文件并按表头映射读入(见 ExcelHelper.ExcelToTable); 取消时为空表。
        /// </summary>
        public static DataTable ImportExcel(Dictionary<string, string> columnMap)
        {
            var dialog = new OpenFileDialog { Filter = "Excel|*.xlsx;*.xls" };
            if (dialog.ShowDialog() != true)
            {
                // The empty table has the same columns as a real import, so callers can use it the
                // same way.
                var empty = new DataTable();
                foreach (var column in columnMap.Values.Distinct()) empty.Columns.Add(column, typeof(string));
                return empty;
            }
            return ExcelHelper.ExcelToTable(dialog.FileName, columnMap);
        }

        private static string AskSavePath(string name)
        {
            // A null name is suggested as Export.xlsx.
            var dialog = new SaveFileDialog
            {
                FileName = (name ?? "Export") + ".xlsx",
                Filter = ExcelFilter,
                AddExtension = true
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
