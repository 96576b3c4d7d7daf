/*
 * Exercises body dragging, disposal in vents, venting with a body and the Doctor's timed revive
 * through the simulated host. Each test builds a round with Round, kills with Kill, moves players
 * with Place or Walk and presses HUD buttons. It then reads the outbox with Sent to check which
 * custom calls went out and with what payload. Clearing the outbox just before a click leaves only
 * that click's messages to check. Receive plays a call as if another client had sent it, so the
 * same behaviour is checked on both sides. Static state such as BodyDragging.DraggedBodies and
 * DoctorRevive is read directly after each step.
 */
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
    public class BodiesTests
    {

        /// <summary>
        /// A round where <paramref name="impostor"/> is the impostor and every crewmate draws <paramref name="role"/>
        /// (or none); one long first frame runs out the cooldowns that the round start sets.
        /// </summary>
        private static void Round(int players, byte impostor, Role? role = null, int local = 0)
        {
            Host.Lobby(players, local);
            // Every role's count is zeroed first, so only the role passed in can be drawn; its
            // count is players - 1, for 5 players 4, one slot for each non-impostor.
            foreach (var entry in CustomRoles.Roles.Values) Set(entry.CountOption, 0);
            if (role != null) Set(CustomRoles.Roles[role.Value].CountOption, (byte)(players - 1));
            Game.StartRound(impostor);
            Game.Frame(30f);
        }

        /// <summary>
        /// Kills through the RPC path, then finds the body by ParentId; First throws when no body
        /// for the victim exists, so a kill that did not land fails the test here.
        /// </summary>
        private static DeadBody Kill(int killer, int victim)
        {
            Game.RpcMurderPlayer(Player(killer), Player(victim));
            return Object.FindObjectsOfType<DeadBody>().First(b => b.ParentId == victim);
        }

        /// <summary>
        /// Moves the player by transform alone, not by physics; y defaults to 0, so most tests line
        /// players up on the x axis and distances become differences of x.
        /// </summary>
        private static void Place(PlayerControl player, float x, float y = 0f) => player.transform.position = new Vector3(x, y, 0f);

        /// <summary>Walks a player at the given velocity for some frames.</summary>
        private static void Walk(PlayerControl player, Vector2 velocity, int frames)
        {
            var body = player.GetComponent<Rigidbody2D>();
            // Velocity drives the Rigidbody2D over the frames below, so the body being dragged is
            // moved by ordinary frame updates rather than by teleporting.
            body.velocity = velocity;
            for (int i = 0; i < frames; i++) Game.Frame();
            // Zeroing afterwards stops the player, so later frames in the test do not keep moving
            // it.
            body.velocity = Vector2.zero;
        }

        /// <summary>The custom RPCs sent since the outbox was last cleared: call id and payload.</summary>
        private static List<(byte call, byte[] payload)> Sent()
        {
            // Each outbox entry is read as one message: the packed uint is skipped, the next byte
            // is the call id and every remaining byte goes into the payload, so SequenceEqual
            // checks exact length as well as content.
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

        /// <summary>
        /// Distance in the plane; the drag tests require it to stay under 1 unit while the body
        /// follows.
        /// </summary>
        private static float Gap(DeadBody body, PlayerControl player) => Vector2.Distance(body.transform.position, player.transform.position);

        [Fact]
        public void ImpostorDragsABodyThatFollowsAndDropsIt()
        {
            Round(5, 0);
            var body = Kill(0, 1);
            // x = 1.5 is the spot these tests treat as within reach of the new body; the refusal
            // test uses 1.2 and expects no drag.
            Place(PlayerControl.LocalPlayer, 1.5f);
            // One frame runs after moving, so the HUD update sees the new position before the
            // click.
            Game.Frame();
            AmongUsClient.Instance.Outbox.Clear();

            Click(CustomButtonManager.ImpostorDragButton);
            // Call 140 carries {0, 1}, the local impostor's id and the victim's id in this round.
            Assert.Contains(Sent(), m => m.call == 140 && m.payload.SequenceEqual(new byte[] { 0, 1 }));

            // Walking left at 2.5 for 60 frames must pull the body to negative x and keep it
            // within 1 unit of the player.
            Walk(PlayerControl.LocalPlayer, new Vector2(-2.5f, 0f), 60);
            Assert.True(body.transform.position.x < 0f, "the body stayed at " + body.transform.position.x);
            Assert.True(Gap(body, PlayerControl.LocalPlayer) < 1f);

            Game.Frame();
            Assert.True(CustomButtonManager.ImpostorDropButton.killButtonManager.gameObject.activeSelf);
            Click(CustomButtonManager.ImpostorDropButton);
            // Call 141 carries only the dragger's id, 0.
            Assert.Contains(Sent(), m => m.call == 141 && m.payload.SequenceEqual(new byte[] { 0 }));
            float dropped = body.transform.position.x;
            Walk(PlayerControl.LocalPlayer, new Vector2(2.5f, 0f), 30);
            // After the drop, walking back right must leave the body where it fell, equal to 2
            // decimal places.
            Assert.Equal(dropped, body.transform.position.x, 2);
        }

        [Fact]
        public void ReportDropsEveryBodyAndClientsFollowDragRpcs()
        {
            // Local player 2 is a bystander, so here the drag and the drop come only from calls
            // received from player 0.
            Round(5, 0, local: 2);
            var body = Kill(0, 1);
            var dragger = Player(0);

            Receive(0, 140, 0, 1);
            Walk(dragger, new Vector2(-2.5f, 0f), 60);
            Assert.True(body.transform.position.x < 0f && Gap(body, dragger) < 1f);

            Receive(0, 141, 0);
            float dropped = body.transform.position.x;
            Walk(dragger, new Vector2(2.5f, 0f), 30);
            Assert.Equal(dropped, body.transform.position.x, 2);

            // A second received drag gives the report a dragged body to clear.
            Receive(0, 140, 0, 1);
            Assert.True(BodyDragging.DraggedBodies.ContainsKey(0));
            AmongUsClient.Instance.Outbox.Clear();
            // Reporting player 1's body sends call 151 and must leave DraggedBodies empty.
            PlayerControl.LocalPlayer.CmdReportDeadBody(Player(1).JCLEEAHKPKG);
            Assert.Contains(Sent(), m => m.call == 151);
            Assert.Empty(BodyDragging.DraggedBodies);
        }

        [Fact]
        public void DisposeInAVentSplatsBloodAndDestroysTheBody()
        {
            Round(5, 0);
            var body = Kill(0, 1);
            Place(PlayerControl.LocalPlayer, 1.5f);
            Game.Frame();
            Click(CustomButtonManager.ImpostorDragButton);
            var vent = Object.FindObjectsOfType<Vent>().First(v => v.Id == 0);
            // The player stands 0.3 to the right of vent 0, a spot this test expects to be close
            // enough for disposal.
            Place(PlayerControl.LocalPlayer, vent.transform.position.x + 0.3f, vent.transform.position.y);
            Game.Frame();
            AmongUsClient.Instance.Outbox.Clear();

            Click(CustomButtonManager.DisposeBodyButton);
            // Call 150 carries the dragger id 0.
            Assert.Contains(Sent(), m => m.call == 150 && m.payload.SequenceEqual(new byte[] { 0 }));
            Assert.Contains(BodyDragging.BloodSplats, splat => splat.transform.parent == vent.transform);
            Assert.False(BodyDragging.DraggedBodies.ContainsKey(0));
            // A destroyed Unity object compares equal to null, so this checks the body was
            // destroyed.
            Assert.True(body == null);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void VentingWithABodyHidesItOrDropsIt(bool canVentWithBody)
        {
            Round(5, 0);
            // The option is set after Round but before the kill; 1 lets the dragged body go into
            // the vent with the player.
            Set(OptionReference.CanVentWithBody, (byte)(canVentWithBody ? 1 : 0));
            var body = Kill(0, 1);
            Place(PlayerControl.LocalPlayer, 1.5f);
            Game.Frame();
            Click(CustomButtonManager.ImpostorDragButton);
            var vents = Object.FindObjectsOfType<Vent>().OrderBy(v => v.Id).ToArray();
            Place(PlayerControl.LocalPlayer, vents[0].transform.position.x, vents[0].transform.position.y);

            // After AFIBGDGMNEA is called on vent 0, the option decides the outcome: on, the drag
            // entry stays and the body is hidden; off, the drag ends and the body stays visible.
            vents[0].AFIBGDGMNEA(PlayerControl.LocalPlayer);
            Game.Frame();
            Assert.Equal(canVentWithBody, BodyDragging.DraggedBodies.ContainsKey(0));
            Assert.Equal(!canVentWithBody, body.gameObject.activeSelf);
            if (!canVentWithBody) return;

            // After NFFLCEOEGNF is called on vent 1, the hidden body is shown again at vent 1's x
            // and y and is still the same dragged instance.
            vents[1].NFFLCEOEGNF(PlayerControl.LocalPlayer);
            Assert.True(body.gameObject.activeSelf);
            Assert.Equal((Vector2)vents[1].transform.position, (Vector2)body.transform.position);
            Assert.Same(body, BodyDragging.DraggedBodies[0].Body);
        }

        [Fact]
        public void DoctorRevivesAfterTheBarFillsAndTheRevivedLoseTheirRole()
        {
            // Player 4 is the impostor and every other player draws Doctor, so the local player 0
            // is a Doctor.
            Round(5, 4, Role.Doctor);
            // With a 2-second revive and 0.5-second frames, the bar is half full after two frames
            // and complete after four.
            Set(OptionReference.DoctorReviveTime, 2);
            Set(OptionReference.LoseRoleOnRevive, 1);
            // The victim stands at x = 20, apart from the others, and the Doctor moves to 20.5,
            // 0.5 away.
            Place(Player(1), 20f);
            var body = Kill(4, 1);
            Place(PlayerControl.LocalPlayer, 20.5f);
            Game.Frame();
            AmongUsClient.Instance.Outbox.Clear();

            // The first half of the revive must show the bar at scale 0.5 and send no call 142
            // yet.
            Click(CustomButtonManager.ReviveButton);
            for (int i = 0; i < 2; i++) Game.Frame(0.5f);
            Assert.True(DoctorRevive.ProgressBarBack.gameObject.activeSelf);
            Assert.Equal(0.5f, DoctorRevive.ProgressBar.transform.localScale.x, 2);
            Assert.DoesNotContain(Sent(), m => m.call == 142);

            for (int i = 0; i < 2; i++) Game.Frame(0.5f);
            // Call 142 carries {1, 0}, the revived player's id and the Doctor's id.
            Assert.Contains(Sent(), m => m.call == 142 && m.payload.SequenceEqual(new byte[] { 1, 0 }));
            Assert.False(Player(1).JCLEEAHKPKG.FGNJJFABIHJ);
            // The revived player ends at the Doctor's x of 20.5, not where the body lay at 20.
            Assert.Equal(20.5f, Player(1).transform.position.x, 2);
            Assert.True(body == null);
            // LoseRoleOnRevive set to 1 takes the Doctor role off player 1.
            Assert.False(CustomRoles.IsDoctor(1));
            Assert.False(DoctorRevive.ProgressBarBack.gameObject.activeSelf);

            var second = Kill(4, 3);
            // A 142 received from player 2 for player 3 is applied the same way: player 3 moves to
            // player 2's x and the new body is destroyed.
            Receive(2, 142, 3, 2);
            Assert.False(Player(3).JCLEEAHKPKG.FGNJJFABIHJ);
            Assert.Equal(Player(2).transform.position.x, Player(3).transform.position.x, 2);
            Assert.True(second == null);
        }

        [Fact]
        public void ARevivedCrewmateKilledAgainLeavesOneBodyAndIsRevivedAgain()
        {
            Round(5, 4, Role.Doctor);
            Set(OptionReference.DoctorReviveTime, 2);
            Place(PlayerControl.LocalPlayer, 20.5f);
            // Two passes revive the same victim twice; each kill must leave exactly one DeadBody,
            // so the body from the earlier death must be gone.
            for (int revive = 0; revive < 2; revive++)
            {
                Place(Player(1), 20f);
                var body = Kill(4, 1);
                Assert.Single(Object.FindObjectsOfType<DeadBody>());
                // The 30-second frame clears the revive cooldown; four half-second frames then
                // fill the 2-second bar.
                Game.Frame(30f);
                Click(CustomButtonManager.ReviveButton);
                for (int i = 0; i < 4; i++) Game.Frame(0.5f);
                Assert.False(Player(1).JCLEEAHKPKG.FGNJJFABIHJ);
                Assert.True(body == null);
            }
        }

        [Fact]
        public void TheReviveGoesToTheChosenBodyWhenAnotherComesCloser()
        {
            Round(5, 4, Role.Doctor);
            Set(OptionReference.DoctorReviveTime, 2);
            Place(Player(1), 20f);
            // Bodies lie at 20 and 21.2; from 20.5 player 1 is nearer, 0.5 against 0.7, but after
            // the move to 20.9 player 3 is nearer, 0.3 against 0.9, and the revive must still
            // finish on player 1.
            Place(Player(3), 21.2f);
            Kill(4, 1);
            Kill(4, 3);
            Place(PlayerControl.LocalPlayer, 20.5f);
            Game.Frame();
            Click(CustomButtonManager.ReviveButton);
            Place(PlayerControl.LocalPlayer, 20.9f);
            AmongUsClient.Instance.Outbox.Clear();
            for (int i = 0; i < 4; i++) Game.Frame(0.5f);

            Assert.Contains(Sent(), m => m.call == 142 && m.payload.SequenceEqual(new byte[] { 1, 0 }));
            Assert.False(Player(1).JCLEEAHKPKG.FGNJJFABIHJ);
            Assert.True(Player(3).JCLEEAHKPKG.FGNJJFABIHJ);
        }

        [Theory]
        [InlineData("too far")]
        [InlineData("in a vent")]
        public void DragIsRefusedBeyondReachAndInAVent(string why)
        {
            Round(5, 0);
            Kill(0, 1);
            // 1.2 is the spot this test treats as out of reach; the vent case stands at 1.5 but
            // first calls AFIBGDGMNEA on a vent.
            Place(PlayerControl.LocalPlayer, why == "too far" ? 1.2f : 1.5f);
            if (why == "in a vent") Object.FindObjectsOfType<Vent>().First().AFIBGDGMNEA(PlayerControl.LocalPlayer);
            Game.Frame();
            AmongUsClient.Instance.Outbox.Clear();

            Click(CustomButtonManager.ImpostorDragButton);
            Assert.DoesNotContain(Sent(), m => m.call == 140);
            Assert.Empty(BodyDragging.DraggedBodies);
        }

        [Theory]
        [InlineData(OptionReference.DragAndDropAbility, null)]
        [InlineData(OptionReference.DoctorDragAndDrop, Role.Doctor)]
        [InlineData(OptionReference.JesterBodyDrag, Role.Jester)]
        public void WithItsOptionOffARoleGetsNoDragButton(OptionReference option, Role? role)
        {
            // With a role, player 2 is the impostor and players 0 and 1 draw it; without one, the
            // local player 0 is the impostor.
            Round(3, (byte)(role == null ? 0 : 2), role);
            // Picks the drag button that the local player's role should see.
            var button = role == Role.Doctor ? CustomButtonManager.DoctorDragButton
                : role == Role.Jester ? CustomButtonManager.JesterDragButton : CustomButtonManager.ImpostorDragButton;
            // The option is turned on and then off, with a frame after each change, and the
            // button's visibility must follow it.
            Set(option, 1);
            Game.Frame();
            Assert.True(button.killButtonManager.gameObject.activeSelf);

            Set(option, 0);
            Game.Frame();
            Assert.False(button.killButtonManager.gameObject.activeSelf);
        }

        [Theory]
        [InlineData("walks away")]
        [InlineData("body goes")]
        [InlineData("doctor dies")]
        public void ACancelledReviveRevivesNobodyAndStartsTheCooldown(string why)
        {
            Round(5, 4, Role.Doctor);
            Set(OptionReference.DoctorReviveTime, 2);
            // CooldownOnFailedRevive set to 1 means every cancelled case must leave the revive
            // button cooling down.
            Set(OptionReference.CooldownOnFailedRevive, 1);
            Place(Player(1), 20f);
            var body = Kill(4, 1);
            Place(PlayerControl.LocalPlayer, 20.5f);
            Game.Frame();
            Click(CustomButtonManager.ReviveButton);
            // Half a second into the 2-second revive, one of three things interrupts it.
            Game.Frame(0.5f);

            // At x = 22 the Doctor is 2 units from the body at 20.
            if (why == "walks away") Place(PlayerControl.LocalPlayer, 22f);
            // Player 4 drags the body with call 140 and disposes of it with call 150.
            if (why == "body goes") { Receive(4, 140, 4, 1); Receive(4, 150, 4); }
            // The impostor moves next to the Doctor and kills player 0, the local Doctor.
            if (why == "doctor dies") { Place(Player(4), 20.5f); Kill(4, 0); }
            AmongUsClient.Instance.Outbox.Clear();
            // Six half-second frames make 3 seconds, longer than the revive time, so a revive
            // still running would have finished.
            for (int i = 0; i < 6; i++) Game.Frame(0.5f);

            Assert.DoesNotContain(Sent(), m => m.call == 142);
            Assert.True(Player(1).JCLEEAHKPKG.FGNJJFABIHJ);
            Assert.False(DoctorRevive.IsReviving);
            Assert.True(CustomButtonManager.ReviveButton.IsCoolingDown());
        }

        [Fact]
        public void MedbayReviveOnlyRefusesAReviveOutsideThoseRooms()
        {
            Round(5, 4, Role.Doctor);
            Set(OptionReference.DoctorReviveTime, 2);
            Kill(4, 1);
            // No MedbayReviveOnly value is set before the first click at x = 2.5, yet the revive
            // is refused; after the option is set to 0, a click at the same spot starts one.
            Place(PlayerControl.LocalPlayer, 2.5f);
            Game.Frame();

            Click(CustomButtonManager.ReviveButton);
            Game.Frame();
            Assert.False(DoctorRevive.IsReviving);

            Set(OptionReference.MedbayReviveOnly, 0);
            Game.Frame();
            Click(CustomButtonManager.ReviveButton);
            Game.Frame();
            Assert.True(DoctorRevive.IsReviving);
        }
    }
}
