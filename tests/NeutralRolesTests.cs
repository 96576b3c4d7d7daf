/*
 * Tests for the neutral roles (Jester, Arsonist, Plumber and Detective) and their win rules. Each
 * test opens a lobby, picks the custom roles with OnlyRoles, and starts a round with given
 * impostors. It then drives the mod through button clicks, frames, and messages handed in with
 * Receive or DeliverRoles, and reads what the local client sent with LastSent. Holder needs
 * exactly one holder of a role. So the tests either use a lobby where only one player is left for
 * that role, or set the roles by hand with DeliverRoles, as DetectiveRound does.
 */
using System;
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
    public class NeutralRolesTests
    {

        /// <summary>Every custom role is drawn for no one, except those given, each for one player.</summary>
        private static void OnlyRoles(params Role[] roles)
        {
            // A listed role gets a count of 1 and every other role gets 0. The chance option is
            // 100 for all of them, so a listed role is drawn whenever a player is free for it.
            foreach (var role in CustomRoles.Roles)
            {
                Set(role.Value.CountOption, roles.Contains(role.Key) ? (byte)1 : (byte)0);
                Set(role.Value.ChanceOption, 100);
            }
        }

        private static GameData.OFKOJOKOOAK Info(int id) => Player(id).JCLEEAHKPKG;

        /// <summary>
        /// Single throws unless exactly one player holds the role.
        /// </summary>
        private static byte Holder(Role role) => CustomRoles.Roles[role].PlayerIds.Single();

        private static void MoveTo(int id, Vector3 position) => Player(id).transform.position = position;

        /// <summary>The host's role message (RPC 143) as received: the players of each role given, no lovers.</summary>
        private static void DeliverRoles(params (Role role, byte id)[] roles)
        {
            // Laid out like the messages from Receive: message tag 2, the packed net id of player
            // 0, then call 143.
            var writer = MessageWriter.Get(SendOption.None);
            writer.StartMessage(2);
            writer.WritePacked(Player(0).NetId);
            writer.Write((byte)143);
            // One byte array per role, in the key order of CustomRoles.Roles, holding the ids
            // given for that role. The empty arrays that follow, one per modifier, leave out
            // lovers.
            foreach (var key in CustomRoles.Roles.Keys) writer.WriteBytesAndSize(roles.Where(r => r.role == key).Select(r => r.id).ToArray());
            foreach (var key in CustomRoles.Modifiers.Keys) writer.WriteBytesAndSize(new byte[0]);
            writer.EndMessage();
            Game.Deliver(writer.ToByteArray());
        }

        /// <summary>The call id, then the payload, of the last RPC sent.</summary>
        private static byte[] LastSent()
        {
            // Reads the newest message in the outbox and skips its packed net id. The bytes left
            // are the call id and then the payload, for example [152, 2] for an ignite by player
            // 2.
            var rpc = MessageReader.Get(AmongUsClient.Instance.Outbox.Last()).ReadMessage();
            rpc.ReadPackedUInt32();
            var bytes = new List<byte>();
            while (rpc.BytesRemaining > 0) bytes.Add(rpc.ReadByte());
            return bytes.ToArray();
        }

        /// <summary>
        /// Only the first line of each GEDNCGBDPKC is kept, matching the names the tests compare
        /// against.
        /// </summary>
        private static List<string> Winners() => DIJKKMDMDCM.BDGOKPKHCNB.Select(w => w.GEDNCGBDPKC.Split('\n')[0]).ToList();

        // Job 1: voted out (or, with the option, shot by the Sheriff), the Jester is revived as the only impostor and wins.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void JesterVotedOutOrShotBySheriffIsRevivedAloneAndWins(bool bySheriff)
        {
            // Five players with impostor 4, so the Jester and the Sheriff are drawn among players
            // 0 to 3.
            Host.Lobby(5);
            OnlyRoles(Role.Jester, Role.Sheriff);
            Set(OptionReference.JesterWinsFromSheriffKill, 1);
            Game.StartRound(4);
            Game.Frame();
            byte jester = Holder(Role.Jester);
            // The first line of the Jester's name is used for both the exile text and the winners
            // list.
            string name = Info(jester).JCLLONBMJCP.Split('\n')[0];

            // In the shot case, call 146 comes from the Sheriff with the Sheriff's id and then the
            // Jester's id.
            if (bySheriff) Receive(Holder(Role.Sheriff), 146, Holder(Role.Sheriff), jester);
            else
            {
                Game.StartMeeting(Player(0), null);
                Game.CloseMeeting(Player(jester));
                // The exile text names the Jester's role in its colour tag.
                Assert.Equal(name + " was a [E336C3FF]Jester[FFFFFFFF].\n", Game.ExileScreen.completeString);
            }
            // After either path, the Jester alone has the CIDDOFDJHJH flag and lacks FGNJJFABIHJ,
            // while every other player is the reverse.
            Assert.False(Info(jester).FGNJJFABIHJ);
            Assert.True(Info(jester).CIDDOFDJHJH);
            Assert.All(GameData.Instance.AllPlayers.Where(p => p.GMBAIPNOKLP != jester), p => Assert.True(p.FGNJJFABIHJ && !p.CIDDOFDJHJH));

            // One frame lets the end check run, and the Jester is then the only winner.
            Game.Frame();
            Assert.Null(ShipStatus.Instance);
            Assert.Equal(new[] { name }, Winners());
            Assert.Equal("Jester Wins", Game.EndScreen.WinText.Text);
        }

        [Fact]
        public void CrewmateVotedOutDoesNotEndTheRound()
        {
            Host.Lobby(5);
            OnlyRoles(Role.Jester);
            Game.StartRound(4);
            // Picks the first of players 0 to 3 who is not the Jester. For example, with the
            // Jester at 0, player 1 is voted out.
            byte crewmate = (byte)Enumerable.Range(0, 4).First(id => id != Holder(Role.Jester));

            Game.StartMeeting(Player(0), null);
            Game.CloseMeeting(Player(crewmate));
            Game.Frame();

            // The exiled crewmate's FGNJJFABIHJ flag is set, yet the Jester has not won and the
            // ship remains.
            Assert.True(Info(crewmate).FGNJJFABIHJ);
            Assert.False(JesterState.JesterWon);
            Assert.NotNull(ShipStatus.Instance);
        }
        private static Vent Vent0 => ShipStatus.Instance.GetComponentsInChildren<Vent>().First(v => v.Id == 0);

        private static Console ShipConsole(string name) => ShipStatus.Instance.GetComponentsInChildren<Console>().First(c => c.name == name);

        /// <summary>
        /// Returns only the first out value of Console.CanUse.
        /// </summary>
        private static bool CanUse(Console console, int id)
        {
            console.CanUse(Info(id), out bool canUse, out _);
            return canUse;
        }

        // Job 2: the Jester vents, uses sabotage consoles only, toggles its blood prints (RPC 158 / 159), and its tasks do not count.
        [Fact]
        public void JesterVentsFixesSabotagesTogglesBloodPrintsAndHasNoCountedTasks()
        {
            // With two players and impostor 0, the single Jester must be the local player 1.
            Host.Lobby(2, local: 1);
            OnlyRoles(Role.Jester);
            Set(OptionReference.JesterCanUseVents, 1);
            Set(OptionReference.JesterBloodyFootprints, 1);
            Game.StartRound(0);
            Assert.True(CustomRoles.IsJester(1));

            // Standing on the vent, the first Use enters it and the second leaves it.
            MoveTo(1, Vent0.transform.position);
            Vent0.Use();
            Assert.True(Player(1).inVent);
            Vent0.Use();

            var comms = ShipConsole("CommsConsole");
            var gasCan = ShipConsole("gasCanConsole");
            MoveTo(1, comms.transform.position);
            // The comms console, a sabotage console, is usable, but the gas can is not.
            Assert.True(CanUse(comms, 1));
            MoveTo(1, gasCan.transform.position);
            Assert.False(CanUse(gasCan, 1));

            // Once the counts are recomputed the total is 0, so the Jester's tasks are not
            // counted.
            GameData.Instance.RecomputeTaskCounts();
            Assert.Equal(0, GameData.Instance.TotalTasks);
            Assert.False(Info(1).CIDDOFDJHJH);

            var on = CustomButtonManager.BloodyPrintsOnButton;
            var off = CustomButtonManager.BloodyPrintsOffButton;
            // One frame lets the HUD show the On button alone.
            Game.Frame();
            Assert.True(on.killButtonManager.gameObject.activeSelf);
            Assert.False(off.killButtonManager.gameObject.activeSelf);
            Click(on);
            // The sent bytes are the call id and the Jester's id. On the next frame the On button
            // is hidden, and the Off button sends call 159.
            Assert.Equal(new byte[] { 158, 1 }, LastSent());
            Assert.True(JesterState.LeavingBloodyPrints);
            Game.Frame();
            Assert.False(on.killButtonManager.gameObject.activeSelf);
            Click(off);
            Assert.Equal(new byte[] { 159, 1 }, LastSent());
            Assert.False(JesterState.LeavingBloodyPrints);
        }

        [Fact]
        public void JesterWithoutSabotageFixingCannotUseASabotageConsole()
        {
            Host.Lobby(2, local: 1);
            OnlyRoles(Role.Jester);
            Set(OptionReference.JesterCanFixSabotages, 0);
            Game.StartRound(0);
            var comms = ShipConsole("CommsConsole");
            MoveTo(1, comms.transform.position);

            // With JesterCanFixSabotages at 0, the same comms console is refused.
            Assert.False(CanUse(comms, 1));
        }
        /// <summary>The local Arsonist (player 2) douses the player, who stands beside it, for the whole douse time.</summary>
        private static void Douse(int id)
        {
            // Places the target half a unit right of the Arsonist and runs a frame so the button
            // sees it. The six 1-second frames outlast the bar, which grows 0.2 per second in the
            // test below.
            MoveTo(id, Player(2).transform.position + new Vector3(0.5f, 0f, 0f));
            Game.Frame();
            Click(CustomButtonManager.DouseButton);
            for (int i = 0; i < 6; i++) Game.Frame(1f);
        }

        // Job 3: douse with a bar that a walk-away cancels, mark and icon, refuel at the gas can, ignite (RPC 152), Arsonist's win.
        [Fact]
        public void ArsonistDousesRefuelsIgnitesAndWins()
        {
            // Three players with impostors 0 and 1, so the local player 2 is the Arsonist. With a
            // douse count of 1 and refuelling required, a second douse needs a trip to the gas
            // can.
            Host.Lobby(3, local: 2);
            OnlyRoles(Role.Arsonist);
            Set(OptionReference.ArsonistMustRefuel, 1);
            Set(OptionReference.ArsonistDouseCount, 1);
            Game.StartRound(0, 1);
            Assert.True(CustomRoles.IsArsonist(2));
            GameData.Instance.RecomputeTaskCounts();
            Assert.Equal(0, GameData.Instance.TotalTasks);

            // Player 0 starts in reach at x 4.5, and after one 1-second frame the bar shows 0.2.
            // Moving 0 to x 8 mid-douse cancels it: 0 is not doused and the bar hides.
            MoveTo(0, new Vector3(4.5f, 0f, 0f));
            Game.Frame();
            Click(CustomButtonManager.DouseButton);
            Game.Frame(1f);
            Assert.True(ArsonistState.ProgressBar.gameObject.activeSelf);
            Assert.Equal(0.2f, ArsonistState.ProgressBar.transform.localScale.x, 3);
            MoveTo(0, new Vector3(8f, 0f, 0f));
            for (int i = 0; i < 6; i++) Game.Frame(1f);
            Assert.False(ArsonistState.DousedPlayers.ContainsKey(0));
            Assert.False(ArsonistState.ProgressBar.gameObject.activeSelf);

            // A finished douse marks 0's name and adds an icon to the HUD. It also uses up the one
            // douse, so an arrow points to the gas can.
            Douse(0);
            Assert.True(ArsonistState.DousedPlayers.ContainsKey(0));
            Assert.NotNull(Player(0).nameText.transform.Find("DousedIndicator"));
            Assert.NotNull(HudPatches.Hud.transform.Find("DousedPlayerIcon"));
            var gasCan = ShipConsole("gasCanConsole");
            Assert.True(ArsonistState.RefuelArrow.gameObject.activeSelf);
            Assert.Equal(gasCan.transform.position, ArsonistState.RefuelArrow.target);
            // Even with player 1 standing beside the Arsonist, the douse button cannot be used
            // until a refuel.
            MoveTo(1, Player(2).transform.position + new Vector3(0.5f, 0f, 0f));
            Game.Frame();
            Assert.False(CustomButtonManager.DouseButton.CanUse());

            // Using the gas can opens a RefuelStage. The test sets its KNAMGBIICAG flag and closes
            // it, which restores one douse and hides the arrow on the next frame.
            MoveTo(2, gasCan.transform.position);
            gasCan.Use();
            var refuel = Assert.IsType<RefuelStage>(Minigame.Instance);
            refuel.KNAMGBIICAG = true;
            refuel.Close();
            Assert.Equal(1, ArsonistState.DousesLeft);
            Game.Frame();
            Assert.False(ArsonistState.RefuelArrow.gameObject.activeSelf);

            Douse(1);
            Click(CustomButtonManager.IgniteButton);
            // Ignite sends call 152 with the Arsonist's id. Both doused players get FGNJJFABIHJ,
            // and the Arsonist keeps CIDDOFDJHJH.
            Assert.Equal(new byte[] { 152, 2 }, LastSent());
            Assert.True(Info(0).FGNJJFABIHJ && Info(1).FGNJJFABIHJ);
            Assert.True(Info(2).CIDDOFDJHJH);

            // After NBEBPPBCGLJ on the ship and one frame, Player2 is the only winner.
            ShipStatus.Instance.NBEBPPBCGLJ();
            Game.Frame();
            Assert.Equal(new[] { "Player2" }, Winners());
            Assert.Equal("Arsonist Wins", Game.EndScreen.WinText.Text);
        }

        [Fact]
        public void IgniteIsRefusedWhileSomeoneIsUndoused()
        {
            // With default options only player 0 is doused, so player 1 is still undoused.
            Host.Lobby(3, local: 2);
            OnlyRoles(Role.Arsonist);
            Game.StartRound(0, 1);
            Douse(0);
            int sent = AmongUsClient.Instance.Outbox.Count;

            Click(CustomButtonManager.IgniteButton);

            // The outbox count is unchanged, so the refused ignite sent nothing.
            Assert.Equal(sent, AmongUsClient.Instance.Outbox.Count);
            Assert.False(Info(0).FGNJJFABIHJ || Info(1).FGNJJFABIHJ);
        }

        [Fact]
        public void RoundGoesOnWhileTheArsonistAndOthersLive()
        {
            // Three players with impostors 1 and 2, so player 0 is the Arsonist. With
            // GameContinuesWithArsonist on, the ship remains after PBKIGLMJEDH is called with
            // ImpostorByKill.
            Host.Lobby(3);
            OnlyRoles(Role.Arsonist);
            Set(OptionReference.GameContinuesWithArsonist, 1);
            Game.StartRound(1, 2);
            Assert.True(CustomRoles.IsArsonist(0));

            Game.Frame();
            ShipStatus.Instance.PBKIGLMJEDH(JBJHCLOILBF.ImpostorByKill);
            Game.Frame();

            Assert.NotNull(ShipStatus.Instance);
        }
        // Job 4 and its rule: a living Plumber goes into a vent; a dead one cannot.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LivingPlumberVentsDeadPlumberCannot(bool dead)
        {
            // The local player 1 is the only Plumber. In the dead case, impostor 0 kills it before
            // it tries the vent.
            Host.Lobby(2, local: 1);
            OnlyRoles(Role.Plumber);
            Game.StartRound(0);
            Assert.True(CustomRoles.IsPlumber(1));
            if (dead) Game.RpcMurderPlayer(Player(0), Player(1));

            MoveTo(1, Vent0.transform.position);
            Vent0.Use();

            Assert.Equal(!dead, Player(1).inVent);
        }

        /// <summary>The prints laid when the player steps one unit right, as (colour, blood print).</summary>
        private static List<(Color color, bool blood)> PrintsOfStep(int id)
        {
            // Only the prints laid by this step are returned, counted from the list's length
            // beforehand.
            int before = Detective.Footprints.Count;
            MoveTo(id, Player(id).transform.position + new Vector3(1f, 0f, 0f));
            Game.Frame(0.3f);
            // A print counts as blood when its sprite is the CustomSprites entry
            // m_PredicateThread.
            return Detective.Footprints.Skip(before).Select(p =>
                (p.PrintRenderer.color, p.PrintRenderer.sprite == CustomSprites.Sprites[SpriteName.m_PredicateThread])).ToList();
        }

        private static Color Grey => Detective.AnonymousFootprintColor;

        /// <summary>
        /// The body colour comes from the palette, indexed by the player's JFHFMIKFHGG.
        /// </summary>
        private static Color ColourOf(int id) => (Color)PaletteAndSettings.GetBodyColors()[Info(id).JFHFMIKFHGG];

        /// <summary>Players 0 and 1 impostors, 3 the Jester and 4 the local Detective (the roles as the host sends them).</summary>
        private static void DetectiveRound()
        {
            // No role is drawn. The roles are then delivered by hand, so the Detective is the
            // local player 4 and the Jester is 3, rather than random picks.
            Host.Lobby(5, local: 4);
            OnlyRoles();
            Game.StartRound(0, 1);
            DeliverRoles((Role.Detective, 4), (Role.Jester, 3));
            Game.Frame(0.3f);
        }

        // Job 5: the local Detective sees others' prints: own colour, grey when anonymous, the disguise's colour, blood behind killers and the Jester.
        [Fact]
        public void DetectiveSeesColouredGreyDisguisedAndBloodyFootprints()
        {
            DetectiveRound();
            // Each step lays one print from player 1. It has 1's colour when AnonymousFootprints
            // is 0, and it is grey when the option is 1 or comms are sabotaged.
            Set(OptionReference.AnonymousFootprints, 0);

            Assert.Equal(new[] { (ColourOf(1), false) }, PrintsOfStep(1));
            Set(OptionReference.AnonymousFootprints, 1);
            Assert.Equal(new[] { (Grey, false) }, PrintsOfStep(1));
            Set(OptionReference.AnonymousFootprints, 0);
            Game.SabotageComms();
            Game.Frame();
            Assert.Equal(new[] { (Grey, false) }, PrintsOfStep(1));
            Game.FixComms();
            Game.Frame();
            // After call 147 with ids 0 and 1, player 0's print takes player 1's colour. Call 148
            // with 0 and 0 is then handed in before the blood checks.
            Receive(0, 147, 0, 1);
            Assert.Equal(new[] { (ColourOf(1), false) }, PrintsOfStep(0));
            Receive(0, 148, 0, 0);

            // Just after a kill, player 0's step lays a normal print and a blood print.
            Game.RpcMurderPlayer(Player(0), Player(2));
            Assert.Equal(new[] { false, true }, PrintsOfStep(0).Select(p => p.blood));
            // With the kill time moved six seconds back, a step lays no blood print.
            Detective.KillTimes[0] = DateTime.UtcNow.AddSeconds(-6);
            Game.Frame(0.3f);
            Assert.Equal(new[] { false }, PrintsOfStep(0).Select(p => p.blood));

            // Calls 158 and 159 from the Jester turn its blood prints on and then off.
            Receive(3, 158, 3);
            Assert.Equal(new[] { false, true }, PrintsOfStep(3).Select(p => p.blood));
            Receive(3, 159, 3);
            Assert.Equal(new[] { false }, PrintsOfStep(3).Select(p => p.blood));
        }

        // Job 5's report line, and its rule: it tells a body that was dragged from one that was not.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DetectiveReportLineTellsAMovedBody(bool moved)
        {
            DetectiveRound();
            // In the moved case, call 140 comes from the killer 0 with ids 0 and 2.
            Game.RpcMurderPlayer(Player(0), Player(2));
            if (moved) Receive(0, 140, 0, 2);

            Player(4).CmdReportDeadBody(Info(2));

            string movedText = moved ? "was" : "was not";
            // The report is made at the same moment as the kill, so the line says 0 seconds.
            Assert.Equal("Player4: <color=#a52a2aff>Body Report:</color> This individual was killed <color=red>0</color>s ago. The body <color=red>" + movedText + "</color> moved.",
                DestroyableSingleton<HudManager>.Instance.Chat.Lines.Last());
        }

        [Fact]
        public void DetectiveCallingAnEmergencyMeetingGetsNoReportLine()
        {
            DetectiveRound();
            int lines = DestroyableSingleton<HudManager>.Instance.Chat.Lines.Count;

            // A null report is an emergency meeting. It opens a meeting but adds no chat line.
            Player(4).CmdReportDeadBody(null);

            Assert.NotNull(MeetingHud.Instance);
            Assert.Equal(lines, DestroyableSingleton<HudManager>.Instance.Chat.Lines.Count);
        }
    }
}
