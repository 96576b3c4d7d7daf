using System.Linq;
using BepInEx.IL2CPP;
using Hazel;
using TownOfImpostors.Common;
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
            PluginLoader.Load<Plugin>();
            MeetingHud.Instance?.Close();
            ShipStatus.Instance?.OnDestroy();
            foreach (var option in CustomGameOptions.Options) option.Value = option.DefaultValue;
            Game.Lobby(players, local);
        }

        public static void Set(OptionReference key, byte value) =>
            CustomGameOptions.Options.First(o => o.Reference == key).Value = value;

        public static PlayerControl Player(int id) => PlayerControl.AllPlayerControls.First(p => p.PlayerId == id);

        /// <summary>A custom RPC from <paramref name="sender"/>, handed in as a receiving client gets it.</summary>
        public static void Receive(int sender, byte call, params byte[] payload)
        {
            var writer = MessageWriter.Get(SendOption.None);
            writer.StartMessage(2);
            writer.WritePacked(Player(sender).NetId);
            writer.Write(call);
            foreach (var b in payload) writer.Write(b);
            writer.EndMessage();
            Game.Deliver(writer.ToByteArray());
        }

        /// <summary>A click on a custom ability button.</summary>
        public static void Click(CustomButton button) => button.killButtonManager.GetComponentInChildren<PassiveButton>().OnClick.Invoke();
    }
}
