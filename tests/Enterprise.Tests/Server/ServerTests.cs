/*
 * Runs Common.DataClient against the shared test server: raw SQL with positional ? parameters,
 * entity paths posted with JSON bodies, and the error cases. Query answers a DataTable and throws
 * Exception on failure, while Post answers a result with Status, Message and Data even when the
 * path is not served.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common;
using Newtonsoft.Json;
using Xunit;

namespace Enterprise.Tests.Server
{
    /// <summary>
    /// The data protocol end to end: Common.DataClient against the server stand-in over MariaDB.
    /// </summary>
    [Collection("Server")]
    public class ServerTests
    {
        private readonly ServerFixture server;

        public ServerTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void QueryAnswersTypedUpperCaseColumnsAndAppendsTheCheckBox()
        {
            var client = server.Client();
            string name = "Role " + Guid.NewGuid();
            client.Query("insert into t_role (name, status, create_date) values (?, ?, to_date(?, 'yyyy-MM-dd'))", new object[] { name, 1, "2024-03-05" });

            // The DataColumn passed after the parameters is added behind the query's own columns,
            // and its DefaultValue fills it in every row.
            DataTable table = client.Query("select t.id, t.name, t.status, trunc(t.create_date) day from t_role t where t.name = ? and nvl(t.status, 0) = ?",
                new object[] { name, 1 }, new DataColumn("IsSelected", typeof(bool)) { DefaultValue = false });

            // Result columns come back upper-cased, aliases included, while the added column keeps
            // its own name.
            Assert.Equal(new[] { "ID", "NAME", "STATUS", "DAY", "IsSelected" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Numbers arrive as decimal and the truncated date as DateTime, so STATUS is compared
            // through ToString.
            Assert.Equal(new[] { typeof(decimal), typeof(string), typeof(decimal), typeof(DateTime), typeof(bool) }, table.Columns.Cast<DataColumn>().Select(c => c.DataType));
            DataRow row = table.Rows.Cast<DataRow>().Single();
            Assert.Equal("1", row["STATUS"].ToString());
            Assert.Equal(new DateTime(2024, 3, 5), row["DAY"]);
            Assert.Equal(false, row["IsSelected"]);
        }

        [Fact]
        public void QueryDictionaryIsNullWhenNoRowMatches()
        {
            Assert.Null(server.Client().QueryDictionary("select * from t_user where account = ?", new object[] { "nobody" }));
            // One matching row gives a dictionary keyed by upper-case column name; no row gives
            // null rather than an empty dictionary.
            Assert.Equal("admin", server.Client().QueryDictionary("select name from t_user where account = ?", new object[] { "admin" })["NAME"]);
        }

        [Fact]
        public void EntityAddAnswersTheIdAndTheListHoldsTheRow()
        {
            var client = server.Client();
            string code = Guid.NewGuid().ToString("N").Substring(0, 8);

            var added = client.Post<int?>("des/add", JsonConvert.SerializeObject(new { code, name = "Deutschland", createUser = "admin", postcode = new[] { "10115" } }));
            // Posting with no body lists the entity as dictionaries with camel-case keys.
            var list = client.Post<List<Dictionary<string, object>>>("/des");

            Assert.Equal("success", added.Status);
            var row = list.Data.Single(r => (string)r["code"] == code);
            // Newtonsoft reads a JSON integer into object as long, so both sides are cast to long.
            Assert.Equal((long)added.Data, (long)row["id"]);
            Assert.Equal("admin", row["createUser"]);
        }

        [Fact]
        public void UnservedPathsSqlErrorsAndUnknownUsersAreErrors()
        {
            var client = server.Client();

            var unserved = client.Post<object>("/XX/XX/XX", "{}");
            var error = Assert.Throws<Exception>(() => client.Query("select no_such_column from t_role", null));
            // A wrong secret for a known key fails on the call itself, with a message naming
            // Key/Secret.
            var stranger = Assert.Throws<Exception>(() => server.Client("admin", "x").Query("select 1 from dual", null));

            Assert.Equal("error", unserved.Status);
            Assert.Contains("does not serve /XX/XX/XX", unserved.Message);
            Assert.Contains("no_such_column", error.Message);
            Assert.Contains("Key/Secret", stranger.Message);
        }
    }
}
