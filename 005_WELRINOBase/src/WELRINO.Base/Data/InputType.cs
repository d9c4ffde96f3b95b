/*
 * Lists the input types 1, 2, 3, 5, 6 and 7, each named from the Lang.Type.InputType key with the
 * same number, and puts a none entry first when Optional is set.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    public class InputType : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            // Value 4 has no entry here, so a stored 4 has no matching choice in this list.
            var list = new IntEntry[]
            {
                new IntEntry() {Value = 1, Name = Language.Get("Lang.Type.InputType.1")},
                new IntEntry() {Value = 2, Name = Language.Get("Lang.Type.InputType.2")},
                new IntEntry() {Value = 3, Name = Language.Get("Lang.Type.InputType.3")},
                new IntEntry() {Value = 5, Name = Language.Get("Lang.Type.InputType.5")},
                new IntEntry() {Value = 6, Name = Language.Get("Lang.Type.InputType.6")},
                new IntEntry() {Value = 7, Name = Language.Get("Lang.Type.InputType.7")},
            }.ToList();

            if (Optional)
            {
                list.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }

            return list;
        }
    }
}
