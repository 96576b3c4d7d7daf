using BepInEx.IL2CPP;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TownOfImpostors.Tests
{
    /// <summary>Loads the plug-in once per run, as the host does, and opens a fresh lobby.</summary>
    public static class Host
    {
        /// <summary>
        /// Closes a meeting and ends a round left open by an earlier test (the mod's round-end reset runs), puts every
        /// option back to its default, then opens a lobby of <paramref name="players"/> with the HUD started.
        /// </summary>
        public static void Lobby(int players = 5, int local = 0)
        {
            PluginLoader.Load<ConsumerPredicate>();
            MeetingHud.Instance?.Close();
            ShipStatus.Instance?.OnDestroy();
            foreach (var option in EventPredicateWorker.m_MessagePredicate) option.m_SpecificationIssuer = option.tokenIssuer;
            Game.Lobby(players, local);
        }
    }
}
