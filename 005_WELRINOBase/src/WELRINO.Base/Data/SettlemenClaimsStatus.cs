/*
 * Supplies claim status codes 1 to 3 as IntEntry items with names from Language.Get. A new list is
 * built on each call, and when Optional is set an entry carrying only a Name is inserted at its
 * front.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 赔偿状态
    /// </summary>
    public class SettlemenClaimsStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var source = new IntEntry[] {
                new IntEntry{ Value=1,Name= Language.Get("Lang.Status.SettlemenClaimsStatus.1")},
                new IntEntry{ Value=2,Name=Language.Get("Lang.Status.SettlemenClaimsStatus.2")},
                new IntEntry{ Value=3,Name=Language.Get("Lang.Status.SettlemenClaimsStatus.3")}
            }.ToList();
            if (this.Optional)
            {
                source.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }

            return source;
        }
    }
}
