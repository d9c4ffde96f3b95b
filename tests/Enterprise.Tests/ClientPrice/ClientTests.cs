/*
 * Tests Client helpers that need no server: SQL paging and IN-list building in SqlUtils, code
 * lookups in ResourceUtils, and the UserStatus list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Data;
using Client.Utils;
using WELRINO.Base.Include;
using Xunit;

namespace Enterprise.Tests.ClientPrice
{
    /// <summary>
    /// The Client part (003) where it runs without WPF: SqlUtils, ResourceUtils and its data lists over its own Lang/en-us.txt.
    /// </summary>
    public class ClientTests
    {
        [Fact]
        public void ConvertSqlPagesByRownum()
        {
            // With 10000 and 5000, the inner query keeps rownum up to 10000 and the outer keeps RN
            // above 5000, so rows 5001 to 10000 come back.
            Assert.Equal("select * from (select i.*, rownum rn from (select id from t_client) i where rownum <= 10000) where RN >5000",
                SqlUtils.ConvertSql("select id from t_client", 10000, 5000));
        }

        [Fact]
        public void OracleInIsSplitEveryThousandIds()
        {
            // 2001 ids split into chunks of 1000, 1000 and 1, joined by " or ", each chunk ending
            // in a space; an empty list gives an empty string.
            var ids = Enumerable.Range(1, 2001).ToList();

            string sql = SqlUtils.getOracleSQLIn(ids, "t.id");

            var parts = sql.Split(new[] { " or " }, StringSplitOptions.None);
            Assert.Equal(3, parts.Length);
            Assert.StartsWith("t.id in (1,2,", parts[0]);
            Assert.EndsWith(",1000) ", parts[0]);
            Assert.Equal("t.id in (2001) ", parts[2]);
            Assert.Equal("", SqlUtils.getOracleSQLIn(new List<int>(), "t.id"));
        }

        [Fact]
        public void ResourceUtilsTranslatesCodesAndPassesUnknownsThrough()
        {
            Assert.Equal("Active", ResourceUtils.Status("Client", 2));
            Assert.Equal("Monthly", ResourceUtils.Enum("BillingMode", "MONTHLY"));
            // DBNull gives null, while an unknown code gives back its lookup key.
            Assert.Null(ResourceUtils.Status("Client", DBNull.Value));
            Assert.Equal("Lang.Status.Client.9", ResourceUtils.Status("Client", 9));
        }

        [Fact]
        public void UserStatusListIsOneAndTwo()
        {
            var list = new UserStatus { Optional = true }.ProvideValue();

            // Optional adds a first entry with a null Value named "(None)".
            Assert.Equal(new int?[] { null, 1, 2 }, list.Select(e => e.Value));
            Assert.Equal(new[] { "(None)", "Active", "Disabled" }, list.Select(e => e.Name));
        }
    }
}
