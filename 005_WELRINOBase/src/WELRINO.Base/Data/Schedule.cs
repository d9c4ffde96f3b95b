/*
 * Turns schedule configuration rows into key/value choices. Each row is named by the language text
 * for "Lang.Enum.Config." followed by its KEY.
 */
using Common;
using Common.Models;
using Common.Utils;
using System.Collections.Generic;

namespace WELRINO.Base.Data {
    public class Schedule : CollectionMarkupExtension<KeyValueEntry> {
        public override IList<KeyValueEntry> ProvideValue() {
            var table = DataProvider.LoadSchedule(null);
            var list = new List<KeyValueEntry>();
            for (var i = 0; i < table.Rows.Count; i++) {
                string key = table.Rows[i]["KEY"].Convert<string>();
                string value = table.Rows[i]["VALUE"].Convert<string>();
                // For example, a row with KEY "A" takes its name from "Lang.Enum.Config.A". If
                // that text is null or empty, the row is skipped, so the list can be shorter than
                // the table.
                string text = Language.Get("Lang.Enum.Config." + key);
                if (!string.IsNullOrEmpty(text)) {
                    list.Add(new KeyValueEntry() { Key = key, Value = value, Name = text });
                }
            }
            // With Optional, the None entry carries no Key or Value and comes before every named
            // row.
            if (Optional) { list.Insert(0, new KeyValueEntry() { Name = Language.Get("Lang.None") }); }
            return list;
        }
    }
}
