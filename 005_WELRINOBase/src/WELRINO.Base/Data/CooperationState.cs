/*
 * Lists the cooperation states 1 and 0, in that order, with names from the
 * Lang.Enum.CooperationState keys, plus a leading localized none entry when Optional is set.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    public class CooperationState : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            List<IntEntry> result = new IntEntry[]
            {
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.CooperationState.1")},
                new IntEntry() {Value= 0, Name= Language.Get("Lang.Enum.CooperationState.0")},
            }.ToList();
            if (Optional)
            {
                // Only Name is set on the placeholder.
                result.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }

            return result;
        }
    }
}
