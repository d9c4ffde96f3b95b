// Stands in for the real server's answers computed from the tables: a client's wallet balance and how a bill is paid from the wallets.
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Server
{
    public partial class Program
    {
        static partial void ServeComputed()
        {
            Handlers["fm/findPayAccount"] = FindPayAccount;
            Handlers["fm/clientBill/getFunds"] = ClientBillFunds;
        }

        /// <summary>
        /// {clientId,payAccount}: the balance (t_cache_amount.amount) of that pay account of the client, as a string; "0" when it has none.
        /// </summary>
        private static object FindPayAccount(Request request)
        {
            var row = Rows(request.Connection, @"select ca.amount from t_cache_amount ca, t_client_payment p
                where ca.pay_account = p.pay_account and p.client_id = ? and p.pay_account = ?", Value(request.Body["clientId"]), Value(request.Body["payAccount"])).FirstOrDefault();
            return Success(PlainAmount(Convert.ToDecimal(row?["amount"] ?? 0m)));
        }

        /// <summary>
        /// {id:BILL_NUM}: the wallets that pay the bill, [{TYPE,AMOUNT,BALANCE}] (see Funds).
        /// </summary>
        private static object ClientBillFunds(Request request)
        {
            var bill = Rows(request.Connection, "select id from t_client_bill where bill_num = ?", Value(request.Body["id"])).FirstOrDefault();
            if (bill == null)
                return Error("No bill " + request.Body["id"]);
            return Success(Funds(request.Connection, bill["id"]).Select(f => new { TYPE = f.Type, AMOUNT = PlainAmount(f.Amount), BALANCE = PlainAmount(f.Balance) }));
        }

        /// <summary>
        /// How a bill is paid: its t_client_bill_receivable rows other than the main wallet (pay_type 1 from the client's compensation
        /// wallet, t_client_payment.bill_type 1103, unless the row names its pay_account; other types from no wallet), then the main wallet
        /// (pay_type 0, bill_type null) for the rest of the bill's amount; each with its wallet's balance (t_cache_amount).
        /// </summary>
        private static List<BillFund> Funds(MySqlConnection connection, object bill)
        {
            object client = Rows(connection, "select client_id from t_client_bill where id = ?", bill)[0]["client_id"];
            var funds = Rows(connection, @"select r.pay_type, r.amount, nvl(r.pay_account, (select max(p.pay_account) from t_client_payment p
                where p.client_id = ? and p.bill_type = '1103' and r.pay_type = '1')) pay_account from t_client_bill_receivable r
                where r.bill_id = ? and r.pay_type <> '0' order by r.id", client, bill)
                .Select(r => new BillFund { Type = Convert.ToString(r["pay_type"]), Account = (string)r["pay_account"], Amount = Convert.ToDecimal(r["amount"] ?? 0m) }).ToList();
            var main = Rows(connection, "select pay_account from t_client_payment where client_id = ? and bill_type is null", client).FirstOrDefault();
            decimal amount = Convert.ToDecimal(Rows(connection, BillAmountSql, bill, bill)[0]["amount"]);
            funds.Add(new BillFund { Type = "0", Account = (string)main?["pay_account"], Amount = amount - funds.Sum(f => f.Amount) });
            foreach (var fund in funds.Where(f => f.Account != null))
                fund.Balance = Convert.ToDecimal(Rows(connection, "select amount from t_cache_amount where pay_account = ?", fund.Account).FirstOrDefault()?["amount"] ?? 0m);
            return funds;
        }

        /// <summary>
        /// An amount as the client shows it: invariant, without trailing zeros.
        /// </summary>
        private static string PlainAmount(decimal amount) => (amount / 1.000000000000000000000000000000000m).ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// One wallet paying (part of) a bill: the receivable's pay_type, the pay account, the amount it pays and its balance.
        /// </summary>
        private class BillFund
        {
            public string Type;
            public string Account;
            public decimal Amount;
            public decimal Balance;
        }
    }
}
