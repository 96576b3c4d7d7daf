/*
 * Covers the impostor's DNA sample and disguise, the decoys of impostors and Tricksters, and the
 * Trickster's swap, on both the acting client and receivers. Round resets every role and the
 * Lovers modifier, applies the given options and starts a round; SampleOfPlayer1 builds on it to
 * reach a state where the disguise can be used. Looks are checked by AssertLooks through colours
 * from the GLNPIJPGGNJ tables, hat, skin, pet name and the first line of the name text. Calls are
 * checked by WasSent on exact id and payload. Receive plays another player's messages, so the same
 * effects are checked without local clicks.
 */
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
using static TownOfImpostors.Tests.Host;

namespace TownOfImpostors.Tests
{
    /// <summary>The impostors' DNA sample and disguise, and the decoys of impostors and Tricksters.</summary>
    public class DisguiseTests
    {

        /// <summary>A round with the given impostors, where no special role is drawn but the options given.</summary>
        private static PlayerControl Round(int players, int local, byte[] impostors, params (OptionReference, byte)[] options)
        {
            Host.Lobby(players, local);
            // All role counts and the Lovers modifier go to 0 first, so only the options passed in
            // can add a role.
            foreach (var role in CustomRoles.Roles.Values) Set(role.CountOption, 0);
            Set(OptionReference.LoversModifier, 0);
            foreach (var (option, value) in options) Set(option, value);
            Game.StartRound(impostors);
            // One frame after the start lets the buttons take their state before the test acts.
            Game.Frame();
            return PlayerControl.LocalPlayer;
        }

        /// <summary>A click on a button the player sees (a hidden button has no live click target).</summary>
        private static void Click(CustomButton button) => Click(button.killButtonManager);

        /// <summary>
        /// Invokes the PassiveButton's OnClick directly, without simulating input.
        /// </summary>
        private static void Click(KillButtonManager button) => button.GetComponentInChildren<PassiveButton>().OnClick.Invoke();

        private static void Place(int id, float x) => Player(id).transform.position = new Vector3(x, 0f, 0f);

        /// <summary>The RPCs sent so far: call id and payload.</summary>
        private static List<(byte id, byte[] payload)> Sent()
        {
            // Reads the whole outbox from the start; the tests that use it do not clear it.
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

        /// <summary>
        /// The payload must match exactly, in length and in order.
        /// </summary>
        private static bool WasSent(byte id, params byte[] payload) => Sent().Any(m => m.id == id && m.payload.SequenceEqual(payload));

        /// <summary>The player puts on a hat, a skin and a pet that nobody else wears.</summary>
        private static void DressUp(PlayerControl player)
        {
            // Hat 1 with the player's own JFHFMIKFHGG value, skin 5 and pet 1; AssertLooks later
            // expects hat 1, skin 5 and Pet1.
            player.SetHat(1, player.JCLEEAHKPKG.JFHFMIKFHGG);
            player.SetSkin(5);
            player.SetPet(1);
        }

        private static void AssertLooks(PlayerControl player, int color, uint hat, uint skin, string pet, string name)
        {
            // color indexes both GLNPIJPGGNJ tables, CALCLMEEPGL for _BodyColor and CHIIBPFJACF
            // for _BackColor; only the first line of the name text is compared.
            Assert.Equal((Color)GLNPIJPGGNJ.CALCLMEEPGL[color], player.LNMJKMLHMIM.material.GetColor("_BodyColor"));
            Assert.Equal((Color)GLNPIJPGGNJ.CHIIBPFJACF[color], player.LNMJKMLHMIM.material.GetColor("_BackColor"));
            Assert.Same(DestroyableSingleton<HatManager>.Instance.AllHats[(int)hat], player.HatRenderer.Hat);
            Assert.Equal(skin, player.MyPhysics.Skin.SkinId);
            Assert.Equal(pet, player.CurrentPet.name);
            Assert.Equal(name, player.nameText.Text.Split('\n')[0]);
        }

        /// <summary>Player 0, an impostor, takes player 1's sample and lets the disguise button's first cooldown pass.</summary>
        private static PlayerControl SampleOfPlayer1()
        {
            // Local player 0 is the only impostor of four.
            var me = Round(4, 0, new byte[] { 0 });
            DressUp(Player(1));
            // 0.5 is in reach for a sample, while the reach test expects 0.8 to be out of reach.
            Place(1, 0.5f);
            Click(CustomButtonManager.SampleDnaButton);
            // 16 seconds pass the disguise button's first cooldown, and the next frame lets the
            // HUD update.
            Game.Frame(16f);
            Game.Frame();
            return me;
        }

        [Theory]
        [InlineData("player")]
        [InlineData("body")]
        [InlineData("decoy")]
        public void SampleIsTakenFromAPlayerABodyOrADecoyInReach(string source)
        {
            var me = Round(4, 0, new byte[] { 0 });
            Place(1, 0.5f);
            if (source == "body")
            {
                // 30 seconds clear the kill cooldown, then the game's kill button kills player 1
                // standing in reach.
                Game.Frame(30f);
                Game.Frame();
                Click(DestroyableSingleton<HudManager>.Instance.KillButton);
                Assert.True(Player(1).JCLEEAHKPKG.FGNJJFABIHJ);
            }
            if (source == "decoy")
            {
                // Player 1 places a decoy with call 154 at 0.5, then moves to 6, so only the decoy
                // stays in reach.
                Receive(1, 154, 1);
                Place(1, 6f);
            }
            // Console output is captured for the sample's log line and restored in finally even if
            // the click throws.
            var log = new StringWriter();
            var console = System.Console.Out;
            System.Console.SetOut(log);
            try { Click(CustomButtonManager.SampleDnaButton); }
            finally { System.Console.SetOut(console); }

            Assert.Same(Player(1), Disguises.SampledPlayer);
            Assert.Contains("Taken DNA from player 1", log.ToString());
            // The sample button's preview and liquid take player 1's colours, while the impostor
            // keeps colour 0.
            var preview = CustomButtonManager.SampleDnaButton.playerSpriteRenderer;
            Assert.Equal((Color)GLNPIJPGGNJ.CALCLMEEPGL[1], preview.material.GetColor("_BodyColor"));
            Assert.Equal((Color)GLNPIJPGGNJ.CHIIBPFJACF[1], preview.material.GetColor("_BackColor"));
            Assert.Equal((Color)GLNPIJPGGNJ.CALCLMEEPGL[1], CustomButtonManager.SampleDnaButton.liquidRenderer.color);
            Assert.Equal((Color)GLNPIJPGGNJ.CALCLMEEPGL[0], me.LNMJKMLHMIM.material.GetColor("_BodyColor"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DisguiseWearsTheSampleUntilUndisguisedOrTimedOut(bool click)
        {
            var me = SampleOfPlayer1();
            Click(CustomButtonManager.DisguiseButton);
            // Call 147 carries {0, 1}, the disguised impostor and the sampled player.
            Assert.True(WasSent(147, 0, 1));
            AssertLooks(me, 1, 1, 5, "Pet1", "Player1");

            Game.Frame();
            Game.Frame();
            var undisguise = CustomButtonManager.UndisguiseButton;
            // Two frames later the undisguise button shows a countdown of 10.
            Assert.Equal("10", undisguise.killButtonManager.TimerText.Text);
            if (click) Click(undisguise);
            else
            {
                // 10.5 seconds outlast that countdown, so the timed case reaches the same end as
                // the click.
                Game.Frame(10.5f);
                Game.Frame();
            }
            // Both ways send 148 with {0, 0} and restore player 0's own look.
            Assert.True(WasSent(148, 0, 0));
            AssertLooks(me, 0, 0, 0, "Pet0", "Player0");
        }

        [Fact]
        public void ClientShowsReceivedDisguiseAndUndisguise()
        {
            // Local player 3 only receives: 147 makes player 0 look like player 1 and 148 restores
            // it.
            Round(4, 3, new byte[] { 0 });
            DressUp(Player(1));
            Receive(0, 147, 0, 1);
            AssertLooks(Player(0), 1, 1, 5, "Pet1", "Player1");
            Receive(0, 148, 0, 0);
            AssertLooks(Player(0), 0, 0, 0, "Pet0", "Player0");
        }

        [Fact]
        public void KillOverlayShowsTheKillerDisguised()
        {
            var me = Round(4, 3, new byte[] { 0 });
            DressUp(Player(1));
            Receive(0, 147, 0, 1);
            Player(0).MurderPlayer(me);
            var overlay = DestroyableSingleton<HudManager>.Instance.KillOverlay.GetComponentInChildren<OverlayKillAnimation>();
            // The overlay shows player 1's colour, hat, skin and pet for the disguised killer,
            // while player 0's JCLEEAHKPKG fields stay at 0.
            Assert.Equal((1, 1u, 5u, 1u), (overlay.KillerColorId, overlay.KillerHatId, overlay.KillerSkinId, overlay.KillerPetId));
            var killer = Player(0).JCLEEAHKPKG;
            Assert.Equal((0, 0u, 0u, 0u), (killer.JFHFMIKFHGG, killer.MFIOGLKPMGD, killer.LFDAHOFPIAM, killer.GKFOHNJHFOE));
        }

        [Fact]
        public void MeetingClearsDisguisesAndDecoys()
        {
            var me = SampleOfPlayer1();
            Click(CustomButtonManager.DisguiseButton);
            Receive(2, 154, 2);
            // Reporting with a null body must remove both the local disguise and player 2's decoy.
            me.CmdReportDeadBody(null);
            AssertLooks(me, 0, 0, 0, "Pet0", "Player0");
            Assert.Empty(DecoyManager.Decoys);
        }

        [Fact]
        public void TricksterPlacesADecoyWithAnArrowAndHidesIt()
        {
            // TricksterCount 2 makes crewmates 0 and 1 Tricksters with player 2 the impostor; the
            // local Trickster dresses up so the decoy's copied outfit can be checked.
            var me = Round(3, 0, new byte[] { 2 }, (OptionReference.TricksterCount, 2));
            DressUp(me);
            // 11 seconds pass the decoy cooldown, and the next frame updates the button.
            Game.Frame(11f);
            Game.Frame();
            Click(CustomButtonManager.TricksterDecoyButton);
            Assert.True(WasSent(154, 0));
            var decoy = DecoyManager.Decoys[0].Decoy;
            // The decoy gets id 200 and is kept out of AllPlayerControls and out of GameData's
            // player list.
            Assert.Equal(200, decoy.PlayerId);
            Assert.DoesNotContain(decoy, PlayerControl.AllPlayerControls);
            Assert.DoesNotContain(decoy.JCLEEAHKPKG, GameData.Instance.AllPlayers);
            var looks = decoy.JCLEEAHKPKG;
            // It copies colour 0, hat 1, skin 5, pet 1 and the name Player0.
            Assert.Equal((0, 1u, 5u, 1u, "Player0"), (looks.JFHFMIKFHGG, looks.MFIOGLKPMGD, looks.LFDAHOFPIAM, looks.GKFOHNJHFOE, looks.JCLLONBMJCP.Split('\n')[0]));

            // Once the Trickster moves to (3, 1), the arrow turns on and points at the decoy left
            // at Vector3.zero.
            me.transform.position = new Vector3(3f, 1f, 0f);
            Game.Frame();
            Assert.True(DecoyManager.DecoyArrow.gameObject.activeSelf);
            Assert.Equal(Vector3.zero, DecoyManager.DecoyArrow.target);

            // Call 155 destroys the decoy, empties the list and leaves smoke particles behind.
            Click(CustomButtonManager.TricksterDestroyDecoyButton);
            Assert.True(WasSent(155, 0));
            Assert.True(decoy == null);
            Assert.Empty(DecoyManager.Decoys);
            Assert.NotEmpty(DecoyManager.SmokeParticles);
        }

        [Fact]
        public void SwapTradesPlacesWithTheDecoy()
        {
            var me = Round(3, 0, new byte[] { 2 }, (OptionReference.TricksterCount, 2));
            Game.Frame(11f);
            Game.Frame();
            Click(CustomButtonManager.TricksterDecoyButton);
            me.transform.position = new Vector3(3f, 1f, 0f);
            Game.Frame();
            // Call 157 swaps places: the Trickster returns to the origin and the decoy ends at (3,
            // 1).
            Click(CustomButtonManager.TricksterSwapButton);
            Assert.True(WasSent(157, 0));
            Assert.Equal(Vector3.zero, me.transform.position);
            Assert.Equal(new Vector3(3f, 1f, 0f), DecoyManager.Decoys[0].Decoy.transform.position);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void KillButtonTakesADecoyAndEndsInItsPlace(bool sheriff)
        {
            // In the Sheriff case player 2 is the impostor and local player 0 a Sheriff; otherwise
            // player 0 is the impostor, and LastKillTime is cleared for both.
            var me = sheriff ? Round(3, 0, new byte[] { 2 }, (OptionReference.SheriffCount, 2)) : Round(3, 0, new byte[] { 0 });
            Sheriff.LastKillTime = DateTime.MinValue;
            Place(1, 1.5f);
            // Player 1's decoy stands at 1.5 while player 1 moves to 6, so the decoy, id 201, is
            // the only target once 40 seconds clear the kill cooldown.
            Receive(1, 154, 1);
            Place(1, 6f);
            Game.Frame(40f);
            Game.Frame();
            var kill = DestroyableSingleton<HudManager>.Instance.KillButton;
            Assert.Equal(201, kill.CurrentTarget.PlayerId);
            Click(kill);
            // Call 156 carries {0, 1}; the killer plays BlurAnim from its first kill animation,
            // and after 0.6 seconds it stands at the decoy's spot with no decoy, no body and no
            // player marked by FGNJJFABIHJ.
            Assert.True(WasSent(156, 0, 1));
            Assert.Same(me.KillAnimations[0].BlurAnim, me.MyPhysics.NDIJGONKPMC.Clip);
            Game.Frame(0.6f);
            Assert.Equal(new Vector3(1.5f, 0f, 0f), me.transform.position);
            Assert.Empty(DecoyManager.Decoys);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<DeadBody>());
            Assert.All(PlayerControl.AllPlayerControls, p => Assert.False(p.JCLEEAHKPKG.FGNJJFABIHJ));
        }

        [Fact]
        public void OwnersDeathDestroysTheDecoy()
        {
            Round(4, 3, new byte[] { 0 });
            Receive(1, 154, 1);
            // Player 1 dies while its decoy stands, and the decoy list must be empty afterwards.
            Player(0).MurderPlayer(Player(1));
            Assert.Empty(DecoyManager.Decoys);
        }

        [Fact]
        public void NoSampleBeyondReachAndNoDisguiseWithoutASample()
        {
            var me = Round(4, 0, new byte[] { 0 });
            // At 0.8 no sample is taken, so even after the cooldown the disguise click sends no
            // 147 and leaves colour and name unchanged.
            Place(1, 0.8f);
            Click(CustomButtonManager.SampleDnaButton);
            Assert.Null(Disguises.SampledPlayer);
            Game.Frame(16f);
            Game.Frame();
            Click(CustomButtonManager.DisguiseButton);
            Assert.DoesNotContain(Sent(), m => m.id == 147);
            Assert.Equal((Color)GLNPIJPGGNJ.CALCLMEEPGL[0], me.LNMJKMLHMIM.material.GetColor("_BodyColor"));
            Assert.Equal("Player0", me.nameText.Text.Split('\n')[0]);
        }

        [Fact]
        public void DecoyEndsWhenItsDurationRunsOut()
        {
            Round(4, 0, new byte[] { 0 });
            Game.Frame(11f);
            Game.Frame();
            Click(CustomButtonManager.DecoyButton);
            Assert.True(WasSent(154, 0));
            Game.Frame();
            // The decoy placed after its cooldown is gone after 30.5 more seconds, with call 155
            // sent.
            Game.Frame(30.5f);
            Game.Frame();
            Assert.True(WasSent(155, 0));
            Assert.Empty(DecoyManager.Decoys);
        }

        [Fact]
        public void NoSecondDecoyWhileOneStands()
        {
            Round(4, 0, new byte[] { 0 });
            Game.Frame(11f);
            Game.Frame();
            Click(CustomButtonManager.DecoyButton);
            Game.Frame();
            // The null-conditional covers a hidden button with no live click target; either way
            // only one 154 is sent and one decoy stands.
            CustomButtonManager.DecoyButton.killButtonManager.GetComponentInChildren<PassiveButton>()?.OnClick.Invoke();
            Assert.Single(Sent(), m => m.id == 154);
            Assert.Single(DecoyManager.Decoys);
        }
    }
}
