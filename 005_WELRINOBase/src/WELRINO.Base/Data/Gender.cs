/*
 * Offers the gender values 0 and 1 with names from the Lang.Enum.Gender keys and, when Optional is
 * set, a localized none entry placed before them.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal to this assembly.
    /// </summary>
    class Gender : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new IntEntry[]
            {
                new IntEntry {Value = 0, Name = Language.Get("Lang.Enum.Gender.0")},
                new IntEntry {Value = 1, Name = Language.Get("Lang.Enum.Gender.1")},
            }.ToList();

            if (Optional)
            {
                list.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }

            return list;
        }
    }
}
