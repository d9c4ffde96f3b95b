using Common;
using System.Collections.Generic;
using System.Data;

namespace DataAccess
{
    /// <summary>
    /// 数据访问: this part's calls to the server, forwarded to the Common client.
    /// </summary>
    public static class DataRequest
    {
        /// <summary>
        /// Settable, so every static call below uses whichever client instance is set at the moment
        /// of the call.
        /// </summary>
        public static DataClient Client { get; set; } = new DataClient();

        /// <summary>
        /// This overload has no SQL parameters and passes null for them to the client.
        /// </summary>
        public static DataTable Query(string sql, DataColumn addCheckBox, bool loading = true) => Client.Query(sql, null, addCheckBox);

        public static DataTable Query(string sql, object[] parameters, DataColumn addCheckBox = null, bool loading = true) => Client.Query(sql, parameters, addCheckBox);

        public static Dictionary<string, object> QueryDictionary(string sql, object[] parameters, bool isFirstRow) => Client.QueryDictionary(sql, parameters, isFirstRow);

        /// <summary>
        /// The timeout is passed through unchanged. Callers in this part pass 300000.
        /// </summary>
        public static Result<T> Post<T>(string url, string data = "", int timeout = 0) => Client.Post<T>(url, data, timeout);
    }
}
