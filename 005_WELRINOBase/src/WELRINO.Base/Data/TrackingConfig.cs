/*
 * Queries T_TRACKING_CONFIG directly through DataRequest for its code and name columns and returns
 * them as string choices. The list is always headed by a "None" entry with an empty Value.
 */
using Common;
using Common.Models;
using Common.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using WELRINO.Base.Include.DataAccess;

namespace WELRINO.Base.Data {
    public class TrackingConfig : CollectionMarkupExtension<StringEntry> {
        public override IList<StringEntry> ProvideValue() {
            string sql = @"select t.code,t.name from T_TRACKING_CONFIG t";
            DataTable dt = DataRequest.Query(sql);
            // The array has one extra slot. Index 0 holds None and table row i goes to index i +
            // 1, so three rows give four entries. Optional is not read here, so the None entry is
            // added in every case.
            StringEntry[] entry3 = new StringEntry[dt.Rows.Count + 1];
            entry3[0] = new StringEntry() { Value = "", Name = Language.Get("Lang.None") };
            for (int i = 0; i < dt.Rows.Count; i++) {
                // The query lists its columns in lower case but reads CODE and NAME. DataRow
                // lookup by name also matches a column whose name differs only in case, so either
                // casing resolves.
                string id = Converter.Convert<string>(dt.Rows[i]["CODE"]);
                string account = Converter.Convert<string>(dt.Rows[i]["NAME"]);
                entry3[i + 1] = new StringEntry {
                    Value = id,
                    Name = account
                };
            }
            List<StringEntry> entrys = entry3.ToList();
            return entrys;
        }
    }
}
