/*
 * Supplies a fixed two-entry list of refund states, value 1 first and then 0, each named from the
 * Lang.Enum.RefundState key with the same number.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data {
    public class RefundState : CollectionMarkupExtension<IntEntry> {
        public override IList<IntEntry> ProvideValue() {
            var list = (new IntEntry[] {
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.RefundState.1") },
                new IntEntry() { Value = 0, Name = Language.Get("Lang.Enum.RefundState.0") }
            }).ToList();
            // When Optional is set, a "None" entry with no Value goes first, which moves the two
            // real states to indexes 1 and 2.
            if (Optional) { list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") }); }
            return list;
        }
    }
}
