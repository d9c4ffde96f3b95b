/*
 * Supplies the two fee types, STORAGE and WELRINO-SEND, as string values with names from
 * Language.Get. With Optional set, a Name-only entry is placed before them, so the list holds
 * three items.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 费用类型
    /// </summary>
    public class FeeType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var source = new StringEntry[] {
                new StringEntry{ Value="STORAGE",Name=Language.Get("Lang.Enum.FeeType.STORAGE")},
                new StringEntry{ Value="WELRINO-SEND",Name=Language.Get("Lang.Enum.FeeType.WELRINO-SEND")},
            }.ToList();
            if (this.Optional)
            {
                source.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }

            return source;
        }
    }
}
