/*
 * Checks role and modifier assignment through the test host. The host draws roles from the Count
 * and Chance options and sends them in one message, which clients apply. Tests also check how
 * roles show in names, the intro, the task list, meetings and the end screen, plus the version
 * handshake and streamer mode. Options are set with Set and Roles before Game.StartRound, whose
 * arguments name the impostor ids. Outgoing bytes are read from AmongUsClient.Instance.Outbox and
 * incoming ones are fed with Game.Deliver, so a host's message can be replayed on a lobby with
 * another local player.
 */
using System.Collections.Generic;
using System.Linq;
using Hazel;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;
using UnityEngine;
using Xunit;
using static TownOfImpostors.Tests.Host;

namespace TownOfImpostors.Tests
{
    public class RolesTests
    {
        /// <summary>
        /// Colour code that prefixes lover lines in the intro and the task list.
        /// </summary>
        private const string LoveColour = "FF5EDCFF";

        /// <summary>
        /// Sets every option whose Reference matches, not only the first; the value is cast to
        /// byte, so it must lie between 0 and 255.
        /// </summary>
        private static void Set(OptionReference key, int value)
        {
            foreach (var option in CustomGameOptions.Options)
                if (option.Reference == key) option.Value = (byte)value;
        }

        /// <summary>Each role's Count option becomes the number of times it is named here; every other role's becomes 0.</summary>
        private static void Roles(params Role[] roles)
        {
            // For example, Roles(Sheriff, Sheriff) gives SheriffCount 2 and every other Count 0,
            // and Roles() sets them all to 0.
            foreach (var pair in CustomRoles.Roles) Set(pair.Value.CountOption, roles.Count(r => r == pair.Key));
        }

        private static List<byte> Holders(Role role) => CustomRoles.Roles[role].PlayerIds;

        private static List<byte> Lovers => CustomRoles.Modifiers[ModifierType.Lovers].PlayerIds;

        /// <summary>The payloads of the messages with this call id in the outbox, after the net id and the call id.</summary>
        private static IEnumerable<(byte[] Bytes, MessageReader Payload)> Sent(CustomRpc call)
        {
            // Runs lazily, so the outbox is read only when the caller enumerates; each reader it
            // yields sits just after the call id byte.
            foreach (var bytes in AmongUsClient.Instance.Outbox)
            {
                var rpc = MessageReader.Get(bytes).ReadMessage();
                rpc.ReadPackedUInt32();
                if (rpc.ReadByte() == (byte)call) yield return (bytes, rpc);
            }
        }

        /// <summary>Two players: the local player 0 holds <paramref name="role"/>, player 1 is the impostor.</summary>
        private static void StartAs(Role role, bool lovers)
        {
            // Two players with one impostor leave player 0 as the only crewmate to receive the
            // role.
            Host.Lobby(2);
            Roles(role);
            Set(OptionReference.LoversModifier, lovers ? 1 : 0);
            Game.StartRound(1);
        }

        [Fact]
        public void HostDrawsRolesSendsThemAndShowsTheSheriff()
        {
            Host.Lobby(5);
            Roles(Role.Sheriff, Role.Jester, Role.Arsonist);
            Set(OptionReference.LoversModifier, 1);
            Set(OptionReference.ShowSheriff, 1);

            // Player 0 is the impostor, so the three roles must go to three different crewmates.
            Game.StartRound(0);

            byte sheriff = Holders(Role.Sheriff).Single(), jester = Holders(Role.Jester).Single(), arsonist = Holders(Role.Arsonist).Single();
            // The count of distinct non-zero ids is 3 only when all three holders differ and none
            // of them is the impostor.
            Assert.Equal(3, new[] { sheriff, jester, arsonist }.Distinct().Count(id => id != 0));
            Assert.Equal(jester, JesterState.Jester.PlayerId);
            Assert.Equal(arsonist, ArsonistState.Arsonist.PlayerId);
            Assert.Equal(2, Lovers.Count);

            var rpc = Sent(CustomRpc.SetRoles).Single().Payload;
            // The message holds one byte list per role in CustomRoles.Roles order, followed by the
            // lovers list; reading them out of order fails here.
            foreach (var worker in CustomRoles.Roles.Values) Assert.Equal(worker.PlayerIds, rpc.ReadBytesAndSize());
            Assert.Equal(Lovers, rpc.ReadBytesAndSize());

            var sheriffInfo = CustomRoles.Roles[Role.Sheriff].Info;
            // ShowSheriff puts the role name under the sheriff's name in the role colour, while
            // the jester's name stays plain.
            Assert.Equal("Player" + sheriff + "\nSheriff", Player(sheriff).nameText.Text);
            Assert.Equal(sheriffInfo.Color, Player(sheriff).nameText.Color);
            Assert.Equal("Player" + jester, Player(jester).nameText.Text);
        }

        [Theory]
        [InlineData(0, 100)]
        [InlineData(1, 0)]
        public void RoleWithCountOrChanceZeroGoesToNobody(int count, int chance)
        {
            Host.Lobby(5);
            // All counts are set to 0, then only the sheriff's count and chance are set; either
            // one at zero must leave the role unassigned.
            Roles();
            Set(OptionReference.SheriffCount, count);
            Set(OptionReference.SheriffChance, chance);

            Game.StartRound();

            Assert.Empty(Holders(Role.Sheriff));
        }

        [Fact]
        public void ImpostorsGetNoCrewRole()
        {
            Host.Lobby(5);
            // There are five sheriff slots for five players, but players 3 and 4 are impostors, so
            // only 0, 1 and 2 take the role.
            Roles(Enumerable.Repeat(Role.Sheriff, 5).ToArray());

            Game.StartRound(3, 4);

            Assert.Equal(new byte[] { 0, 1, 2 }, Holders(Role.Sheriff).OrderBy(id => id));
        }

        [Fact]
        public void LoversAreNeitherJesterNorArsonistNorTwoImpostors()
        {
            Host.Lobby(4);
            Roles(Role.Jester, Role.Arsonist);
            Set(OptionReference.LoversModifier, 1);

            // Both remaining players are impostors and the other two hold jester and arsonist, so
            // no pair can form: one impostor is left in the list and LoversExist reports no
            // couple.
            Game.StartRound(2, 3);

            Assert.Contains(Lovers.Single(), new byte[] { 2, 3 });
            Assert.False(CustomRoles.LoversExist());
        }

        [Fact]
        public void ClientTakesTheHostsRolesAndLovers()
        {
            Host.Lobby(5);
            Roles(Role.Sheriff, Role.Doctor);
            Set(OptionReference.LoversModifier, 1);
            Game.StartRound(4);
            var message = Sent(CustomRpc.SetRoles).Single().Bytes;
            // Copies the host's results before Host.Lobby replaces the lobby, then replays the
            // message on a lobby whose local player is the sheriff.
            var roles = CustomRoles.Roles.ToDictionary(pair => pair.Key, pair => pair.Value.PlayerIds.ToList());
            var lovers = Lovers.ToList();
            byte sheriff = roles[Role.Sheriff].Single();

            Host.Lobby(5, sheriff);
            Set(OptionReference.SameRolesKnowEachOther, 1);
            // The lovers list must be empty before delivery so its contents can only come from the
            // message.
            Assert.Empty(Lovers);
            Game.Deliver(message);

            foreach (var pair in roles) Assert.Equal(pair.Value, Holders(pair.Key));
            Assert.Equal(lovers, Lovers);
            // Lover1 and Lover2 follow the order of the received list.
            Assert.Equal(new[] { lovers[0], lovers[1] }, new[] { LoversManager.Lover1.PlayerId, LoversManager.Lover2.PlayerId });
            Assert.Equal("Player" + sheriff + "\nSheriff", PlayerControl.LocalPlayer.nameText.Text);
        }

        [Theory]
        [InlineData(Role.Sheriff, 2, "\n[" + LoveColour + "]You are in love with[FFFFFFFF] Player1")]
        [InlineData(Role.Jester, 1, "")]
        [InlineData(Role.Arsonist, 1, "")]
        public void IntroShowsTheRoleTheTeamAndThePartner(Role role, int teamSize, string loveLine)
        {
            // Only the sheriff case expects a partner, with a team of two and a line naming
            // Player1; the jester and arsonist cases expect a team of one and no line.
            StartAs(role, lovers: true);

            var info = CustomRoles.Roles[role].Info;
            var intro = Game.Intro.__4__this;
            // The title, its colour, the bar colour and the text all come from the role's Info.
            Assert.Equal(info.Name, intro.Title.Text);
            Assert.Equal(info.Color, intro.Title.Color);
            Assert.Equal(info.Color, intro.BackgroundBar.material.GetColor("_Color"));
            Assert.Equal(info.Description + loveLine, intro.ImpostorText.Text);
            Assert.Equal(teamSize, Game.Intro.yourTeam.Count);
            Assert.Contains(PlayerControl.LocalPlayer, Game.Intro.yourTeam);
        }

        [Theory]
        [InlineData(Role.Sheriff, true)]
        [InlineData(Role.Jester, false)]
        [InlineData(Role.Arsonist, false)]
        public void TaskListStartsWithTheRoleAndThePartner(Role role, bool lover)
        {
            StartAs(role, lovers: true);

            // Expected order is the love line if there is one, then the role's task text, then the
            // fake-tasks header for the roles without a partner here.
            var top = new List<string>();
            if (lover) top.Add("[" + LoveColour + "]In Love with[FFFFFFFF] Player1\n");
            top.Add(CustomRoles.Roles[role].Info.TaskText + "\n");
            if (!lover) top.Add("[FFFFFFFF]Fake Tasks:[FFFFFFFF]");
            var tasks = PlayerControl.LocalPlayer.myTasks;
            // Entries that are not an ImportantTextTask become null and fail the match; exactly
            // one task follows the expected lines.
            Assert.Equal(top, tasks.Take(top.Count).Select(task => (task as ImportantTextTask)?.Text));
            Assert.Equal(top.Count + 1, tasks.Count);
        }

        [Theory]
        [InlineData(2, null, new byte[] { 0 })]
        [InlineData(2, OptionReference.SameRolesKnowEachOther, new byte[] { 0, 1 })]
        [InlineData(0, OptionReference.ShowSheriff, new byte[] { 1, 2 })]
        public void MeetingColoursNamesByRoleAndResultsCutThem(byte impostor, OptionReference? option, byte[] coloured)
        {
            Host.Lobby(3);
            // Three players and two sheriff slots: with impostor 2 the sheriffs are 0 and 1, and
            // with impostor 0 they are 1 and 2.
            Roles(Role.Sheriff, Role.Sheriff);
            if (option != null) Set(option.Value, 1);
            Game.StartRound(impostor);

            // Reporting with null opens a meeting without a body, and the frame lets the names
            // update.
            PlayerControl.LocalPlayer.CmdReportDeadBody(null);
            Game.Frame();
            var areas = MeetingHud.Instance.DHCOPOOJCLN.ToArray();
            // With impostor 2, player 0 sees only its own role until SameRolesKnowEachOther also
            // reveals player 1; with impostor 0, ShowSheriff reveals 1 and 2.
            foreach (var area in areas)
                Assert.Equal(coloured.Contains(area.TargetPlayerId), area.NameText.Text.StartsWith("[FFA100FF]Player" + area.TargetPlayerId + "\nSheriff"));

            // Closing the meeting drops the role line but keeps the colour prefix on the names
            // that had it.
            Game.CloseMeeting(null);
            foreach (var area in areas)
                Assert.Equal(coloured.Contains(area.TargetPlayerId) ? "[FFA100FF]Player" + area.TargetPlayerId : "Player" + area.TargetPlayerId, area.NameText.Text);
        }

        [Theory]
        [InlineData("Jester", "Jester Wins")]
        [InlineData("Arsonist", "Arsonist Wins")]
        [InlineData("Lovers", "Lovers Win")]
        [InlineData("none", null)]
        public void EndScreenNamesTheSpecialWinners(string win, string text)
        {
            Host.Lobby(3);
            Roles(win == "Arsonist" ? Role.Arsonist : Role.Jester);
            Set(OptionReference.LoversModifier, win == "Lovers" ? 1 : 0);
            Game.StartRound(2);
            // Exactly one player holds a role; in the Lovers case that role is the jester.
            var holder = CustomRoles.Roles.Values.SelectMany(worker => worker.PlayerIds).Single();
            // In the none case the winner is the other non-impostor, so holder 0 gives 1 and
            // holder 1 gives 0.
            var winners = win == "Lovers" ? Lovers.ToList() : win == "none" ? new List<byte> { (byte)(1 - holder) } : new List<byte> { holder };
            if (win == "Jester") JesterState.JesterWon = true;
            if (win == "Arsonist") ArsonistState.ArsonistWon = true;
            if (win == "Lovers") LoversManager.LoversWin = true;
            // Without a special win, the text depends on whether local player 0 is among the
            // winners.
            text ??= holder == 0 ? "Defeat" : "Victory";

            Game.EndRound(JBJHCLOILBF.HumansByVote);

            // Winners are compared by name, with both sides sorted so order does not matter.
            Assert.Equal(winners.Select(id => Player(id).JCLEEAHKPKG.JCLLONBMJCP).OrderBy(n => n), DIJKKMDMDCM.BDGOKPKHCNB.Select(w => w.GEDNCGBDPKC).OrderBy(n => n));
            Assert.Equal(text, Game.EndScreen.WinText.Text);
            if (win == "none") return;
            // Lovers use the modifier colour and the other cases use their role colour, on both
            // the text and the bar.
            var colour = win == "Lovers" ? CustomRoles.Modifiers[ModifierType.Lovers].Color : CustomRoles.Roles[win == "Jester" ? Role.Jester : Role.Arsonist].Info.Color;
            Assert.Equal(colour, Game.EndScreen.WinText.Color);
            Assert.Equal(colour, Game.EndScreen.BackgroundBar.material.color);
        }

        private static void SendVersion(byte playerId, string version)
        {
            // Builds the shape the tests read back: message tag 2, the packed net id and the call
            // id, then the player id and the version string.
            var writer = MessageWriter.Get(SendOption.None);
            writer.StartMessage(2);
            writer.WritePacked(Player(playerId).NetId);
            writer.Write((byte)CustomRpc.VersionHandshake);
            writer.Write(playerId);
            writer.Write(version);
            writer.EndMessage();
            Game.Deliver(writer.ToByteArray());
        }

        private static string PingLine()
        {
            var ping = Object.FindObjectOfType<PingTracker>();
            // Update is called directly so the text reflects versions received since the last
            // frame.
            ping.Update();
            return ping.text.Text;
        }

        [Fact]
        public void VersionIsSentOnceAndRecordedFromOthers()
        {
            Host.Lobby(3);
            // Two frames must still produce only one handshake, from player 0 with version 1.8.1.
            Game.Frame();
            Game.Frame();

            var sent = Sent(CustomRpc.VersionHandshake).Single().Payload;
            Assert.Equal(0, sent.ReadByte());
            Assert.Equal("1.8.1", sent.ReadString());
            SendVersion(1, "1.8.1");
            SendVersion(2, "1.8.1");
            // Received versions are kept per player id.
            Assert.Equal("1.8.1", VersionMismatchChecker.PlayerVersions[2]);
            Assert.Contains("Town Of Impostors\nv1.8.1", PingLine());
        }

        [Theory]
        [InlineData("1.8.1", false)]
        [InlineData("1.7.0", true)]
        public void PingWarnsOfAMismatchedVersion(string version, bool warned)
        {
            Host.Lobby(3);
            Game.Frame();
            SendVersion(1, "1.8.1");
            // Player 2's version decides the result: a match gives no warning and 1.7.0 gives one.
            SendVersion(2, version);

            Assert.Equal(warned, PingLine().Contains("Warning: Player Version Mismatch"));
        }

        [Fact]
        public void VersionLineTogglesStreamerModeWhichHidesTheLobbyCode()
        {
            Host.Lobby(2);
            var version = Object.FindObjectOfType<VersionShower>();
            Assert.Contains("Town Of Impostors v1.8.1", version.text.Text);
            Assert.EndsWith("Streamer Mode: Off[FFFFFFFF]", version.text.Text);
            var toggle = GameObject.Find("StreamerModeButton").GetComponent<PassiveButton>();
            try
            {
                toggle.OnClick.Invoke();
                Assert.EndsWith("Streamer Mode: On[FFFFFFFF]", version.text.Text);

                Host.Lobby(2);
                // Streamer mode stays on across Host.Lobby, and the room name is blank while it is
                // on.
                Assert.Equal("", Object.FindObjectOfType<GameStartManager>().GameRoomName.Text);
                // A new TextBox named GameIdText masks each character with an asterisk, so six
                // letters become six stars.
                var code = new GameObject("GameIdText").AddComponent<TextBox>();
                code.outputText = code.gameObject.AddComponent<TextRenderer>();
                code.SetText("ABCDEF");
                Assert.Equal("******", code.outputText.Text);
            }
            finally
            {
                // Turns streamer mode off again if it is still on, so later tests start with it
                // off.
                if (Object.FindObjectOfType<VersionShower>().text.Text.EndsWith("On[FFFFFFFF]")) GameObject.Find("StreamerModeButton").GetComponent<PassiveButton>().OnClick.Invoke();
            }
            Assert.EndsWith("Streamer Mode: Off[FFFFFFFF]", Object.FindObjectOfType<VersionShower>().text.Text);
        }
    }
}
