/*
 * Reads and writes Excel workbooks in both formats through NPOI. ExcelToTable turns the header row
 * into column positions with a caller's map. It then copies each row's cells as text into a
 * string-typed DataTable. TableToExcel writes a header row of export column names, then one row
 * per data item. Each value is taken by binding path, passed through the column's converter, and
 * written typed by SetCell. ExportUtils calls TableToExcel with null data to make header-only
 * templates.
 */
using Common.Export;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Common.Utils
{
    /// <summary>
    /// Excel 读写(NPOI): .xls 与 .xlsx
    /// </summary>
    public static class ExcelHelper
    {
        /// <summary>
        /// 读取第一张(或名为 sheet 的)工作表: 首行是表头, columnMap 把表头映射为列名。
        /// 结果只含映射的列(字符串), 表中没有的表头那一列为空; 空单元格为 DBNull, 全空的行跳过。
        /// </summary>
        public static DataTable ExcelToTable(string path, Dictionary<string, string> columnMap, string sheet = "")
        {
            IWorkbook workbook;
            // Opening with ReadWrite sharing lets a file that another program holds open for
            // writing still be read; the workbook is fully loaded before the stream closes.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                workbook = WorkbookFactory.Create(stream);

            // A named sheet that is absent gives null here, which becomes the exception below.
            ISheet worksheet = string.IsNullOrEmpty(sheet) ? workbook.GetSheetAt(0) : workbook.GetSheet(sheet);
            if (worksheet == null) throw new ArgumentException("Sheet not found: " + sheet);

            var table = new DataTable(worksheet.SheetName);
            // Distinct avoids adding the same column twice when two headers map to one name.
            foreach (var column in columnMap.Values.Distinct())
                table.Columns.Add(column, typeof(string));

            IRow header = worksheet.GetRow(worksheet.FirstRowNum);
            if (header == null) return table;
            var positions = new Dictionary<int, string>();
            // FirstCellNum is -1 for an empty row, and LastCellNum is one past the last cell,
            // hence the bounds.
            for (int c = header.FirstCellNum; c >= 0 && c < header.LastCellNum; c++)
            {
                string title = CellText(header.GetCell(c))?.Trim();
                // Headers not in the map are ignored; if two headers map to one column, the later
                // nonblank cell wins in each row.
                if (title != null && columnMap.TryGetValue(title, out var column)) positions[c] = column;
            }

            // Data starts after the header row; physically missing rows are skipped.
            for (int r = worksheet.FirstRowNum + 1; r <= worksheet.LastRowNum; r++)
            {
                IRow row = worksheet.GetRow(r);
                if (row == null) continue;
                DataRow data = table.NewRow();
                bool empty = true;
                foreach (var position in positions)
                {
                    string text = CellText(row.GetCell(position.Key));
                    // Blank cells leave the column DBNull, and a row with no nonblank mapped cell
                    // is dropped below.
                    if (string.IsNullOrWhiteSpace(text)) continue;
                    data[position.Value] = text;
                    empty = false;
                }
                if (!empty) table.Rows.Add(data);
            }
            return table;
        }

        private static string CellText(ICell cell)
        {
            if (cell == null) return null;
            // For formulas the cached result is used; nothing is recalculated.
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                    {
                        DateTime date = cell.DateCellValue ?? DateTime.FromOADate(cell.NumericCellValue);
                        // A date at midnight is written without its time, for example as
                        // yyyy-MM-dd.
                        return date.TimeOfDay == TimeSpan.Zero ? date.ToString("yyyy-MM-dd") : date.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    // Going through decimal prints whole numbers without a fractional part, for
                    // example 12345 instead of 12345.0.
                    return ((decimal)cell.NumericCellValue).ToString(CultureInfo.InvariantCulture);
                case CellType.Boolean:
                    return cell.BooleanCellValue ? "True" : "False";
                default:
                    // Blank and error cells read as null.
                    return null;
            }
        }

        /// <summary>
        /// 把数据按导出列写成 Excel 文件(.xls 或 .xlsx 由扩展名决定); data 为 DataTable、DataView 或对象集合。
        /// 列的 Converter 先转换取到的值。
        /// </summary>
        internal static void TableToExcel(object data, IList<ExcelGridTextColumn> columns, string path, string sheetName = "Sheet1")
        {
            // Only the .xls extension gives the old binary format; every other path gets .xlsx.
            IWorkbook workbook = path.EndsWith(".xls", StringComparison.OrdinalIgnoreCase) ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(string.IsNullOrWhiteSpace(sheetName) ? "Sheet1" : sheetName);
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < columns.Count; c++)
                header.CreateCell(c).SetCellValue(columns[c].ColumnName);

            // Data rows start at 1, under the header; null data leaves only the header.
            int r = 1;
            foreach (var item in Rows(data))
            {
                IRow row = sheet.CreateRow(r++);
                for (int c = 0; c < columns.Count; c++)
                {
                    object value = ValueOf(item, columns[c].BindingPath);
                    // The converter sees the raw value, which may be null or DBNull.
                    if (columns[c].Converter != null) value = columns[c].Converter(value);
                    SetCell(row.CreateCell(c), value);
                }
            }
            // Create overwrites an existing file at the path.
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                workbook.Write(stream);
        }

        private static IEnumerable Rows(object data)
        {
            switch (data)
            {
                case null: return Enumerable.Empty<object>();
                // Deleted rows are skipped, since reading their values would throw.
                case DataTable table: return table.Rows.Cast<DataRow>().Where(row => row.RowState != DataRowState.Deleted);
                // Enumerating a DataView yields DataRowView items, which ValueOf handles.
                case DataView view: return view;
                case IEnumerable items: return items;
                default: throw new ArgumentException("Cannot export " + data.GetType().Name);
            }
        }

        private static object ValueOf(object item, string path)
        {
            // A missing path, column or key yields null, which leaves the cell empty.
            if (string.IsNullOrEmpty(path)) return null;
            switch (item)
            {
                case DataRow row: return row.Table.Columns.Contains(path) ? row[path] : null;
                case DataRowView view: return view.Row.Table.Columns.Contains(path) ? view[path] : null;
                case IDictionary<string, object> dictionary: return dictionary.TryGetValue(path, out var v) ? v : null;
                default:
                    // Other objects are read by property name, ignoring case.
                    return TypeDescriptor.GetProperties(item).Find(path, true)?.GetValue(item);
            }
        }

        private static void SetCell(ICell cell, object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return;
                case DateTime date:
                    // Dates are written as text in the same form that CellText reads back.
                    cell.SetCellValue(date.TimeOfDay == TimeSpan.Zero ? date.ToString("yyyy-MM-dd") : date.ToString("yyyy-MM-dd HH:mm:ss"));
                    return;
                case bool b:
                    cell.SetCellValue(b);
                    return;
                case decimal _: case double _: case float _: case int _: case long _: case short _: case byte _:
                    // The listed numeric types are stored as numeric cells; other types fall to
                    // the text branch.
                    cell.SetCellValue(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    return;
                default:
                    cell.SetCellValue(value.ToString());
                    return;
            }
        }
    }
}
