// Stands in for the real server's own work: its config lists, pricing, the commands it sends to warehouses and carriers
// (syncs, forwards, tracking), and DingTalk messages. It has no warehouse, carrier or DingTalk to talk to: it answers from the
// tables and the request, and records what it would have sent (t_order_forward, t_tracking_log, t_log).
//
// The price rule, used by /order/price/detail, /welrino/sendout/price, /serviceProvider/calculateCost,
// /serviceProviderBill/calculateCost and /Primary/sendout/budgetCost:
// 1. Price list: for a client's price, the client's t_client_price row for the express model, else the model's price_list_id;
//    for a cost, the model's service type's price_id (t_service_type), or for a budget each t_cost_config row of that service type
//    (type 1: its price list; type 2: its cost_formula, arithmetic in which "weight" stands for the parcel's weight).
//    /serviceProvider/calculateCost names the service type by the cost-price file it stored (cost_price_path) and is priced
//    from that service type's price list, not from the file.
// 2. Area: the list's t_area row (status 1 or none) named after a destination (t_des) the parcel goes to: the destination
//    holding its postcode (t_des_postcode) first, then the one named or aliased as its city, then the one whose code or name is its des.
// 3. Weight: the parcel's weight, or length × width × height / the area's volumetric_method when that is set and larger.
// 4. Item: the list's t_price_item of the area's area_id and the cargo type (1 when none is given) with begin_weight < weight ≤ end_weight.
// 5. Base fee by price_type: 0 price; 1 price + ceil((weight − begin_weight) / unit_weight) × unit_price;
//    2 price + ceil(weight / unit_weight) × unit_price; 3 price + weight × unit_price.
// 6. The base fee is multiplied by the discount: for a client's price the client's t_client_discount.discount0/1/2 (by cargo type)
//    for the model, else the list's t_price.discount (none or 0: no discount). Fuel fee = discounted base × t_price.fuel_fee (a rate);
//    pick, pack, check, customs, ship and other fees are the list's t_price columns. No table holds a rule for remote, insurance,
//    tariff or non-standard fees: they are 0. An order's parcel is its des, receiver city and postcode, and the weight of its
//    items (sum of weight × quantity).
using MySqlConnector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Server
{
    public partial class Program
    {
        static partial void ServeWork()
        {
            Handlers["data/config/privder/api"] = r => Success(Rows(r.Connection, "select name, code, type, properties from t_provider_api order by id")
                .Select(p => new { name = p["name"], code = p["code"], type = p["type"], properties = JObject.Parse((string)p["properties"] ?? "{}") }));
            Handlers["data/config/tracking/network"] = TrackingNetworks;
            Handlers["order/price/detail"] = PriceDetail;
            Handlers["welrino/sendout/price"] = SendoutPrice;
            Handlers["serviceProvider/calculateCost"] = ServiceTypeCost;
            Handlers["serviceProviderBill/calculateCost"] = BillCost;
            Handlers["Primary/sendout/budgetCost"] = BudgetCost;
            Handlers["inventory/sync"] = InventorySync;
            Handlers["inventory/history/sync"] = InventoryHistorySync;
            Handlers["welrino/sendin/transit"] = r => Forward(r, true);
            Handlers["welrino/sendin/delivery"] = r => Forward(r, true);
            Handlers["welrino/sendout/forward"] = r => Forward(r, false);
            Handlers["welrino/sendout/transit"] = r => Forward(r, false);
            Handlers["welrino/sendout/modify"] = r => Forward(r, false);
            Handlers["tracking/waybillNum"] = FetchTracking;
            Handlers["problem/send/dingTalk"] = DingTalk;
        }

        /// <summary>
        /// What a parcel is priced by.
        /// </summary>
        private class Parcel
        {
            public string Des, City, Postcode;
            public decimal? Weight, Length, Width, Height;
            public int CargoType = 1;
        }

        /// <summary>
        /// The fees one price list asks for a parcel (steps 2-6 of the rule at the top).
        /// </summary>
        private class Fees
        {
            public Dictionary<string, object> Area;
            public decimal Base, Discount, Fuel, Pick, Pack, Check, Customs, Ship, Other;

            public decimal Total => Base + Fuel + Pick + Pack + Check + Customs + Ship + Other;
        }

        private static decimal? Dec(object value) => value == null ? (decimal?)null : Convert.ToDecimal(value, CultureInfo.InvariantCulture);

        private static string Text(object value) => value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss")
            : value is decimal m ? (m / 1.000000000000000000000000000000000m).ToString(CultureInfo.InvariantCulture) : value?.ToString();

        /// <summary>
        /// Prices a parcel by one price list; discount is the client's factor (null: the list's own). Null when the list has no area or item for it.
        /// </summary>
        private static Fees Price(MySqlConnection connection, object priceId, Parcel parcel, decimal? discount)
        {
            var price = Rows(connection, "select * from t_price where id = ?", priceId).FirstOrDefault();
            if (price == null || parcel.Weight == null)
                return null;
            var area = Rows(connection, @"select a.* from t_area a, t_des d
                where a.price_id = ? and a.name = d.name and nvl(a.status, 1) = 1
                  and (d.id in (select p.des_id from t_des_postcode p where p.postcode = ?) or upper(d.name) = upper(?) or upper(d.alias) = upper(?) or d.code = ? or d.name = ?)
                order by case when d.id in (select p.des_id from t_des_postcode p where p.postcode = ?) then 0 when upper(d.name) = upper(?) or upper(d.alias) = upper(?) then 1 else 2 end, a.id",
                priceId, parcel.Postcode, parcel.City, parcel.City, parcel.Des, parcel.Des, parcel.Postcode, parcel.City, parcel.City).FirstOrDefault();
            if (area == null)
                return null;
            decimal weight = parcel.Weight.Value;
            decimal divisor = Dec(area["volumetric_method"]) ?? 0;
            if (divisor > 0 && parcel.Length * parcel.Width * parcel.Height / divisor > weight)
                weight = (parcel.Length * parcel.Width * parcel.Height / divisor).Value;
            var item = Rows(connection, @"select * from t_price_item where price_id = ? and area_id = ? and nvl(cargo_type, ?) = ?
                and nvl(begin_weight, 0) < ? and (end_weight is null or ? <= end_weight) order by begin_weight",
                priceId, area["area_id"], parcel.CargoType, parcel.CargoType, weight, weight).FirstOrDefault();
            if (item == null)
                return null;
            decimal unitWeight = Dec(item["unit_weight"]) ?? 0, begin = Dec(item["begin_weight"]) ?? 0;
            decimal units = 0;
            switch ((int)(Dec(item["price_type"]) ?? 0))
            {
                case 1: units = unitWeight > 0 ? Math.Ceiling((weight - begin) / unitWeight) : 0; break;
                case 2: units = unitWeight > 0 ? Math.Ceiling(weight / unitWeight) : 0; break;
                case 3: units = weight; break;
            }
            decimal full = (Dec(item["price"]) ?? 0) + units * (Dec(item["unit_price"]) ?? 0);
            decimal factor = discount > 0 ? discount.Value : Dec(price["discount"]) > 0 ? Dec(price["discount"]).Value : 1;
            decimal fee = Math.Round(full * factor, 2);
            return new Fees
            {
                Area = area, Base = fee, Discount = Math.Round(full, 2) - fee, Fuel = Math.Round(fee * (Dec(price["fuel_fee"]) ?? 0), 2),
                Pick = Dec(price["pick_fee"]) ?? 0, Pack = Dec(price["pack_fee"]) ?? 0, Check = Dec(price["check_fee"]) ?? 0,
                Customs = Dec(price["customs_fee"]) ?? 0, Ship = Dec(price["ship_fee"]) ?? 0, Other = Dec(price["other_fee"]) ?? 0,
            };
        }

        /// <summary>
        /// The client's price for an express model: its own price list and discount factor for the cargo type, else the model's list.
        /// </summary>
        private static Fees ClientPrice(MySqlConnection connection, object clientId, Dictionary<string, object> model, Parcel parcel)
        {
            var own = Rows(connection, "select price_id from t_client_price where client_id = ? and express_model_id = ? and price_id is not null order by id desc", clientId, model["id"]).FirstOrDefault();
            object priceId = own != null ? own["price_id"] : model["price_list_id"];
            var discount = Rows(connection, "select * from t_client_discount where client_id = ? and express_model_id = ? order by id desc", clientId, model["id"]).FirstOrDefault();
            object factor = null;
            discount?.TryGetValue("discount" + parcel.CargoType, out factor);
            return priceId == null ? null : Price(connection, priceId, parcel, Dec(factor));
        }

        /// <summary>
        /// The outbound order of a waybill number with the weight of its items (parcel_weight), or null.
        /// </summary>
        private static Dictionary<string, object> Sendout(MySqlConnection connection, string waybillNum)
        {
            return Rows(connection, @"select o.*, (select sum(i.weight * i.quantity) from t_sendout_item i where i.sendout_order_id = o.id) parcel_weight
                from t_sendout_order o where o.waybill_num = ? order by o.id desc", waybillNum).FirstOrDefault();
        }

        /// <summary>
        /// The express model an order ships by (model_code, else express_model_code), or null.
        /// </summary>
        private static Dictionary<string, object> Model(MySqlConnection connection, Dictionary<string, object> order)
        {
            return Rows(connection, "select * from t_express_model where code = ? order by id", order["model_code"] ?? order["express_model_code"]).FirstOrDefault();
        }

        private static Parcel OrderParcel(Dictionary<string, object> order, decimal? weight)
        {
            return new Parcel { Des = (string)order["des"], City = (string)order["receiver_city"], Postcode = (string)order["receiver_postcode"], Weight = weight ?? Dec(order["parcel_weight"]) };
        }

        /// <summary>
        /// The cost price list of an order: its express model's service type's price_id; null with the reason when there is none.
        /// </summary>
        private static object CostList(MySqlConnection connection, Dictionary<string, object> order, out string reason)
        {
            var model = Model(connection, order);
            var type = model == null ? null : Rows(connection, "select * from t_service_type where id = ?", model["service_type_id"]).FirstOrDefault();
            reason = model == null ? "the order has no express model" : type == null ? "the express model has no service type" : type["price_id"] == null ? "the service type has no price list" : null;
            return reason == null ? type["price_id"] : null;
        }

        /// <summary>
        /// /data/config/tracking/network: the tracking networks as name → website.
        /// </summary>
        private static object TrackingNetworks(Request request)
        {
            var networks = new Dictionary<string, object>();
            foreach (var row in Rows(request.Connection, "select name, website from t_tracking_network order by name"))
                networks[(string)row["name"]] = row["website"];
            return Success(networks);
        }

        /// <summary>
        /// /order/price/detail: one row per express model (the one named, else every one in use) whose price list prices the parcel.
        /// </summary>
        private static object PriceDetail(Request request)
        {
            var body = (JObject)request.Body;
            var parcel = new Parcel
            {
                Des = (string)body["des"], City = (string)body["city"], Postcode = (string)body["reciverPostcode"], Weight = (decimal?)body["weight"],
                Length = (decimal?)body["length"], Width = (decimal?)body["width"], Height = (decimal?)body["height"], CargoType = (int?)body["cargoType"] ?? 1,
            };
            string code = (string)body["expressModelCode"];
            var rows = new List<object>();
            foreach (var model in Rows(request.Connection, "select * from t_express_model where code = ? or (? is null and nvl(status, 1) = 1) order by position, id", code, code))
            {
                var fees = ClientPrice(request.Connection, Value(body["clientId"]), model, parcel);
                if (fees == null)
                    continue;
                rows.Add(new
                {
                    estimatedTime = Text(fees.Area["estimated_time"]), expressModel = model["name"], memo = fees.Area["memo"],
                    weightLimit = Text(fees.Area["weight_limit"]), volumeLimit = Text(fees.Area["volume_limit"]), lengthLimit = Text(fees.Area["length_limit"]),
                    description = fees.Area["description"], baseFee = fees.Base, customsFee = fees.Customs, fuelFee = fees.Fuel, pickFee = fees.Pick,
                    shipFee = fees.Ship, packFee = fees.Pack, checkFee = fees.Check, remoteFee = 0m, insuranceFee = 0m, otherFee = fees.Other, tariffFee = 0m,
                    nonStandardFee = 0m, discount = fees.Discount,
                });
            }
            return rows.Count > 0 ? Success(rows) : Error("No price list prices " + parcel.Weight + " kg to " + parcel.Des + (code == null ? "" : " by " + code));
        }

        /// <summary>
        /// /welrino/sendout/price: the client's price of an order; shipFee holds the freight (base, fuel and ship fee), otherFee the
        /// pack, check, customs and other fees, discount what the discount took off.
        /// </summary>
        private static object SendoutPrice(Request request)
        {
            string waybillNum = (string)request.Body["waybillNum"];
            var order = Sendout(request.Connection, waybillNum);
            if (order == null)
                return Error("No outbound order " + waybillNum);
            var model = Model(request.Connection, order);
            var fees = model == null ? null : ClientPrice(request.Connection, order["client_id"], model, OrderParcel(order, null));
            if (fees == null)
                return Error("No price list prices " + waybillNum);
            return Success(new
            {
                insuranceFee = 0m, pickFee = fees.Pick, shipFee = fees.Base + fees.Fuel + fees.Ship, remoteFee = 0m,
                otherFee = fees.Pack + fees.Check + fees.Customs + fees.Other, nonStandardFee = 0m, discount = fees.Discount,
            });
        }

        /// <summary>
        /// /serviceProvider/calculateCost: the cost of a parcel by the price list of the service type that stored the cost-price file (path).
        /// </summary>
        private static object ServiceTypeCost(Request request)
        {
            var body = (JObject)request.Body;
            var type = Rows(request.Connection, "select * from t_service_type where cost_price_path = ? order by id desc", (string)body["path"]).FirstOrDefault();
            if (type == null || type["price_id"] == null)
                return Error(type == null ? "No service type has the cost price " + body["path"] : "The service type " + type["name"] + " has no price list");
            var parcel = new Parcel
            {
                Des = (string)body["city"], City = (string)body["area"], Postcode = (string)body["partition"], Weight = (decimal?)body["weight"],
                Length = (decimal?)body["length"], Width = (decimal?)body["width"], Height = (decimal?)body["height"],
            };
            var fees = Price(request.Connection, type["price_id"], parcel, null);
            return fees == null ? Error("The price list of " + type["name"] + " does not price " + parcel.Weight + " kg to " + parcel.Des)
                : Success(fees.Total.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// /serviceProviderBill/calculateCost: the order's cost at its own weight (forecastCost) and at the weight the provider billed (serviceProviderCost).
        /// </summary>
        private static object BillCost(Request request)
        {
            string waybillNum = (string)request.Body["waybillNum"];
            var order = Sendout(request.Connection, waybillNum);
            if (order == null)
                return Error("No outbound order " + waybillNum);
            object priceId = CostList(request.Connection, order, out string reason);
            if (priceId == null)
                return Error(waybillNum + ": " + reason);
            var forecast = Price(request.Connection, priceId, OrderParcel(order, null), null);
            var billed = Price(request.Connection, priceId, OrderParcel(order, (decimal?)request.Body["weight"]), null);
            if (forecast == null || billed == null)
                return Error(waybillNum + ": the cost price list does not price it");
            return Success(new { forecastCost = forecast.Total, serviceProviderCost = billed.Total });
        }

        /// <summary>
        /// /Primary/sendout/budgetCost: replaces the order's t_cost_budget rows with one per cost configured for its service type.
        /// </summary>
        private static object BudgetCost(Request request)
        {
            var connection = request.Connection;
            string waybillNum = (string)request.Body["waybillNum"];
            var order = Sendout(connection, waybillNum);
            var model = order == null ? null : Model(connection, order);
            if (model == null)
                return Error(order == null ? "No outbound order " + waybillNum : waybillNum + ": the order has no express model");
            var configs = Rows(connection, "select * from t_cost_config where service_type_id = ? order by id", model["service_type_id"]);
            if (configs.Count == 0)
                return Error(waybillNum + ": no cost is configured for its service type");
            var parcel = OrderParcel(order, null);
            var costs = new Dictionary<string, object>();
            foreach (var config in configs)
            {
                decimal? amount;
                if (Dec(config["type"]) == 2)
                    amount = Convert.ToDecimal(new System.Data.DataTable().Compute(Regex.Replace((string)config["cost_formula"], @"\bweight\b",
                        (parcel.Weight ?? 0).ToString(CultureInfo.InvariantCulture), RegexOptions.IgnoreCase), ""), CultureInfo.InvariantCulture);
                else
                    amount = Price(connection, config["price_id"], parcel, null)?.Total;
                if (amount == null)
                    return Error(waybillNum + ": the price list of the cost " + config["name"] + " does not price it");
                costs[(string)config["name"] ?? ""] = Math.Round(amount.Value, 2);
            }
            Execute(connection, "delete from t_cost_budget where order_id = ?", order["id"]);
            DateTime now = DateTime.Now;
            foreach (var cost in costs)
                Execute(connection, "insert into t_cost_budget (order_id, cost_name, amount, modify_user, modify_date) values (?, ?, ?, ?, ?)", order["id"], cost.Key, cost.Value, UserName(request), now);
            return Success(costs);
        }

        /// <summary>
        /// The inventory rows of a SKU at a depot.
        /// </summary>
        private static List<Dictionary<string, object>> Inventory(MySqlConnection connection, string sku, string depot)
        {
            return Rows(connection, "select i.id, i.goods_id from t_inventory i, t_goods g where g.id = i.goods_id and g.sku = ? and i.depot_code = ?", sku, depot);
        }

        /// <summary>
        /// /inventory/sync: the warehouse's count of each SKU at its depot (depot_qty) is what its movements (t_inventory_history) add up to.
        /// </summary>
        private static object InventorySync(Request request)
        {
            int synced = 0;
            var missing = new List<string>();
            foreach (JObject item in request.Body.Children<JObject>())
            {
                var rows = Inventory(request.Connection, (string)item["sku"], (string)item["depot"]);
                if (rows.Count == 0)
                    missing.Add(item["sku"] + "@" + item["depot"]);
                foreach (var row in rows)
                    synced += Execute(request.Connection, @"update t_inventory set depot_modify_date = sysdate,
                        depot_qty = (select nvl(sum(nvl(h.in_qty, 0) - nvl(h.out_qty, 0)), 0) from t_inventory_history h where h.inventory_id = ?) where id = ?", row["id"], row["id"]);
            }
            return missing.Count == 0 ? Success(synced) : Error("No inventory of " + string.Join(", ", missing));
        }

        /// <summary>
        /// /inventory/history/sync: records the SKU's movements at the depot in the period that t_inventory_history lacks: the items
        /// of outbound orders out in it, and the received quantities of inbound packages (by the detail's or package's time) in it.
        /// </summary>
        private static object InventoryHistorySync(Request request)
        {
            var body = (JObject)request.Body;
            string sku = (string)body["sku"], depot = (string)body["depot"];
            DateTime start = DateTime.Parse((string)body["startTime"], CultureInfo.InvariantCulture), end = DateTime.Parse((string)body["endTime"], CultureInfo.InvariantCulture).AddDays(1);
            var rows = Inventory(request.Connection, sku, depot);
            if (rows.Count == 0)
                return Error("No inventory of " + sku + "@" + depot);
            int added = 0;
            foreach (var row in rows)
            {
                added += Execute(request.Connection, @"insert into t_inventory_history (inventory_id, depot_code, goods_id, out_qty, waybill_num, create_date)
                    select ?, o.depot_code, ?, i.quantity, o.waybill_num, o.out_date from t_sendout_order o, t_sendout_item i
                     where i.sendout_order_id = o.id and i.sku = ? and o.depot_code = ? and o.out_date >= ? and o.out_date < ?
                       and not exists (select 1 from t_inventory_history h where h.inventory_id = ? and h.waybill_num = o.waybill_num and h.out_qty is not null)",
                    row["id"], row["goods_id"], sku, depot, start, end, row["id"]);
                added += Execute(request.Connection, @"insert into t_inventory_history (inventory_id, depot_code, goods_id, in_qty, waybill_num, create_date)
                    select ?, s.depot_code, ?, d.receive_qty, s.shipping_num, nvl(d.time, p.time) from t_sendin_order s, t_package p, t_package_detail d
                     where p.sendin_order_id = s.id and d.package_id = p.id and d.sku = ? and s.depot_code = ? and d.receive_qty > 0
                       and nvl(d.time, p.time) >= ? and nvl(d.time, p.time) < ?
                       and not exists (select 1 from t_inventory_history h where h.inventory_id = ? and h.waybill_num = s.shipping_num and h.in_qty is not null)",
                    row["id"], row["goods_id"], sku, depot, start, end, row["id"]);
            }
            return Success(added);
        }

        /// <summary>
        /// Sends orders to the warehouse or carrier (the path says which command): each one known is recorded in t_order_forward with
        /// status SUCCESS and the order as the request; unknown numbers go to the BatchResult's errorList.
        /// </summary>
        private static object Forward(Request request, bool inbound)
        {
            var ok = new List<object>();
            var errors = new List<object>();
            foreach (JObject item in request.Body.Children<JObject>())
            {
                string number = (string)(inbound ? item["shippingNum"] : item["ClientNumber"]);
                var order = Rows(request.Connection, inbound ? "select * from t_sendin_order where shipping_num = ? order by id desc"
                    : "select * from t_sendout_order where waybill_num = ? order by id desc", number).FirstOrDefault();
                if (order == null)
                {
                    errors.Add(new { target = number, message = "No " + (inbound ? "inbound" : "outbound") + " order " + number, success = false });
                    continue;
                }
                Execute(request.Connection, @"insert into t_order_forward (client_number, order_id, send_order_id, client_id, depot_code, status, memo, request, request_time, create_user, create_date)
                    values (?, ?, ?, ?, ?, 'SUCCESS', ?, ?, sysdate, ?, sysdate)",
                    inbound ? order["transport_num"] ?? number : number, inbound ? null : order["id"], inbound ? order["id"] : null, order["client_id"], order["depot_code"],
                    request.Path, JsonConvert.SerializeObject(order), UserName(request));
                ok.Add(new { target = number, message = "", success = true });
            }
            return Batch(ok, errors, "failed");
        }

        /// <summary>
        /// /tracking/waybillNum: fetches the tracks of outbound waybills or inbound shipping numbers; the answer each would get is
        /// recorded in t_tracking_log (result Success, the response being the tracks the tables hold for it).
        /// </summary>
        private static object FetchTracking(Request request)
        {
            var missing = new List<string>();
            int fetched = 0;
            foreach (JObject item in request.Body.Children<JObject>())
            {
                string number = (string)(item["waybillNum"] ?? item["id"]);
                var order = Sendout(request.Connection, number);
                var model = order == null ? null : Model(request.Connection, order);
                var inbound = order == null ? Rows(request.Connection, "select * from t_sendin_order where shipping_num = ? order by id desc", number).FirstOrDefault() : null;
                if (order == null && inbound == null)
                {
                    missing.Add(number);
                    continue;
                }
                var tracks = order != null
                    ? Rows(request.Connection, "select time, location, info, local_info, standard_info, status from t_tracking_item where order_id = ? order by time", order["id"])
                    : Rows(request.Connection, "select time, place, pos, info, status from t_order_track where send_order_id = ? order by time", inbound["id"]);
                string response = JsonConvert.SerializeObject(tracks);
                fetched += Execute(request.Connection, @"insert into t_tracking_log (waybill_num, tracking_num, transfer_num, tracking_network, source, request_time, result, response)
                    values (?, ?, ?, ?, ?, sysdate, 'Success', ?)", number, order != null ? order["transfer_num"] : inbound["transport_num"],
                    order != null ? order["transfer_num"] : inbound["transport_num"], model?["tracking_network"], order != null ? "sendout" : "sendin", response);
            }
            return missing.Count == 0 ? Success(fetched) : Error("No order " + string.Join(", ", missing));
        }

        /// <summary>
        /// /problem/send/dingTalk: the message to the client's DingTalk group (the body's notice type and counts) is recorded in t_log (source dingTalk).
        /// </summary>
        private static object DingTalk(Request request)
        {
            var body = (JObject)request.Body;
            var client = Rows(request.Connection, "select id, name from t_client where id = ?", Value(body["clientId"])).FirstOrDefault();
            if (client == null)
                return Error("No client " + body["clientId"]);
            string content = "DingTalk to " + client["name"] + ": " + string.Join(", ", body.Properties().Where(p => p.Name != "clientId").Select(p => p.Name + "=" + p.Value));
            var command = Command(request.Connection, "insert into t_log (content, modify_date, modify_user, ref_id, source) values (?, sysdate, ?, ?, 'dingTalk')",
                new object[] { content, UserName(request), client["id"] });
            command.ExecuteNonQuery();
            return Success(command.LastInsertedId);
        }
    }
}
