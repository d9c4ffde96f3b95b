/*
 * Returns the role table from DataProvider.LoadRole as a DataTable, optionally with a placeholder
 * first row.
 */
using Common;
using System.Data;

namespace WELRINO.Base.Data {
    public class Role : DataTableMarkupExtension {
        public override DataTable ProvideValue() {
            var table = DataProvider.LoadRole();
            if (Optional) {
                // The new row sets only NAME, and its other columns keep their column defaults.
                // InsertAt(0) places it ahead of every loaded role.
                var row = table.NewRow();
                row["NAME"] = Language.Get("Lang.None");
                table.Rows.InsertAt(row, 0);
            }
            return table;
        }
    }
}
