/*
 * A static facade over one shared DataClient. Key, Secret and URL read and write that client's own
 * properties, so values set before Client is replaced stay on the old client and must be set again
 * afterwards. Every query and post overload forwards to the same client and differs only in
 * whether it supplies parameters and check-box columns.
 */
using Common;
using System.Collections.Generic;
using System.Data;

namespace WELRINO.Base.Include.DataAccess
{
    /// <summary>
    /// 数据访问: the plug-in's calls to the server, forwarded to the Common client that PluginImpl sets.
    /// </summary>
    public static class DataRequest
    {
        public static DataClient Client { get; set; } = new DataClient();

        public static string Key { get => Client.Key; set => Client.Key = value; }

        public static string Secret { get => Client.Secret; set => Client.Secret = value; }

        public static string URL { get => Client.URL; set => Client.URL = value; }

        /// <summary>
        /// Overloads without a parameter array pass null, for SQL with no placeholders.
        /// </summary>
        public static DataTable Query(string sql, bool loading = true) => Client.Query(sql, null);

        public static DataTable Query(string sql, DataColumn addCheckBox, bool loading = true) => Client.Query(sql, null, addCheckBox);

        public static DataTable Query(string sql, DataColumn[] addCheckBox, bool loading = true) => Client.Query(sql, null, addCheckBox);

        /// <summary>
        /// loading has no default here, so a two-argument call Query(sql, parameters) can only bind
        /// to the overload that also takes addCheckBox.
        /// </summary>
        public static DataTable Query(string sql, object[] parameters, bool loading) => Client.Query(sql, parameters);

        public static DataTable Query(string sql, object[] parameters, DataColumn addCheckBox = null, bool loading = true) => Client.Query(sql, parameters, addCheckBox);

        public static Dictionary<string, object> QueryDictionary(string sql, bool isFirstRow = false) => Client.QueryDictionary(sql, null, isFirstRow);

        public static Dictionary<string, object> QueryDictionary(string sql, object[] parameters, bool isFirstRow) => Client.QueryDictionary(sql, parameters, isFirstRow);

        /// <summary>
        /// Collects the trailing arguments into the parameter array and leaves the isFirstRow
        /// choice to DataClient's own two-argument QueryDictionary.
        /// </summary>
        public static Dictionary<string, object> QueryDictionary(string sql, params object[] parameters) => Client.QueryDictionary(sql, parameters);

        public static T QueryOne<T>(string sql, params object[] parameters) => Client.QueryOne<T>(sql, parameters);

        public static List<T> QueryList<T>(string sql, params object[] parameters) => Client.QueryList<T>(sql, parameters);

        public static string Post(string url, string data = "", int timeout = 0) => Client.Post(url, data, timeout);

        public static Result<T> Post<T>(string url, string data = "", int timeout = 0) => Client.Post<T>(url, data, timeout);
    }
}
