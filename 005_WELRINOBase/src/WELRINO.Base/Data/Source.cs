/*
 * Provides three client source choices, values 1 to 3, each named by the Lang.Enum.ClientSource
 * key with the same number.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data {
    public class Source : CollectionMarkupExtension<IntEntry> {
        public override IList<IntEntry> ProvideValue() {
            // The variable is typed as IList but built by ToList, so the Insert below works on an
            // ordinary List.
            IList<IntEntry> list = (new IntEntry[] {
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.ClientSource.1") },
                new IntEntry() { Value = 2, Name = Language.Get("Lang.Enum.ClientSource.2") },
                new IntEntry() { Value = 3, Name = Language.Get("Lang.Enum.ClientSource.3") },
            }).ToList();
            // Optional puts the "None" entry first, with no Value set, which gives four entries.
            if (Optional) {
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }
            return list;
        }
    }
}
