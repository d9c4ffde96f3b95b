/*
 * Supplies activity codes as StringEntry items. Each Value is a fixed code, and each Name is
 * looked up through Language.Get under a key that ends in the same code. ProvideValue builds a new
 * list on every call, and when Optional is set it puts a Name-only entry at the front.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 动作
    /// </summary>
    public class ActivityType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            // The array is copied with ToList because the placeholder may be inserted afterwards,
            // and an array returned as IList would reject Insert. The codes are kept exactly as
            // spelled, DISTORY included.
            var source = new StringEntry[] {
                new StringEntry{Value="BACK", Name=Language.Get("Lang.Enum.ActivityType.BACK")},
                new StringEntry{Value="REORDER", Name=Language.Get("Lang.Enum.ActivityType.REORDER")},
                new StringEntry{Value="DISTORY", Name=Language.Get("Lang.Enum.ActivityType.DISTORY")},
                new StringEntry{Value="TEMPORARY", Name=Language.Get("Lang.Enum.ActivityType.TEMPORARY")},
                new StringEntry{Value="IN", Name=Language.Get("Lang.Enum.ActivityType.IN")},
                new StringEntry{Value="IN_NOTEXISTS", Name=Language.Get("Lang.Enum.ActivityType.IN_NOTEXISTS")},
                new StringEntry{Value="IN_OVERSIZED", Name=Language.Get("Lang.Enum.ActivityType.IN_OVERSIZED")},
                new StringEntry{Value="IN_MODEISTOP", Name=Language.Get("Lang.Enum.ActivityType.IN_MODEISTOP")},
                new StringEntry{Value="IN_ABNORMAL", Name=Language.Get("Lang.Enum.ActivityType.IN_ABNORMAL")},
                new StringEntry{Value="SENDOUT", Name=Language.Get("Lang.Enum.ActivityType.SENDOUT")},
                new StringEntry{Value="SENDIN", Name=Language.Get("Lang.Enum.ActivityType.SENDIN")},
                new StringEntry{Value="OUT", Name=Language.Get("Lang.Enum.ActivityType.OUT") },
                new StringEntry{Value="OUT_INTERCEPT", Name=Language.Get("Lang.Enum.ActivityType.OUT_INTERCEPT")},
                new StringEntry{Value="OUT_ARREARS", Name=Language.Get("Lang.Enum.ActivityType.OUT_ARREARS")}
            }.ToList();
            // Index 0 puts the placeholder, which has no Value set, ahead of all fourteen codes.
            if (this.Optional)
            {
                source.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }

            return source;
        }
    }
}
