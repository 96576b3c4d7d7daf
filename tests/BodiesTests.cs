using System.Collections.Generic;
using System.Linq;
using Hazel;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using UnityEngine;
using Xunit;

namespace TownOfImpostors.Tests
{
    public class BodiesTests
    {
        private static PlayerControl Player(int id) => PlayerControl.AllPlayerControls.First(p => p.PlayerId == id);

        private static void Set(LcidList key, byte value) =>
            EventPredicateWorker.m_MessagePredicate.First(o => o._ThreadIssuer == key).m_SpecificationIssuer = value;

        /// <summary>A round where <paramref name="impostor"/> is the impostor and every crewmate draws <paramref name="role"/> (or none).</summary>
        private static void Round(int players, byte impostor, TabAppearance? role = null)
        {
            Host.Lobby(players);
            foreach (var entry in ValTaskComp.m_Listener.Values) Set(entry._SystemTask, 0);
            if (role != null) Set(ValTaskComp.m_Listener[role.Value]._SystemTask, (byte)(players - 1));
            Game.StartRound(impostor);
            Game.Frame();
        }

        private static DeadBody Kill(int killer, int victim)
        {
            Game.RpcMurderPlayer(Player(killer), Player(victim));
            return Object.FindObjectsOfType<DeadBody>().First(b => b.ParentId == victim);
        }

        private static void Place(PlayerControl player, float x, float y = 0f) => player.transform.position = new Vector3(x, y, 0f);

        private static void Click(PrinterPredicate button) =>
            button.killButtonManager.GetComponentInChildren<PassiveButton>().OnClick.Invoke();

        /// <summary>Walks the local player at the given velocity for some frames.</summary>
        private static void Walk(Vector2 velocity, int frames)
        {
            var body = PlayerControl.LocalPlayer.GetComponent<Rigidbody2D>();
            body.velocity = velocity;
            for (int i = 0; i < frames; i++) Game.Frame();
            body.velocity = Vector2.zero;
        }

        /// <summary>The custom RPCs sent since the outbox was last cleared: call id and payload.</summary>
        private static List<(byte call, byte[] payload)> Sent()
        {
            return AmongUsClient.Instance.Outbox.Select(bytes =>
            {
                var message = MessageReader.Get(bytes).ReadMessage();
                message.ReadPackedUInt32();
                byte call = message.ReadByte();
                var payload = new List<byte>();
                while (message.BytesRemaining > 0) payload.Add(message.ReadByte());
                return (call, payload.ToArray());
            }).ToList();
        }

        /// <summary>What another client's RPC looks like when it arrives.</summary>
        private static void Receive(int sender, byte call, params byte[] payload)
        {
            var writer = MessageWriter.Get(SendOption.None);
            writer.StartMessage(2);
            writer.WritePacked(Player(sender).NetId);
            writer.Write(call);
            foreach (var b in payload) writer.Write(b);
            writer.EndMessage();
            Game.Deliver(writer.ToByteArray());
        }

        private static float Gap(DeadBody body, PlayerControl player) => Vector2.Distance(body.transform.position, player.transform.position);

        [Fact]
        public void ImpostorDragsABodyThatFollowsAndDropsIt()
        {
            Round(5, 0);
            var body = Kill(0, 1);
            Place(PlayerControl.LocalPlayer, 1.5f);
            Game.Frame();
            AmongUsClient.Instance.Outbox.Clear();

            Click(ModelPredicateWorker.m_ContainerPredicate);
            Assert.Contains(Sent(), m => m.call == 140 && m.payload.SequenceEqual(new byte[] { 0, 1 }));

            Walk(new Vector2(-2.5f, 0f), 60);
            Assert.True(body.transform.position.x < 0f, "the body stayed at " + body.transform.position.x);
            Assert.True(Gap(body, PlayerControl.LocalPlayer) < 1f);

            Game.Frame();
            Assert.True(ModelPredicateWorker.m_ValuePredicate.killButtonManager.gameObject.activeSelf);
            Click(ModelPredicateWorker.m_ValuePredicate);
            Assert.Contains(Sent(), m => m.call == 141 && m.payload.SequenceEqual(new byte[] { 0 }));
            float dropped = body.transform.position.x;
            Walk(new Vector2(2.5f, 0f), 30);
            Assert.Equal(dropped, body.transform.position.x, 2);
        }
    }
}
