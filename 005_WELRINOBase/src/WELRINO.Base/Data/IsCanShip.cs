/*
 * Supplies a two-item integer choice, 1 then 0, with names from Language.Get. Optional is never
 * checked, so no empty entry is added.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{

    public class IsCanShip : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            return new IntEntry[] {
                new IntEntry { Value = 1, Name = Language.Get("Lang.Enum.IsCanShip.1") },
                new IntEntry { Value = 0, Name = Language.Get("Lang.Enum.IsCanShip.0") },
            }.ToList();
        }
    }
}
