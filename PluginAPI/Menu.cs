using System.Collections.Generic;

namespace PluginAPI
{
    /// <summary>
    /// A menu entry: a group holds Items, a leaf holds a Runner.
    /// </summary>
    public class Menu
    {
        public string Name { get; set; }

        public Runner Runner { get; set; }

        public IList<Menu> Items { get; set; } = new List<Menu>();
    }

    /// <summary>
    /// What a leaf opens: the pack URI of a page.
    /// </summary>
    public class Runner
    {
        public string Link { get; set; }
    }

    /// <summary>
    /// What the plug-ins hand to the host.
    /// </summary>
    public static class Environment
    {
        public static IList<Menu> Menus { get; } = new List<Menu>();
    }
}
