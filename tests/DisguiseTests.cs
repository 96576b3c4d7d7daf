using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hazel;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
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
            foreach (var option in EventPredicateWorker.m_MessagePredicate)
                if (option._ThreadIssuer.ToString().EndsWith("Count")) option.m_SpecificationIssuer = 0;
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
    }
}
