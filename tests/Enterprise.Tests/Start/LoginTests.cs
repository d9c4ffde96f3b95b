/*
 * Logs in through the host's Frame.Login at the test server's URL and checks the property map it
 * answers, and the ArgumentException it throws for a blank account or a wrong password.
 */
using Enterprise.Tests.Server;
using System;
using Xunit;

namespace Enterprise.Tests.Start
{
    /// <summary>
    /// The host's login against the server stand-in: the properties the plug-in reads, and the reasons a login fails.
    /// </summary>
    [Collection("Server")]
    public class LoginTests
    {
        private readonly Frame.Login login;

        public LoginTests(ServerFixture server)
        {
            login = new Frame.Login(server.URL);
        }

        [Fact]
        public void LoginGivesThePropertiesThePluginReads()
        {
            var properties = login.Run("admin", "admin");

            Assert.Equal("admin", properties["Account"]);
            // Password holds the fixture's stored secret, not the plain text given to Run.
            Assert.Equal(ServerFixture.AdminSecret, properties["Password"]);
            Assert.Equal("admin", properties["Name"]);
            // Permission is one comma-separated string, split here to test single rights.
            Assert.Contains("CostPriceManagement", properties["Permission"].Split(','));
            Assert.Contains("R_ServiceType", properties["Permission"].Split(','));
        }

        [Fact]
        public void EmptyAccountAndWrongPasswordSayWhy()
        {
            // An account of only whitespace counts as empty.
            Assert.Contains("account", Assert.Throws<ArgumentException>(() => login.Run(" ", "admin")).Message);
            Assert.Contains("password", Assert.Throws<ArgumentException>(() => login.Run("admin", "x")).Message);
        }
    }
}
