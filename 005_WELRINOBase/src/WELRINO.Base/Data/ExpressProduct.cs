/*
 * Converts each row of DataProvider.LoadExpressModel into an ExpressModel holding id, code, name
 * and status, and returns them in row order, optionally headed by a none entry.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;
using Common.Utils;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data
{
    public class ExpressProduct : CollectionMarkupExtension<ExpressModel>
    {
        public override IList<ExpressModel> ProvideValue()
        {
            var tb = DataProvider.LoadExpressModel();
            var list = new ExpressModel[tb.Rows.Count];
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                // STATUS is copied as a nullable int without any filtering, so every row appears
                // whatever its status.
                list[i] = new ExpressModel()
                {
                    Id = Converter.Convert<int?>(tb.Rows[i]["ID"]),
                    Code = Converter.Convert<string>(tb.Rows[i]["CODE"]),
                    Name = Converter.Convert<string>(tb.Rows[i]["NAME"]),
                    Status = Converter.Convert<int?>(tb.Rows[i]["STATUS"])
                };
            }
            var entryList = list.ToList();
            if (Optional)
            {
                entryList.Insert(0, new ExpressModel { Name = Language.Get("Lang.None") });
            }

            return entryList;
        }
    }
}
