using Newtonsoft.Json;
using System;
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
            string code = "LAX-" + Guid.NewGuid();
            var added = DataRequest.Post<int?>("/depot/add", JsonConvert.SerializeObject(new { code, name = "Los Angeles" }));

            Assert.Equal("success", added.Status);
            Assert.Contains(DataProvider.LoadDepot(), d => d.code == code && d.name == "Los Angeles");
        }

        [Fact]
        public void ServiceProviderListReadsRowsAfterItsEmptyEntry()
        {
            string name = "UPS Ground " + Guid.NewGuid();
            DataRequest.Post<int?>("serviceProvider/add", JsonConvert.SerializeObject(new { name, contact = "Lee", status = 1 }));

            var list = new ServiceProviderData { Optional = true }.ProvideValue();

            Assert.Null(list[0].Id);
            var provider = list.Single(p => p.Name == name);
            Assert.NotNull(provider.Id);
            Assert.Equal("Lee", provider.Contact);
            Assert.Equal((short?)1, provider.Status);
        }
    }
}
