/*
 * Supplies bill status codes as string values with names from Language.Get. The list order, 0,
 * 100, 1, 2, is the display order, not numeric order. When Optional is set, a Name-only entry
 * comes first.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 账单状态
    /// </summary>
    public class BillStatus : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var source = new StringEntry[] {
                new StringEntry{Value="0",Name=Language.Get("Lang.Status.BillStatus.0") },
                new StringEntry{Value="100",Name=Language.Get("Lang.Status.BillStatus.100") },
                new StringEntry{Value="1",Name=Language.Get("Lang.Status.BillStatus.1") },
                new StringEntry{Value="2",Name=Language.Get("Lang.Status.BillStatus.2") }
            }.ToList();
            if (this.Optional)
            {
                source.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }

            return source;
        }
    }
}
