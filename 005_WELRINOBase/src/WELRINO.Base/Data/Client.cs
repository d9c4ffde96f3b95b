/*
 * Turns each row of the table from DataProvider.LoadClient into a ClientModel by converting its
 * named columns, then returns the list, with a name-only none placeholder first when Optional is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;
using Common.Utils;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data
{
    public class Client : CollectionMarkupExtension<ClientModel>
    {
        public override IList<ClientModel> ProvideValue()
        {
            var tb = DataProvider.LoadClient();
            // The array is sized to the row count, so each row fills exactly one slot in table
            // order; an empty table yields an empty list, or just the placeholder.
            var list = new ClientModel[tb.Rows.Count];
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                list[i] = new ClientModel()
                {
                    Id = Converter.Convert<int?>(tb.Rows[i]["ID"]),
                    Name = Converter.Convert<string>(tb.Rows[i]["NAME"]),
                    Email = Converter.Convert<string>(tb.Rows[i]["EMAIL"]),
                    MobilePhone = Converter.Convert<string>(tb.Rows[i]["MOBILE_PHONE"]),
                    ManagerName = Converter.Convert<string>(tb.Rows[i]["MANAGER_NAME"]),
                    CreateDate = Converter.Convert<DateTime>(tb.Rows[i]["CREATE_DATE"])       
                };
            }

            var entryList = list.ToList();
            if (Optional)
            {
                entryList.Insert(0, new ClientModel { Name = Language.Get("Lang.None") });
            }

            return entryList;
        }
    }
}
