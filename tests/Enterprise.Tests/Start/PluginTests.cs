/*
 * Checks PluginImpl.DistinctMenu on a plain Menu tree without starting any WPF.
 */
using PluginAPI;
using System.Linq;
using WELRINO.Base;
using Xunit;

namespace Enterprise.Tests.Start
{
    /// <summary>
    /// The plug-in's menu rule, which needs no WPF.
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

            // Of the two items named Depot only the first, with link "first", survives, and Track
            // keeps its place after it.
            var menu = new PluginImpl().DistinctMenu(group);

            Assert.Equal(new[] { "Depot", "Track" }, menu.Items.Select(m => m.Name));
            Assert.Equal("first", menu.Items[0].Runner.Link);
        }
    }
}
