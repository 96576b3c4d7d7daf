/*
 * Holds the shared BepInEx log source that other code writes messages through.
 */
namespace TownOfImpostors.Workers
{
    class PluginLog
    {
        public static BepInEx.Logging.ManualLogSource Log;
    }
}
