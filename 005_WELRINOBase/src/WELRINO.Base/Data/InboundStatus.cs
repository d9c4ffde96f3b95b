/*
 * Supplies the nine inbound status values 0 through 8 in ascending order, each labelled by the
 * Lang.Enum.InboundStatus key that ends in the same number, and adds a localized none entry at the
 * head when Optional is set.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    class InboundStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // Adding a status means adding both an entry here and a resource key whose suffix
            // matches the new value, since each name is read through Language.Get by that key.
            var list = new IntEntry[]
            {
                new IntEntry {Value = 0, Name = Language.Get("Lang.Enum.InboundStatus.0")},
                new IntEntry {Value = 1, Name = Language.Get("Lang.Enum.InboundStatus.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Enum.InboundStatus.2")},
                new IntEntry {Value = 3, Name = Language.Get("Lang.Enum.InboundStatus.3")},
                new IntEntry {Value = 4, Name = Language.Get("Lang.Enum.InboundStatus.4")},
                new IntEntry {Value = 5, Name = Language.Get("Lang.Enum.InboundStatus.5")},
                new IntEntry {Value = 6, Name = Language.Get("Lang.Enum.InboundStatus.6")},
                new IntEntry {Value = 7, Name = Language.Get("Lang.Enum.InboundStatus.7")},
                new IntEntry {Value = 8, Name = Language.Get("Lang.Enum.InboundStatus.8")},
           }.ToList();

            if (Optional)
            {
                list.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }

            return list;
        }
    }
}
