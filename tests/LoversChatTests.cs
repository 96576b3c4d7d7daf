/*
 * Tests for the lovers modifier, the private impostor and lovers chat channels, comms-sabotage
 * anonymity, vision and report rules, custom hats and the player tab. Each test rebuilds its state
 * through Host.Lobby, which closes any leftover meeting or round and resets every option, because
 * the tests share static singletons and run one at a time. A typical test starts a round with
 * Round, advances it with Game.Frame so the mod's per-frame code runs, and then checks game
 * objects, chat lines, sent chats or the end screen.
 */
using System;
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
    public class LoversChatTests
    {

        /// <summary>
        /// A round with no role drawn and the given impostors. The lovers draw is random, so the pair
        /// is then set in the mod's own lists, as the role sync does on a client.
        /// </summary>
        private static void Round(int players, byte[] impostors, byte[] lovers = null, int local = 0)
        {
            // Options are reset to their defaults here, so the settings below apply on top of the
            // defaults.
            Host.Lobby(players, local);
            // With every role count at zero the draw gives no custom role, so only the impostors
            // and the lovers shape the round.
            foreach (var role in CustomRoles.Roles.Values) Set(role.CountOption, 0);
            // The lovers option is turned on only when a pair is given; with null it stays 0.
            Set(OptionReference.LoversModifier, (byte)(lovers == null ? 0 : 1));
            Game.StartRound(impostors);
            // Whatever pair the random draw picked is cleared and replaced. For example, lovers
            // {1, 2} leaves PlayerIds as [1, 2], and null leaves it empty.
            var pair = CustomRoles.Modifiers[ModifierType.Lovers].PlayerIds;
            pair.Clear();
            if (lovers != null) pair.AddRange(lovers);
            // Runs after the list is rewritten, so it works from the chosen pair and not from the
            // drawn one.
            LoversManager.SetLovers();
        }

        /// <summary>
        /// The tests read this FGNJJFABIHJ flag on the player's JCLEEAHKPKG as the player being
        /// dead.
        /// </summary>
        private static bool Dead(int id) => Player(id).JCLEEAHKPKG.FGNJJFABIHJ;
        /// <summary>
        /// Looked up on each use, so it always reads the chat of the current lobby's HUD.
        /// </summary>
        private static ChatController Chat => DestroyableSingleton<HudManager>.Instance.Chat;

        // Lovers

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ALoverKilledTakesThePartnerAlongOnlyWithDieTogether(bool dieTogether)
        {
            // Five players: 4 is the impostor and 1 and 2 are the lovers. Player 4 kills lover 1,
            // and the test checks whether lover 2 dies too.
            Round(5, new byte[] { 4 }, new byte[] { 1, 2 });
            Set(OptionReference.LoversDieTogether, (byte)(dieTogether ? 1 : 0));

            Player(4).MurderPlayer(Player(1));

            Assert.True(Dead(1));
            Assert.Equal(dieTogether, Dead(2));
            // Player 0 is not a lover, so this shows the kill reaches only the partner.
            Assert.False(Dead(0));
        }

        [Fact]
        public void BothLoversAmongThreeLivingWinTheRound()
        {
            // Four players, and impostor 3 is a lover with crewmate 0. After 3 kills 1, only 0, 2
            // and 3 are alive. Both lovers are among these three, so the round ends with the
            // lovers' win.
            Round(4, new byte[] { 3 }, new byte[] { 0, 3 });

            Player(3).MurderPlayer(Player(1));
            // Two frames run before the checks, so the per-frame end-of-round check has time to
            // act.
            Game.Frame();
            Game.Frame();

            // A null ShipStatus shows the round has ended.
            Assert.Null(ShipStatus.Instance);
            Assert.Equal("Lovers Win", Game.EndScreen.WinText.Text);
        }

        [Fact]
        public void BothLoversAmongFourLivingDoNotEndTheRound()
        {
            // With five players, four are still alive after the kill (0, 2, 3 and 4). Having both
            // lovers, 0 and 4, among them is not enough to end the round.
            Round(5, new byte[] { 4 }, new byte[] { 0, 4 });

            Player(4).MurderPlayer(Player(1));
            Game.Frame();
            Game.Frame();

            Assert.NotNull(ShipStatus.Instance);
            Assert.True(Player(4).JCLEEAHKPKG.CIDDOFDJHJH);
        }

        [Fact]
        public void ALoverSeesAHeartByThePartnerInTheIntroAndOnTheMeetingTiles()
        {
            // The local player 0 is in love with player 2. The intro is built by hand with a
            // title, impostor text and background bar, and a team made up of the local player
            // only.
            Round(5, new byte[] { 4 }, new byte[] { 0, 2 });
            var intro = new GameObject("IntroCutscene").AddComponent<IntroCutscene>();
            intro.Title = intro.gameObject.AddComponent<TextRenderer>();
            intro.ImpostorText = new GameObject("ImpostorText").AddComponent<TextRenderer>();
            intro.BackgroundBar = intro.gameObject.AddComponent<SpriteRenderer>();
            var team = new Il2CppSystem.Collections.Generic.List<PlayerControl>();
            team.Add(PlayerControl.LocalPlayer);

            // Steps the intro's MDIMNFHLFBN coroutine object once. That step is enough to add the
            // heart and the love text checked below.
            new IntroCutscene.MDIMNFHLFBN { __4__this = intro, yourTeam = team }.MoveNext();

            // The heart is a LoverIcon child under the partner's name text.
            Assert.NotNull(Player(2).nameText.transform.Find("LoverIcon"));
            Assert.Contains("You are in love with", intro.ImpostorText.Text);

            // Player 1 calls an emergency meeting (no body). After a frame, the tiles carrying a
            // LoverIcon are exactly those of 0 and 2, in that order.
            Game.StartMeeting(Player(1), null);
            Game.Frame();
            var hearts = MeetingHud.Instance.DHCOPOOJCLN.Where(a => a.transform.Find("LoverIcon") != null).Select(a => (int)a.TargetPlayerId);
            Assert.Equal(new[] { 0, 2 }, hearts);
        }

        // Private chats

        [Fact]
        public void AnImpostorLoverGetsTheChatLabelAndToggleButNotInMeetingsNorWhenDead()
        {
            // Six players: 0 and 5 are impostors, and 0 is also in love with 1. The local player 0
            // is in both channels, so it gets the label and the toggle button that switches
            // between them.
            Round(6, new byte[] { 0, 5 }, new byte[] { 0, 1 });
            Game.Frame();

            var label = Chat.TypingArea.Find("ChatToggleText").GetComponent<TextRenderer>();
            var toggle = Chat.TypingArea.Find("LoverToggleButton");
            Assert.True(label.enabled && label.gameObject.activeSelf);
            Assert.True(toggle.gameObject.activeSelf);
            string before = label.Text;
            // The click, followed by a frame, changes the label text, so the shown channel has
            // switched.
            toggle.GetComponent<ButtonBehavior>().OnClick.Invoke();
            Game.Frame();
            Assert.NotEqual(before, label.Text);

            // The label and the toggle are hidden during a meeting. They stay hidden after the
            // meeting closes with player 0, the local player, voted out.
            Game.StartMeeting(Player(2), null);
            Game.Frame();
            Assert.False(label.gameObject.activeSelf || toggle.gameObject.activeSelf);
            Game.CloseMeeting(Player(0));
            Game.Frame();
            Assert.False(label.gameObject.activeSelf || toggle.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(0, new byte[] { 1, 2 }, "Impostor Comms")]
        [InlineData(4, new byte[] { 0, 1 }, "Lovers Chat")]
        public void AnImpostorOrALoverGetsOnlyTheLabelOfTheirChannelAndAnOpenChat(byte impostor, byte[] lovers, string text)
        {
            // In the first case the local player 0 is only an impostor (the lovers are 1 and 2).
            // In the second case player 0 is only a lover (the impostor is 4). With a single
            // channel, the toggle stays hidden and the chat stays open.
            Round(5, new[] { impostor }, lovers);
            Game.Frame();

            var label = Chat.TypingArea.Find("ChatToggleText").GetComponent<TextRenderer>();
            Assert.True(label.enabled);
            Assert.Equal(text, label.Text);
            Assert.False(Chat.TypingArea.Find("LoverToggleButton").gameObject.activeSelf);
            Assert.True(Chat.isActiveAndEnabled);
        }

        [Theory]
        [InlineData(0, new byte[] { 1, 2 }, "!IMPhello")]
        [InlineData(4, new byte[] { 0, 1 }, "!LOVhello")]
        [InlineData(4, new byte[] { 1, 2 }, "hello")]
        public void SendingTagsTheLineForTheSendersChannel(byte impostor, byte[] lovers, string sent)
        {
            // The third case is a local player who is neither impostor nor lover, so the line goes
            // out untagged. Single also proves exactly one chat was sent.
            Round(5, new[] { impostor }, lovers);
            Game.Frame();

            Chat.TextArea.SetText("hello");
            Chat.SendChat();

            Assert.Equal(sent, AmongUsClient.Instance.SentChats.Single());
        }

        [Theory]
        [InlineData(0, 3, "!IMPhi", "Impostor Comms: hi")]
        [InlineData(1, 3, "!IMPhi", null)]
        [InlineData(1, 3, "hi", null)]
        [InlineData(0, 2, "!LOVhi", "Lovers Chat: hi")]
        [InlineData(1, 2, "!LOVhi", null)]
        [InlineData(0, 1, "hi", "hi")]
        public void ReceivedLinesReachOnlyTheirChannel(int local, int sender, string text, string shown)
        {
            // The impostors are 0 and 3, the lovers are 0 and 2, and the local player varies.
            // Player 0 sees tagged lines of both channels with their labels, and sees a plain line
            // from 1 as is. Player 1 sees no line from 3, tagged or plain, and no lovers line from
            // 2.
            Round(5, new byte[] { 0, 3 }, new byte[] { 0, 2 }, local);

            Chat.AddChat(Player(sender), text);

            // The colour tags are stripped before comparing, and EndsWith leaves room for the
            // sender's name in front.
            if (shown == null) Assert.Empty(Chat.Lines);
            else Assert.EndsWith(shown, Chat.Lines.Single().Replace("<color=red>", "").Replace("<color=#FF5EDCFF>", "").Replace("</color>", ""));
        }

        // Comms anonymity

        [Fact]
        public void CommsSabotageGreysEveryoneOutAndFixingBringsThemBack()
        {
            // Player 3 kills 2 and leaves a body, so the sabotage must also grey out a dead body.
            Round(4, new byte[] { 3 });
            Player(3).MurderPlayer(Player(2));
            var body = UnityEngine.Object.FindObjectOfType<DeadBody>().GetComponent<SpriteRenderer>();
            // This call from player 3 leaves an entry for 3 in DecoyManager.Decoys, whose body and
            // name the sabotage must also hide.
            Receive(3, 154, 3);
            var decoy = DecoyManager.Decoys[3];
            var player = Player(1);
            // The player's own colour is saved so the fix can be shown to restore it.
            Color own = player.LNMJKMLHMIM.material.GetColor("_BodyColor");

            // One frame after the sabotage the name has already changed. The 60 frames after that
            // let the fades reach their end.
            Game.SabotageComms();
            Game.Frame();
            Assert.NotEqual("Player1", player.nameText.Text);
            for (int i = 0; i < 60; i++) Game.Frame();

            // The living player's colour is checked exactly, while the body and the decoy are
            // checked with Near because they fade.
            Assert.Equal(CommsAnonymity.AnonymousColor, player.LNMJKMLHMIM.material.GetColor("_BodyColor"));
            Near(CommsAnonymity.AnonymousColor, body.material.GetColor("_BodyColor"));
            Near(CommsAnonymity.AnonymousColor, decoy.BodyRenderer.material.GetColor("_BodyColor"));
            Assert.Equal("", decoy.NameText.Text);
            // The hat ends fully transparent. The pet and the skin only need to fall under 0.03
            // alpha, a step of the fade.
            Assert.Equal(0f, player.HatRenderer.FrontLayer.color.a);
            Assert.True(player.CurrentPet.rend.color.a < 0.03f);
            Assert.True(player.MyPhysics.Skin.layer.color.a < 0.03f);
            Assert.Equal("", player.nameText.Text);

            // After the fix, 60 more frames let the colour, the hat and the name come back.
            Game.FixComms();
            for (int i = 0; i < 60; i++) Game.Frame();

            Near(own, player.LNMJKMLHMIM.material.GetColor("_BodyColor"));
            Assert.True(player.HatRenderer.FrontLayer.color.a > 0.97f);
            Assert.Equal("Player1", player.nameText.Text);
        }

        /// <summary>The fades move in steps of the frame time, so they end within a step of their goal.</summary>
        private static void Near(Color expected, Color actual)
        {
            // Checks each colour channel against a margin of 0.03 and ignores alpha. For example,
            // an expected red of 0.5 accepts values from just above 0.47 to just below 0.53.
            Assert.True(Math.Abs(expected.r - actual.r) < 0.03f && Math.Abs(expected.g - actual.g) < 0.03f && Math.Abs(expected.b - actual.b) < 0.03f, $"{actual} is not {expected}");
        }

        // Vision and report rules

        [Fact]
        public void VisionIsZeroInMeetingsAndADeadCrewmateKeepsCrewmateVisionAndShadow()
        {
            Round(4, new byte[] { 3 });
            // With this game option at 0.5, the dead crewmate 0 gets a light radius of 2.5 and
            // still has the shadow quad.
            PlayerControl.GameOptions.OJCJDCMDKKC = 0.5f;
            Player(3).MurderPlayer(Player(0));
            Game.Frame();

            Assert.Equal(2.5f, ShipStatus.Instance.CalculateLightRadius(Player(0).JCLEEAHKPKG));
            Assert.True(DestroyableSingleton<HudManager>.Instance.ShadowQuad.gameObject.activeSelf);

            Game.StartMeeting(Player(1), null);
            // Once a meeting starts, the radius is 0 even for player 1, who is alive.
            Assert.Equal(0f, ShipStatus.Instance.CalculateLightRadius(Player(1).JCLEEAHKPKG));
        }

        [Fact]
        public void WithBodyReportingDisabledOnlyTheEmergencyButtonCallsAMeeting()
        {
            Round(4, new byte[] { 3 });
            Set(OptionReference.DisableBodyReporting, 1);
            Player(3).MurderPlayer(Player(1));
            Game.Frame();

            // With reporting disabled, the report button's renderer is off, and a body report
            // opens no meeting. A null report, which is the emergency button, still opens one.
            Assert.False(DestroyableSingleton<HudManager>.Instance.ReportButton.renderer.enabled);
            Player(0).CmdReportDeadBody(Player(1).JCLEEAHKPKG);
            Assert.Null(MeetingHud.Instance);
            Player(0).CmdReportDeadBody(null);
            Assert.NotNull(MeetingHud.Instance);
        }

        // Custom hats

        [Fact]
        public void HatsFromTheFolderAreAddedSortedAndCreditedOnThePingLine()
        {
            // The hats' file names carry their settings. "Top-Hat_Maker_bounce.png" becomes the
            // product id "+TopHat_Maker_bounce.png", is in front and bounces, and is credited as
            // "Top Hat by Maker". "Crown_back.png" is behind and does not bounce.
            string folder = Path.Combine(Directory.GetCurrentDirectory(), "TownOfImpostors_CustomHats");
            Directory.CreateDirectory(folder);
            string[] files = { Path.Combine(folder, "Top-Hat_Maker_bounce.png"), Path.Combine(folder, "Crown_back.png") };
            try
            {
                // Each file is only a PNG header for an image of 200 by 100, which is enough for
                // the size the plug-in reads. That size gives a pixelsPerUnit of 150.
                foreach (var file in files) File.WriteAllBytes(file, Png(200, 100));
                Host.Lobby(3);
                // The plug-in indexes the folder when it loads and adds the hats on the first lookup:
                // both are done again here, since an earlier test may already have loaded it.
                CustomHats.SetTextureInformation();
                HatManagerPatches.GetHatByIdPatch.hatsLoaded = false;
                var hats = DestroyableSingleton<HatManager>.Instance;

                // With hatsLoaded cleared, this lookup adds the folder's hats to AllHats.
                hats.GetHatById(0);

                var ids = hats.AllHats.ToArray().Select(h => h.ProductId).ToList();
                // The product ids of all hats must be in descending order.
                Assert.Equal(ids.OrderByDescending(id => id), ids);
                var top = hats.AllHats.ToArray().Single(h => h.ProductId == "+TopHat_Maker_bounce.png");
                var crown = hats.AllHats.ToArray().Single(h => h.ProductId == "+Crown_back.png");
                Assert.True(top.InFront && !top.NoBounce);
                Assert.True(!crown.InFront && crown.NoBounce);
                Assert.Equal(150f, top.MainImage.pixelsPerUnit);

                // The hat id is the hat's position in AllHats, so the index in the sorted id list
                // selects the top hat.
                PlayerControl.LocalPlayer.SetHat((uint)ids.IndexOf(top.ProductId), 0);
                // Update is called directly so the ping text reflects the hat that was just set.
                UnityEngine.Object.FindObjectOfType<PingTracker>().Update();
                Assert.Contains("Top Hat by Maker", UnityEngine.Object.FindObjectOfType<PingTracker>().text.Text);
            }
            finally
            {
                // The files are removed even when an assertion fails, so later lobbies do not pick
                // them up. The folder itself is left in place.
                foreach (var file in files) File.Delete(file);
            }
        }

        [Fact]
        public void ThePingLineCreditsNobodyForOneOfTheGamesOwnHats()
        {
            Host.Lobby(3);
            var hats = DestroyableSingleton<HatManager>.Instance;
            hats.GetHatById(0);
            // hat_Cap is one of the game's own hats and has no credit in its name.
            PlayerControl.LocalPlayer.SetHat((uint)hats.AllHats.ToArray().ToList().FindIndex(h => h.ProductId == "hat_Cap"), 0);
            var ping = UnityEngine.Object.FindObjectOfType<PingTracker>();
            ping.Update();
            Assert.Contains("Town Of Impostors", ping.text.Text);
            // The credit's colour tag is absent, so no credit is shown.
            Assert.DoesNotContain("[1FB8FFFF]", ping.text.Text);
        }

        /// <summary>The start of a PNG file: signature and header with the image's size.</summary>
        private static byte[] Png(int width, int height)
        {
            // The 33 bytes hold the 8-byte PNG signature, the IHDR length of 13 and "IHDR", then
            // the width at offset 16 and the height at 20, with the rest left zero.
            var png = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
            // PNG stores numbers big-endian, so the little-endian bytes from BitConverter are
            // reversed. For example, 200 becomes 00 00 00 C8.
            BitConverter.GetBytes(width).Reverse().ToArray().CopyTo(png, 16);
            BitConverter.GetBytes(height).Reverse().ToArray().CopyTo(png, 20);
            return png;
        }

        // Player tab

        [Fact]
        public void ThePlayerTabShrinksItsColourChips()
        {
            Host.Lobby();
            // The tab is built by hand with three chips. OnEnable must scale each chip to 0.7,
            // checked to three decimals.
            var tab = new GameObject("PlayerTab").AddComponent<PlayerTab>();
            for (int i = 0; i < 3; i++) tab.ColorChips.Add(new GameObject("Chip" + i).AddComponent<ColorChip>());

            tab.OnEnable();

            Assert.All(tab.ColorChips.ToArray(), chip => Assert.Equal(0.7f, chip.transform.localScale.x, 3));
        }
    }
}
