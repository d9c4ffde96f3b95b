/*
 * Lists three date-type choices whose stored values are fixed literal strings and whose display
 * names come from Lang.BusinessDate, Lang.EntryAndExitDate and Lang.SignDate, with an optional
 * none entry first.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 日期类型
    /// </summary>
    public class DetaType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // Value does not follow the display language, so any code comparing values must use
            // these literals.
            var list = new StringEntry[]
            {
                new StringEntry {Value = "业务日期", Name = Language.Get("Lang.BusinessDate")},
                new StringEntry {Value = "出库日期", Name = Language.Get("Lang.EntryAndExitDate")},
                new StringEntry {Value = "签收日期", Name = Language.Get("Lang.SignDate")},
            }.ToList();

            if (Optional)
            {
                list.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }

            return list;
        }
    }
}
