/*
 * Gives two IntEntry choices, 1 then 0, whose captions are read from the Lang.Enum.AutoPay keys
 * through Language.Get.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace Client.Data
{
    public class Chargeback : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            IntEntry[] entryArray =
            {
                new IntEntry()
                {
                    Value = 1,
                    Name = Language.Get("Lang.Enum.AutoPay.1"),
                },
                new IntEntry()
                {
                    Value = 0,
                    Name = Language.Get("Lang.Enum.AutoPay.0"),
                }
            };
            List<IntEntry> list = entryArray.ToList();
            // Optional adds a Lang.None entry at the front, and its Value is never set here.
            if (this.Optional)
                list.Insert(0, new IntEntry() { Name = Language.Get("Lang.None") });
            return list;
        }
    }
}
