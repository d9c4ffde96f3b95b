/*
 * Returns a single choice with Value "1" and the localized Lang.Enum.CostLableType.1 name,
 * ignoring Optional, so the list never holds a none entry.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data
{
    public class CostLableType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            return new StringEntry[]
                    {
                         new StringEntry {Value = "1", Name = Language.Get("Lang.Enum.CostLableType.1")}

                     }.ToList();
        }
    }
}
