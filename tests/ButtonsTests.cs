/*
 * Checks the custom ability buttons and the game's kill button through the simulated host. It
 * covers the buttons made at HUD start, which players see them, cooldowns, dimming and hotkeys,
 * the Sheriff's kill and cooldown, and impostors killing each other. Each test picks the local
 * player in Host.Lobby, limits the drawn roles with OnlyRoles, starts a round, advances frames,
 * then clicks or presses a key. Sent reads the outbox from a given index, so a test can note the
 * count before an action and inspect only what that action sent. It also keeps the raw bytes, so a
 * message from one client can be delivered on another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hazel;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using UnityEngine;
using Xunit;
using static TownOfImpostors.Tests.Host;

namespace TownOfImpostors.Tests
{
    public class ButtonsTests
    {

        /// <summary>Every custom role is drawn for no one, except those given, drawn for up to <paramref name="count"/> players.</summary>
        private static void OnlyRoles(byte count, params Role[] roles)
        {
            foreach (var role in CustomRoles.Roles)
            {
                // Chance is 100 for every role, so a role given a count is drawn; OnlyRoles(0)
                // leaves no custom role at all.
                Set(role.Value.CountOption, roles.Contains(role.Key) ? count : (byte)0);
                Set(role.Value.ChanceOption, 100);
            }
        }

        private static void MoveTo(int id, float x) => Player(id).transform.position = new Vector3(x, 0f, 0f);

        private static bool Dead(int id) => Player(id).JCLEEAHKPKG.FGNJJFABIHJ;

        /// <summary>The custom RPCs sent since <paramref name="from"/>: call id and payload bytes.</summary>
        private static List<(byte call, byte[] payload, byte[] message)> Sent(int from = 0)
        {
            // Skip(from) drops the messages sent before the index passed in.
            return AmongUsClient.Instance.Outbox.Skip(from).Select(bytes =>
            {
                var rpc = MessageReader.Get(bytes).ReadMessage();
                rpc.ReadPackedUInt32();
                byte call = rpc.ReadByte();
                var payload = new List<byte>();
                while (rpc.BytesRemaining > 0) payload.Add(rpc.ReadByte());
                // The whole message is kept beside call and payload, so Game.Deliver can replay it
                // on another client.
                return (call, payload.ToArray(), bytes);
            }).ToList();
        }

        private static KillButtonManager Kill => DestroyableSingleton<HudManager>.Instance.KillButton;

        private static void Click(KillButtonManager button) => button.GetComponentInChildren<PassiveButton>().OnClick.Invoke();

        // Job 1: HUD start clones 27 buttons; a frame shows them per role, runs cooldowns, dims, binds keys; round end destroys them.
        [Fact]
        public void AbilityButtonsAreClonedShownCooledDimmedKeyedAndDestroyed()
        {
            Host.Lobby(local: 1);
            var buttons = CustomButtonManager.Buttons.ToList();
            // 27 buttons, each with its own KillButtonManager, and none of them the game's kill
            // button.
            Assert.Equal(27, buttons.Count);
            Assert.Equal(27, buttons.Select(b => b.killButtonManager).Distinct().Count());
            Assert.DoesNotContain(Kill, buttons.Select(b => b.killButtonManager));

            OnlyRoles(0);
            Set(OptionReference.DecoyCooldown, 20);
            // Local player 1 is the only impostor; DecoyCooldown 20 starts the decoy timer at 20,
            // and a 0.5 frame brings it to 19.5.
            Game.StartRound(1);
            var decoy = CustomButtonManager.DecoyButton;
            var drag = CustomButtonManager.ImpostorDragButton;
            Assert.Equal(20f, decoy.timer);
            Game.Frame(0.5f);
            Assert.Equal(19.5f, decoy.timer);
            Assert.True(decoy.killButtonManager.gameObject.activeSelf);
            Assert.False(CustomButtonManager.ReviveButton.killButtonManager.gameObject.activeSelf);
            // The decoy button is fully opaque while the drag button is dimmed to alpha 0.3.
            Assert.Equal(1f, decoy.killButtonManager.renderer.color.a);
            Assert.Equal(0.3f, drag.killButtonManager.renderer.color.a);
            Assert.Equal(KeyCode.Z, decoy.hotkey);
            Assert.Equal("Z", decoy.infoText.Text);

            // A 20-second frame ends the cooldown; pressing Z then sends call 154 and restarts the
            // timer at 20.
            Game.Frame(20f);
            int sent = AmongUsClient.Instance.Outbox.Count;
            Game.Frame(0.02f, decoy.hotkey);
            Assert.Contains(Sent(sent), m => m.call == 154);
            Assert.Equal(20f, decoy.timer);

            // Ending the round empties the list, and every stored manager compares equal to null,
            // as destroyed Unity objects do.
            Game.EndRound(JBJHCLOILBF.ImpostorByKill);
            Assert.Empty(CustomButtonManager.Buttons);
            Assert.All(buttons, b => Assert.True(b.killButtonManager == null));
        }

        [Theory]
        [InlineData("other role")]
        [InlineData("dead")]
        [InlineData("meeting")]
        public void AButtonIsHiddenFromOtherRolesTheDeadAndDuringAMeeting(string when)
        {
            Host.Lobby(local: 1);
            OnlyRoles(0);
            // In the other-role case only player 2 is impostor, so local player 1 is a crewmate;
            // otherwise both are impostors, and then player 2 kills player 1 or player 0 starts a
            // meeting.
            Game.StartRound(when == "other role" ? new byte[] { 2 } : new byte[] { 1, 2 });
            if (when == "dead") Player(2).MurderPlayer(Player(1));
            if (when == "meeting") Game.StartMeeting(Player(0), null);
            Game.Frame();
            Assert.False(CustomButtonManager.DecoyButton.killButtonManager.gameObject.activeSelf);
        }

        [Fact]
        public void AClickDuringTheCooldownDoesNothing()
        {
            Host.Lobby(local: 1);
            OnlyRoles(0);
            Game.StartRound(1);
            Game.Frame();
            var decoy = CustomButtonManager.DecoyButton;
            // Right after the round starts the decoy cooldown is running, so neither the click nor
            // Z may send 154.
            Assert.True(decoy.IsCoolingDown());
            int sent = AmongUsClient.Instance.Outbox.Count;
            Click(decoy.killButtonManager);
            Game.Frame(0.02f, decoy.hotkey);
            Assert.DoesNotContain(Sent(sent), m => m.call == 154);
        }

        // Job 2: the Sheriff's kill button, its timer and target; Q kills the impostor; another client receiving RPC 146 does the same.
        [Fact]
        public void SheriffKillsTheImpostorWithQAndAnotherClientPerformsTheSameKill()
        {
            Host.Lobby(local: 0);
            // Three Sheriff slots with impostors 1 and 4; the test expects the local player 0 to
            // hold one.
            OnlyRoles(3, Role.Sheriff);
            Game.StartRound(1, 4);
            Assert.True(CustomRoles.IsSheriff(0));
            MoveTo(1, 1f);
            Game.Frame();
            Assert.True(Kill.gameObject.activeSelf);
            Assert.Same(Sheriff.KillButtonSprite, Kill.renderer.sprite);
            Assert.Same(Player(1), Kill.CurrentTarget);
            Assert.Equal("31", Kill.TimerText.Text);

            // LastKillTime is a UtcNow-based DateTime, so the test moves it 60 seconds back
            // instead of running frames to clear the cooldown.
            Sheriff.LastKillTime = DateTime.UtcNow.AddSeconds(-60);
            Game.Frame(0.02f, KeyCode.Q);
            Assert.True(Dead(1));
            Assert.False(Dead(0));
            Assert.False(Player(0).JCLEEAHKPKG.CIDDOFDJHJH);
            Assert.True(Detective.KillTimes.ContainsKey(0));
            // Right after the kill the timer reads between 24 and 25 seconds, and after a meeting
            // it reads between 32 and 33.
            Assert.InRange(Sheriff.SheriffKillTimer(), 24f, 25f);
            var kill = Sent().Single(m => m.call == 146);
            Assert.Equal(new byte[] { 0, 1 }, kill.payload);
            Game.StartMeeting(Player(2), null);
            Game.CloseMeeting(null);
            Assert.InRange(Sheriff.SheriffKillTimer(), 32f, 33f);

            // A fresh lobby with local player 2 replays the captured 146 message: player 1 dies
            // there too and player 0's CIDDOFDJHJH stays false.
            Host.Lobby(local: 2);
            OnlyRoles(3, Role.Sheriff);
            Game.StartRound(1, 4);
            Game.Deliver(kill.message);
            Assert.True(Dead(1));
            Assert.False(Player(0).JCLEEAHKPKG.CIDDOFDJHJH);
        }

        [Fact]
        public void TheSheriffsCooldownBlocksASecondKill()
        {
            Host.Lobby(local: 0);
            OnlyRoles(3, Role.Sheriff);
            Game.StartRound(1, 2);
            MoveTo(1, 1f);
            // MinValue readies the first kill; the next target, selected and in range, survives
            // both the click and Q because that kill restarted the cooldown.
            Sheriff.LastKillTime = DateTime.MinValue;
            Game.Frame(0.02f, KeyCode.Q);
            Assert.True(Dead(1));
            MoveTo(2, 1f);
            Game.Frame();
            Assert.Same(Player(2), Kill.CurrentTarget);
            Click(Kill);
            Game.Frame(0.02f, KeyCode.Q);
            Assert.False(Dead(2));
        }

        // The Sheriff (player 0) shoots player 1; player 2 is the impostor.
        [Theory]
        [InlineData("impostor", false, false, true, false)]
        [InlineData("innocent", false, false, false, true)]
        [InlineData("innocent", true, false, true, true)]
        [InlineData("jester", false, true, true, false)]
        public void SheriffTargetCases(string target, bool nonImpostorsToo, bool canKillJester, bool targetDies, bool sheriffDies)
        {
            // With impostor 1, crewmates 0 and 2 are Sheriffs; in the other cases impostor 2 makes
            // player 1 a Sheriff too, and the jester case moves player 1 to the Jester role.
            Host.Lobby(3, local: 0);
            OnlyRoles(2, Role.Sheriff);
            Set(OptionReference.SheriffCanKillNonImpostors, (byte)(nonImpostorsToo ? 1 : 0));
            Set(OptionReference.CanKillJester, (byte)(canKillJester ? 1 : 0));
            Game.StartRound(target == "impostor" ? new byte[] { 1 } : new byte[] { 2 });
            if (target == "jester")
            {
                CustomRoles.Roles[Role.Sheriff].PlayerIds.Remove(1);
                CustomRoles.Roles[Role.Jester].PlayerIds.Add(1);
            }
            MoveTo(1, 1f);
            Sheriff.LastKillTime = DateTime.MinValue;
            Game.Frame();
            Click(Kill);
            // Rows: an impostor target dies alone; an innocent target survives and the Sheriff
            // dies unless SheriffCanKillNonImpostors is on, when both die; a Jester dies alone
            // when CanKillJester is on.
            Assert.Equal(targetDies, Dead(1));
            Assert.Equal(sheriffDies, Dead(0));
        }

        // Job 3: with ImpostorsCanKillEachOther on, the kill button kills the impostor in range (RPC 153); a crewmate target keeps the game's kill.
        [Fact]
        public void ImpostorKillsAnotherImpostorInRangeThroughTheKillButton()
        {
            Host.Lobby(6, local: 1);
            OnlyRoles(0);
            Set(OptionReference.ImpostorsCanKillEachOther, 1);
            // Players 1 and 2 are impostors; player 2 at x = 3 is killed with call 153 carrying
            // {1, 2}.
            Game.StartRound(1, 2);
            MoveTo(2, 3f);
            Game.Frame();
            Click(Kill);
            Assert.True(Dead(2));
            Assert.Equal(new byte[] { 1, 2 }, Sent().Single(m => m.call == 153).payload);

            // With the kill timer reset, crewmate 0 at 1.5 is killed through the game's own path,
            // so 153 is still sent only once.
            Player(1).SetKillTimer(0f);
            MoveTo(0, 1.5f);
            Game.Frame();
            Click(Kill);
            Assert.True(Dead(0));
            Assert.Single(Sent(), m => m.call == 153);
        }

        [Fact]
        public void FriendlyFireOffLeavesTheOtherImpostorAlive()
        {
            Host.Lobby(6, local: 1);
            OnlyRoles(0);
            Game.StartRound(1, 2);
            MoveTo(2, 3f);
            Game.Frame();
            Click(Kill);
            // Without ImpostorsCanKillEachOther, the same click leaves player 2 alive.
            Assert.False(Dead(2));
        }
    }
}
