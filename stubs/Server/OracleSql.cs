// Stands in for Oracle's SQL dialect: rewrites the SQL the client posts to /query into SQL that MariaDB (sql_mode=ORACLE) runs
// with Oracle's meaning: eight rules in their order (--x comments, ?word, (+) joins, xmlagg, listagg, to_char(number), range, full join), then date arithmetic in days.
// All are general text rules over the SQL code (literals, quoted names and comments masked); none is keyed on a statement.
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Server
{
    /// <summary>
    /// Rewrite(connection, sql) answers the SQL that /query runs in place of the client's.
    /// </summary>
    internal static class OracleSql
    {
        /// <summary>
        /// Stands for a character inside a literal or quoted name in the masked text.
        /// </summary>
        private const char Hidden = '\u0001';

        /// <summary>
        /// Stands for a character of a -- comment in the masked text.
        /// </summary>
        private const char Comment = '\u0002';

        private const RegexOptions Ignore = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        /// <summary>
        /// SQL words that are never a name: not a table's alias, not an operand (so a + or - after them is a sign).
        /// </summary>
        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "all", "and", "any", "as", "between", "by", "case", "connect", "cross", "distinct", "else", "exists", "from", "full", "group",
            "having", "in", "inner", "intersect", "interval", "is", "join", "left", "like", "minus", "natural", "not", "on", "or", "order",
            "outer", "prior", "return", "right", "select", "some", "start", "then", "union", "using", "when", "where",
        };

        public static string Rewrite(MySqlConnection connection, string sql)
        {
            if (string.IsNullOrEmpty(sql))
                return sql;
            sql = Replace(sql, Comment + "+", m => "");
            sql = Replace(sql, @"\?(?=[\w$@])", m => "? ");
            sql = OuterJoins(sql);
            sql = Calls(sql, "xmlagg", XmlAgg);
            sql = Calls(sql, "listagg", ListAgg);
            // Only the one-argument form is rewritten, and only to a plain cast. Oracle's to_char
            // of a number such as 0.5 gives '.5', while this cast gives '0.5'.
            sql = Calls(sql, "to_char", (s, masked, open, close) => close > open + 1 && Split(masked, open + 1, close, ",").Count == 1
                ? Tuple.Create("cast(" + s.Substring(open + 1, close - open - 1) + " as char)", close + 1) : null);
            sql = Replace(sql, @"\brange\b(?=\s*(,|\bfrom\b|\)|$))", m => "\"RANGE\"");
            sql = FullJoin(sql);
            return DateArithmetic(connection, sql);
        }

        /// <summary>
        /// The text with the insides of literals and quoted names hidden and comments blanked, at the same positions.
        /// </summary>
        private static string Mask(string sql)
        {
            var masked = sql.ToCharArray();
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                int end;
                if (c == '\'' || c == '"' || c == '`')
                {
                    end = sql.IndexOf(c, i + 1);
                    while (c == '\'' && end >= 0 && end + 1 < sql.Length && sql[end + 1] == '\'')
                        end = sql.IndexOf(c, end + 2);
                    if (end < 0) end = sql.Length;
                    for (int j = i + 1; j < end; j++) masked[j] = Hidden;
                    i = end;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    end = sql.IndexOf('\n', i);
                    if (end < 0) end = sql.Length;
                    for (int j = i; j < end; j++) masked[j] = Comment;
                    i = end - 1;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    end = sql.IndexOf("*/", i + 2);
                    end = end < 0 ? sql.Length : end + 2;
                    for (int j = i; j < end; j++) masked[j] = ' ';
                    i = end - 1;
                }
            }
            return new string(masked);
        }

        /// <summary>
        /// Replaces the matches of pattern in the SQL code (not in literals or comments) by what replacement makes of them.
        /// </summary>
        private static string Replace(string sql, string pattern, Func<Match, string> replacement)
        {
            var result = new StringBuilder();
            int last = 0;
            foreach (Match m in Regex.Matches(Mask(sql), pattern, Ignore))
            {
                result.Append(sql, last, m.Index - last).Append(replacement(m));
                last = m.Index + m.Length;
            }
            return result.Append(sql, last, sql.Length - last).ToString();
        }

        /// <summary>
        /// The index of the parenthesis that closes the one at open, or -1.
        /// </summary>
        private static int Close(string masked, int open)
        {
            for (int i = open, depth = 0; i < masked.Length; i++)
            {
                if (masked[i] == '(') depth++;
                else if (masked[i] == ')' && --depth == 0) return i;
            }
            return -1;
        }

        /// <summary>
        /// The index of the parenthesis that opens the one at close, or -1.
        /// </summary>
        private static int Open(string masked, int close)
        {
            for (int i = close, depth = 0; i >= 0; i--)
            {
                if (masked[i] == ')') depth++;
                else if (masked[i] == '(' && --depth == 0) return i;
            }
            return -1;
        }

        /// <summary>
        /// masked[start, end) with the insides of nested parentheses hidden, so that patterns match at its own level only.
        /// </summary>
        private static string Flat(string masked, int start, int end)
        {
            var flat = new StringBuilder(end - start);
            for (int i = start, depth = 0; i < end; i++)
            {
                if (masked[i] == ')') depth--;
                flat.Append(depth > 0 ? Hidden : masked[i]);
                if (masked[i] == '(') depth++;
            }
            return flat.ToString();
        }

        /// <summary>
        /// The ranges {start, end} of masked[start, end) between the matches of pattern at its own level.
        /// </summary>
        private static List<int[]> Split(string masked, int start, int end, string pattern)
        {
            var parts = new List<int[]>();
            int from = start;
            foreach (Match m in Regex.Matches(Flat(masked, start, end), pattern, Ignore))
            {
                parts.Add(new[] { from, start + m.Index });
                from = start + m.Index + m.Length;
            }
            parts.Add(new[] { from, end });
            return parts;
        }

        /// <summary>
        /// Replaces each call of the function name by what rewrite makes of it (given the SQL, the masked text and the call's
        /// parentheses): the new text and the index where the replaced text ends, or null to keep the call.
        /// </summary>
        private static string Calls(string sql, string name, Func<string, string, int, int, Tuple<string, int>> rewrite)
        {
            var call = new Regex(@"\b" + name + @"\s*\(", Ignore);
            for (int from = 0; ;)
            {
                string masked = Mask(sql);
                Match m = call.Match(masked, from);
                if (!m.Success)
                    return sql;
                int open = m.Index + m.Length - 1, close = Close(masked, open);
                var replacement = close < 0 ? null : rewrite(sql, masked, open, close);
                if (replacement != null)
                    sql = sql.Substring(0, m.Index) + replacement.Item1 + sql.Substring(replacement.Item2);
                from = m.Index + 1;
            }
        }

        /// <summary>
        /// xmlagg(xmlparse(content X wellformed) order by Y)[.getclobval()] becomes group_concat(X order by Y separator '').
        /// </summary>
        private static Tuple<string, int> XmlAgg(string sql, string masked, int open, int close)
        {
            Match parse = new Regex(@"\G\s*xmlparse\s*\(\s*content\s", Ignore).Match(masked, open + 1);
            if (!parse.Success)
                return null;
            int parseOpen = masked.IndexOf('(', parse.Index), parseClose = Close(masked, parseOpen);
            Match content = new Regex(@"\G(.*?)\s+wellformed\s*\)", Ignore).Match(masked, parse.Index + parse.Length);
            Match order = new Regex(@"\G\s*(?:order\s+by\s+(.*?))?\s*\)", Ignore).Match(masked, parseClose + 1);
            if (parseClose < 0 || !content.Success || content.Index + content.Length - 1 != parseClose || !order.Success || order.Index + order.Length - 1 != close)
                return null;
            Match clob = new Regex(@"\G\s*\.\s*getclobval\s*\(\s*\)", Ignore).Match(masked, close + 1);
            string x = sql.Substring(content.Groups[1].Index, content.Groups[1].Length);
            string y = order.Groups[1].Success ? " order by " + sql.Substring(order.Groups[1].Index, order.Groups[1].Length) : "";
            // group_concat cuts its result at the server's group_concat_max_len. Oracle's
            // getclobval returns the whole CLOB with no such cap.
            return Tuple.Create("group_concat(" + x + y + " separator '')", clob.Success ? clob.Index + clob.Length : close + 1);
        }

        /// <summary>
        /// listagg(X, S) within group (order by Y) becomes group_concat(X order by Y separator S); S is '' when left out.
        /// </summary>
        private static Tuple<string, int> ListAgg(string sql, string masked, int open, int close)
        {
            var arguments = Split(masked, open + 1, close, ",");
            Match within = new Regex(@"\G\s*within\s+group\s*\(\s*order\s+by\s+", Ignore).Match(masked, close + 1);
            if (arguments.Count > 2 || !within.Success)
                return null;
            int groupClose = Close(masked, masked.IndexOf('(', within.Index));
            if (groupClose < 0 || new Regex(@"\G\s*over\b", Ignore).IsMatch(masked, groupClose + 1))
                return null;
            string x = sql.Substring(arguments[0][0], arguments[0][1] - arguments[0][0]);
            string separator = arguments.Count > 1 ? sql.Substring(arguments[1][0], arguments[1][1] - arguments[1][0]).Trim() : "''";
            string y = sql.Substring(within.Index + within.Length, groupClose - within.Index - within.Length);
            return Tuple.Create("group_concat(" + x + " order by " + y + " separator " + separator + ")", groupClose + 1);
        }

        /// <summary>
        /// Oracle's outer joins: in each query block with conditions marked (+), innermost block first, the tables that are never
        /// marked stay first (cross join), and each marked table follows as "left join X on" the conditions that mark it, once
        /// the tables those conditions name are placed; the other conditions stay in the WHERE. Left as it is if it does not fit.
        /// </summary>
        private static string OuterJoins(string sql)
        {
            while (true)
            {
                string masked = Mask(sql);
                var depth = new int[masked.Length];
                for (int i = 0, d = 0; i < masked.Length; i++)
                {
                    if (masked[i] == ')') d--;
                    depth[i] = d;
                    if (masked[i] == '(') d++;
                }
                Match mark = Regex.Matches(masked, @"\(\s*\+\s*\)").Cast<Match>().OrderByDescending(m => depth[m.Index]).FirstOrDefault();
                string rewritten = mark == null ? null : OuterJoinBlock(sql, masked, depth, mark.Index);
                if (rewritten == null)
                    return sql;
                sql = rewritten;
            }
        }

        private static string OuterJoinBlock(string sql, string masked, int[] depth, int mark)
        {
            int level = depth[mark], blockStart = 0, blockEnd = sql.Length;
            if (level > 0)
            {
                blockStart = masked.LastIndexOf('(', mark - 1);
                while (depth[blockStart] != level - 1) blockStart = masked.LastIndexOf('(', blockStart - 1);
                blockEnd = Close(masked, blockStart++);
            }
            int[] branch = Split(masked, blockStart, blockEnd, @"\b(?:union(?:\s+all)?|intersect|minus|except)\b").First(b => b[0] <= mark && mark < b[1]);
            int start = branch[0], end = branch[1];
            string flat = Flat(masked, start, end);
            Match select = new Regex(@"\bselect\b", Ignore).Match(flat);
            Match from = select.Success ? new Regex(@"\bfrom\b", Ignore).Match(flat, select.Index) : select;
            Match where = from.Success ? new Regex(@"\bwhere\b", Ignore).Match(flat, from.Index) : from;
            if (!where.Success || start + where.Index > mark)
                return null;
            Match after = new Regex(@"\b(?:group\s+by|order\s+by|having|connect\s+by|start\s+with)\b", Ignore).Match(flat, where.Index);
            int whereEnd = after.Success ? start + after.Index : end;
            if (Regex.IsMatch(flat.Substring(where.Index, whereEnd - start - where.Index), @"\bor\b", Ignore))
                return null;

            var items = Split(masked, start + from.Index + from.Length, start + where.Index, ",");
            var aliases = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            var sources = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                var names = Aliases(masked, items[i][0], items[i][1]);
                if (names == null)
                    return null;
                foreach (string name in names)
                    aliases[name] = i;
                string text = sql.Substring(items[i][0], items[i][1] - items[i][0]).Trim();
                sources.Add(names.Count > 1 ? "(" + text + ")" : text);
            }

            var conjuncts = new List<int[]>();
            foreach (int[] part in Split(masked, start + where.Index + where.Length, whereEnd, @"\band\b"))
            {
                if (conjuncts.Count > 0 && Regex.IsMatch(Flat(masked, conjuncts.Last()[0], conjuncts.Last()[1]), @"\bbetween\b(?!.*\band\b)", Ignore))
                    conjuncts[conjuncts.Count - 1] = new[] { conjuncts.Last()[0], part[1] };
                else
                    conjuncts.Add(part);
            }
            var on = items.Select(i => new List<string>()).ToList();
            var needs = items.Select(i => new HashSet<int>()).ToList();
            var rest = new List<string>();
            foreach (int[] conjunct in conjuncts)
            {
                string text = masked.Substring(conjunct[0], conjunct[1] - conjunct[0]);
                var marks = Regex.Matches(text, @"\(\s*\+\s*\)").Cast<Match>().ToList();
                var marked = Regex.Matches(text, @"([\w$#]+)\s*\.\s*[\w$#]+\s*(\(\s*\+\s*\))").Cast<Match>().ToList();
                if (marks.Count == 0)
                {
                    rest.Add(sql.Substring(conjunct[0], conjunct[1] - conjunct[0]).Trim());
                    continue;
                }
                var tables = marked.Select(m => aliases.TryGetValue(m.Groups[1].Value, out int i) ? i : -1).Distinct().ToList();
                if (marked.Count != marks.Count || tables.Count != 1 || tables[0] < 0 || marks.Any(m => depth[conjunct[0] + m.Index] != depth[start]))
                    return null;
                var condition = new StringBuilder(sql.Substring(conjunct[0], conjunct[1] - conjunct[0]));
                foreach (Match m in marks.AsEnumerable().Reverse())
                    condition.Remove(m.Index, m.Length);
                on[tables[0]].Add(condition.ToString().Trim());
                foreach (Match m in Regex.Matches(text, @"([\w$#]+)\s*\."))
                    if (aliases.TryGetValue(m.Groups[1].Value, out int i) && i != tables[0])
                        needs[tables[0]].Add(i);
            }

            var order = Enumerable.Range(0, items.Count).Where(i => on[i].Count == 0).ToList();
            if (order.Count == 0)
                return null;
            var joins = new StringBuilder(string.Join(" cross join ", order.Select(i => sources[i])));
            while (order.Count < items.Count)
            {
                var next = Enumerable.Range(0, items.Count).Where(i => !order.Contains(i) && needs[i].All(order.Contains)).Select(i => (int?)i).FirstOrDefault();
                if (next == null)
                    return null;
                order.Add(next.Value);
                joins.Append(" left join ").Append(sources[next.Value]).Append(" on ").Append(string.Join(" and ", on[next.Value]));
            }
            string conditions = rest.Count == 0 ? "1 = 1" : string.Join(" and ", rest);
            int fromEnd = start + from.Index + from.Length;
            return sql.Substring(0, fromEnd) + " " + joins + " where " + conditions + " " + sql.Substring(whereEnd);
        }

        /// <summary>
        /// The aliases (or table names) an item of a FROM list introduces: one for a table or subquery, one per table for ANSI joins; null if not understood.
        /// </summary>
        private static List<string> Aliases(string masked, int start, int end)
        {
            var names = new List<string>();
            foreach (int[] part in Split(masked, start, end, @"\b(?:(?:natural\s+)?(?:left|right|full|inner|cross)\s+(?:outer\s+)?)?join\b"))
            {
                string source = Regex.Replace(Flat(masked, part[0], part[1]), @"\b(?:on|using)\b.*", "", Ignore);
                Match m = Regex.Match(source, @"^\s*(\([^()]*\)|[\w$#]+(?:\s*\.\s*[\w$#]+)?)\s*(?:as\s+)?([\w$#]*)\s*$", Ignore);
                if (!m.Success)
                    return null;
                names.Add(m.Groups[2].Value != "" ? m.Groups[2].Value : m.Groups[1].Value.Split('.').Last().Trim());
            }
            return names;
        }

        /// <summary>
        /// A FULL JOIN of two tables or subqueries on one equality, "L a full join R b on a.x = b.y", becomes the keys of both
        /// sides (union) left joined to each side: the same rows as long as the keys are not null. Left as it is if it does not fit.
        /// </summary>
        private static string FullJoin(string sql)
        {
            string masked = Mask(sql);
            // Only the first FULL JOIN of the statement is rewritten. Any later one stays as
            // written, and MariaDB has no FULL JOIN to run it.
            Match full = new Regex(@"\bfull\s+(?:outer\s+)?join\s*", Ignore).Match(masked);
            if (!full.Success)
                return sql;
            Match left = new Regex(@"(\)|[\w$#.]+)\s+(?:as\s+)?([\w$#]+)\s+\G", Ignore | RegexOptions.RightToLeft).Match(masked, full.Index);
            int rightStart = full.Index + full.Length;
            int rightEnd = masked.Length > rightStart && masked[rightStart] == '(' ? Close(masked, rightStart) + 1 : rightStart;
            var rightPattern = new Regex(@"\G[\w$#.]*\s+(?:as\s+)?([\w$#]+)\s+on\s+([\w$#]+)\s*\.\s*([\w$#]+)\s*=\s*([\w$#]+)\s*\.\s*([\w$#]+)"
                + @"(?=\s*(?:$|\)|\b(?:where|group|order|having|union|minus|intersect|left|right|inner|cross|full|join|connect|start)\b))", Ignore);
            Match right = rightEnd == 0 ? Match.Empty : rightPattern.Match(masked, rightEnd);
            if (!left.Success || !right.Success)
                return sql;
            int leftStart = masked[left.Groups[1].Index] == ')' ? Open(masked, left.Groups[1].Index) : left.Groups[1].Index;
            if (leftStart < 0 || !Regex.IsMatch(masked.Substring(0, leftStart), @"(?:\bfrom|,)\s*$", Ignore))
                return sql;
            string leftAlias = left.Groups[2].Value, rightAlias = right.Groups[1].Value;
            bool straight = right.Groups[2].Value.Equals(leftAlias, StringComparison.OrdinalIgnoreCase);
            if (!right.Groups[straight ? 4 : 2].Value.Equals(rightAlias, StringComparison.OrdinalIgnoreCase)
                || !right.Groups[straight ? 2 : 4].Value.Equals(leftAlias, StringComparison.OrdinalIgnoreCase))
                return sql;
            string leftKey = right.Groups[straight ? 3 : 5].Value, rightKey = right.Groups[straight ? 5 : 3].Value;
            string leftSource = sql.Substring(leftStart, left.Groups[1].Index + left.Groups[1].Length - leftStart);
            string rightSource = sql.Substring(rightStart, right.Groups[1].Index - rightStart).Trim();
            rightSource = Regex.Replace(rightSource, @"\s+as$", "", Ignore);
            return sql.Substring(0, leftStart)
                + "(select " + leftKey + " fj_k from " + leftSource + " fj_l union select " + rightKey + " from " + rightSource + " fj_r) fj"
                + " left join " + leftSource + " " + leftAlias + " on " + leftAlias + "." + leftKey + " = fj.fj_k"
                + " left join " + rightSource + " " + rightAlias + " on " + rightAlias + "." + rightKey + " = fj.fj_k"
                + sql.Substring(right.Index + right.Length);
        }

        /// <summary>
        /// Oracle counts date arithmetic in days: date ± n becomes date ± n days (in seconds, for fractions of a day), and
        /// date - date the (fractional) number of days between them. A term is a date if it is sysdate, to_date(...), trunc/nvl/
        /// add_months/last_day of a date, or a column that is a date in the tables of the statement that have it.
        /// </summary>
        private static string DateArithmetic(MySqlConnection connection, string sql)
        {
            Func<string, string, bool> isDateColumn = null;
            Func<string, string, bool> lookUp = (table, column) => (isDateColumn ?? (isDateColumn = DateColumns(connection, Mask(sql))))(table, column);
            var terms = new Terms(Mask(sql), lookUp);
            for (int k = 1; k < terms.Count - 1; k++)
            {
                if (terms[k] != "+" && terms[k] != "-" || terms[k + 1].Equals("interval", StringComparison.OrdinalIgnoreCase))
                    continue;
                int leftStart = terms.PrimaryStart(k - 1), rightEnd = terms.TermEnd(k + 1);
                if (leftStart < 0 || terms[leftStart - 1] == "*" || terms[leftStart - 1] == "/" || rightEnd < 0 || !terms.IsDate(leftStart, k - 1))
                    continue;
                bool rightDate = terms.IsDate(k + 1, rightEnd);
                if (rightDate && terms[k] == "+")
                    continue;
                string left = terms.Text(sql, leftStart, k - 1), right = terms.Text(sql, k + 1, rightEnd);
                // Timestamp columns and systimestamp count as dates here, so timestamp minus
                // timestamp also gives a number of days. In Oracle that difference is an INTERVAL
                // DAY TO SECOND, not a number.
                string replacement = rightDate ? "(timestampdiff(second, " + right + ", " + left + ") / 86400e0)"
                    : "(" + left + " " + terms[k] + " interval (" + right + ") * 86400 second)";
                sql = sql.Substring(0, terms.Start(leftStart)) + replacement + sql.Substring(terms.End(rightEnd));
                terms = new Terms(Mask(sql), lookUp);
                k = 0;
            }
            return sql;
        }

        /// <summary>
        /// Whether table.column (table an alias, a table's name or null) is a date: it is in all the tables of the statement
        /// the alias names that have the column, or else in all the tables of the statement that have it.
        /// </summary>
        private static Func<string, string, bool> DateColumns(MySqlConnection connection, string masked)
        {
            var columns = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            using (var command = new MySqlCommand("select table_schema, table_name, column_name, data_type from information_schema.columns"
                + " where table_schema not in ('mysql', 'information_schema', 'performance_schema', 'sys')", connection))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    string table = reader.GetString(0) + "." + reader.GetString(1);
                    if (!columns.ContainsKey(table)) columns[table] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    columns[table][reader.GetString(2)] = reader.GetString(3);
                }
            var terms = new Terms(masked, null);
            var aliases = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            for (int i = 1; i < terms.Count; i++)
            {
                if (!Regex.IsMatch(terms[i - 1], @"^(?:from|join|,)$", RegexOptions.IgnoreCase) || !terms.IsWord(i))
                    continue;
                int last = terms[i + 1] == "." && terms.IsWord(i + 2) ? i + 2 : i;
                string table = (last > i ? terms[i] : connection.Database) + "." + terms[last];
                if (!columns.ContainsKey(table) || terms[last + 1] == "(")
                    continue;
                int alias = terms[last + 1].Equals("as", StringComparison.OrdinalIgnoreCase) ? last + 2 : last + 1;
                foreach (string name in new[] { "", terms[last], terms.IsWord(alias) ? terms[alias] : null }.Where(n => n != null))
                {
                    if (!aliases.ContainsKey(name)) aliases[name] = new List<string>();
                    aliases[name].Add(table);
                }
            }
            bool AllDates(IEnumerable<string> tables, string column)
            {
                var types = tables.Where(t => columns[t].ContainsKey(column)).Select(t => columns[t][column]).ToList();
                return types.Count > 0 && types.All(t => t == "date" || t == "datetime" || t == "timestamp");
            }
            return (alias, column) => aliases.TryGetValue(alias ?? "", out var named) && named.Any(t => columns[t].ContainsKey(column))
                ? AllDates(named, column) : aliases.ContainsKey("") && AllDates(aliases[""], column);
        }

        /// <summary>
        /// The tokens of masked SQL (names, literals, operators, parentheses), with what DateArithmetic asks of them.
        /// </summary>
        private class Terms
        {
            private static readonly Regex Token = new Regex(@"[\w$#]+|'[^']*'|""[^""]*""|`[^`]*`|\|\||[<>!]=|<>|\S");

            private static readonly string[] DateFunctions = { "trunc", "nvl", "add_months", "last_day" };

            private readonly List<Match> tokens;

            private readonly int[] match;

            private readonly Func<string, string, bool> isDateColumn;

            public Terms(string masked, Func<string, string, bool> isDateColumn)
            {
                tokens = Token.Matches(masked).Cast<Match>().ToList();
                match = new int[tokens.Count];
                var open = new Stack<int>();
                for (int i = 0; i < tokens.Count; i++)
                {
                    match[i] = -1;
                    if (this[i] == "(") open.Push(i);
                    else if (this[i] == ")" && open.Count > 0) { match[i] = open.Peek(); match[open.Pop()] = i; }
                }
                this.isDateColumn = isDateColumn;
            }

            public int Count => tokens.Count;

            public string this[int i] => i >= 0 && i < tokens.Count ? tokens[i].Value : "";

            public int Start(int i) => tokens[i].Index;

            public int End(int i) => tokens[i].Index + tokens[i].Length;

            public string Text(string sql, int first, int last) => sql.Substring(Start(first), End(last) - Start(first));

            public bool IsWord(int i) => Regex.IsMatch(this[i], @"^[\w$#]+$") && !Keywords.Contains(this[i]);

            /// <summary>
            /// The last token of the name, call, literal, parameter or parenthesis that starts at i, or -1.
            /// </summary>
            public int PrimaryEnd(int i)
            {
                if (this[i] == "(")
                    return match[i];
                if (this[i] == "?" || this[i].StartsWith("'") || this[i].StartsWith("\""))
                    return i;
                if (!IsWord(i))
                    return -1;
                while (this[i + 1] == "." && IsWord(i + 2)) i += 2;
                return this[i + 1] == "(" ? match[i + 1] : i;
            }

            /// <summary>
            /// The first token of the name, call, literal, parameter or parenthesis that ends at i, or -1.
            /// </summary>
            public int PrimaryStart(int i)
            {
                if (this[i] == ")" && match[i] >= 0)
                    i = IsWord(match[i] - 1) ? match[i] - 1 : match[i];
                else if (!(this[i] == "?" || this[i].StartsWith("'") || this[i].StartsWith("\"") || IsWord(i)))
                    return -1;
                while (this[i - 1] == "." && IsWord(i - 2)) i -= 2;
                return i;
            }

            /// <summary>
            /// The last token of the term (signs, then primaries joined by * and /) that starts at i, or -1.
            /// </summary>
            public int TermEnd(int i)
            {
                while (this[i] == "+" || this[i] == "-") i++;
                int end = PrimaryEnd(i);
                while (end >= 0 && (this[end + 1] == "*" || this[end + 1] == "/"))
                    end = PrimaryEnd(end + 2);
                return end;
            }

            /// <summary>
            /// Whether tokens first..last are a date: a date term, then only numbers or intervals added or taken away.
            /// </summary>
            public bool IsDate(int first, int last)
            {
                int end = PrimaryEnd(first);
                if (end < 0 || end > last)
                    return false;
                bool date = IsDatePrimary(first, end);
                for (int i = end + 1; date && i <= last; i = end + 1)
                {
                    if (this[i] != "+" && this[i] != "-" || this[i + 1].Equals("interval", StringComparison.OrdinalIgnoreCase))
                        return this[i] == "+" || this[i] == "-";
                    end = TermEnd(i + 1);
                    if (end < 0 || end > last || PrimaryEnd(i + 1) == end && IsDatePrimary(i + 1, end))
                        return false;
                }
                return date;
            }

            private bool IsDatePrimary(int first, int last)
            {
                if (this[first] == "(")
                    return IsDate(first + 1, last - 1);
                if (this[last] == ")")
                {
                    string function = this[match[last] - 1].ToLowerInvariant();
                    if (function == "to_date" || function == "to_timestamp")
                        return true;
                    int argument = match[last] + 1, end = argument;
                    while (end < last && this[end] != ",") end = this[end] == "(" ? match[end] + 1 : end + 1;
                    return DateFunctions.Contains(function) && IsDate(argument, end - 1);
                }
                if (first == last && Regex.IsMatch(this[first], "^(?:sysdate|systimestamp|current_date|current_timestamp|localtimestamp)$", RegexOptions.IgnoreCase))
                    return true;
                return IsWord(last) && isDateColumn(first < last ? this[last - 2] : null, this[last]);
            }
        }
    }
}
