/*
 * Converts the warehouse list from DataProvider.LoadWarehouseList into string choices. Each item's
 * code becomes Value and its name becomes the display Name.
 */
using Common;
using Common.Models;
using Common.Utils;
using System.Collections.Generic;
using System.Linq;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data {
    /// <summary>
    /// 仓库
    /// </summary>
    class WarehouseList : CollectionMarkupExtension<StringEntry> {
        public override IList<StringEntry> ProvideValue() {

            // This loader gets an indexable list of items with code and name members, not a
            // DataTable, and converts each member with Convert<string>.
            var list =DataProvider.LoadWarehouseList();
            // If the provider returns null, this method also returns null, and it adds no None
            // entry even when Optional is set.
            if (list!=null) {
                var arr = new StringEntry[list.Count];
                for (var i = 0;i < list.Count;i++) {
                    arr[i] = new StringEntry {
                        Value = list[i].code.Convert<string>(),
                        Name = list[i].name.Convert<string>(),
                    };
                }
              
                var newList = arr.ToList();
                // For example, two warehouses with Optional on give three entries, with None first
                // and its Value unset.
                if (Optional) { newList.Insert(0,new StringEntry { Name = Language.Get("Lang.None") }); }
                return newList;
            }
         
            return null;
        }
    }
}
