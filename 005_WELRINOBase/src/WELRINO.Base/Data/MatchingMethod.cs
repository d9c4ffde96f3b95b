/*
 * Offers three matching choices with the string values "0", "1" and "2", named by the waybill
 * number, transport number and reference number resources, and a leading none entry when Optional
 * is set.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;
using WELRINO.Base.Models;

namespace WELRINO.Base.Data
{
    public class MatchingMethod : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var result = new StringEntry[]
            {
                new StringEntry() { Value = "0", Name = Language.Get("Lang.WaybillNumber") },
                new StringEntry() { Value = "1", Name = Language.Get("Lang.TransportNumber") },
                new StringEntry() { Value = "2", Name = Language.Get("Lang.ReferenceNo") },
            }.ToList();
            if (Optional)
            {
                // The none entry has only a Name.
                result.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") });
            }

            return result;
        }
    }
}
