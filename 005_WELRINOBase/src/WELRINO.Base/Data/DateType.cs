/*
 * Supplies the date kinds a fee report can filter by. Value holds fixed literal text that does not
 * depend on language, while Name comes from Language.Get, so the bound value stays the same when
 * the language changes. Optional adds a Name-only first entry.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 费用报表筛选类型
    /// </summary>
    public class DateType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var source = new StringEntry[] {
                new StringEntry{ Value="业务日期", Name = Language.Get("Lang.BusinessDate")},
                new StringEntry{ Value="出入日期", Name=Language.Get("Lang.EntryAndExitDate")},
                new StringEntry{ Value="签收日期", Name = Language.Get("Lang.SigningDate")}
            }.ToList();

            if (this.Optional)
            {
                source.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }

            return source;
        }
    }
}
