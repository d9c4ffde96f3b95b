namespace Common.Export
{
    /// <summary>
    /// 导出时对单元格值的转换
    /// </summary>
    public delegate object ExcelGridConverter(object value);

    /// <summary>
    /// 导出列
    /// </summary>
    public class ExcelGridColumn
    {
        /// <summary>
        /// 列标题(Excel 表头)
        /// </summary>
        public string ColumnName { get; set; }
    }

    /// <summary>
    /// 文本导出列: 标题, 取值路径(数据列名或属性名), 可选的转换
    /// </summary>
    public class ExcelGridTextColumn : ExcelGridColumn
    {
        public ExcelGridTextColumn(string header, string bindingPath) : this(header, bindingPath, null) { }

        public ExcelGridTextColumn(string header, string bindingPath, ExcelGridConverter converter)
        {
            ColumnName = header;
            BindingPath = bindingPath;
            Converter = converter;
        }

        public string BindingPath { get; set; }

        public ExcelGridConverter Converter { get; set; }
    }

    /// <summary>
    /// 导出通知
    /// </summary>
    public interface INotification
    {
    }
}
