/*
 * Supplies the apportion methods order, pieces, weight and amount as string values, with names
 * from Language.Get. When Optional is set, a Name-only entry is put at index 0, so the list holds
 * five items instead of four.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 分摊方式
    /// </summary>
    public class ApportionType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var source = new StringEntry[] {
                new StringEntry{Value="order",Name=Language.Get("Lang.Enum.ApportionType.order") },
                new StringEntry{Value="pieces",Name=Language.Get("Lang.Enum.ApportionType.pieces") },
                new StringEntry{Value="weight",Name=Language.Get("Lang.Enum.ApportionType.weight") },
                new StringEntry{Value="amount",Name=Language.Get("Lang.Enum.ApportionType.amount") },
            }.ToList();
            if (this.Optional)
            {
                source.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }

            return source;
        }
    }
}
