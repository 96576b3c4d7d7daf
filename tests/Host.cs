using BepInEx.IL2CPP;
using TownOfImpostors.Wrappers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TownOfImpostors.Tests
{
    /// <summary>Loads the plug-in once per run, as the host does, and opens a fresh lobby.</summary>
    public static class Host
    {
        public static void Lobby(int players = 5, int local = 0)
        {
            PluginLoader.Load<ConsumerPredicate>();
            Game.Lobby(players, local);
        }
    }
}
