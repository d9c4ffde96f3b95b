using System.Collections.ObjectModel;

namespace PluginAPI
{
    /// <summary>
    /// A node of the permission tree; Tag1 holds the permission code.
    /// </summary>
    public class Node
    {
        public string Name { get; set; }

        public bool? IsSelected { get; set; }

        public string Tag1 { get; set; }

        public ObservableCollection<Node> Children { get; set; } = new ObservableCollection<Node>();
    }
}
