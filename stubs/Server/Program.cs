// Stands in for the real application server (over Oracle): answers the client's HTTP protocol from MariaDB in sql_mode=ORACLE.
using MySqlConnector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Server
{
    /// <summary>
    /// POST /query runs SQL with ? parameters; /user/login checks t_user and its roles;
    /// /&lt;entity&gt; lists a table and /&lt;entity&gt;/add|addBatch|update|delete change it; anything else is not served.
    /// </summary>
    public partial class Program
    {
        /// <summary>
        /// The paths served by a handler of their own, filled by the files beside this one; the rest go to Entity.
        /// </summary>
        private static readonly Dictionary<string, Func<Request, object>> Handlers = new Dictionary<string, Func<Request, object>>(StringComparer.OrdinalIgnoreCase);

        static Program()
        {
            ServeCrud();
            ServeStates();
            ServeComputed();
            ServeWork();
            ServeFiles();
        }

        static partial void ServeCrud();

        static partial void ServeStates();

        static partial void ServeComputed();

        static partial void ServeWork();

        static partial void ServeFiles();

        /// <summary>
        /// The entity paths the client posts to, and the table each one works on.
        /// </summary>
        private static readonly Dictionary<string, string> Tables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["area"] = "t_area", ["charge"] = "t_charge", ["client"] = "t_client", ["client/contract"] = "t_client_contract",
            ["client/discount"] = "t_client_discount", ["client/price"] = "t_client_price", ["contract"] = "t_contract",
            ["contract/client"] = "t_client_contract", ["compensationAgreement"] = "tt_compensation_agreement",
            ["goodsCompensation"] = "tt_goods_compensation", ["depot"] = "t_depot", ["des"] = "t_des", ["fm/clientBill"] = "t_client_bill",
            ["fundaccount"] = "t_fund_account", ["group/activity"] = "t_group_activity", ["inventory"] = "t_inventory", ["label"] = "t_label",
            ["organization"] = "t_organization", ["permition"] = "t_permition", ["price"] = "t_price", ["problem"] = "t_order_problem",
            ["role"] = "t_role", ["serviceProvider"] = "t_service_provider", ["serviceProviderBill"] = "t_service_provider_bill",
            ["serviceProviderBill/payment"] = "t_service_provider_payment", ["serviceProviderBill/refund"] = "t_service_provider_refund",
            ["sku"] = "t_goods", ["tracking"] = "t_tracking_item", ["user"] = "t_user", ["warehouse"] = "t_warehouse",
            ["waybillnumber"] = "t_waybill_number",
        };

        private static readonly string[] Operations = { "add", "addBatch", "update", "delete" };

        private static string ConnectionString;

        public static void Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: mono Server.exe <port> [connection-string]");
                Environment.ExitCode = 2;
                return;
            }
            ConnectionString = args.Length > 1 ? args[1] : "Server=127.0.0.1;Port=3306;Database=welrino;User ID=welrino;Password=welrino";
            ConnectionString += ";AllowUserVariables=true;CharacterSet=utf8mb4";
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("Server stand-in listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            object answer;
            if (context.Request.HttpMethod == "GET")
            {
                ServeFile(context);
                return;
            }
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = context.Request.Url.AbsolutePath.Trim('/');
                using (var connection = Open())
                {
                    if (path.Equals("user/login", StringComparison.OrdinalIgnoreCase))
                        answer = Login(connection, JObject.Parse(body));
                    else if (!IsUser(connection, context.Request.Headers["Key"], context.Request.Headers["Secret"]))
                        answer = Error("Key/Secret do not match a user: log in first");
                    else if (path.Equals("query", StringComparison.OrdinalIgnoreCase))
                        answer = Query(connection, JObject.Parse(body));
                    else if (Handlers.TryGetValue(path, out var handler))
                        answer = handler(new Request(connection, path, body, context.Request.Headers["Key"]));
                    else
                        answer = Entity(connection, path, body);
                }
            }
            catch (Exception e)
            {
                answer = Error(e.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            try
            {
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException || e is IOException)
            {
                // the client has gone, or the listener already answered a malformed request
            }
        }

        private static MySqlConnection Open()
        {
            var connection = new MySqlConnection(ConnectionString);
            connection.Open();
            Command(connection, "set sql_mode = 'ORACLE,EMPTY_STRING_IS_NULL', group_concat_max_len = 4294967295").ExecuteNonQuery();
            return connection;
        }

        /// <summary>
        /// GET /file/&lt;id&gt; (server.file.url + "/" + id) answers a file stored by StoreFile; the client's WebClient sends no Key.
        /// </summary>
        private static void ServeFile(HttpListenerContext context)
        {
            string id = context.Request.Url.AbsolutePath.Trim('/').Split('/').Last();
            Dictionary<string, object> file = null;
            try
            {
                using (var connection = Open())
                    file = Rows(Command(connection, "select name, content from t_file where id = ?", new object[] { id })).FirstOrDefault();
            }
            catch (Exception e) when (e is MySqlException || e is InvalidOperationException) { }
            context.Response.StatusCode = file == null ? 404 : 200;
            if (file != null)
            {
                byte[] content = (byte[])file["content"];
                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + file["name"] + "\"");
                context.Response.ContentLength64 = content.Length;
                context.Response.OutputStream.Write(content, 0, content.Length);
            }
            context.Response.Close();
        }

        /// <summary>
        /// Keeps an uploaded file and answers the id that GET /file/&lt;id&gt; serves it under.
        /// </summary>
        private static string StoreFile(MySqlConnection connection, string name, byte[] content)
        {
            string id = Guid.NewGuid().ToString("N");
            Command(connection, "insert into t_file (id, name, content, create_date) values (?, ?, ?, sysdate)", new object[] { id, name, content }).ExecuteNonQuery();
            return id;
        }

        private static MySqlCommand Command(MySqlConnection connection, string sql, IEnumerable<object> parameters = null)
        {
            var command = new MySqlCommand(sql, connection);
            foreach (object value in parameters ?? new object[0])
                command.Parameters.Add(new MySqlParameter { Value = value ?? DBNull.Value });
            return command;
        }

        private static object Success(object data) => new { status = "success", data };

        private static object Error(string message) => new { status = "error", message };

        private static object Value(JToken token) => token is JValue value ? value.Value : null;

        private static bool IsUser(MySqlConnection connection, string key, string secret)
        {
            return Convert.ToInt32(Command(connection, "select count(*) from t_user where account = ? and password = ?", new object[] { key, secret }).ExecuteScalar()) > 0;
        }

        private static object Login(MySqlConnection connection, JObject body)
        {
            string account = (string)body["account"];
            if (string.IsNullOrWhiteSpace(account))
                return Error("The account is empty");
            var user = Rows(Command(connection, "select id, name, password from t_user where account = ?", new object[] { account })).FirstOrDefault();
            if (user == null)
                return Error("Unknown account: " + account);
            if (!string.Equals((string)user["password"], (string)body["password"], StringComparison.OrdinalIgnoreCase))
                return Error("Wrong password");
            var codes = Rows(Command(connection, "select r.permission from t_role r, t_user_role ur where ur.role_id = r.id and ur.user_id = ?", new object[] { user["id"] }))
                .SelectMany(r => ((string)r["permission"] ?? "").Split(',')).Select(c => c.Trim()).Where(c => c != "").Distinct();
            return Success(new { account, name = user["name"], permission = string.Join(",", codes) });
        }

        private static object Query(MySqlConnection connection, JObject body)
        {
            var parameters = ((JArray)body["parameters"] ?? new JArray()).Select(Value);
            using (var reader = Command(connection, OracleSql.Rewrite(connection, (string)body["sql"]), parameters).ExecuteReader())
            {
                var columns = Enumerable.Range(0, reader.FieldCount)
                    .Select(i => new { name = reader.GetName(i).ToUpperInvariant(), type = TypeName(reader.GetFieldType(i)) }).ToList();
                var rows = new List<object[]>();
                while (reader.Read())
                    rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => ToJson(reader.GetValue(i), columns[i].type)).ToArray());
                return Success(new { columns, rows });
            }
        }

        /// <summary>
        /// Oracle gives every NUMBER as decimal, so all numeric columns are reported as System.Decimal.
        /// </summary>
        private static string TypeName(Type type)
        {
            if (type == typeof(DateTime) || type == typeof(string) || type == typeof(byte[]) || type == typeof(bool)) return type.FullName;
            return Type.GetTypeCode(type) >= TypeCode.SByte && Type.GetTypeCode(type) <= TypeCode.Decimal ? "System.Decimal" : "System.String";
        }

        private static object ToJson(object value, string type)
        {
            if (value == null || value is DBNull) return null;
            if (value is DateTime date) return date.ToString("yyyy-MM-dd HH:mm:ss");
            if (value is byte[] || value is bool) return value;
            if (type == "System.Decimal") return Convert.ToDecimal(value) / 1.000000000000000000000000000000000m;
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static int Execute(MySqlConnection connection, string sql, params object[] parameters) => Command(connection, sql, parameters).ExecuteNonQuery();

        private static List<Dictionary<string, object>> Rows(MySqlConnection connection, string sql, params object[] parameters) => Rows(Command(connection, sql, parameters));

        private static List<Dictionary<string, object>> Rows(MySqlCommand command)
        {
            var rows = new List<Dictionary<string, object>>();
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => reader.IsDBNull(i) ? null : reader.GetValue(i)));
            return rows;
        }

        private static object Entity(MySqlConnection connection, string path, string body)
        {
            string operation = Operations.FirstOrDefault(o => path.EndsWith("/" + o, StringComparison.OrdinalIgnoreCase));
            string entity = operation == null ? path : path.Substring(0, path.Length - operation.Length - 1);
            if (!Tables.TryGetValue(entity, out string table))
                return Error("The server stand-in does not serve /" + path);
            JToken data = string.IsNullOrWhiteSpace(body) ? new JObject() : JToken.Parse(body);
            var columns = new HashSet<string>(Rows(Command(connection,
                "select lower(column_name) name from information_schema.columns where table_schema = database() and table_name = ?", new object[] { table }))
                .Select(r => (string)r["name"]));
            switch (operation)
            {
                case null:
                    return Success(Rows(Command(connection, "select * from " + table + " order by id"))
                        .Select(r => r.ToDictionary(c => Regex.Replace(c.Key.ToLowerInvariant(), "_([a-z0-9])", m => m.Groups[1].Value.ToUpperInvariant()),
                            c => c.Value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss") : c.Value)));
                case "add":
                    return Success(Insert(connection, table, columns, (JObject)data));
                case "addBatch":
                    var ok = new List<object>();
                    var errors = new List<object>();
                    foreach (JObject item in data.Children<JObject>())
                    {
                        try { Insert(connection, table, columns, item); ok.Add(new { target = item, message = "", success = true }); }
                        catch (MySqlException e) { errors.Add(new { target = item, message = e.Message, success = false }); }
                    }
                    return Success(new { total = ok.Count + errors.Count, ok = ok.Count, okList = ok, errorList = errors, resultList = ok.Concat(errors) });
                case "update":
                    var values = Matched(columns, (JObject)data);
                    if (!values.ContainsKey("id") || values["id"] == null)
                        return Error("update needs an id");
                    var set = values.Where(v => v.Key != "id").ToList();
                    if (set.Count == 0)
                        return Success(0);
                    string sql = "update " + table + " set " + string.Join(", ", set.Select(v => "`" + v.Key + "` = ?")) + " where id = ?";
                    return Success(Command(connection, sql, set.Select(v => v.Value).Concat(new[] { values["id"] })).ExecuteNonQuery());
                default:
                    var ids = Ids(data).ToList();
                    if (ids.Count == 0)
                        return Error("delete needs ids");
                    return Success(Command(connection, "delete from " + table + " where id in (" + string.Join(", ", ids.Select(i => "?")) + ")", ids).ExecuteNonQuery());
            }
        }

        /// <summary>
        /// The body's scalar values whose key names a column: createUser or create_user is the column create_user; other keys are ignored.
        /// </summary>
        private static Dictionary<string, object> Matched(HashSet<string> columns, JObject data)
        {
            var values = new Dictionary<string, object>();
            foreach (JProperty property in data.Properties().Where(p => p.Value is JValue))
            {
                string snake = Regex.Replace(property.Name, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();
                string column = columns.Contains(property.Name.ToLowerInvariant()) ? property.Name.ToLowerInvariant() : columns.Contains(snake) ? snake : null;
                if (column != null) values[column] = Value(property.Value);
            }
            return values;
        }

        private static long Insert(MySqlConnection connection, string table, HashSet<string> columns, JObject data)
        {
            var values = Matched(columns, data).Where(v => v.Key != "id" || v.Value != null).ToList();
            string sql = "insert into " + table + " (" + string.Join(", ", values.Select(v => "`" + v.Key + "`")) + ") values (" + string.Join(", ", values.Select(v => "?")) + ")";
            var command = Command(connection, sql, values.Select(v => v.Value));
            command.ExecuteNonQuery();
            return command.LastInsertedId;
        }

        /// <summary>
        /// Ids to delete: numbers or comma-separated strings, an object's id, or those found in the lists it carries.
        /// </summary>
        private static IEnumerable<object> Ids(JToken data)
        {
            if (data is JValue value)
                return Convert.ToString(value.Value).Split(',').Where(s => s.Trim() != "").Select(s => (object)s.Trim());
            if (data is JObject item)
            {
                JProperty id = item.Properties().FirstOrDefault(p => p.Name.Equals("id", StringComparison.OrdinalIgnoreCase));
                return id != null ? Ids(id.Value) : item.Properties().Where(p => p.Value is JArray).SelectMany(p => Ids(p.Value));
            }
            return data.Children().SelectMany(Ids);
        }
    }

    /// <summary>
    /// One request to a handled path: the open connection, the path, the body as the client sent it, and the account in its Key header.
    /// </summary>
    public class Request
    {
        public Request(MySqlConnection connection, string path, string body, string user)
        {
            Connection = connection;
            Path = path;
            Body = string.IsNullOrWhiteSpace(body) ? new JObject() : JToken.Parse(body);
            User = user;
        }

        public MySqlConnection Connection { get; }

        public string Path { get; }

        public JToken Body { get; }

        public string User { get; }
    }
}
