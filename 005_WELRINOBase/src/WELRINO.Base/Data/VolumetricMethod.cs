/*
 * Lists ten fixed volumetric method choices whose integer values run from 3000 to 12000 in steps
 * of 1000. Each choice is named by a Lang.Enum.VolumetricMethod key ending in "÷" and the same
 * number.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data {
    public class VolumetricMethod : CollectionMarkupExtension<IntEntry> {
        public override IList<IntEntry> ProvideValue() {
            // Each Value equals the number after the ÷ in its key. For example, the entry with
            // Value 5000 takes its name from "Lang.Enum.VolumetricMethod.÷5000". A new choice
            // needs both its entry and a key written the same way.
            var list = (new IntEntry[] {
                new IntEntry() { Value = 3000, Name = Language.Get("Lang.Enum.VolumetricMethod.÷3000") },
                new IntEntry() { Value = 4000, Name = Language.Get("Lang.Enum.VolumetricMethod.÷4000") },
                new IntEntry() { Value = 5000, Name = Language.Get("Lang.Enum.VolumetricMethod.÷5000") },
                new IntEntry() { Value = 6000, Name = Language.Get("Lang.Enum.VolumetricMethod.÷6000") },
                new IntEntry() { Value = 7000, Name = Language.Get("Lang.Enum.VolumetricMethod.÷7000") },
                new IntEntry() { Value = 8000, Name = Language.Get("Lang.Enum.VolumetricMethod.÷8000") },
                new IntEntry() { Value = 9000, Name = Language.Get("Lang.Enum.VolumetricMethod.÷9000") },
                new IntEntry() { Value = 10000, Name = Language.Get("Lang.Enum.VolumetricMethod.÷10000") },
                new IntEntry() { Value = 11000, Name = Language.Get("Lang.Enum.VolumetricMethod.÷11000") },
                new IntEntry() { Value = 12000, Name = Language.Get("Lang.Enum.VolumetricMethod.÷12000") }
            }).ToList();
            // With Optional, the None entry, with no Value, sits first, ahead of 3000.
            if (Optional) { list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") }); }
            return list;
        }
    }
}
