/*
 * Lists two bill status choices with the string values "1" and "2", named from the
 * Lang.Status.SBillStatus keys. Because StringEntry is used, the bound values are text, not
 * integers.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data {
    /// <summary>
    /// For 快递单
    /// </summary>
    public class TostBillStatus : CollectionMarkupExtension<StringEntry> {
        public override IList<StringEntry> ProvideValue() {
            IList<StringEntry> list = (new StringEntry[] {
                new StringEntry() { Value = "1", Name = Language.Get("Lang.Status.SBillStatus.1") },
                new StringEntry() { Value = "2", Name = Language.Get("Lang.Status.SBillStatus.2") }
            }).ToList();
            // Optional inserts at index 0 a "None" StringEntry whose Value is left unset.
            if (Optional) { list.Insert(0, new StringEntry() { Name = Language.Get("Lang.None") }); }
            return list;
        }
    }
}
