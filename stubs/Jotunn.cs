// Stand-in for Jotunn, the game's modding library (not served here). Jotunn syncs the entries bound
// with synced: true from a game server; that needs the game's network and is not reproduced: the
// flag is taken and the entry is bound locally.
using BepInEx.Configuration;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "jotunn";
    }
}

namespace Jotunn.Extensions
{
    public static class ConfigExtensions
    {
        public static ConfigEntry<T> BindConfig<T>(this ConfigFile config, string section, string key,
            T defaultValue, string description, bool synced = false, AcceptableValueBase? acceptableValues = null)
        {
            return config.Bind(section, key, defaultValue, description, acceptableValues);
        }
    }
}
