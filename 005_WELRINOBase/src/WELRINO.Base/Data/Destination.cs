/*
 * Builds one DestinationModel per row of the DataProvider.LoadDestination table, copying the id,
 * name, code, alias and the postcode and phone expression columns, and optionally puts a none
 * placeholder first.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Utils;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data
{
    public class Destination : CollectionMarkupExtension<DestinationModel>
    {
        public override IList<DestinationModel> ProvideValue()
        {
            var tb = DataProvider.LoadDestination();
            // Row i fills list[i], so the result keeps the table's row order.
            var list = new DestinationModel[tb.Rows.Count];
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                list[i] = new DestinationModel()
                {
                    Id = Converter.Convert<int?>(tb.Rows[i]["ID"]),
                    Name = Converter.Convert<string>(tb.Rows[i]["NAME"]),
                    PostcodeExpression = Converter.Convert<string>(tb.Rows[i]["POSTCODE_EXPRESSION"]),
                    PhoneExpression = Converter.Convert<string>(tb.Rows[i]["PHONE_EXPRESSION"]),
                    Code = Converter.Convert<string>(tb.Rows[i]["CODE"]),
                    Alias = Converter.Convert<string>(tb.Rows[i]["ALIAS"]),
                };
            }

            var entryList = list.ToList();
            if (Optional)
            {
                // The placeholder sets only Name; Id, Code, Alias and both expressions are left
                // unassigned.
                entryList.Insert(0, new DestinationModel { Name = Language.Get("Lang.None") });
            }

            return entryList;
        }
    }
}
