/*
 * Checks the plug-in's data lists and DataRequest calls against the test server that every test of
 * the "Server" collection shares. Each test first writes its own rows, either through an entity
 * path such as /depot/add or through raw SQL with positional ? parameters. It then reads them back
 * through DataProvider, a list class's ProvideValue or a view model. Names carry a fresh Guid so
 * that rows left by other tests or earlier runs never match, which is why the asserts pick rows by
 * name with Single or Contains rather than by position.
 */
using Newtonsoft.Json;
using System;
using System.Data;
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
            // DataRequest.Client is static, so every test here sends through this admin client;
            // xUnit runs the tests of one collection one at a time, so this assignment is not
            // raced.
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

            // Optional adds a leading empty entry, so the server's rows follow it.
            var list = new ServiceProviderData { Optional = true }.ProvideValue();

            Assert.Null(list[0].Id);
            var provider = list.Single(p => p.Name == name);
            Assert.NotNull(provider.Id);
            Assert.Equal("Lee", provider.Contact);
            Assert.Equal((short?)1, provider.Status);
        }

        [Fact]
        public void ConnectedServiceProvidersComeFromTheServerConfig()
        {
            string code = "API-" + Guid.NewGuid();
            DataRequest.Query("insert into t_provider_api (code, name, type, properties) values (?, ?, 'express', ?)",
                new object[] { code, "Parcel API", "{\"apiKey\":\"API key\"}" });

            var list = new ConnectedServiceProvider { Optional = true }.ProvideValue();

            // This optional list starts with a "(None)" entry instead of an empty one.
            Assert.Equal("(None)", list[0].Name);
            var api = list.Single(p => p.Code == code);
            Assert.Equal("Parcel API", api.Name);
            Assert.Equal("API key", api.Properties["apiKey"]);
        }

        [Fact]
        public void TrackNetworksListTheServersNetworksAfterNone()
        {
            string name = "Post " + Guid.NewGuid();
            DataRequest.Query("insert into t_tracking_network (name, website) values (?, 'https://post.example/track')", new object[] { name });

            DataTable networks = DataProvider.LoadConnectedTrackNetwrok();

            Assert.Equal("(None)", networks.Rows[0]["Name"]);
            // The name goes into the DataTable filter between single quotes, which holds because
            // the Guid-based name contains only letters, digits, hyphens and a space.
            Assert.Equal("https://post.example/track", networks.Select("Name = '" + name + "'").Single()["Website"]);
        }

        [Fact]
        public void CostListMadeOnTheCostPricePageIsOfferedByTheCostPickers()
        {
            string name = "Cost " + Guid.NewGuid();
            var added = DataRequest.Post<int?>("/price/add", JsonConvert.SerializeObject(new { name, status = 2 }));

            var offered = new SupplierCost().ProvideValue().Single(p => p.Name == name);

            // The id answered by the add path must be the one the cost picker carries for that
            // name.
            Assert.Equal(added.Data, offered.Id);
        }

        [Fact]
        public void CostAreaSearchWidensAgainAfterANarrowerOne()
        {
            var added = DataRequest.Post<int?>("/price/add", JsonConvert.SerializeObject(new { name = "Cost " + Guid.NewGuid(), status = 2 }));
            foreach (string area in new[] { "Berlin", "Bern" })
                DataRequest.Query("insert into t_area (name, price_id) values (?, ?)", new object[] { area, added.Data });
            // Value throws if the add answered no id, so a failed add stops the test here.
            var areas = new WELRINO.Base.ViewModels.ServiceProvider.SupplierCostAreaSettingViewModel { Id = added.Data.Value };
            areas.Query();

            // "Berl" leaves only Berlin; the broader "Ber" must then match Berlin and Bern again,
            // so the second search has to run over all of the cost's areas and not over the
            // narrowed rows.
            areas.Search("Berl");
            areas.Search("Ber");

            Assert.Equal(2, areas.Data.Rows.Count);
        }

        [Fact]
        public void ProblemOnAnUnknownWaybillIsRefusedByName()
        {
            string waybill = "W" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // The waybill gets client 7, and a problem added for it answers that client id as
            // text.
            DataRequest.Query("insert into t_sendout_order (waybill_num, client_id) values (?, 7)", new object[] { waybill });

            var known = DataRequest.Post<string>("/problem/add", JsonConvert.SerializeObject(new { waybillNumber = waybill, type = 1, description = "torn" }));
            var unknown = DataRequest.Post<string>("/problem/add", JsonConvert.SerializeObject(new { waybillNumber = waybill + "X", type = 1, description = "torn" }));

            Assert.Equal(7, int.Parse(known.Data));
            Assert.Equal("error", unknown.Status);
            // The refusal message names the waybill it could not find.
            Assert.Contains(waybill + "X", unknown.Message);
        }
    }
}
