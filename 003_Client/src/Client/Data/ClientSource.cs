/*
 * Lists three client-source choices with integer codes 1, 2 and 3. Each is captioned from the
 * matching Lang.Enum.ClientSource key, and together they form the items this
 * CollectionMarkupExtension returns.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace Client.Data
{
    public class ClientSource : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            IntEntry[] entryArray =
            {
                new IntEntry()
                {
                    Value = 1,
                    Name = Language.Get("Lang.Enum.ClientSource.1"),
                },
                new IntEntry()
                {
                    Value = 2,
                    Name = Language.Get("Lang.Enum.ClientSource.2"),
                },
                new IntEntry()
                {
                    Value = 3,
                    Name = Language.Get("Lang.Enum.ClientSource.3"),
                 }
            };
            List<IntEntry> list = entryArray.ToList();
            // When Optional is true the list grows to four items: an entry with no Value and the
            // Lang.None caption at index 0, then codes 1 to 3 in order.
            if (this.Optional)
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            return list;
        }
    }
}
