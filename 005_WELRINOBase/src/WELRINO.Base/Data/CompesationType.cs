/*
 * Provides ten fixed compensation choices whose stored values are literal strings and whose
 * display names come from the Lang.Enum.Compesation and Lang.Enum.Indemnity keys; the Optional
 * flag adds a leading none entry.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    public class CompesationType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // The Value strings stay the same whatever the display language, so any code or data
            // matching on these choices must use them exactly as written here; only Name changes
            // with Language.Get.
            var list = new StringEntry[]
            {
                new StringEntry {Value = "退款-其他", Name = Language.Get("Lang.Enum.Compesation.Other")},
                new StringEntry {Value = "退款-主营", Name = Language.Get("Lang.Enum.Compesation.Main")},
                new StringEntry {Value = "退款-非主营", Name = Language.Get("Lang.Enum.Compesation.NonMain")},
                new StringEntry {Value = "赔款-丢件", Name = Language.Get("Lang.Enum.Indemnity.Lost")},
                new StringEntry {Value = "赔款-破损", Name = Language.Get("Lang.Enum.Indemnity.Damaged")},
                new StringEntry {Value = "赔款-延误", Name = Language.Get("Lang.Enum.Indemnity.Delay")},
                new StringEntry {Value = "赔款-退运", Name = Language.Get("Lang.Enum.Indemnity.ReturnShipping")},
                new StringEntry {Value = "赔款-其他", Name = Language.Get("Lang.Enum.Indemnity.Other")},
                new StringEntry {Value = "赔款-仓库操作失误", Name = Language.Get("Lang.Enum.Indemnity.WarehouseOperationError")},
                new StringEntry {Value = "赔款-1103", Name = Language.Get("Lang.Enum.Indemnity.1103")},
            }.ToList();

            if (Optional)
            {
                // The none entry has no Value.
                list.Insert(0, new StringEntry {Name = Language.Get("Lang.None")});
            }

            return list;
        }
    }
}
