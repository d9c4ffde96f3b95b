/*
 * Supplies the order sources RUE and IML as string entries whose Name is the same literal as the
 * Value, not a Language lookup. Only the Optional placeholder's name comes from Language.Get.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Models;

namespace WELRINO.Base.Data
{
    /// <summary>
    /// 发件系统枚举
    /// </summary>
    public class OrderSourceFor8Exp : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var source = new StringEntry[] {
                new StringEntry{Value="RUE",Name="RUE"},
                new StringEntry{Value="IML",Name="IML"}
            }.ToList();
            if (this.Optional)
            {
                source.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }
            return source;
        }
    }
}
