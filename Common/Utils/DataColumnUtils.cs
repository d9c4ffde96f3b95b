using System.Data;

namespace Common.Utils
{
    /// <summary>
    /// 查询结果附加列: 每次取值都是新的 DataColumn(一个列只能属于一个表)。
    /// </summary>
    public static class DataColumnUtils
    {
        /// <summary>
        /// 勾选列 IsSelected(bool), 无默认值
        /// </summary>
        public static DataColumn IsSelected => new DataColumn("IsSelected", typeof(bool));

        /// <summary>
        /// 勾选列 IsSelected(bool), 默认不选
        /// </summary>
        public static DataColumn IsSelectedDefaultFalse => new DataColumn("IsSelected", typeof(bool)) { DefaultValue = false };

        /// <summary>
        /// 勾选列 IsSelected(bool), 默认选中
        /// </summary>
        public static DataColumn IsSelectedDefaultTrue => new DataColumn("IsSelected", typeof(bool)) { DefaultValue = true };

        /// <summary>
        /// 校验结果列 CHECK_RESULT(int)
        /// </summary>
        public static DataColumn CHECK_RESULT => new DataColumn("CHECK_RESULT", typeof(int));

        /// <summary>
        /// 行处理结果说明 RowResult(string)
        /// </summary>
        public static DataColumn RowResult => new DataColumn("RowResult", typeof(string));

        /// <summary>
        /// 映射结果说明 MapResult(string)
        /// </summary>
        public static DataColumn MapResult => new DataColumn("MapResult", typeof(string));
    }
}
