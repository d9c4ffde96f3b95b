/*
 * Returns two cost categories whose Value is the resource key itself and whose Name is that key's
 * localized text; no none entry is added, because Optional is never checked.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data
{
    public class CostCategory : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            return new StringEntry[]
            {
                  new StringEntry {Value = "Lang.Enum.CostCategory.0", Name = Language.Get("Lang.Enum.CostCategory.0")},
                  new StringEntry {Value = "Lang.Enum.CostCategory.1", Name = Language.Get("Lang.Enum.CostCategory.1")}
             }.ToList();
        }
    }
}
