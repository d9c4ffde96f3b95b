/*
 * Posts one organization with status 1 and one with status 0 through DataRequest, then checks that
 * the Optional Organization list starts with "(None)", keeps the active one with its type and
 * drops the closed one.
 */
using System.Linq;
using Enterprise.Tests.Server;
using Newtonsoft.Json;
using WELRINO.Base.Include.DataAccess;
using Xunit;

namespace Enterprise.Tests.ClientPrice
{
    /// <summary>
    /// Client's Organization list, read through the plug-in's DataProvider and the server stand-in.
    /// </summary>
    [Collection("Server")]
    public class ClientOrganizationTests
    {
        public ClientOrganizationTests(ServerFixture server)
        {
            // DataRequest.Client is static, so it must be set before the Posts below.
            DataRequest.Client = server.Client();
        }

        [Fact]
        public void OrganizationListReadsActiveRowsAfterItsEmptyEntry()
        {
            // GUID suffixes make both names unique, so Single and DoesNotContain match only the
            // rows this run added.
            string open = "Shenzhen Hub " + System.Guid.NewGuid(), closed = "Closed Hub " + System.Guid.NewGuid();
            DataRequest.Post<int?>("/organization/add", JsonConvert.SerializeObject(new { name = open, type = 2, status = 1 }));
            DataRequest.Post<int?>("/organization/add", JsonConvert.SerializeObject(new { name = closed, type = 2, status = 0 }));

            var list = new global::Client.Data.Organization { Optional = true }.ProvideValue();

            Assert.Equal("(None)", list[0].Name);
            Assert.Equal((short)2, list.Single(o => o.Name == open).Type);
            Assert.DoesNotContain(list, o => o.Name == closed);
        }
    }
}
