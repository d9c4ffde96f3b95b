// Stands in for the real server's saves that are more than one row of one table: track rows of two pages, imports of many numbers,
// a bill built from charges, a bill's added items, memos and dates, bills marked paid, an order's costs replaced, SKU weights,
// a client's contract and its installments, a destination's aliases, orders' fees and their amount.
using MySqlConnector;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Server
{
    public partial class Program
    {
        static partial void ServeCrud()
        {
            Handlers["tracking/add"] = r => Entity(r, TrackTable(r.Body), "add");
            Handlers["tracking/update"] = r => Entity(r, TrackTable(r.Body), "update");
            // the inbound tracking page deletes t_order_track rows, the outbound tracking page t_tracking_item rows, both by id: their ids lie apart (schema.sql)
            Handlers["tracking/delete"] = r => Success(Delete(r, "t_tracking_item") + Delete(r, "t_order_track"));
            Handlers["tracking/batchAdd"] = AddTracks;
            Handlers["waybillnumber/addBatch"] = AddWaybillNumbers;
            Handlers["waybillnumber/add"] = r => Rows(r.Connection, "select id from t_waybill_number where waybill_num = ?", Value(r.Body["waybillNum"])).Count > 0
                ? Error("The waybill number " + r.Body["waybillNum"] + " exists") : Entity(r);
            Handlers["des/add"] = r => SaveDes(r, false);
            Handlers["des/update"] = r => SaveDes(r, true);
            Handlers["welrino/sendout/update/fee/batch"] = UpdateFees;
            Handlers["fm/clientBill"] = r => r.Body["Ids"] != null ? BillCharges(r) : Entity(r);
            Handlers["fm/clientBill/addBillItem"] = AddBillItem;
            Handlers["fm/clientBill/update"] = UpdateClientBill;
            Handlers["fm/clientBill/updateBillDate"] = EachBill;
            Handlers["fm/clientBill/addBillProcessing"] = EachBill;
            Handlers["serviceProviderBill/update"] = r => r.Body["data"] is JArray ? SetPaymentStatus(r) : Entity(r);
            Handlers["fm/cost/update"] = ReplaceCosts;
            Handlers["welrino/sendout/updateWeight"] = UpdateWeights;
            Handlers["contract/client/add"] = AddClientContract;
        }

        /// <summary>
        /// /tracking rows: an inbound order's (the inbound tracking page, sendOrderId) are t_order_track, an outbound order's (the outbound tracking page, orderId) t_tracking_item.
        /// </summary>
        private static string TrackTable(JToken body) =>
            body is JObject item && item.GetValue("sendOrderId", StringComparison.OrdinalIgnoreCase) != null ? "t_order_track" : "t_tracking_item";

        /// <summary>
        /// /tracking/batchAdd: a t_order_track row for each waybill number (lines of waybillNum), on the inbound order whose
        /// shipping or transfer number it is, as the inbound tracking page finds them; when a number names no order, nothing is saved.
        /// </summary>
        private static object AddTracks(Request request)
        {
            var numbers = TextLines(request.Body["waybillNum"]).ToList();
            var orders = numbers.Select(n => Rows(request.Connection, "select id from t_sendin_order where shipping_num = ? or transfer_num = ?", n, n).FirstOrDefault()).ToList();
            var missing = numbers.Where((n, i) => orders[i] == null).ToList();
            if (missing.Count > 0)
                return Error("No inbound order has the waybill number " + string.Join(", ", missing));
            int added = 0;
            for (int i = 0; i < numbers.Count; i++)
            {
                var item = (JObject)request.Body.DeepClone();
                item["waybillNum"] = numbers[i];
                item["sendOrderId"] = new JValue(orders[i]["id"]);
                added += Save(request, "t_order_track", item, false, request.Path).Count;
            }
            return Success(added);
        }

        /// <summary>
        /// /des/add, /des/update: alias is the " | "-joined list the edit window shows; each alias is a t_des_alias row and the
        /// first is t_des.alias (the list and edit SQL leave out the alias equal to it). Answers the new id, or the number saved.
        /// </summary>
        private static object SaveDes(Request request, bool update)
        {
            var body = (JObject)request.Body.DeepClone();
            var aliases = ((string)body["alias"] ?? "").Split('|').Select(a => a.Trim()).Where(a => a != "").Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            body["alias"] = aliases.FirstOrDefault();
            var ids = Save(request, "t_des", body, update, request.Path);
            foreach (object id in ids)
            {
                Execute(request.Connection, "delete from t_des_alias where des_id = ?", id);
                foreach (string alias in aliases)
                    Execute(request.Connection, "insert into t_des_alias (des_id, alias) values (?, ?)", id, alias);
            }
            return Success(update ? ids.Count : ids.Last());
        }

        /// <summary>
        /// /welrino/sendout/update/fee/batch: saves the orders' fees (by id); each order's amount becomes the sum of its fees, as the bill SQL adds them.
        /// </summary>
        private static object UpdateFees(Request request)
        {
            object answer = Entity(request);
            foreach (object id in Items(request.Body).Select(i => Value(i["id"])).Where(i => i != null))
                Execute(request.Connection, "update t_sendout_order set amount = " + FeeSum + " where id = ?", id);
            return answer;
        }

        /// <summary>
        /// /waybillnumber/addBatch: a t_waybill_number row for each number (lines of waybillNum); a number already there is not
        /// added, and such failures are the answer's data, the caller's List&lt;ReturnData&gt; (Value, Message).
        /// </summary>
        private static object AddWaybillNumbers(Request request)
        {
            var failed = new List<object>();
            foreach (JToken body in Items(request.Body))
                foreach (string number in TextLines(body["waybillNum"]))
                {
                    if (Rows(request.Connection, "select id from t_waybill_number where waybill_num = ?", number).Count > 0)
                        failed.Add(new { Value = number, Message = "The waybill number exists" });
                    else
                        Save(request, "t_waybill_number", new JObject { ["modelCode"] = body["modelCode"], ["waybillNum"] = number }, false, request.Path);
                }
            return failed.Count == 0 ? Success(failed) : new { status = "error", message = failed.Count + " waybill numbers were not added", data = failed };
        }

        /// <summary>
        /// /fm/clientBill with charge ids (Ids, the replenishment page's bill of charges): a new WELRINO-SEND bill of the client (ClientID) made as the other bills
        /// are (NewClientBill; billType is the client's billing period, not a fee type), with a type 2 item for each charge carrying
        /// its amount as other_fee, which the replenishment page lists as the charge's bill and the bill page adds up. Answers the bill's id.
        /// </summary>
        private static object BillCharges(Request request)
        {
            var ids = Ids(request.Body["Ids"]).ToList();
            if (ids.Count == 0)
                return Error("No charges to bill");
            var charges = Rows(Command(request.Connection, "select c.waybill_num, c.amount, (select max(o.depot_code) from t_sendout_order o where o.waybill_num = c.waybill_num) depot_code"
                + " from t_charge c where c.id in (" + string.Join(", ", ids.Select(i => "?")) + ")", ids));
            long bill = NewClientBill(request, "WELRINO-SEND", charges.Select(c => c["depot_code"]).FirstOrDefault(d => d != null));
            foreach (var charge in charges)
                Execute(request.Connection, "insert into t_client_bill_item (bill_id, type, waybill_num, amount, other_fee) values (?, 2, ?, ?, ?)",
                    bill, charge["waybill_num"], charge["amount"], charge["amount"]);
            return Success(SetBillAmount(request.Connection, bill));
        }

        /// <summary>
        /// /fm/clientBill/addBillItem {clientId,billId,waybillNum,billItemType(,amount,description)}: an ordinary order (billItemType 1)
        /// is added with the order's fees as /pay/deliveryBill adds it, a replenishment (2) with its amount as other_fee; the bill's
        /// amount follows. A waybill that names no order of the client is refused as the caller's List&lt;ReturnData&gt; (Value, Message).
        /// </summary>
        private static object AddBillItem(Request request)
        {
            var body = (JObject)request.Body;
            var order = Rows(request.Connection, "select id from t_sendout_order where waybill_num = ? and client_id = ?", Value(body["waybillNum"]), Value(body["clientId"])).FirstOrDefault();
            if (order == null)
                return new { status = "error", message = "No outbound order " + body["waybillNum"],
                    data = new[] { new { Value = (string)body["waybillNum"], Message = "No outbound order of client " + body["clientId"] } } };
            if (Convert.ToInt32(Value(body["billItemType"]) ?? 0) != 1)
            {
                body["otherFee"] = body["amount"];
                Entity(request);
            }
            else
                AddOrderItem(request.Connection, Value(body["billId"]), order["id"]);
            SetBillAmount(request.Connection, Convert.ToInt64(Value(body["billId"])));
            return Success(null);
        }

        /// <summary>
        /// /fm/clientBill/update: the bill's columns, and memo1/memo2 (the detail window's, which it reads from the bill's items) on each of its items.
        /// </summary>
        private static object UpdateClientBill(Request request)
        {
            var body = (JObject)request.Body;
            foreach (string memo in new[] { "memo1", "memo2" }.Where(m => body.Property(m) != null))
                Execute(request.Connection, "update t_client_bill_item set " + memo + " = ? where bill_id = ?", "".Equals(Value(body[memo])) ? null : Value(body[memo]), Value(body["id"]));
            return Entity(request);
        }

        /// <summary>
        /// A body whose id names several bills ("12,13": the bill page extends the ticked bills at once) is saved for each of them.
        /// </summary>
        private static object EachBill(Request request)
        {
            var ids = request.Body["id"] == null ? new List<object>() : Ids(request.Body["id"]).ToList();
            if (ids.Count < 2)
                return Entity(request);
            var items = new JArray(ids.Select(id => { var item = (JObject)request.Body.DeepClone(); item["id"] = new JValue(id); return item; }));
            return Entity(new Request(request.Connection, request.Path, items.ToString(), request.User));
        }

        /// <summary>
        /// /serviceProviderBill/update with {data: [bill ids], type}: the bills' payment_status becomes type (1 paid, 0 not paid).
        /// </summary>
        private static object SetPaymentStatus(Request request)
        {
            var ids = Ids(request.Body["data"]).ToList();
            return Success(ids.Count == 0 ? 0 : Command(request.Connection, "update t_service_provider_bill set payment_status = ? where id in ("
                + string.Join(", ", ids.Select(i => "?")) + ")", new[] { Value(request.Body["type"]) }.Concat(ids)).ExecuteNonQuery());
        }

        /// <summary>
        /// /fm/cost/update: the orders' t_cost_budget rows become the costs listed (an item without costType only clears them),
        /// all with one modify_date, by which the cost pages group them.
        /// </summary>
        private static object ReplaceCosts(Request request)
        {
            var items = Items(request.Body).Cast<JObject>().ToList();
            foreach (object order in items.Select(i => Value(i["orderId"])).Distinct())
                Execute(request.Connection, "delete from t_cost_budget where order_id = ?", order);
            DateTime now = DateTime.Now;
            int added = 0;
            foreach (JObject item in items.Where(i => Value(i["costType"]) != null))
            {
                item["modifyDate"] = now;
                added += Save(request, "t_cost_budget", item, false, request.Path).Count;
            }
            return Success(added);
        }

        /// <summary>
        /// /welrino/sendout/updateWeight: each {waybillNum, sku, weight} sets the weight of that SKU's item of the outbound order;
        /// answers the caller's BatchResult, with the items not found in errorList.
        /// </summary>
        private static object UpdateWeights(Request request)
        {
            var ok = new List<object>();
            var errors = new List<object>();
            foreach (JToken item in Items(request.Body))
            {
                int count = Execute(request.Connection, "update t_sendout_item set weight = ? where sku = ? and sendout_order_id in "
                    + "(select id from t_sendout_order where waybill_num = ?)",
                    Value(item["weight"]), Value(item["sku"]), Value(item["waybillNum"]));
                if (count > 0)
                    ok.Add(new { target = item, message = "", success = true });
                else
                    errors.Add(new { target = item, message = "No item " + item["sku"] + " in the order " + item["waybillNum"], success = false });
            }
            return Batch(ok, errors, "items not found");
        }

        /// <summary>
        /// /contract/client/add: the client whose auth_id is clientId (the "Client ID" the contract pages export) signs the contract named
        /// contractName, for a recharge amount within its range, from the month beginTime ("yyyy-MM"); the principal and the bonus
        /// (amount × rate %) are paid back in periods_p and periods_g equal monthly installments from that month, not yet paid (status 0),
        /// and the contract ends (end_time) the month after the last. The two refusals the caller compares are in its words.
        /// </summary>
        private static object AddClientContract(Request request)
        {
            var body = (JObject)request.Body.DeepClone();
            var client = Rows(request.Connection, "select id from t_client where auth_id = ?", Value(body["clientId"])).FirstOrDefault();
            if (client == null)
                return Error("No client has the Client ID " + body["clientId"]);
            body["clientId"] = new JValue(client["id"]);
            var contract = Rows(request.Connection, "select id, amount_min, amount_max, periods_p, periods_g, rate from t_contract where name = ?",
                Value(body["contractName"])).FirstOrDefault();
            decimal amount = Convert.ToDecimal(Value(body["amount"]), CultureInfo.InvariantCulture);
            if (contract == null || amount < Convert.ToDecimal(contract["amount_min"], CultureInfo.InvariantCulture)
                || amount > Convert.ToDecimal(contract["amount_max"], CultureInfo.InvariantCulture))
                return Error("The current input contract name does not match the corresponding name of recharge amount!");
            if (Rows(request.Connection, "select id from t_client_contract where client_id = ?", Value(body["clientId"])).Count > 0)
                return Error("The client has signed the contract");
            body["contractId"] = new JValue(contract["id"]);
            DateTime begin = DateTime.ParseExact((string)body["beginTime"] + "-01", "yyyy-MM-dd", CultureInfo.InvariantCulture);
            body["beginTime"] = begin;
            body["endTime"] = begin.AddMonths(Math.Max(Convert.ToInt32(contract["periods_p"] ?? 0), Convert.ToInt32(contract["periods_g"] ?? 0)));
            object id = Save(request, "t_client_contract", body, false, request.Path).Single();
            AddInstallments(request.Connection, "t_client_contract_item_p", id, amount, contract["periods_p"]);
            AddInstallments(request.Connection, "t_client_contract_item_g", id, amount * Convert.ToDecimal(contract["rate"] ?? 0m) / 100, contract["periods_g"]);
            return Success(id);
        }

        private static void AddInstallments(MySqlConnection connection, string table, object contract, decimal total, object periods)
        {
            int count = Convert.ToInt32(periods ?? 0, CultureInfo.InvariantCulture);
            for (int period = 1; period <= count; period++)
                Execute(connection, "insert into " + table + " (client_contract_id, periods, amount, status) values (?, ?, ?, 0)", contract, period, Math.Round(total / count, 2));
        }
    }
}
