/*
 * Creates bills through the server's HTTP endpoints and checks them with BillListSql. That query
 * joins each bill to the summed fees of its items or the summed amounts of its warehousing fees.
 * The constructor points the static DataRequest.Client at the collection's ServerFixture, and
 * every test creates its own client row with a unique name, so tests do not share data. One test
 * bills two charges. The other bills two warehousing fees, deletes the bill and checks that the
 * fees are unbilled again.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WELRINO.Base.Include.DataAccess;
using Xunit;

namespace Enterprise.Tests.Server
{
    /// <summary>
    /// Client bills made by the finance pages, read back with the bill page's and the warehousing-fee page's SQL.
    /// </summary>
    [Collection("Server")]
    public class BillTests
    {
        /// <summary>
        /// The bill page's list: the fee type and number of a bill and the fees of its items or the amounts of its warehousing fees.
        /// </summary>
        private const string BillListSql = @"select bi.bill_num, bi.bill_type, bit.bill_amount
              from t_client_bill bi
             inner join (select i.bill_id, sum(nvl(i.ship_fee, 0) + nvl(i.insurance, 0) + nvl(i.other_fee, 0) + nvl(i.base_fee, 0) + nvl(i.pick_fee, 0)
                                + nvl(i.pack_fee, 0) + nvl(i.check_fee, 0) + nvl(i.remote_fee, 0) + nvl(i.tariff_fee, 0) + nvl(i.non_standard_fee, 0)
                                + nvl(i.fuel_fee, 0)) bill_amount
                           from t_client_bill_item i group by i.bill_id
                          union all
                         select f.bill_id, sum(f.amount) amount from t_client_bill_warehousing_fee f group by f.bill_id) bit
                on bi.id = bit.bill_id
             where bi.id = ?";

        /// <summary>
        /// DataRequest.Client is static, so it is set for each test instance before any query runs.
        /// </summary>
        public BillTests(ServerFixture server)
        {
            DataRequest.Client = server.Client();
        }

        private static object NewClient()
        {
            // A GUID keeps the name unique, so the select below finds only this client.
            string name = "Client " + Guid.NewGuid();
            DataRequest.Query("insert into t_client (name, paydays) values (?, 3)", new object[] { name });
            // Column names come back in upper case, as the ID key shows.
            return DataRequest.QueryDictionary("select id from t_client where name = ?", new object[] { name })["ID"];
        }

        [Fact]
        public void BillOfChargesIsListedWithItsNumberTypeAndAmount()
        {
            object client = NewClient();
            var charges = new List<object>();
            // Each charge gets its own waybill linked to the client, and its id is looked up by
            // that waybill after /charge/add.
            foreach (decimal amount in new[] { 12.5m, 3m })
            {
                string waybill = "W" + Guid.NewGuid().ToString("N");
                DataRequest.Query("insert into t_sendout_order (waybill_num, client_id) values (?, ?)", new[] { waybill, client });
                DataRequest.Post<string>("/charge/add", JsonConvert.SerializeObject(new { Id = (int?)null, clientId = client, waybillNum = waybill, amount, type = "1", source = 1 }));
                charges.Add(DataRequest.QueryDictionary("select id from t_charge where waybill_num = ?", new object[] { waybill })["ID"]);
            }

            // The charge ids are sent comma-separated, and the bill with billType 1 is expected to
            // be listed as WELRINO-SEND below.
            var bill = DataRequest.Post<int?>("/fm/clientBill", JsonConvert.SerializeObject(new
            {
                ClientID = client, StartDate = "2024-03-05 10:00:00", EndDate = "2024-03-05 10:00:00", billType = 1, Ids = string.Join(",", charges)
            }));

            Assert.Equal("success", bill.Status);
            DataRow row = DataRequest.Query(BillListSql, new object[] { bill.Data }).Rows.Cast<DataRow>().Single();
            Assert.Equal("WELRINO-SEND", row["BILL_TYPE"]);
            Assert.False(string.IsNullOrEmpty(row["BILL_NUM"] as string));
            // 12.5 + 3 = 15.5, the two charges summed through the bill items.
            Assert.Equal(15.5m, row["BILL_AMOUNT"]);
        }

        [Fact]
        public void DeletedStorageBillFreesItsWarehousingFees()
        {
            object client = NewClient();
            string sku = "SKU-" + Guid.NewGuid();
            DataRequest.Query("insert into t_goods (sku, client_id) values (?, ?)", new[] { sku, client });
            foreach (decimal fee in new[] { 4.5m, 7.5m })
                DataRequest.Query("insert into t_warehousing_fee (sku, quantity, fee, warehousing_date, create_date) values (?, 3, ?, sysdate - 40, sysdate)", new object[] { sku, fee });
            const string unbilled = "select t.id from t_warehousing_fee t where t.bill_warehousing_fee_id is null and t.sku = ?";
            var fees = DataRequest.Query(unbilled, new object[] { sku }).Rows.Cast<DataRow>().Select(r => r["ID"].ToString()).ToList();

            // The fee ids are joined with a trailing comma, and the endpoint is expected to report
            // success with it.
            var bill = DataRequest.Post<int?>("/pay/warehouseBill", JsonConvert.SerializeObject(new { fees = string.Join(",", fees) + ",", clientId = client }));
            Assert.Equal("success", bill.Status);
            // 4.5 + 7.5 = 12, summed through t_client_bill_warehousing_fee.
            Assert.Equal(12m, DataRequest.Query(BillListSql, new object[] { bill.Data }).Rows[0]["BILL_AMOUNT"]);
            // Billing fills bill_warehousing_fee_id, so no unbilled fee of this SKU remains.
            Assert.Empty(DataRequest.Query(unbilled, new object[] { sku }).Rows);

            // The delete endpoint takes a JSON array of objects, each with an id.
            var deleted = DataRequest.Post<object>("/fm/clientBill/delete", JsonConvert.SerializeObject(new[] { new Dictionary<string, long> { ["id"] = bill.Data.Value } }));

            Assert.Equal("success", deleted.Status);
            // After deletion, the same fee ids are unbilled again and come back in the same order.
            Assert.Equal(fees, DataRequest.Query(unbilled, new object[] { sku }).Rows.Cast<DataRow>().Select(r => r["ID"].ToString()).ToList());
        }
    }
}
