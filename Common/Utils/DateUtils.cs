using System;

namespace Common.Utils
{
    /// <summary>
    /// 日期工具
    /// </summary>
    public static class DateUtils
    {
        /// <summary>
        /// 加上若干个工作日(跳过周六、周日); days 为负时向前数。
        /// </summary>
        public static DateTime AddWeekdays(DateTime date, int days)
        {
            int step = days < 0 ? -1 : 1;
            for (int left = Math.Abs(days); left > 0;)
            {
                date = date.AddDays(step);
                if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday) left--;
            }
            return date;
        }
    }

    /// <summary>
    /// Excel 中以数字保存的日期
    /// </summary>
    public static class ToDateTimeValue
    {
        /// <summary>
        /// Excel 日期序号(1900 日期系统, 含小数的时间部分)转为日期
        /// </summary>
        public static DateTime ToDate(this decimal value)
        {
            return DateTime.FromOADate((double)value);
        }
    }
}
