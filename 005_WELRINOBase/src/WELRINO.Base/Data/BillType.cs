/*
 * Supplies the two bill types, Value "1" and "2", with names from Language.Get. With Optional set,
 * a Name-only entry is inserted ahead of them, giving three items.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 账单类型
    /// </summary>
    public class BillType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var source = new StringEntry[] {
                new StringEntry{Value="1",Name=Language.Get("Lang.MonthlyAndWeeklyBill") },
                new StringEntry{Value="2",Name=Language.Get("Lang.ExCreditsBill") }
            }.ToList();
            if (this.Optional)
            {
                source.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }

            return source;
        }
    }
}
