/*
 * Supplies payment method codes 1, 2, 3, 8 and 9 as IntEntry items, named through Language.Get
 * keys that end in the code. The codes are not contiguous, so no code from 4 to 7 appears. With
 * Optional set, a Name-only entry is inserted first.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 站点外寄付款方式
    /// </summary>
    public class ServicePayMethod : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var source = new IntEntry[] {
                new IntEntry{Value=1,Name=Language.Get("Lang.Enum.PayMethod.1")},
                new IntEntry{Value=2,Name=Language.Get("Lang.Enum.PayMethod.2")},
                new IntEntry{Value=3,Name=Language.Get("Lang.Enum.PayMethod.3")},
                new IntEntry{Value=8,Name=Language.Get("Lang.Enum.PayMethod.8")},
                new IntEntry{Value=9,Name=Language.Get("Lang.Enum.PayMethod.9")}
            }.ToList();
            if (this.Optional)
            {
                source.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            return source;
        }
    }
}
