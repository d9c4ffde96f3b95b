/*
 * Returns the invoice types 1 to 3 with names from the Lang.Enum.InvoiceType keys; with Optional
 * set, a name-only none entry goes ahead of them.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    public class InvoiceType : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new IntEntry[]
            {
                new IntEntry() {Value = 1, Name = Language.Get("Lang.Enum.InvoiceType.1")},
                new IntEntry() {Value = 2, Name = Language.Get("Lang.Enum.InvoiceType.2")},
                new IntEntry() {Value = 3, Name = Language.Get("Lang.Enum.InvoiceType.3")},
            }.ToList();

            if (Optional)
            {
                // The placeholder takes index 0, so the invoice types sit at indexes 1 to 3.
                list.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }

            return list;
        }
    }
}
