/*
 * Offers three fixed integer choices, 1 to 3, labelled by the Lang.Enum.ClientSource keys, and
 * inserts a localized none entry ahead of them when Optional is true.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    public class ClientSource : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            List<IntEntry> result = new IntEntry[]
            {
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.ClientSource.1") },
                new IntEntry() { Value = 2, Name = Language.Get("Lang.Enum.ClientSource.2") },
                new IntEntry() { Value = 3, Name = Language.Get("Lang.Enum.ClientSource.3") },
            }.ToList();
            if (Optional)
            {
                // Inserting at 0 shifts the three fixed entries to indexes 1 to 3.
                result.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            }

            return result;
        }
    }
}
