using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Markup;

namespace Common
{
    /// <summary>
    /// XAML 下拉数据源: {data:Xxx} 给出 ProvideValue() 的列表; Optional 时由子类在头部插入"无"。
    /// </summary>
    public abstract class CollectionMarkupExtension<T> : MarkupExtension
    {
        /// <summary>
        /// 是否可选(列表头部加一个空项)
        /// </summary>
        public bool Optional { get; set; }

        public abstract IList<T> ProvideValue();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue();
        }
    }

    /// <summary>
    /// XAML 数据源: {data:Xxx} 给出 ProvideValue() 的表。
    /// </summary>
    public abstract class DataTableMarkupExtension : MarkupExtension
    {
        /// <summary>
        /// 是否可选(表头部加一个空行)
        /// </summary>
        public bool Optional { get; set; }

        public abstract DataTable ProvideValue();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue();
        }
    }
}
