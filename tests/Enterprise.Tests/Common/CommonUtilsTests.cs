/*
 * Tests the Common helpers: fresh IsSelected columns, weekday arithmetic, an Excel export read
 * back under renamed headers, settings saved to and read from a folder, and the ordering of
 * Column. The Excel file and the settings folder live under the temp path with GUID names and are
 * deleted in finally blocks, where the static SerializeUtils.Folder is also restored.
 */
using Common.Export;
using Common.Ext.Models;
using Common.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Xunit;

namespace Enterprise.Tests.Common
{
    public class CommonUtilsTests
    {
        [Fact]
        public void SelectionColumnsAreFreshEachTime()
        {
            var first = new DataTable();
            var second = new DataTable();
            first.Columns.Add(DataColumnUtils.IsSelectedDefaultFalse);
            second.Columns.Add(DataColumnUtils.IsSelectedDefaultFalse);
            // Each property read must build a new DataColumn, since a column can belong to only
            // one DataTable.
            Assert.NotSame(first.Columns["IsSelected"], second.Columns["IsSelected"]);
            Assert.Equal(false, first.Rows.Add().ItemArray[0]);
            // Column names are unique within a table, so the old IsSelected column is removed
            // before the true-default one is added.
            second.Columns.Remove("IsSelected");
            second.Columns.Add(DataColumnUtils.IsSelectedDefaultTrue);
            Assert.Equal(true, second.Rows.Add().ItemArray[0]);
        }

        [Fact]
        public void AddWeekdaysSkipsTheWeekend()
        {
            var friday = new DateTime(2024, 3, 1);
            // From a Friday, one weekday lands on the next Monday and five on the next Friday;
            // going back two from a Monday gives the Thursday before.
            Assert.Equal(new DateTime(2024, 3, 4), DateUtils.AddWeekdays(friday, 1));
            Assert.Equal(new DateTime(2024, 3, 8), DateUtils.AddWeekdays(friday, 5));
            Assert.Equal(new DateTime(2024, 2, 29), DateUtils.AddWeekdays(new DateTime(2024, 3, 4), -2));
        }

        [Fact]
        public void ExcelExportReadsBackThroughTheHeaderMap()
        {
            var table = new DataTable();
            table.Columns.Add("WAYBILL_NUM", typeof(string));
            table.Columns.Add("STATUS", typeof(decimal));
            table.Rows.Add("W001", 1m);
            table.Rows.Add("W002", 2m);
            var columns = new List<ExcelGridTextColumn>
            {
                new ExcelGridTextColumn("Waybill", "WAYBILL_NUM"),
                new ExcelGridTextColumn("State", "STATUS", value => Convert.ToInt32(value) == 1 ? "Open" : "Closed")
            };
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            try
            {
                // The export writes the headers Waybill and State, turning a STATUS of 1 into
                // "Open" through that column's converter.
                ExcelHelper.TableToExcel(table, columns, path);
                var map = new Dictionary<string, string> { { "Waybill", "NO" }, { "State", "STATE" }, { "Memo", "MEMO" } };
                // The map renames the sheet headers to NO and STATE; Memo has no sheet column yet
                // still appears, filled with DBNull.
                DataTable read = ExcelHelper.ExcelToTable(path, map, "");
                Assert.Equal(2, read.Rows.Count);
                Assert.Equal("W002", read.Rows[1]["NO"]);
                Assert.Equal("Open", read.Rows[0]["STATE"]);
                Assert.Equal(DBNull.Value, read.Rows[0]["MEMO"]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SettingsSurviveSaveAndRead()
        {
            string folder = SerializeUtils.Folder;
            SerializeUtils.Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                // The new folder holds no saved file, so reading gives null.
                Assert.Null(SerializeUtils.Deserialize<ColumnSettingModel>());
                var model = new ColumnSettingModel();
                model.Setting["grid"] = new List<Column> { new Column { Header = "Name", Path = "NAME", IsSelected = true, DisplayIndex = 2 } };
                SerializeUtils.Serialize(model);
                var read = SerializeUtils.Deserialize<ColumnSettingModel>();
                Assert.Equal("NAME", read.Setting["grid"][0].Path);
                Assert.Equal(2, read.Setting["grid"][0].DisplayIndex);
            }
            finally
            {
                if (Directory.Exists(SerializeUtils.Folder)) Directory.Delete(SerializeUtils.Folder, true);
                SerializeUtils.Folder = folder;
            }
        }

        [Fact]
        public void ShownColumnsSortFirstByDisplayIndex()
        {
            var columns = new List<Column>
            {
                new Column { Header = "C", IsSelected = false, DisplayIndex = 0 },
                new Column { Header = "B", IsSelected = true, DisplayIndex = 1 },
                new Column { Header = "A", IsSelected = true, DisplayIndex = 0 }
            };
            // Selected columns sort first, then by DisplayIndex: A (selected, 0), B (selected, 1),
            // then the unselected C.
            columns.Sort();
            Assert.Equal(new[] { "A", "B", "C" }, columns.ConvertAll(c => c.Header));
        }
    }
}
