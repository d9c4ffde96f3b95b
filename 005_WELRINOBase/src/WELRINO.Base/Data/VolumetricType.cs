/*
 * Gives two volumetric type choices, values 0 and 1, named from Lang.Enum.VolumetricType.0 and
 * Lang.Enum.VolumetricType.1.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data {
    public class VolumetricType : CollectionMarkupExtension<IntEntry> {
        public override IList<IntEntry> ProvideValue() {
            var list = (new IntEntry[] {
                new IntEntry() { Value = 0, Name = Language.Get("Lang.Enum.VolumetricType.0") },
                new IntEntry() { Value = 1, Name = Language.Get("Lang.Enum.VolumetricType.1") }
            }).ToList();
            // Optional inserts a "None" entry with Value unset before them.
            if (Optional) { list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") }); }
            return list;
        }
    }
}
