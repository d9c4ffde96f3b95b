/*
 * Supplies the billing modes CASH, DAY, WEEKLY, HALF-MONTH and MONTHLY as string values, each
 * named through a Language.Get key that ends in the same code. ProvideValue returns a new list on
 * each call. When Optional is set, a Name-only entry is inserted at index 0.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 账单模式
    /// </summary>
    public class BillingMode : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var source = new StringEntry[] {
                new StringEntry{Value="CASH",Name=Language.Get("Lang.Enum.BillingMode.CASH") },
                new StringEntry{Value="DAY",Name=Language.Get("Lang.Enum.BillingMode.DAY") },
                new StringEntry{Value="WEEKLY",Name=Language.Get("Lang.Enum.BillingMode.WEEKLY") },
                new StringEntry{Value="HALF-MONTH",Name=Language.Get("Lang.Enum.BillingMode.HALF-MONTH") },
                new StringEntry{Value="MONTHLY",Name=Language.Get("Lang.Enum.BillingMode.MONTHLY") }
            }.ToList();
            if (this.Optional)
            {
                source.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }

            return source;
        }
    }
}
