/*
 * Builds the two business-record choices, Record and NoRecord, as StringEntry items whose captions
 * come from Language.Get, for use through CollectionMarkupExtension.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace Client.Data
{
    public class BusinessRecord : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            StringEntry[] entryArray =
            {
                new StringEntry()
                {
                    Value = "Record",
                    Name = Language.Get("Lang.Enum.BusinessRecord.Record"),
                },
                new StringEntry()
                {
                    Value = "NoRecord",
                    Name = Language.Get("Lang.Enum.BusinessRecord.NoRecord"),
                }
            };
            List<StringEntry> list = entryArray.ToList();
            // With Optional set, an entry carrying only the Lang.None caption is put at index 0,
            // ahead of both codes.
            if (this.Optional)
                list.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });
            return list;
        }
    }
}
