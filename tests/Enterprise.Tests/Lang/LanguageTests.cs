/*
 * Checks the English text embedded in WELRINO.Base as seen through its data lists, the
 * ResourceUtils code lookups and Language.Get. It also checks one setting read from app config
 * through both Language classes.
 */
using System;
using System.Linq;
using WELRINO.Base.Data;
using WELRINO.Base.Utils;
using Xunit;

namespace Enterprise.Tests.Lang
{
    /// <summary>
    /// The English strings WELRINO.Base embeds (Lang/en-us.txt), read through the plug-in's own lists and helpers.
    /// </summary>
    public class LanguageTests
    {
        [Fact]
        public void DataListShowsEnglishNames()
        {
            // Optional adds an entry with a null value, named "(None)", ahead of the billing
            // modes.
            var list = new BillingMode { Optional = true }.ProvideValue();

            Assert.Equal(new[] { null, "CASH", "DAY", "WEEKLY", "HALF-MONTH", "MONTHLY" }, list.Select(e => e.Value));
            Assert.Equal(new[] { "(None)", "Cash", "Daily", "Weekly", "Half-monthly", "Monthly" }, list.Select(e => e.Name));
        }

        [Fact]
        public void ResourceUtilsTranslatesDatabaseCodes()
        {
            Assert.Equal("Unpaid", ResourceUtils.Status("PaymentStatus", 0));
            // Codes may be given as an int or as a string, and "-1" matches like a number.
            Assert.Equal("Overdue", ResourceUtils.Status("PaymentStatus", "-1"));
            Assert.Equal("Pending review", ResourceUtils.Status("Client", 1));
            Assert.Equal("Half-monthly", ResourceUtils.Enum("BillingMode", "HALF-MONTH"));
            // DBNull gives null instead of a text.
            Assert.Null(ResourceUtils.Status("Order", DBNull.Value));
        }

        [Fact]
        public void ArgumentThatIsAKeyIsTranslatedIntoTheMessage()
        {
            // The second argument is itself a key, so it is translated before it is put into the
            // message.
            Assert.Equal("Name is required.", Language.Get("Lang.Alert.Required", "Lang.Name"));
            Assert.Equal("Are you sure you want to save?", Language.Get("Lang.Alert.AreYouSure", "Lang.Save"));
        }

        [Fact]
        public void FileServerUrlIsReadFromAppConfig()
        {
            Assert.Equal("http://127.0.0.1:8080/file/", Language.Get("server.file.url"));
            Assert.Equal("http://127.0.0.1:8080/file/", Client.Data.Language.Get("server.file.url"));
        }
    }
}
