using PluginAPI;
using System.Linq;
using WELRINO.Base;
using WELRINO.Base.Data;
using Xunit;

namespace Enterprise.Tests.Start
{
    /// <summary>
    /// The plug-in's menu rule and its data lists, which need no WPF.
    /// </summary>
    public class PluginTests
    {
        [Fact]
        public void DistinctMenuKeepsTheFirstItemOfEachName()
        {
            var group = new Menu { Name = "Group" };
            group.Items.Add(new Menu { Name = "Depot", Runner = new Runner { Link = "first" } });
            group.Items.Add(new Menu { Name = "Track", Runner = new Runner { Link = "track" } });
            group.Items.Add(new Menu { Name = "Depot", Runner = new Runner { Link = "second" } });

            var menu = new PluginImpl().DistinctMenu(group);

            Assert.Equal(new[] { "Depot", "Track" }, menu.Items.Select(m => m.Name));
            Assert.Equal("first", menu.Items[0].Runner.Link);
        }

        [Fact]
        public void OptionalDataListStartsWithAnEmptyEntry()
        {
            var list = new Chargeback { Optional = true }.ProvideValue();

            Assert.Equal(new int?[] { null, 1, 0 }, list.Select(e => e.Value));
            Assert.All(list, e => Assert.False(string.IsNullOrEmpty(e.Name)));
            Assert.Equal(Language.Get("Lang.Enum.AutoPay.1"), list[1].Name);
        }
    }
}
