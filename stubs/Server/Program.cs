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
    /// /&lt;entity&gt; lists a table (or saves the body posted to it) and /&lt;entity&gt;/add|addBatch|update|delete change it,
    /// as do the Paths of other names and the Handlers; anything else is not served.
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

        /// <summary>
        /// Paths whose name does not give their table and operation: path → "table operation".
        /// </summary>
        private static readonly Dictionary<string, string> Paths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["client/price"] = "t_client add", ["cost/addConfig"] = "t_cost_config add", ["cost/updateConfig"] = "t_cost_config update",
            ["cost/deleteConfig"] = "t_cost_config delete", ["expressOrder/update"] = "ixderex.t_order update",
            ["fm/clientBill/addBillItem"] = "t_client_bill_item add", ["fm/clientBill/updateBillItem"] = "t_client_bill_item update",
            ["fm/clientBill/deleteBillItem"] = "t_client_bill_item delete", ["fm/clientBill/addBillProcessing"] = "t_client_bill_processing add",
            ["fm/clientBill/updateBillDate"] = "t_client_bill update", ["fm/clientBill/addReceivable"] = "t_client_bill_receivable add",
            ["fm/clientBill/updateReceivable"] = "t_client_bill_receivable update", ["fm/clientBill/deleteReceivable"] = "t_client_bill_receivable delete",
            ["fm/clientBill/updateWarehousingBill"] = "t_client_bill_warehousing_fee update",
            ["fm/clientBill/deleteWarehousingBill"] = "t_client_bill_warehousing_fee delete",
            ["fm/clientBill/updateWarehousingFee"] = "t_bill_warehousing_fee_item update",
            ["fm/clientBill/deleteWarehousingFee"] = "t_bill_warehousing_fee_item delete", ["fm/compensation"] = "t_compensation add",
            ["fm/cost/deleteMergedCost"] = "t_fund_account delete", ["generateBills/delete"] = "t_transfer_record delete",
            ["order/deleteImage"] = "t_order_image delete", ["price/addItem"] = "t_price_item add", ["price/addBatchItem"] = "t_price_item addBatch",
            ["price/updateItem"] = "t_price_item update", ["price/deleteItem"] = "t_price_item delete",
            ["Primary/sendin/package/detail"] = "t_package_detail update", ["serviceProvider/addType"] = "t_service_type add",
            ["serviceProvider/updateType"] = "t_service_type update", ["serviceProvider/deleteType"] = "t_service_type delete",
            ["serviceProvider/transaction"] = "t_service_provider_transaction add", ["tracking/addTrackingConfig"] = "t_tracking_config add",
            ["tracking/updateTrackingConfig"] = "t_tracking_config update", ["tracking/deleteTrackingConfig"] = "t_tracking_config delete",
            ["tracking/addTrackingMap"] = "t_tracking_map add", ["tracking/updateTrackingMap"] = "t_tracking_map update",
            ["tracking/deleteTrackingMap"] = "t_tracking_map delete", ["warehouse/input"] = "t_warehouse add",
            ["welrino/sendin/edit"] = "t_sendin_order update", ["welrino/sendout/edit"] = "t_sendout_order update",
            ["welrino/sendout/update/fee/batch"] = "t_sendout_order update",
        };

        /// <summary>
        /// Body keys that name no column of their own ("key=column"; "key=" drops the key), per table and per path (the path's win).
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Aliases = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            ["t_charge"] = Map("manager=manager_name instructions=description"), ["t_client"] = Map("customerId=id"), ["t_client_bill"] = Map("billid=id"),
            ["t_client_bill_item"] = Map("billItemType=type description=memo"), ["t_client_bill_receivable"] = Map("instructions=description"),
            ["t_client_bill_warehousing_fee"] = Map("agerange=sku_age_range"), ["t_client_contract"] = Map("standardAmount=qualified_amount"),
            ["t_client_price"] = Map("priceListId=price_id"), ["t_compensation"] = Map("WaybillNumber=waybill_num IndemnityAmount=amount IndemnityType=type"),
            ["t_cost_config"] = Map("serveTypeId=service_type_id costId=price_id"), ["t_des"] = Map("expression=postcode_expression"),
            ["t_group_activity"] = Map("groupBuyingName=group_name groupBuyingPrice=group_price targetNum=weight_limit"),
            ["t_group_activity_item"] = Map("goodsId=id goodsname=category_name img=image"), ["t_inventory"] = Map("Inventory=quantity"),
            ["t_order_image"] = Map("image=image_id"), ["t_order_problem"] = Map("waybillNumber=waybill_num"), ["t_price"] = Map("status=type"),
            ["t_sendin_order"] = Map("transportparam=transport_param"), ["t_sendout_order"] = Map("status_bill=billing_check"),
            ["t_service_provider_bill_item"] = Map("FEE=amount SERVICEPROVIDER_WEIGHT=service_provider_weight "
                + "SERVICEPROVIDER_COST=service_provider_amount SERVICEPROVIDER_MEMO=description"),
            ["t_service_provider_payment"] = Map("paymentNumber=payment_num"),
            ["t_service_provider_refund_item"] = Map("waynum=waybill_num transnum=transfer_num price=refund_amount desp=description"),
            ["t_tracking_config"] = Map("trackStatus=tracking_status"), ["t_tracking_map"] = Map("trackNetwork=tracking_network TrackCode=tracking_code"),
            ["t_warehouse"] = Map("contactNumber=contact_phone"), ["tt_compensation_agreement"] = Map("clientid=client_id cl=status"),
            ["compensationAgreement/delete"] = Map("id=client_id"), ["cost/updateConfig"] = Map("costId=id"),
            ["fm/clientBill/addBillProcessing"] = Map("id=bill_id operate_date=bill_date"), ["fm/cost/update"] = Map("costType=cost_name"),
            ["tracking/batchAdd"] = Map("startTime=time location=place localInfo=pos standardInfo=info trackingStatus=status waybillNum=client_number"),
            ["welrino/sendout/update/fee/batch"] = Map("pickupFee=pick_fee insuranceFee=insurance status="),
        };

        /// <summary>
        /// The columns an update or delete that carries no id goes by, per table; an update by them that finds no row adds one
        /// (one by a waybill number answers an error: the waybill names an order).
        /// </summary>
        private static readonly Dictionary<string, string> Keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["t_area"] = "price_id name", ["t_order_image"] = "image_id", ["t_order_problem"] = "waybill_num", ["t_sendout_order"] = "waybill_num",
            ["tt_compensation_agreement"] = "client_id", ["tt_goods_compensation"] = "client_id goods_id",
        };

        /// <summary>
        /// The values a new row takes where the body gives none, so that its page lists it (the user and the dates are
        /// filled for every table that has the columns, see Insert; "column=" leaves it empty).
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Defaults = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            ["t_order_problem"] = Map("status=11"), ["t_price"] = Map("type=1 status=1"), ["t_waybill_number"] = Map("status=0 modify_date="),
            ["t_service_provider_bill"] = Map("payment_status=0"), ["t_service_provider_refund"] = Map("status=0"),
        };

        /// <summary>
        /// Columns a new row takes from its waybill's order where the body leaves them empty; a waybill that names no order is refused.
        /// </summary>
        private static readonly Dictionary<string, string> Lookups = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["t_charge"] = "select client_id from t_sendout_order where waybill_num = ?",
            ["t_compensation"] = "select client_id from t_sendout_order where waybill_num = ?",
            ["t_order_problem"] = "select client_id, model_code express_model_code from t_sendout_order where waybill_num = ?",
        };

        /// <summary>
        /// Child rows: the parent table, the body key that lists them (a list of objects or values, or lines of text; null: they are
        /// only deleted with the parent), their table, their column holding the parent's column. A save replaces the listed ones.
        /// </summary>
        private static readonly (string Table, string Key, string ItemTable, string Column, string ParentColumn)[] Children =
        {
            ("t_client", "perches", "t_client_price", "client_id", "id"), ("t_client_bill", null, "t_client_bill_item", "bill_id", "id"),
            ("t_client_bill", null, "t_client_bill_warehousing_fee", "bill_id", "id"),
            ("t_client_contract", null, "t_client_contract_item_g", "client_contract_id", "id"),
            ("t_client_contract", null, "t_client_contract_item_p", "client_contract_id", "id"), ("t_des", "postcode", "t_des_postcode", "des_id", "id"),
            ("t_des", null, "t_des_alias", "des_id", "id"),
            ("t_group_activity", "goods", "t_group_activity_item", "group_activity_id", "id"), ("t_price", null, "t_area", "price_id", "id"),
            ("t_price", null, "t_price_item", "price_id", "id"), ("t_service_provider_bill", "itemsList", "t_service_provider_bill_item", "bill_id", "id"),
            ("t_service_provider_payment", "items", "t_service_provider_pay_item", "payment_id", "id"),
            ("t_service_provider_refund", "items", "t_service_provider_refund_item", "refund_id", "id"),
            ("tt_compensation_agreement", "discountList", "tt_compensation_discount", "client_id", "client_id"),
        };

        /// <summary>
        /// What an add or update answers where its caller reads neither the id nor the count: the saved row's column, or nothing ("").
        /// </summary>
        private static readonly Dictionary<string, string> Answers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["problem/update"] = "client_id", ["fm/clientBill/addBillItem"] = "",
        };

        private static Dictionary<string, string> Map(string pairs) => pairs.Split(' ').Select(p => p.Split('='))
            .ToDictionary(p => p[0], p => p[1], StringComparer.OrdinalIgnoreCase);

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
                        answer = Entity(new Request(connection, path, body, context.Request.Headers["Key"]));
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
            // Oracle reads '' as null, and MariaDB does so only under EMPTY_STRING_IS_NULL.
            // sql_mode is a session setting, so every connection Open gives must set it before its
            // first statement. The saves rely on this, since they pass "" through as null.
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

        /// <summary>
        /// The caller's BatchResult of the items done (ok) and not (errors): a success when all were done, else an error that still
        /// carries it (the callers read its errorList).
        /// </summary>
        private static object Batch(List<object> ok, List<object> errors, string what)
        {
            var batch = new { total = ok.Count + errors.Count, ok = ok.Count, okList = ok, errorList = errors, resultList = ok.Concat(errors) };
            return errors.Count == 0 ? Success(batch) : new { status = "error", message = errors.Count + " of " + batch.total + " " + what, data = batch };
        }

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
            // Dividing by 1 written with many zeros strips a decimal's trailing zeros, so a
            // DECIMAL(10,2) value read as 2.50 is answered as 2.5, the way an Oracle NUMBER, which
            // keeps no scale, prints. Without this, the same amount would serialize differently
            // here than from Oracle.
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

        private static object Entity(Request request)
        {
            string path = request.Path;
            if (Paths.TryGetValue(path, out string named))
                return Entity(request, named.Split(' ')[0], named.Split(' ')[1]);
            string operation = Operations.FirstOrDefault(o => path.EndsWith("/" + o, StringComparison.OrdinalIgnoreCase));
            string entity = operation == null ? path : path.Substring(0, path.Length - operation.Length - 1);
            if (!Tables.TryGetValue(entity, out string table))
                return Error("The server stand-in does not serve /" + path);
            return Entity(request, table, operation);
        }

        /// <summary>
        /// Without an operation lists the table, or saves the body posted to it (an add); add, addBatch and update save
        /// each object the body gives (one, or a list) and answer the new id, or the number saved; delete answers the number deleted.
        /// </summary>
        private static object Entity(Request request, string table, string operation)
        {
            if (operation == null && request.Body is JObject save && save.HasValues)
                operation = "add";
            switch (operation)
            {
                case null:
                    return Success(Rows(Command(request.Connection, "select * from " + table + " order by id"))
                        .Select(r => r.ToDictionary(c => Regex.Replace(c.Key.ToLowerInvariant(), "_([a-z0-9])", m => m.Groups[1].Value.ToUpperInvariant()),
                            c => c.Value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss") : c.Value)));
                case "delete":
                    return Success(Delete(request, table));
                default:
                    var ids = Items(request.Body).Cast<JObject>().SelectMany(item => Save(request, table, item, operation == "update", request.Path)).ToList();
                    if (Answers.TryGetValue(request.Path, out string column))
                        return Success(column == "" || ids.Count == 0 ? null
                            : Rows(request.Connection, "select " + column + " from " + table + " where id = ?", ids.Last()).Select(r => r[column]?.ToString()).FirstOrDefault());
                    return Success(operation == "add" ? ids.LastOrDefault() : ids.Count);
            }
        }

        /// <summary>
        /// Saves one object of the body and answers the ids of the rows saved. With an id it changes that row (an add whose id
        /// names no row adds it); an update without one changes the rows its Keys name, leaving the columns it sends as null alone
        /// ("" still clears, as it is null in Oracle), and adds a row when there is none. The child lists it carries replace the saved rows' children.
        /// </summary>
        private static List<object> Save(Request request, string table, JObject item, bool update, string path)
        {
            var connection = request.Connection;
            var columns = Columns(connection, table);
            var children = Children.Where(c => c.Table.Equals(table, StringComparison.OrdinalIgnoreCase) && c.Key != null).ToList();
            var values = Matched(Aliased(path, table), columns, item, children.Select(c => c.Key));
            bool byId = values.TryGetValue("id", out object id) && id != null;
            string[] keys = byId ? new[] { "id" } : update && Keys.TryGetValue(table, out string named) ? named.Split(' ') : null;
            if (update && keys == null)
                throw new InvalidOperationException("update needs an id");
            var ids = keys == null ? new List<object>() : Rows(Command(connection, "select id from " + table + " where " + string.Join(" and ", keys.Select(k => k + " = ?")),
                keys.Select(k => values.TryGetValue(k, out object v) ? v : null))).Select(r => r["id"]).ToList();
            if (ids.Count == 0 && update && !byId && keys.Contains("waybill_num"))
                throw new InvalidOperationException("No " + table + " row has the waybill number " + (values.TryGetValue("waybill_num", out object number) ? number : null));
            if (ids.Count == 0 && !(update && byId))
                ids.Add(Insert(request, table, columns, values));
            else
            {
                var sent = byId ? values
                    : Matched(Aliased(path, table), columns, new JObject(item.Properties().Where(p => p.Value.Type != JTokenType.Null)), children.Select(c => c.Key));
                var set = sent.Where(v => v.Key != "id").ToDictionary(v => v.Key, v => v.Value);
                if (set.Count > 0)
                {
                    if (columns.Contains("modify_user") && !set.ContainsKey("modify_user")) set["modify_user"] = UserName(request);
                    if (columns.Contains("modify_date") && !set.ContainsKey("modify_date")) set["modify_date"] = DateTime.Now;
                    foreach (object row in ids)
                        Command(connection, "update " + table + " set " + string.Join(", ", set.Select(v => "`" + v.Key + "` = ?")) + " where id = ?",
                            set.Values.Concat(new[] { row })).ExecuteNonQuery();
                }
            }
            foreach (var child in children)
            {
                JProperty list = item.Properties().FirstOrDefault(p => p.Name.Equals(child.Key, StringComparison.OrdinalIgnoreCase));
                if (list == null)
                    continue;
                foreach (object row in ids)
                {
                    object parent = Rows(connection, "select " + child.ParentColumn + " from " + table + " where id = ?", row).First()[child.ParentColumn];
                    Execute(connection, "delete from " + child.ItemTable + " where " + child.Column + " = ?", parent);
                    foreach (JObject line in Lines(list))
                    {
                        line[child.Column] = new JValue(parent);
                        Save(request, child.ItemTable, line, false, null);
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// Adds a row: the table's Defaults, the user (as create_user, or modify_user where there is none), the dates,
        /// and its Lookups fill what the values leave empty.
        /// </summary>
        private static object Insert(Request request, string table, HashSet<string> columns, Dictionary<string, object> values)
        {
            var fill = Defaults.TryGetValue(table, out var defaults) ? defaults.ToDictionary(d => d.Key, d => d.Value == "" ? null : (object)d.Value) : new Dictionary<string, object>();
            string who = columns.Contains("create_user") ? "create_user" : "modify_user";
            if (columns.Contains(who)) fill[who] = UserName(request);
            if (columns.Contains("create_date")) fill["create_date"] = DateTime.Now;
            if (columns.Contains("modify_date") && !fill.ContainsKey("modify_date")) fill["modify_date"] = DateTime.Now;
            if (Lookups.TryGetValue(table, out string lookup) && values.TryGetValue("waybill_num", out object waybill) && waybill != null)
            {
                var order = Rows(request.Connection, lookup, waybill).FirstOrDefault() ?? throw new InvalidOperationException("No outbound order has the waybill number " + waybill);
                foreach (var found in order)
                    fill[found.Key] = found.Value;
            }
            foreach (var value in fill.Where(f => !values.TryGetValue(f.Key, out object given) || given == null).ToList())
                values[value.Key] = value.Value;
            var given = values.Where(v => v.Key != "id" || v.Value != null).ToList();
            string sql = "insert into " + table + " (" + string.Join(", ", given.Select(v => "`" + v.Key + "`")) + ") values (" + string.Join(", ", given.Select(v => "?")) + ")";
            var command = Command(request.Connection, sql, given.Select(v => v.Value));
            command.ExecuteNonQuery();
            return values.TryGetValue("id", out object id) && id != null ? id : command.LastInsertedId;
        }

        /// <summary>
        /// Deletes the rows the body names (ids, or for an object without one the table's Keys) and their child rows.
        /// </summary>
        private static int Delete(Request request, string table)
        {
            var connection = request.Connection;
            var columns = Columns(connection, table);
            var ids = new List<object>();
            bool keyed = false;
            foreach (JToken item in Items(request.Body))
            {
                var values = item is JObject o ? Matched(Aliased(request.Path, table), columns, o, new string[0]) : new Dictionary<string, object>();
                string[] keys = !values.ContainsKey("id") && Keys.TryGetValue(table, out string named) ? named.Split(' ') : new string[0];
                if (keys.Length > 0 && keys.All(values.ContainsKey))
                {
                    keyed = true;
                    ids.AddRange(Rows(Command(connection, "select id from " + table + " where " + string.Join(" and ", keys.Select(k => k + " = ?")),
                        keys.Select(k => values[k]))).Select(r => r["id"]));
                }
                else
                    ids.AddRange(Ids(item));
            }
            if (ids.Count == 0)
                return keyed ? 0 : throw new InvalidOperationException("delete needs ids");
            string list = string.Join(", ", ids.Select(i => "?"));
            foreach (var child in Children.Where(c => c.Table.Equals(table, StringComparison.OrdinalIgnoreCase)))
                Command(connection, "delete from " + child.ItemTable + " where " + child.Column + " in (select " + child.ParentColumn + " from " + table
                    + " where id in (" + list + "))", ids).ExecuteNonQuery();
            return Command(connection, "delete from " + table + " where id in (" + list + ")", ids).ExecuteNonQuery();
        }

        /// <summary>
        /// The body's values whose key names a column: by its alias, else as it is or from camelCase (createUser or create_user
        /// is create_user); "" is null, as in Oracle; an object is kept as its JSON text. Child lists (skip) and other keys are left out.
        /// </summary>
        private static Dictionary<string, object> Matched(Dictionary<string, string> aliases, HashSet<string> columns, JObject data, IEnumerable<string> skip)
        {
            var values = new Dictionary<string, object>();
            foreach (JProperty property in data.Properties().Where(p => (p.Value is JValue || p.Value is JObject) && !skip.Contains(p.Name, StringComparer.OrdinalIgnoreCase)))
            {
                string snake = Regex.Replace(property.Name, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();
                string column = aliases.TryGetValue(property.Name, out string alias) ? alias
                    : columns.Contains(property.Name.ToLowerInvariant()) ? property.Name.ToLowerInvariant() : snake;
                object value = property.Value is JObject ? property.Value.ToString(Formatting.None) : Value(property.Value);
                if (columns.Contains(column)) values[column] = "".Equals(value) ? null : value;
            }
            return values;
        }

        /// <summary>
        /// The aliases of a table, overridden by those of the path posted.
        /// </summary>
        private static Dictionary<string, string> Aliased(string path, string table)
        {
            var aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in new[] { table, path }.Where(n => n != null && Aliases.ContainsKey(n)))
                foreach (var alias in Aliases[name])
                    aliases[alias.Key] = alias.Value;
            return aliases;
        }

        /// <summary>
        /// The child rows a body key lists: its objects, or one row per value or per line of text holding it under the key's name.
        /// </summary>
        private static IEnumerable<JObject> Lines(JProperty list)
        {
            var items = list.Value is JArray array ? array.Children() : TextLines(list.Value).Select(s => (JToken)s);
            return items.Select(i => i is JObject o ? (JObject)o.DeepClone() : new JObject { [list.Name] = i });
        }

        /// <summary>
        /// The lines of a text, trimmed, without the empty ones.
        /// </summary>
        private static IEnumerable<string> TextLines(JToken text) => Regex.Split((string)text ?? "", "\r\n|\r|\n").Select(s => s.Trim()).Where(s => s != "");

        /// <summary>
        /// What a body gives: the elements of a list, or the body itself.
        /// </summary>
        private static IEnumerable<JToken> Items(JToken body) => body is JArray ? (IEnumerable<JToken>)body.Children() : new[] { body };

        private static HashSet<string> Columns(MySqlConnection connection, string table)
        {
            string[] name = table.Split('.');
            return new HashSet<string>(Rows(connection, "select lower(column_name) name from information_schema.columns where table_schema = "
                + (name.Length > 1 ? "?" : "database()") + " and table_name = ?", name).Select(r => (string)r["name"]));
        }

        /// <summary>
        /// The name of the account in the Key header, which the pages compare create_user and modify_user with.
        /// </summary>
        private static string UserName(Request request) =>
            Rows(request.Connection, "select name from t_user where account = ?", request.User).Select(r => (string)r["name"]).FirstOrDefault() ?? request.User;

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
