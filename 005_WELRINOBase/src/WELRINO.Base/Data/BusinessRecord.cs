/*
 * Supplies a two-item list of string-valued choices, each shown through a localized name from
 * Language.Get, and prepends a blank none entry when Optional is set.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    public class BusinessRecord : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var list = new StringEntry[]
            {
                new StringEntry {Value = "Record", Name = Language.Get("Lang.Enum.BusinessRecord.Record")},
                new StringEntry {Value = "NoRecord", Name = Language.Get("Lang.Enum.BusinessRecord.NoRecord")},
            }.ToList();

            if (Optional)
            {
                // The placeholder at index 0 gets only a localized name and no Value.
                list.Insert(0, new StringEntry {Name = Language.Get("Lang.None")});
            }

            return list;
        }
    }
}
