/*
 * Converts the depots from DataProvider.LoadDepot into string entries that pair each code as Value
 * with its name as Name, adding a leading none entry when Optional is set.
 */
using Common;
using Common.Models;
using Common.Utils;
using System.Collections.Generic;
using System.Linq;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data
{
     
    /// <summary>
    /// Declared without an access modifier, so the class is internal to this assembly.
    /// </summary>
    class DepotList : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            List<TheDepot> result = DataProvider.LoadDepot();
            // When the loader returns null, this method returns null as well rather than an empty
            // list, and the Optional placeholder is skipped.
            if (result != null)
            {
                var list = new StringEntry[result.Count];
                for (int i = 0; i < result.Count; i++)
                {
                    list[i] = new StringEntry()
                    {
                        Value = Converter.Convert<string>(result[i].code),
                        Name = Converter.Convert<string>(result[i].name)
                    };
                }
                var entryList = list.ToList();
                if (Optional)
                {
                    entryList.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
                }

                return entryList;
            }
            return null;
        }
    }
 
}
