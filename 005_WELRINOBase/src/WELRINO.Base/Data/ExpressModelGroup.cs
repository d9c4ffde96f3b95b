/*
 * Reads the NAME column of each row from DataProvider.LoadExpressModelGroup into a StringEntry and
 * returns them in row order, with a localized none entry first when Optional is set.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;
using Common.Utils;

namespace WELRINO.Base.Data
{
    public class ExpressModelGroup : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var tb = DataProvider.LoadExpressModelGroup();
            var list = new StringEntry[tb.Rows.Count];
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                // Only Name is filled; Value is left unassigned on every entry.
                list[i] = new StringEntry()
                {
                    Name = Converter.Convert<string>(tb.Rows[i]["NAME"])
                };
            }
            var entryList = list.ToList();
            if (Optional)
            {
                entryList.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }

            return entryList;
        }
    }
}
