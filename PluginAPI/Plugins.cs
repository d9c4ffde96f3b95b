namespace Plugins
{
    /// <summary>
    /// The folder, below the program, that the host loads plug-ins from.
    /// </summary>
    public static class PluginFolder
    {
        public const string Name = "Plugins";
    }
}
