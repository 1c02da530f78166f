/*
 * Holds the plugin id, display name and version used by the BepInPlugin attribute, by Harmony and
 * by the load log.
 */
namespace SteamStatusSpoof
{
    internal static class PluginInfo
    {
        public const string GUID = "com.calvarix.SteamStatusSpoof";
        public const string Name = "Steam状态伪装";
        public const string Version = "0.2.3";
    }
}
