using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Include
{
    public class SqlUtils
    {
        /// <summary>
        /// SQL拼接: field in ('a','b') or field in (...), 每段最多1000项 (Oracle 的 IN 上限)
        /// </summary>
        /// <param name="list">需要拼接的list集合</param>
        /// <param name="field">拼接的字段</param>
        public static string getOracleSQLIn(List<string> list, string field)
        {
            int spage = 1000;                        // sql片段数
            string str = "";
            for (int sindex = 0; sindex < list.Count; sindex += spage)
            {
                if (sindex != 0) str += " or ";
                str += field + " in " + getOracleSQLIn(list.GetRange(sindex, Math.Min(spage, list.Count - sindex))) + " ";
            }
            return str;
        }

        /// <summary>
        /// SQL拼接: ('a','b',...)
        /// </summary>
        public static string getOracleSQLIn(List<string> list)
        {
            return "('" + string.Join("','", list.Select(s => s == null ? s : s.Replace("'", "''"))) + "')";
        }

        /// <summary>
        /// 分页: 取第 rowsEnd+1 行到第 rowsStart 行
        /// </summary>
        public static string ConvertSql(String sql, int rowsStart, int rowsEnd)
        {
            String s = String.Format("select * from (select i.*, rownum rn from ({0}) i where rownum <= {1}) where RN >{2}", sql, rowsStart, rowsEnd);
            return s;
        }
    }
}
