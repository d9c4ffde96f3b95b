/*
 * Lists the group status values 1 and 2 with names looked up under Lang.Enum.GroupStatus, prefixed
 * by a name-only none entry when Optional is set.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    class GroupStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new IntEntry[]
            {
                new IntEntry {Value = 1, Name = Language.Get("Lang.Enum.GroupStatus.1")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Enum.GroupStatus.2")},
            }.ToList();

            if (Optional)
            {
                // Inserting at 0 moves the two statuses to indexes 1 and 2.
                list.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }

            return list;
        }
    }
}
