// Stands in for the real server's state changes: copying a price list, cancelling outbound orders, generating warehouse and
// delivery bills (and freeing a deleted storage bill's fees), releasing bills, withholding a bill from the client's wallets and
// reversing that, and the bill's receivables.
using MySqlConnector;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public partial class Program
    {
        /// <summary>
        /// A bill's amount: the fees of its items (delivery bills) and the amounts of its warehousing fees (warehouse bills).
        /// </summary>
        private const string BillAmountSql = "select nvl((select sum(" + FeeSum + @")
            from t_client_bill_item where bill_id = ?), 0) + nvl((select sum(amount) from t_client_bill_warehousing_fee where bill_id = ?), 0) amount from dual";

        /// <summary>
        /// The fees of an order or a bill's item added up, as the bill SQL adds them (BillIManagePageViewModel).
        /// </summary>
        private const string FeeSum = @"nvl(ship_fee, 0) + nvl(insurance, 0) + nvl(other_fee, 0) + nvl(base_fee, 0) + nvl(pick_fee, 0)
            + nvl(pack_fee, 0) + nvl(check_fee, 0) + nvl(remote_fee, 0) + nvl(tariff_fee, 0) + nvl(non_standard_fee, 0) + nvl(fuel_fee, 0)";

        static partial void ServeStates()
        {
            Handlers["price/copy"] = PriceCopy;
            Handlers["welrino/sendout/cancel"] = SendoutCancel;
            Handlers["pay/warehouseBill"] = PayWarehouseBill;
            Handlers["pay/deliveryBill"] = PayDeliveryBill;
            Handlers["fm/clientBill/release"] = ClientBillRelease;
            Handlers["fm/clientBill/refund"] = ClientBillRefund;
            Handlers["fm/withhold"] = Withhold;
            Handlers["fm/clientBill/generateReceivable"] = GenerateReceivable;
            Handlers["fm/clientBill/delete"] = r => FreeWarehousingFees(r, "bill_id");
            Handlers["fm/clientBill/deleteWarehousingBill"] = r => FreeWarehousingFees(r, "id");
        }

        /// <summary>
        /// {id} (the cost price page) or {priceId,type} (001): a new t_price named after the old one, with its t_area and t_price_item rows; answers the new id.
        /// </summary>
        private static object PriceCopy(Request request)
        {
            object id = Value(request.Body["id"] ?? request.Body["priceId"]);
            var command = Command(request.Connection, @"insert into t_price (name, type, status, memo, discount, check_fee, customs_fee, fuel_fee, other_fee, pack_fee,
                pick_fee, ship_fee, create_user, create_date, modify_date)
                select name || ' copy', nvl(?, type), status, memo, discount, check_fee, customs_fee, fuel_fee, other_fee, pack_fee, pick_fee, ship_fee, ?, sysdate, sysdate
                from t_price where id = ?", new[] { Value(request.Body["type"]), UserName(request), id });
            if (command.ExecuteNonQuery() == 0)
                return Error("No price list " + id);
            long copy = command.LastInsertedId;
            Execute(request.Connection, @"insert into t_area (price_id, area_id, area_name, charged_mark, code, description, discount, estimated_time, length_limit, memo, name,
                status, volume_limit, volumetric_method, weight_limit, create_user, create_date, modify_date)
                select ?, area_id, area_name, charged_mark, code, description, discount, estimated_time, length_limit, memo, name, status, volume_limit, volumetric_method,
                weight_limit, ?, sysdate, sysdate from t_area where price_id = ? order by id", copy, UserName(request), id);
            Execute(request.Connection, @"insert into t_price_item (price_id, area_id, cargo_type, begin_weight, end_weight, price, price_type, unit_price, unit_weight, modify_user, modify_date)
                select ?, area_id, cargo_type, begin_weight, end_weight, price, price_type, unit_price, unit_weight, ?, sysdate
                from t_price_item where price_id = ? order by id", copy, UserName(request), id);
            return Success(copy);
        }

        /// <summary>
        /// [{ClientNumber}] (the waybill numbers): each order gets status 70 (cancelled); unknown ones go to the BatchResult's errorList,
        /// which the client reads from an error answer.
        /// </summary>
        private static object SendoutCancel(Request request)
        {
            var ok = new List<object>();
            var errors = new List<object>();
            foreach (JToken item in request.Body.Children())
            {
                string waybill = (string)item["ClientNumber"];
                if (Execute(request.Connection, "update t_sendout_order set status = 70, modify_user = ?, modify_date = sysdate where waybill_num = ?",
                    UserName(request), waybill) > 0)
                    ok.Add(new { target = waybill, message = "", success = true });
                else
                    errors.Add(new { target = waybill, message = "No outbound order " + waybill, success = false });
            }
            return Batch(ok, errors, "orders not cancelled");
        }

        /// <summary>
        /// {fees:"id1,id2,",clientId}: a new STORAGE bill with one t_client_bill_warehousing_fee per fee, each fee marked with it
        /// (bill_warehousing_fee_id, the page lists only unmarked fees) and detailed by a t_bill_warehousing_fee_item (its SKU's
        /// weight × quantity as weight), which the fee-details window lists; answers the bill's id.
        /// </summary>
        private static object PayWarehouseBill(Request request)
        {
            var ids = ((string)request.Body["fees"] ?? "").Split(',').Select(s => s.Trim()).Where(s => s != "").ToList();
            var fees = ids.Select(id => Rows(request.Connection, "select id, bill_warehousing_fee_id from t_warehousing_fee where id = ?", id).FirstOrDefault()).ToList();
            string problems = string.Join("; ", ids.Where((id, i) => fees[i] == null).Select(id => "no warehousing fee " + id)
                .Concat(fees.Where(f => f?["bill_warehousing_fee_id"] != null).Select(f => "warehousing fee " + f["id"] + " is already billed")));
            if (ids.Count == 0 || problems != "")
                return Error(ids.Count == 0 ? "No warehousing fees given" : problems);
            var depot = Rows(request.Connection, @"select i.depot_code from t_warehousing_fee t, t_goods g, t_inventory i
                where t.sku = g.sku and g.id = i.goods_id and i.depot_code is not null and t.id = ?", ids[0]).FirstOrDefault();
            long bill = NewClientBill(request, "STORAGE", depot?["depot_code"]);
            foreach (string id in ids)
            {
                var command = Command(request.Connection, @"insert into t_client_bill_warehousing_fee (bill_id, amount, quantity, sku, sku_age, volume, status, memo,
                    warehousing_fee_date, create_user, create_date, modify_date)
                    select ?, fee, quantity, sku, datediff(create_date, warehousing_date), volume, status, memo, warehousing_date, ?, sysdate, sysdate
                    from t_warehousing_fee where id = ?", new object[] { bill, UserName(request), id });
                command.ExecuteNonQuery();
                Execute(request.Connection, "update t_warehousing_fee set bill_warehousing_fee_id = ?, modify_user = ?, modify_date = sysdate where id = ?",
                    command.LastInsertedId, UserName(request), id);
                Execute(request.Connection, @"insert into t_bill_warehousing_fee_item (item_id, sku, sku_age, quantity, volume, weight, status, memo)
                    select id, sku, sku_age, quantity, volume, (select max(g.weight) from t_goods g where g.sku = f.sku) * quantity, status, memo
                    from t_client_bill_warehousing_fee f where f.id = ?", command.LastInsertedId);
            }
            return Success(SetBillAmount(request.Connection, bill));
        }

        /// <summary>
        /// {Waybillnum:"w1,w2,",ClientId}: a new WELRINO-SEND bill with one t_client_bill_item (type 1) per order of the client, carrying
        /// the order's fees (the page hides orders with such an item); answers the bill's id.
        /// </summary>
        private static object PayDeliveryBill(Request request)
        {
            object client = Value(request.Body["ClientId"]);
            var waybills = ((string)request.Body["Waybillnum"] ?? "").Split(',').Select(s => s.Trim()).Where(s => s != "").ToList();
            var orders = waybills.Select(w => Rows(request.Connection, @"select o.id, o.depot_code, (select count(*) from t_client_bill_item i where i.type = 1 and i.waybill_num = o.waybill_num) billed
                from t_sendout_order o where o.waybill_num = ? and o.client_id = ?", w, client).FirstOrDefault()).ToList();
            string problems = string.Join("; ", waybills.Where((w, i) => orders[i] == null).Select(w => "no outbound order " + w + " of client " + client)
                .Concat(waybills.Where((w, i) => orders[i] != null && Convert.ToInt32(orders[i]["billed"]) > 0).Select(w => "order " + w + " is already billed")));
            if (waybills.Count == 0 || problems != "")
                return Error(waybills.Count == 0 ? "No orders given" : problems);
            long bill = NewClientBill(request, "WELRINO-SEND", orders.Select(o => o["depot_code"]).FirstOrDefault(d => d != null));
            foreach (var order in orders)
                AddOrderItem(request.Connection, bill, order["id"]);
            return Success(SetBillAmount(request.Connection, bill));
        }

        /// <summary>
        /// A bill's item (type 1) for an outbound order: its waybill and transfer numbers, destination, the weight of its items, its fees, and their sum as amount.
        /// </summary>
        private static void AddOrderItem(MySqlConnection connection, object bill, object order)
        {
            Execute(connection, @"insert into t_client_bill_item (bill_id, type, waybill_num, transfer_num, des, weight, ship_fee, insurance, other_fee, base_fee,
                pick_fee, pack_fee, check_fee, remote_fee, tariff_fee, non_standard_fee, fuel_fee, amount)
                select ?, 1, waybill_num, transfer_num, des, (select sum(s.weight * s.quantity) from t_sendout_item s where s.sendout_order_id = o.id), ship_fee, insurance,
                other_fee, base_fee, pick_fee, pack_fee, check_fee, remote_fee, tariff_fee, non_standard_fee, fuel_fee, " + FeeSum + @"
                from t_sendout_order o where o.id = ?", bill, order);
        }

        /// <summary>
        /// [{id}] of bills (column bill_id) or of a storage bill's fee rows (column id): before they are deleted, the warehousing fees
        /// they billed are freed (bill_warehousing_fee_id empty, so the warehousing-fee page lists them again) and the fee rows' details removed.
        /// </summary>
        private static object FreeWarehousingFees(Request request, string column)
        {
            var ids = Ids(request.Body).ToList();
            string rows = "select id from t_client_bill_warehousing_fee where " + column + " in (" + string.Join(", ", ids.Select(i => "?")) + ")";
            if (ids.Count > 0)
            {
                Command(request.Connection, "update t_warehousing_fee set bill_warehousing_fee_id = null where bill_warehousing_fee_id in (" + rows + ")", ids).ExecuteNonQuery();
                Command(request.Connection, "delete from t_bill_warehousing_fee_item where item_id in (" + rows + ")", ids).ExecuteNonQuery();
            }
            return Entity(request);
        }

        /// <summary>
        /// A new t_client_bill of the body's client: status 1 (new, unpublished), payment_status 0 (unpaid), due after the client's paydays,
        /// bill_num "B" and the id; answers its id.
        /// </summary>
        private static long NewClientBill(Request request, string type, object depot)
        {
            object client = Value(((JObject)request.Body).GetValue("clientId", StringComparison.OrdinalIgnoreCase));
            var command = Command(request.Connection, @"insert into t_client_bill (client_id, bill_type, depot_code, status, payment_status, bill_date, create_user, create_date, modify_date)
                values (?, ?, ?, 1, 0, sysdate + interval nvl((select paydays from t_client where id = ?), 0) day, ?, sysdate, sysdate)",
                new[] { client, type, depot, client, UserName(request) });
            command.ExecuteNonQuery();
            Execute(request.Connection, "update t_client_bill set bill_num = 'B' || lpad(id, 8, '0') where id = ?", command.LastInsertedId);
            return command.LastInsertedId;
        }

        /// <summary>
        /// Sets the bill's amount and bill_amount to what its rows add up to; answers the bill's id.
        /// </summary>
        private static long SetBillAmount(MySqlConnection connection, long bill)
        {
            object amount = Rows(connection, BillAmountSql, bill, bill)[0]["amount"];
            Execute(connection, "update t_client_bill set amount = ?, bill_amount = ? where id = ?", amount, amount, bill);
            return bill;
        }

        /// <summary>
        /// ["id",...]: the new bills among them are published (status 1 → 2); answers how many.
        /// </summary>
        private static object ClientBillRelease(Request request)
        {
            var ids = Ids(request.Body).ToList();
            if (ids.Count == 0)
                return Error("No bills given");
            return Success(Execute(request.Connection, "update t_client_bill set status = 2, modify_user = ?, modify_date = sysdate where status = 1 and id in ("
                + string.Join(", ", ids.Select(i => "?")) + ")", new object[] { UserName(request) }.Concat(ids).ToArray()));
        }

        /// <summary>
        /// {billNo,clientId,paycount,money,memo}: the bill is paid from the client's wallets as /fm/clientBill/getFunds lists them: each
        /// wallet's t_cache_amount is reduced, the withholding kept in t_transfer_record (tno = bill number), and payment_status set to 1.
        /// </summary>
        private static object Withhold(Request request)
        {
            var bill = Rows(request.Connection, "select id, payment_status from t_client_bill where bill_num = ? and client_id = ?",
                Value(request.Body["billNo"]), Value(request.Body["clientId"])).FirstOrDefault();
            if (bill == null)
                return Error("No bill " + request.Body["billNo"] + " of client " + request.Body["clientId"]);
            if (Convert.ToInt32(bill["payment_status"] ?? 0) == 1)
                return Error("The bill " + request.Body["billNo"] + " is already paid");
            var funds = Funds(request.Connection, bill["id"]).Where(f => f.Account != null && f.Amount > 0).ToList();
            string lacking = string.Join("; ", funds.Where(f => f.Balance < f.Amount).Select(f => "the balance " + f.Balance + " of " + f.Account + " is less than " + f.Amount));
            if (lacking != "")
                return Error(lacking);
            foreach (var fund in funds)
            {
                Execute(request.Connection, "update t_cache_amount set amount = amount - ?, update_date = sysdate where pay_account = ?", fund.Amount, fund.Account);
                Execute(request.Connection, "insert into t_transfer_record (tno, pay_account, amount, status, memo, create_user, create_date, modify_date) values (?, ?, ?, 1, ?, "
                    + "?, sysdate, sysdate)", Value(request.Body["billNo"]), fund.Account, fund.Amount, Value(request.Body["memo"]), UserName(request));
            }
            return Success(Execute(request.Connection, "update t_client_bill set payment_status = 1, modify_user = ?, modify_date = sysdate where id = ?",
                UserName(request), bill["id"]));
        }

        /// <summary>
        /// {id,billNum}: reverses the write-off of a paid bill: what /fm/withhold took (its t_transfer_record rows) goes back to the
        /// wallets, those rows are removed, and payment_status is 0 (unpaid) again.
        /// </summary>
        private static object ClientBillRefund(Request request)
        {
            var bill = Rows(request.Connection, "select id, bill_num, payment_status from t_client_bill where id = ?", Value(request.Body["id"])).FirstOrDefault();
            if (bill == null)
                return Error("No bill " + request.Body["id"]);
            if (Convert.ToInt32(bill["payment_status"] ?? 0) != 1)
                return Error("The bill " + bill["bill_num"] + " is not written off");
            foreach (var transfer in Rows(request.Connection, "select id, pay_account, amount from t_transfer_record where tno = ?", bill["bill_num"]))
            {
                Execute(request.Connection, "update t_cache_amount set amount = amount + ?, update_date = sysdate where pay_account = ?", transfer["amount"], transfer["pay_account"]);
                Execute(request.Connection, "delete from t_transfer_record where id = ?", transfer["id"]);
            }
            return Success(Execute(request.Connection, "update t_client_bill set payment_status = 0, modify_user = ?, modify_date = sysdate where id = ?",
                UserName(request), bill["id"]));
        }

        /// <summary>
        /// [{id}]: each bill's receivables are made anew: the compensation wallet (t_client_payment.bill_type 1103) pays what its balance
        /// covers (pay_type 1; not for ZZ-EUB bills), the main wallet the rest (pay_type 0, not stored: the page adds that row itself);
        /// answers how many rows were made.
        /// </summary>
        private static object GenerateReceivable(Request request)
        {
            int made = 0;
            foreach (object id in Ids(request.Body))
            {
                var bill = Rows(request.Connection, "select id, client_id, bill_type from t_client_bill where id = ?", id).FirstOrDefault();
                if (bill == null)
                    return Error("No bill " + id);
                Execute(request.Connection, "delete from t_client_bill_receivable where bill_id = ?", id);
                var wallet = Rows(request.Connection, @"select p.pay_account, nvl(ca.amount, 0) balance from t_client_payment p left join t_cache_amount ca on ca.pay_account = p.pay_account
                    where p.client_id = ? and p.bill_type = '1103'", bill["client_id"]).FirstOrDefault();
                decimal amount = Convert.ToDecimal(Rows(request.Connection, BillAmountSql, id, id)[0]["amount"]);
                if (wallet == null || (string)bill["bill_type"] == "ZZ-EUB" || Math.Min(amount, Convert.ToDecimal(wallet["balance"])) <= 0)
                    continue;
                made += Execute(request.Connection, "insert into t_client_bill_receivable (bill_id, pay_type, amount, pay_account) values (?, '1', ?, ?)",
                    id, Math.Min(amount, Convert.ToDecimal(wallet["balance"])), wallet["pay_account"]);
            }
            return Success(made);
        }
    }
}
