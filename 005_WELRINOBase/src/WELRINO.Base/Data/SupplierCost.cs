/*
 * Loads supplier cost rows from DataProvider.LoadSupplierCost(null) and maps each one into a
 * PriceModel. The fee and discount columns are kept as nullable decimals, next to the audit,
 * status and memo fields.
 */
using Common;
using Common.Utils;
using System.Collections.Generic;
using System.Linq;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data {
    public class SupplierCost : CollectionMarkupExtension<PriceModel> {
        public override IList<PriceModel> ProvideValue() {
            var d = DataProvider.LoadSupplierCost(null);
            var arr = new PriceModel[d.Rows.Count];
            for (var i = 0; i < d.Rows.Count; i++) {
                // CUSTOMS_FEE, FUEL_FEE and DISCOUNT are converted to decimal?, so the model can
                // hold an absent amount. STATUS is converted to short and the dates to DateTime,
                // which are non-nullable. Every column is read by its upper-case name.
                arr[i] = new PriceModel {
                    Id = d.Rows[i]["ID"].Convert<int?>(),
                    Name = d.Rows[i]["NAME"].Convert<string>(),
                    CustomsFee = d.Rows[i]["CUSTOMS_FEE"].Convert<decimal?>(),
                    FuelFee = d.Rows[i]["FUEL_FEE"].Convert<decimal?>(),
                    Discount = d.Rows[i]["DISCOUNT"].Convert<decimal?>(),
                    CreateUser = d.Rows[i]["CREATE_USER"].Convert<string>(),
                    CreateDate = d.Rows[i]["CREATE_DATE"].Convert<System.DateTime>(),
                    ModifyUser = d.Rows[i]["MODIFY_USER"].Convert<string>(),
                    ModifyDate = d.Rows[i]["MODIFY_DATE"].Convert<System.DateTime>(),
                    Status = d.Rows[i]["STATUS"].Convert<short>(),
                    Memo = d.Rows[i]["MEMO"].Convert<string>()
                };
            }
            var list = arr.ToList();
            // The None model sets only Name, and its Id, fees and discount stay at their defaults.
            if (Optional) { list.Insert(0, new PriceModel { Name = Language.Get("Lang.None") }); }
            return list;
        }
    }
}
