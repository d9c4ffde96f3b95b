/*
 * Returns the INDIVIDUAL and COMPANY string codes with localized display names, prefixed by a
 * name-only none entry when Optional is set.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    public class ClientType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // Value keeps the fixed code whatever the language; only Name depends on the language
            // resources.
            var list = new StringEntry[]
            {
                new StringEntry {Value = "INDIVIDUAL", Name = Language.Get("Lang.Enum.ClientType.INDIVIDUAL")},
                new StringEntry {Value = "COMPANY", Name = Language.Get("Lang.Enum.ClientType.COMPANY")}
            }.ToList();

            if (Optional)
            {
                list.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }

            return list;
        }
    }
}
