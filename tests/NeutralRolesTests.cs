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

namespace TownOfImpostors.Tests
{
    public class NeutralRolesTests
    {
        private static void Set(LcidList key, byte value) =>
            EventPredicateWorker.m_MessagePredicate.First(o => o._ThreadIssuer == key).m_SpecificationIssuer = value;

        /// <summary>Every custom role is drawn for no one, except those given, each for one player.</summary>
        private static void OnlyRoles(params TabAppearance[] roles)
        {
            foreach (var role in ValTaskComp.m_Listener)
            {
                Set(role.Value._SystemTask, roles.Contains(role.Key) ? (byte)1 : (byte)0);
                Set(role.Value._ProccesorTask, 100);
            }
        }

        private static PlayerControl Player(int id) => PlayerControl.AllPlayerControls.First(p => p.PlayerId == id);

        private static GameData.OFKOJOKOOAK Info(int id) => Player(id).JCLEEAHKPKG;

        private static byte Holder(TabAppearance role) => ValTaskComp.m_Listener[role].m_RefTask.Single();

        private static void MoveTo(int id, Vector3 position) => Player(id).transform.position = position;

        private static void Click(PrinterPredicate button) => button.killButtonManager.GetComponentInChildren<PassiveButton>().OnClick.Invoke();

        /// <summary>A custom RPC from <paramref name="from"/>, handed in as a receiving client gets it.</summary>
        private static void Deliver(int from, byte call, params byte[] payload)
        {
            var writer = MessageWriter.Get(SendOption.None);
            writer.StartMessage(2);
            writer.WritePacked(Player(from).NetId);
            writer.Write(call);
            foreach (var b in payload) writer.Write(b);
            writer.EndMessage();
            Game.Deliver(writer.ToByteArray());
        }

        /// <summary>The host's role message (RPC 143) as received: the players of each role given, no lovers.</summary>
        private static void DeliverRoles(params (TabAppearance role, byte id)[] roles)
        {
            var writer = MessageWriter.Get(SendOption.None);
            writer.StartMessage(2);
            writer.WritePacked(Player(0).NetId);
            writer.Write((byte)143);
            foreach (var key in ValTaskComp.m_Listener.Keys) writer.WriteBytesAndSize(roles.Where(r => r.role == key).Select(r => r.id).ToArray());
            foreach (var key in ValTaskComp._Printer.Keys) writer.WriteBytesAndSize(new byte[0]);
            writer.EndMessage();
            Game.Deliver(writer.ToByteArray());
        }

        /// <summary>The call id, then the payload, of the last RPC sent.</summary>
        private static byte[] LastSent()
        {
            var rpc = MessageReader.Get(AmongUsClient.Instance.Outbox.Last()).ReadMessage();
            rpc.ReadPackedUInt32();
            var bytes = new List<byte>();
            while (rpc.BytesRemaining > 0) bytes.Add(rpc.ReadByte());
            return bytes.ToArray();
        }

        private static List<string> Winners() => DIJKKMDMDCM.BDGOKPKHCNB.Select(w => w.GEDNCGBDPKC).ToList();

        // Job 1: voted out (or, with the option, shot by the Sheriff), the Jester is revived as the only impostor and wins.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void JesterVotedOutOrShotBySheriffIsRevivedAloneAndWins(bool bySheriff)
        {
            Host.Lobby(5);
            OnlyRoles(TabAppearance.Jester, TabAppearance.Sheriff);
            Set(LcidList.JesterWinsFromSheriffKill, 1);
            Game.StartRound(4);
            Game.Frame();
            byte jester = Holder(TabAppearance.Jester);
            string name = Info(jester).JCLLONBMJCP;

            if (bySheriff) Deliver(Holder(TabAppearance.Sheriff), 146, Holder(TabAppearance.Sheriff), jester);
            else
            {
                Game.StartMeeting(Player(0), null);
                Game.CloseMeeting(Player(jester));
                Assert.Equal(name + " was a [E336C3FF]Jester[FFFFFFFF].\n", Game.ExileScreen.completeString);
            }
            Assert.False(Info(jester).FGNJJFABIHJ);
            Assert.True(Info(jester).CIDDOFDJHJH);
            Assert.All(GameData.Instance.AllPlayers.Where(p => p.GMBAIPNOKLP != jester), p => Assert.True(p.FGNJJFABIHJ && !p.CIDDOFDJHJH));

            Game.Frame();
            Assert.Null(ShipStatus.Instance);
            Assert.Equal(new[] { name }, Winners());
            Assert.Equal("Jester Wins", Game.EndScreen.WinText.Text);
        }

        [Fact]
        public void CrewmateVotedOutDoesNotEndTheRound()
        {
            Host.Lobby(5);
            OnlyRoles(TabAppearance.Jester);
            Game.StartRound(4);
            byte crewmate = (byte)Enumerable.Range(0, 4).First(id => id != Holder(TabAppearance.Jester));

            Game.StartMeeting(Player(0), null);
            Game.CloseMeeting(Player(crewmate));
            Game.Frame();

            Assert.True(Info(crewmate).FGNJJFABIHJ);
            Assert.False(ProcessPredicateWorker.JesterFlag);
            Assert.NotNull(ShipStatus.Instance);
        }
        private static Vent Vent0 => ShipStatus.Instance.GetComponentsInChildren<Vent>().First(v => v.Id == 0);

        private static Console ShipConsole(string name) => ShipStatus.Instance.GetComponentsInChildren<Console>().First(c => c.name == name);

        private static bool CanUse(Console console, int id)
        {
            console.CanUse(Info(id), out bool canUse, out _);
            return canUse;
        }

        // Job 2: the Jester vents, uses sabotage consoles only, toggles its blood prints (RPC 158 / 159), and its tasks do not count.
        [Fact]
        public void JesterVentsFixesSabotagesTogglesBloodPrintsAndHasNoCountedTasks()
        {
            Host.Lobby(2, local: 1);
            OnlyRoles(TabAppearance.Jester);
            Set(LcidList.JesterCanUseVents, 1);
            Set(LcidList.JesterBloodyFootprints, 1);
            Game.StartRound(0);
            Assert.True(ValTaskComp.IsJester(1));

            MoveTo(1, Vent0.transform.position);
            Vent0.Use();
            Assert.True(Player(1).inVent);
            Vent0.Use();

            var comms = ShipConsole("CommsConsole");
            var gasCan = ShipConsole("gasCanConsole");
            MoveTo(1, comms.transform.position);
            Assert.True(CanUse(comms, 1));
            MoveTo(1, gasCan.transform.position);
            Assert.False(CanUse(gasCan, 1));

            GameData.Instance.RecomputeTaskCounts();
            Assert.Equal(0, GameData.Instance.TotalTasks);
            Assert.False(Info(1).CIDDOFDJHJH);

            var on = ModelPredicateWorker._RulePredicate;
            var off = ModelPredicateWorker.m_ParamPredicate;
            Game.Frame();
            Assert.True(on.killButtonManager.gameObject.activeSelf);
            Assert.False(off.killButtonManager.gameObject.activeSelf);
            Click(on);
            Assert.Equal(new byte[] { 158, 1 }, LastSent());
            Assert.True(ProcessPredicateWorker.LeavingBloodyPrints);
            Game.Frame();
            Assert.False(on.killButtonManager.gameObject.activeSelf);
            Click(off);
            Assert.Equal(new byte[] { 159, 1 }, LastSent());
            Assert.False(ProcessPredicateWorker.LeavingBloodyPrints);
        }

        [Fact]
        public void JesterWithoutSabotageFixingCannotUseASabotageConsole()
        {
            Host.Lobby(2, local: 1);
            OnlyRoles(TabAppearance.Jester);
            Set(LcidList.JesterCanFixSabotages, 0);
            Game.StartRound(0);
            var comms = ShipConsole("CommsConsole");
            MoveTo(1, comms.transform.position);

            Assert.False(CanUse(comms, 1));
        }
    }
}
