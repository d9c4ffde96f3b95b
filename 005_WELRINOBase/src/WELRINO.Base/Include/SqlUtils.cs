/*
 * Builds Oracle SQL text fragments: IN predicates over int or string lists, split into chunks of
 * up to 1000 values joined by OR; a single quoted value list; and a rownum-based paging wrapper
 * around a query. String values have single quotes doubled before being placed inside quotes,
 * while int values and the field name are inserted as given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRINO.Base.Include
{
    public class SqlUtils
    {
        /// <summary>
        /// SQL拼接
        /// </summary>
        /// <param name="ids">需要拼接的list集合</param>
        /// <param name="field">拼接的字段</param>
        public static string getOracleSQLIn(List<int> ids, string field)
        {
            int spage = 1000;                        // sql片段数
            int maxsize = ids.Count;                 // 集合总数
            // The chunk count rounds up: 2500 ids leave a remainder of 500, so page is 2 + 1 = 3,
            // covering indexes 0–999, 1000–1999 and 2000–2499. An empty list gives 0 chunks and an
            // empty string.
            int page = maxsize % spage;
            if (0 == page)
            {
                page = maxsize / spage;              // 计算循环次数
            }
            else
            {
                page = maxsize / spage + 1;          // 计算循环次数
            }
            string str = "";
            for (int j = 0; j < page; j++)
            {
                int sindex = j * spage;
                // Caps the last chunk's end at the list size so GetRange never reads past the end
                // of the list.
                int eindex = Math.Min((sindex + spage), maxsize);
                String sids = string.Join(",", ids.GetRange(sindex, eindex - sindex).ToArray());
                if (j != 0) str += " or ";
                str += field + " in (" + sids + ") ";
            }
            return str;
        }
        /// <summary>
        /// SQL拼接
        /// </summary>
        public static string getOracleSQLIn(List<string> list, string field)
        {
            int spage = 1000;                        // sql片段数
            int maxsize = list.Count;                 // 集合总数
            int page = maxsize % spage;
            if (0 == page)
            {
                page = maxsize / spage;              // 计算循环次数
            }
            else
            {
                page = maxsize / spage + 1;          // 计算循环次数
            }
            string str = "";
            for (int j = 0; j < page; j++)
            {
                int sindex = j * spage;
                int eindex = Math.Min((sindex + spage), maxsize);
                // Null elements are passed through unchanged, and String.Join renders them as
                // empty text, so they appear as ''.
                String sids = string.Join("','", list.GetRange(sindex, eindex - sindex).Select(s => s == null ? s : s.Replace("'", "''")).ToArray());
                if (j != 0) str += " or ";
                str += field + " in ('" + sids + "') ";
            }
            return str;
        }

        /// <summary>
        /// SQL拼接: ('a','b',...)
        /// </summary>
        public static string getOracleSQLIn(List<string> list)
        {
            // Not chunked, so the 1000-value split does not apply; an empty list yields ('').
            return "('" + string.Join("','", list.Select(s => s == null ? s : s.Replace("'", "''"))) + "')";
        }

        public static string ConvertSql(String sql, int rowsStart, int rowsEnd)
        {
            // The second argument caps rownum in the inner query and the third is the exclusive
            // lower bound on RN, so (q, 20, 10) returns rows 11–20.
            String s = String.Format("select * from (select i.*, rownum rn from ({0}) i where rownum <= {1}) where RN >{2}", sql, rowsStart, rowsEnd);
            return s;
        }
    }
}
