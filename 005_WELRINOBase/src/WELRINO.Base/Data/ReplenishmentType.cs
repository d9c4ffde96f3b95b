/*
 * Builds the replenishment type choices from the table that DataProvider.LoadReplenishmentType
 * returns, with one model per row in row order, filling only Type from the TYPE column as text.
 */
using Common;
using Common.Utils;
using System.Collections.Generic;
using System.Linq;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data {
    /// <summary>
    /// 补货单类型
    /// </summary>
    public class ReplenishmentType : CollectionMarkupExtension<ReplenishmentTypeModel> {
        public override IList<ReplenishmentTypeModel> ProvideValue() {
            var d = DataProvider.LoadReplenishmentType();
            // The array is sized to the row count, so an empty table gives an empty list, or only
            // the None entry when Optional is set.
            var arr = new ReplenishmentTypeModel[d.Rows.Count];
            for (var i = 0; i < d.Rows.Count; i++) {
                arr[i] = new ReplenishmentTypeModel {
                    Type = d.Rows[i]["TYPE"].Convert<string>(),
                };
            }
            var list = arr.ToList();
            // The None entry puts the localized text in Type, because Type is the only field the
            // real rows fill.
            if (Optional) { list.Insert(0, new ReplenishmentTypeModel() { Type = Language.Get("Lang.None") }); }
            return list;
        }
    }
}
