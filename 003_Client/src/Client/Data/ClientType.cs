/*
 * Returns the client-type choices INDIVIDUAL and COMPANY as StringEntry items, with string codes
 * as Value and localized captions from Language.Get.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace Client.Data
{
    public class ClientType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            StringEntry[] entryArray =
            {
                new StringEntry()
                {
                    Value = "INDIVIDUAL",
                    Name = Language.Get("Lang.Enum.ClientType.INDIVIDUAL"),
                },
                new StringEntry()
                {
                    Value = "COMPANY",
                    Name = Language.Get("Lang.Enum.ClientType.COMPANY"),
                } 
            };
            List<StringEntry> list = entryArray.ToList();
            // If Optional is set, an entry with no Value is inserted before both types so the
            // selection can be left empty.
            if (this.Optional)
                list.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });
            return list;
        }
    }
}
