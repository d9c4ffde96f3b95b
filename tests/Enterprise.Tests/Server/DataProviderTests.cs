using Newtonsoft.Json;
using System.Linq;
using WELRINO.Base;
using WELRINO.Base.Data;
using WELRINO.Base.Include.DataAccess;
using Xunit;

namespace Enterprise.Tests.Server
{
    /// <summary>
    /// The plug-in's DataProvider and data lists, through its DataRequest facade and the server stand-in.
    /// </summary>
    [Collection("Server")]
    public class DataProviderTests
    {
        public DataProviderTests(ServerFixture server)
        {
            DataRequest.Client = server.Client();
        }

        [Fact]
        public void AddedDepotIsListed()
        {
            var added = DataRequest.Post<int?>("/depot/add", JsonConvert.SerializeObject(new { code = "LAX-T1", name = "Los Angeles T1" }));

            Assert.Equal("success", added.Status);
            Assert.Contains(DataProvider.LoadDepot(), d => d.code == "LAX-T1" && d.name == "Los Angeles T1");
        }

        [Fact]
        public void ServiceProviderListReadsRowsAfterItsEmptyEntry()
        {
            DataRequest.Post<int?>("serviceProvider/add", JsonConvert.SerializeObject(new { name = "UPS Ground T1", contact = "Lee", status = 1 }));

            var list = new ServiceProviderData { Optional = true }.ProvideValue();

            Assert.Null(list[0].Id);
            var provider = list.Single(p => p.Name == "UPS Ground T1");
            Assert.NotNull(provider.Id);
            Assert.Equal("Lee", provider.Contact);
            Assert.Equal((short?)1, provider.Status);
        }
    }
}
