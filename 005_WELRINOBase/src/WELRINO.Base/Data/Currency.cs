/*
 * Maps each row of the DataProvider.LoadCurrency table to a CurrencyModel holding its name and
 * exchange rate, then optionally prepends a none entry named from Lang.None.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Utils;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data
{
    public class Currency : CollectionMarkupExtension<CurrencyModel>
    {
        public override IList<CurrencyModel> ProvideValue()
        {
            var tb = DataProvider.LoadCurrency();
            var list = new CurrencyModel[tb.Rows.Count];
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                list[i] = new CurrencyModel()
                {
                    Name = Converter.Convert<string>(tb.Rows[i]["NAME"]),
                    ExchangeRate= Converter.Convert<decimal?>(tb.Rows[i]["EXCHANGE_RATE"])
                };
            }

            var entryList = list.ToList();
            if (Optional)
            {
                // The rate is a nullable decimal, and the placeholder leaves it unassigned, giving
                // it a name only.
                entryList.Insert(0, new CurrencyModel { Name = Language.Get("Lang.None") });
            }

            return entryList;
        }
    }
}
