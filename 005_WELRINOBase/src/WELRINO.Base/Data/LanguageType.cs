/*
 * Returns the two interface language choices, the zh-cn and en-us culture codes with localized
 * names, and never adds a none entry because Optional is not checked.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    public class LanguageType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var list = new StringEntry[]
            {
                new StringEntry {Value = "zh-cn", Name = Language.Get("Lang.Enum.Language.Chinese")},
                new StringEntry {Value = "en-us", Name = Language.Get("Lang.Enum.Language.English")},
            }.ToList();

            return list;
        }
    }
}
