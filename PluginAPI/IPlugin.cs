namespace PluginAPI
{
    /// <summary>
    /// A plug-in that the host finds with MEF under the contract name "IPlugin".
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }

        /// <summary>
        /// The host calls Init() and Started() in this order.
        /// </summary>
        int InitIndex { get; }

        void Init();

        void Started();

        /// <summary>
        /// The plug-in's branch of the permission tree.
        /// </summary>
        Node PermissionNode { get; set; }
    }
}
