using Common;
using System.Collections.Generic;

namespace DataAccess
{
    /// <summary>
    /// 数据访问 (the spelling CustomerRegistrationInputViewModel uses): the same client as DataRequest.
    /// </summary>
    public static class DataAccess
    {
        public static Dictionary<string, object> QueryDictionary(string sql, object[] parameters, bool isFirstRow) => DataRequest.QueryDictionary(sql, parameters, isFirstRow);

        public static Result<T> Post<T>(string url, string data = "") => DataRequest.Post<T>(url, data);
    }
}
