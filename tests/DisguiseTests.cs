using System;
using System.Collections.Generic;
using System.IO;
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
    public class DisguiseTests
    {
        private static void Set(LcidList option, byte value) =>
            EventPredicateWorker.m_MessagePredicate.First(o => o._ThreadIssuer == option).m_SpecificationIssuer = value;

        /// <summary>A lobby where no special role is drawn except those given, then the round with player 0 as impostor.</summary>
        private static PlayerControl Round(int players, byte[] impostors, params (LcidList, byte)[] options)
        {
            Host.Lobby(players);
            foreach (var role in ValTaskComp.m_Listener.Values) Set(role._SystemTask, 0);
            Set(LcidList.LoversModifier, 0);
            foreach (var (option, value) in options) Set(option, value);
            Game.StartRound(impostors);
            Game.Frame();
            return PlayerControl.LocalPlayer;
        }

        private static void Click(PrinterPredicate button) =>
            button.killButtonManager.GetComponentInChildren<PassiveButton>().OnClick.Invoke();

        private static PlayerControl Player(int id) => PlayerControl.AllPlayerControls.First(p => p.PlayerId == id);

        [Fact]
        public void SampleTakesTheClosestPlayerWithinReach()
        {
            var me = Round(3, new byte[] { 0 });
            Player(1).transform.position = new Vector3(0.5f, 0f, 0f);
            var log = new StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(log);
            try { Click(ModelPredicateWorker.serverPredicate); } finally { System.Console.SetOut(console); }
            Assert.Same(Player(1), Mapping._Advisor);
            Assert.Contains("Taken DNA from player 1", log.ToString());
            Assert.Equal((Color)GLNPIJPGGNJ.CALCLMEEPGL[1], ModelPredicateWorker.serverPredicate.writer.material.GetColor("_BodyColor"));
            Assert.Equal((Color)GLNPIJPGGNJ.CALCLMEEPGL[0], me.LNMJKMLHMIM.material.GetColor("_BodyColor"));
        }

        /// <summary>The RPCs sent so far: call id and payload bytes.</summary>
        private static List<(byte id, byte[] payload)> Sent()
        {
            var list = new List<(byte, byte[])>();
            foreach (var bytes in AmongUsClient.Instance.Outbox)
            {
                var rpc = MessageReader.Get(bytes).ReadMessage();
                rpc.ReadPackedUInt32();
                byte id = rpc.ReadByte();
                var payload = new List<byte>();
                while (rpc.BytesRemaining > 0) payload.Add(rpc.ReadByte());
                list.Add((id, payload.ToArray()));
            }
            return list;
        }

        /// <summary>Player 1 dresses up in the lobby, so its looks differ from everyone's.</summary>
        private static void DressUp(PlayerControl player)
        {
            player.SetHat(1, player.JCLEEAHKPKG.JFHFMIKFHGG);
            player.SetSkin(5);
            player.SetPet(1);
        }

        private static void AssertLooks(PlayerControl player, int color, uint hat, uint skin, string pet, string name)
        {
            Assert.Equal((Color)GLNPIJPGGNJ.CALCLMEEPGL[color], player.LNMJKMLHMIM.material.GetColor("_BodyColor"));
            Assert.Same(DestroyableSingleton<HatManager>.Instance.AllHats[(int)hat], player.HatRenderer.Hat);
            Assert.Equal(skin, player.MyPhysics.Skin.SkinId);
            Assert.Equal(pet, player.CurrentPet.name);
            Assert.Equal(name, player.nameText.Text);
        }

        [Fact]
        public void DisguiseWearsTheSampleUntilItsDurationRunsOut()
        {
            var me = Round(3, new byte[] { 0 });
            DressUp(Player(1));
            Player(1).transform.position = new Vector3(0.5f, 0f, 0f);
            Click(ModelPredicateWorker.serverPredicate);
            Game.Frame(16f);
            Game.Frame();
            Click(ModelPredicateWorker.readerPredicate);
            Assert.Contains(Sent(), m => m.id == 147 && m.payload.SequenceEqual(new byte[] { 0, 1 }));
            AssertLooks(me, 1, 1, 5, "Pet1", "Player1");

            Game.Frame();
            Assert.True(ModelPredicateWorker.recordPredicate.killButtonManager.gameObject.activeSelf);
            Game.Frame(11f);
            Game.Frame();
            Assert.Contains(Sent(), m => m.id == 148 && m.payload.SequenceEqual(new byte[] { 0, 0 }));
            AssertLooks(me, 0, 0, 0, "Pet0", "Player0");
        }

        [Fact]
        public void TricksterPlacesADecoyWithAnArrowAndHidesIt()
        {
            var me = Round(3, new byte[] { 2 }, (LcidList.TricksterCount, 2));
            DressUp(me);
            Game.Frame(11f);
            Game.Frame();
            Click(ModelPredicateWorker.rulesPredicate);
            Assert.Contains(Sent(), m => m.id == 154 && m.payload.SequenceEqual(new byte[] { 0 }));
            var decoy = Wrapper.Decoys[0].Decoy;
            Assert.Equal(200, decoy.PlayerId);
            Assert.DoesNotContain(decoy, PlayerControl.AllPlayerControls);
            Assert.DoesNotContain(decoy.JCLEEAHKPKG, GameData.Instance.AllPlayers);
            Assert.Equal(1u, decoy.JCLEEAHKPKG.MFIOGLKPMGD);
            Assert.Equal(5u, decoy.JCLEEAHKPKG.LFDAHOFPIAM);
            Assert.Equal("Player0", decoy.JCLEEAHKPKG.JCLLONBMJCP);

            me.transform.position = new Vector3(3f, 1f, 0f);
            Game.Frame();
            Assert.True(Wrapper.DecoyArrow.gameObject.activeSelf);
            Assert.Equal(new Vector3(0f, 0f, 0f), Wrapper.DecoyArrow.target);

            Click(ModelPredicateWorker.mappingPredicate);
            Assert.Contains(Sent(), m => m.id == 155 && m.payload.SequenceEqual(new byte[] { 0 }));
            Assert.True(decoy == null);
            Assert.Empty(Wrapper.Decoys);
            Assert.NotEmpty(Wrapper.SmokeParticles);
        }

        /// <summary>A message from another client's player, handed in as the receiving client does.</summary>
        private static void Receive(int sender, byte callId, params byte[] payload)
        {
            var writer = MessageWriter.Get(SendOption.None);
            writer.StartMessage(2);
            writer.WritePacked(Player(sender).NetId);
            writer.Write(callId);
            foreach (var b in payload) writer.Write(b);
            writer.EndMessage();
            Game.Deliver(writer.ToByteArray());
        }

        [Fact]
        public void SwapTradesPlacesWithTheDecoy()
        {
            var me = Round(3, new byte[] { 2 }, (LcidList.TricksterCount, 2));
            Game.Frame(11f);
            Game.Frame();
            Click(ModelPredicateWorker.rulesPredicate);
            me.transform.position = new Vector3(3f, 1f, 0f);
            Game.Frame();
            Click(ModelPredicateWorker._ComparatorPredicate);
            Assert.Contains(Sent(), m => m.id == 157 && m.payload.SequenceEqual(new byte[] { 0 }));
            Assert.Equal(new Vector3(0f, 0f, 0f), me.transform.position);
            Assert.Equal(new Vector3(3f, 1f, 0f), Wrapper.Decoys[0].Decoy.transform.position);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void KillButtonTakesADecoyAndEndsInItsPlace(bool sheriff)
        {
            var me = sheriff ? Round(3, new byte[] { 2 }, (LcidList.SheriffCount, 2)) : Round(3, new byte[] { 0 });
            WriterPredicate.m_AdapterPredicate = DateTime.MinValue;
            Player(1).transform.position = new Vector3(1.5f, 0f, 0f);
            Receive(1, 154, 1);
            Player(1).transform.position = new Vector3(6f, 0f, 0f);
            Game.Frame(40f);
            Game.Frame();
            var kill = DestroyableSingleton<HudManager>.Instance.KillButton;
            Assert.Equal(201, kill.CurrentTarget.PlayerId);
            kill.GetComponentInChildren<PassiveButton>().OnClick.Invoke();
            Assert.Contains(Sent(), m => m.id == 156 && m.payload.SequenceEqual(new byte[] { 0, 1 }));
            Game.Frame(0.6f);
            Assert.Equal(new Vector3(1.5f, 0f, 0f), me.transform.position);
            Assert.Empty(Wrapper.Decoys);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<DeadBody>());
            Assert.All(PlayerControl.AllPlayerControls, p => Assert.False(p.JCLEEAHKPKG.FGNJJFABIHJ));
        }
    }
}
