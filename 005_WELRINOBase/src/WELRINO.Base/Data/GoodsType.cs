using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 物品类型
    /// </summary>
    public class GoodsType : CollectionMarkupExtension<IntEntry>
    {
        /// <summary>
        /// Codes 0, 1 and 2 carry the file, package and backpack labels. These numbers are what
        /// callers receive as Value.
        /// </summary>
        public override IList<IntEntry> ProvideValue()
        {
            var list = new IntEntry[]
            {
                new IntEntry {Value = 0, Name = Language.Get("Lang.File")},
                new IntEntry {Value = 1, Name = Language.Get("Lang.Package")},
                new IntEntry {Value = 2, Name = Language.Get("Lang.Backpack")},
            }.ToList();

            // The placeholder goes first when Optional is set.
            if (Optional)
            {
                list.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }

            return list;
        }
    }
}
