/*
 * Provides four label kinds, ORDER, PICKING, INVOICE and MAIN_ORDER, as string codes whose display
 * names come from Lang.Enum.Label keys built from the same code, plus an optional leading none
 * entry.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    public class LabelType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var list = new StringEntry[]
            {
                new StringEntry {Value = "ORDER", Name = Language.Get("Lang.Enum.Label.ORDER")},
                new StringEntry {Value = "PICKING", Name = Language.Get("Lang.Enum.Label.PICKING")},
                new StringEntry {Value = "INVOICE", Name = Language.Get("Lang.Enum.Label.INVOICE")},
                new StringEntry {Value = "MAIN_ORDER", Name = Language.Get("Lang.Enum.Label.MAIN_ORDER")},
            }.ToList();

            if (Optional)
            {
                // The none entry has a Name but no Value.
                list.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }

            return list;
        }
    }
}
