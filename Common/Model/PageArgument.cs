namespace Common.Model
{
    /// <summary>
    /// 分页加载的行号范围(SqlUtils.ConvertSql 使用)
    /// </summary>
    public class PageArgument
    {
        /// <summary>
        /// 后台操作数据的顺序排列一格数
        /// </summary>
        public static int RowsStart { get; set; }

        /// <summary>
        ///  后台操作数据的顺序排列始值
        /// </summary>
        public static int RowsEnd { get; set; }
    }
}
