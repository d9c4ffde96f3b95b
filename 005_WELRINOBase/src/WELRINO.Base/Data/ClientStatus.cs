/*
 * Lists the client status values 0 and 2, each named by the matching Lang.Status.Client key, with
 * an optional localized none entry placed first.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    public class ClientStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            List<IntEntry> result = new IntEntry[]
            {
                new IntEntry { Value = 0, Name = Language.Get("Lang.Status.Client.0") },
                new IntEntry { Value = 2, Name = Language.Get("Lang.Status.Client.2") },
            }.ToList();

            if (Optional)
            {
                // The placeholder is given only a name.
                result.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }

            return result;
        }
    }
}
