/*
 * Drives the options menu, the lobby settings text, the lobby buttons and the settings file
 * through the test host, and checks that custom option values agree between the stored options,
 * the menu rows, outgoing messages and a second client. Each test starts with Host.Lobby, and
 * passing local: 1 runs the checks as a non-host player. Helpers find rows by casting an
 * OptionReference or OptionSection to StringNames and matching the row title. They read messages
 * from AmongUsClient.Instance.Outbox by skipping the packed net id and taking the call id byte.
 * Tests that use the settings file delete it before and after.
 */
using System.IO;
using System.Linq;
using Hazel;
using TownOfImpostors.Common;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;
using UnityEngine;
using Xunit;

namespace TownOfImpostors.Tests
{
    public class OptionsTests
    {
        /// <summary>
        /// Path in the working directory used by the save and load buttons. The file tests delete
        /// it in finally blocks so a leftover file never feeds another test.
        /// </summary>
        private static readonly string SettingsFile = Path.Combine(Directory.GetCurrentDirectory(), "TownOfImpostorsSettings.txt");

        private static CustomGameOptions.CustomGameOption[] Options => CustomGameOptions.Options;

        /// <summary>
        /// Reads the raw stored byte rather than the menu row, so tests see what a change actually
        /// stored.
        /// </summary>
        private static byte Stored(OptionReference id) => CustomGameOptions.GetCustomGameOption(id).Value;

        /// <summary>
        /// Copies every option's byte in Options order. Tests compare these arrays with each other
        /// and with sync payloads, which only works because both follow the same order.
        /// </summary>
        private static byte[] Snapshot() => Options.Select(o => o.Value).ToArray();

        /// <summary>
        /// Single throws unless exactly one row has the title, so a missing or duplicated row fails
        /// the test at lookup.
        /// </summary>
        private static NumberOption Number(OptionReference id) => Game.OptionsMenu.GetComponentsInChildren<NumberOption>().Single(r => r.Title == (StringNames)id);

        private static ToggleOption Toggle(OptionReference id) => Game.OptionsMenu.GetComponentsInChildren<ToggleOption>().Single(r => r.Title == (StringNames)id);

        /// <summary>
        /// Section headers are ToggleOption rows too, told apart only by the section value cast to
        /// StringNames.
        /// </summary>
        private static ToggleOption Header(OptionSection section) => Game.OptionsMenu.GetComponentsInChildren<ToggleOption>().Single(r => r.Title == (StringNames)section);

        /// <summary>The lobby button showing this icon, or null.</summary>
        private static ButtonBehavior LobbyButton(SpriteName icon) =>
            Object.FindObjectsOfType<ButtonBehavior>().SingleOrDefault(b => b.GetComponent<SpriteRenderer>()?.sprite == CustomSprites.Sprites[icon]);

        /// <summary>
        /// Shortcut buttons are found by a GameObject name equal to the section's enum name.
        /// </summary>
        private static ButtonBehavior Shortcut(OptionSection section) =>
            Object.FindObjectsOfType<ButtonBehavior>().Single(b => b.name == section.ToString());

        private static string SettingsText()
        {
            // Runs one frame first so the text reflects the latest page or option change before it
            // is read.
            Game.Frame();
            return GameObject.Find("GameSettings").GetComponent<TextRenderer>().Text;
        }

        /// <summary>
        /// Opens the outer message, skips the packed net id and returns the next byte as the call
        /// id.
        /// </summary>
        private static byte CallId(byte[] message)
        {
            var reader = MessageReader.Get(message).ReadMessage();
            reader.ReadPackedUInt32();
            return reader.ReadByte();
        }

        /// <summary>
        /// Last outbox message with call id 145; Last throws if none was sent, which fails the
        /// calling test.
        /// </summary>
        private static byte[] LastSync() => AmongUsClient.Instance.Outbox.Last(m => CallId(m) == 145);

        /// <summary>The option values that the last settings sync carries.</summary>
        private static byte[] LastSyncValues()
        {
            var reader = MessageReader.Get(LastSync()).ReadMessage();
            reader.ReadPackedUInt32();
            reader.ReadByte();
            // After the net id and call id, every remaining byte is taken as one option value.
            return Enumerable.Range(0, reader.BytesRemaining).Select(_ => reader.ReadByte()).ToArray();
        }

        [Fact]
        public void OpeningTheSettingsAddsAHeaderPerSectionAndARowPerOptionBelowTheGameRows()
        {
            Host.Lobby();
            var menu = Game.OpenOptionsMenu();
            Game.Frame();

            var rows = menu.IGFJIPMAJHF.ToArray();
            // Expects 3 + 13 rows plus one per option, and a scroll bound of 0.5 per row; adding
            // an option adds one row and 0.5 to YBounds.max.
            Assert.Equal(3 + 13 + Options.Length, rows.Length);
            Assert.Equal(StringNames.GameKillCooldown, rows[0].Title);
            Assert.Equal((StringNames)OptionSection.General, rows[3].Title);
            Assert.Equal(rows.Length * 0.5f, menu.GetComponentInParent<Scroller>().YBounds.max);

            Assert.EndsWith("Sheriff[FFFFFFFF]", Header(OptionSection.Sheriff).TitleText.Text);
            var percent = Number(OptionReference.SheriffChance);
            // Title, default, range and step are compared as one tuple so a failure shows all of
            // them together.
            Assert.Equal(("% Sheriff Chance", 100f, 0f, 100f, 5f), (percent.TitleText.Text, percent.Value, percent.ValidRange.min, percent.ValidRange.max, percent.Increment));
            var seconds = Number(OptionReference.SheriffKillCooldown);
            Assert.Equal(("Sheriff Kill Cooldown", 25f, 5f, 120f, 2.5f), (seconds.TitleText.Text, seconds.Value, seconds.ValidRange.min, seconds.ValidRange.max, seconds.Increment));
            var number = Number(OptionReference.SheriffCount);
            // The count row is checked for title, default and range, but not its step.
            Assert.Equal(("# Max Sheriff Count", 1f, 0f, 10f), (number.TitleText.Text, number.Value, number.ValidRange.min, number.ValidRange.max));
            Assert.Equal("Custom Role Eject Confirmation", Toggle(OptionReference.CustomRoleOnEject).TitleText.Text);
            Assert.True(Toggle(OptionReference.CustomRoleOnEject).CheckMark.enabled);
            Assert.False(Toggle(OptionReference.ShowSheriff).CheckMark.enabled);
            // The section value cast to StringNames must also resolve through the game's
            // TranslationController.
            Assert.Equal("Sheriff", DestroyableSingleton<TranslationController>.Instance.GetString((StringNames)OptionSection.Sheriff, null));
        }

        [Fact]
        public void ChangingARowStoresItAndAClientReceivingTheSyncEndsWithTheSameValues()
        {
            Host.Lobby();
            Game.OpenOptionsMenu();
            // One step of 5 down from the default of 100 stores 95; the toggle goes from off to a
            // stored 1.
            Number(OptionReference.SheriffChance).Decrease();
            Toggle(OptionReference.ShowSheriff).Toggle();

            Assert.Equal(95, Stored(OptionReference.SheriffChance));
            Assert.Equal(1, Stored(OptionReference.ShowSheriff));
            // Takes the message and host values before Host.Lobby replaces the lobby, then replays
            // the same bytes on a lobby whose local player is 1.
            var sync = LastSync();
            var host = Snapshot();
            // The payload must list every option in Options order, byte for byte.
            Assert.Equal(host, LastSyncValues());

            Host.Lobby(5, local: 1);
            Game.Deliver(sync);
            Assert.Equal(host, Snapshot());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheGameOptionsBytesCarryEveryOptionToAFreshClient(bool messageReader)
        {
            Host.Lobby();
            Game.OpenOptionsMenu();
            Number(OptionReference.SheriffKillCooldown).Increase();
            Toggle(OptionReference.ShowSheriff).Toggle();
            var host = Snapshot();
            // Serialises the game options after two custom changes so the check covers non-default
            // bytes.
            var bytes = PlayerControl.GameOptions.ToBytes();

            Host.Lobby(5, local: 1);
            // Each theory case feeds the same bytes through a different reader type, so both
            // overloads must restore the custom values.
            if (messageReader) IGDMNKLDEPI.BBEAAOOCKOP(MessageReader.Get(bytes));
            else IGDMNKLDEPI.BBEAAOOCKOP(new Il2CppSystem.IO.BinaryReader(new MemoryStream(bytes)));
            Assert.Equal(host, Snapshot());
        }

        [Fact]
        public void ReopenedRowsKeepTheirTitleStoredValueAndHandler()
        {
            Host.Lobby();
            Game.OpenOptionsMenu();
            // Closing first means the values below are set while no rows exist, so the reopened
            // rows must read them from storage.
            Game.CloseOptionsMenu();
            CustomGameOptions.GetCustomGameOption(OptionReference.SheriffKillCooldown).Value = 30;
            CustomGameOptions.GetCustomGameOption(OptionReference.ShowSheriff).Value = 1;

            Game.OpenOptionsMenu();
            var seconds = Number(OptionReference.SheriffKillCooldown);
            var toggle = Toggle(OptionReference.ShowSheriff);
            Assert.Equal(("Sheriff Kill Cooldown", 30f), (seconds.TitleText.Text, seconds.Value));
            Assert.Equal(("Show Sheriff", true), (toggle.TitleText.Text, toggle.CheckMark.enabled));
            Assert.EndsWith("Sheriff[FFFFFFFF]", Header(OptionSection.Sheriff).TitleText.Text);
            // The cooldown goes up one 2.5 step from 30 and the stored byte reads 32, so the half
            // step is not kept; the toggle goes from 1 back to 0.
            seconds.Increase();
            toggle.Toggle();
            Assert.Equal(32, Stored(OptionReference.SheriffKillCooldown));
            Assert.Equal(0, Stored(OptionReference.ShowSheriff));
        }

        [Theory]
        [InlineData(0, new[] { "[FFA500FF]Town Of Impostors (0/14)[FFFFFFFF]", "Kill Cooldown: 25s" })]
        [InlineData(1, new[] { "Crewmates:", "Sheriff[FFFFFFFF]: 100% (Max: 1)", "Neutral:", "Jester[FFFFFFFF]: 100% (Max: 1)", "Modifiers:", "Lovers[FFFFFFFF]: Off (100%)" })]
        [InlineData(4, new[] { "Sheriff[FFFFFFFF]", "% Sheriff Chance: 100%", "# Max Sheriff Count: 1", "Sheriff Kill Cooldown: 25s", "Show Sheriff: Off", "Jester Is Enemy: On" })]
        public void TheLobbyTextShowsTheChosenPage(int page, string[] lines)
        {
            Host.Lobby();
            // Setting the page directly skips the buttons; page 0 shows the header with (0/14).
            CustomGameOptions.HudPage = page;

            string text = SettingsText();
            // Each expected line must be found after the previous match. IndexOf gives -1 for a
            // missing line, which is never greater than at, so both missing and out-of-order lines
            // fail.
            int at = -1;
            foreach (var line in lines)
            {
                int next = text.IndexOf(line, at + 1);
                Assert.True(next > at, "missing or out of order: " + line + "\n" + text);
                at = next;
            }
        }

        [Fact]
        public void PagingAndShortcutsAreForEveryoneResetSaveLoadForTheHostOnlyAndAllGoAtRoundStart()
        {
            // As a non-host with local 1, the reset, save and load icons must be absent while
            // paging still works.
            Host.Lobby(5, local: 1);
            CustomGameOptions.HudPage = 0;
            Assert.Null(LobbyButton(SpriteName.YellowIcon));
            Assert.Null(LobbyButton(SpriteName.RedIcon));
            Assert.Null(LobbyButton(SpriteName.GreenIcon));

            // Backward from page 0 wraps to 14, then two Forwards go from 14 to 0 to 1; the Doctor
            // shortcut jumps straight to page 5.
            LobbyButton(SpriteName.Backward).OnClick.Invoke();
            Assert.Contains("(14/14)", SettingsText());
            LobbyButton(SpriteName.Forward).OnClick.Invoke();
            LobbyButton(SpriteName.Forward).OnClick.Invoke();
            Assert.Contains("(1/14)", SettingsText());
            Shortcut(OptionSection.Doctor).OnClick.Invoke();
            Assert.Contains("(5/14)", SettingsText());

            Host.Lobby();
            // Forward, Backward, the three host-only icons and one shortcut, all taken while the
            // lobby is up.
            var buttons = new[] { SpriteName.Forward, SpriteName.Backward, SpriteName.YellowIcon, SpriteName.RedIcon, SpriteName.GreenIcon }.Select(LobbyButton).Append(Shortcut(OptionSection.Doctor)).ToList();
            Assert.All(buttons, b => Assert.True(b != null));
            Game.StartRound(4);
            // Unity's overloaded == treats destroyed objects as null where Assert.Null would not,
            // so this checks that starting the round destroyed every button.
            Assert.All(buttons, b => Assert.True(b == null));
        }

        [Fact]
        public void ResetReturnsEveryOptionToItsDefaultAndSyncsAndIsDimmedWhileNothingDiffers()
        {
            Host.Lobby();
            Game.Frame();
            var reset = LobbyButton(SpriteName.YellowIcon);
            // An alpha of 0.5 marks the button as dimmed while every option is at its default.
            Assert.Equal(0.5f, reset.GetComponent<SpriteRenderer>().color.a);
            // Default + 1 makes every option differ from its default.
            foreach (var option in Options) option.Value = (byte)(option.DefaultValue + 1);
            Game.Frame();
            Assert.Equal(1f, reset.GetComponent<SpriteRenderer>().color.a);

            // Clearing the outbox lets the next check require exactly one message with call id 145
            // from the click.
            AmongUsClient.Instance.Outbox.Clear();
            reset.OnClick.Invoke();
            Assert.All(Options, o => Assert.Equal(o.DefaultValue, o.Value));
            Assert.Single(AmongUsClient.Instance.Outbox, m => CallId(m) == 145);
            // A frame must pass before the dimming catches up with the reset values.
            Game.Frame();
            Assert.Equal(0.5f, reset.GetComponent<SpriteRenderer>().color.a);
        }

        [Fact]
        public void SaveThenLoadRestoresChangedValues()
        {
            // Removes any earlier file so the save below is the only source.
            File.Delete(SettingsFile);
            try
            {
                Host.Lobby();
                Game.OpenOptionsMenu();
                Number(OptionReference.SheriffKillCooldown).Increase();
                Toggle(OptionReference.ShowSheriff).Toggle();
                var saved = Snapshot();
                LobbyButton(SpriteName.RedIcon).OnClick.Invoke();
                // The file has one line per option, with the name and then the value; the cooldown
                // reads 27 after one step up from 25.
                var lines = File.ReadAllLines(SettingsFile);
                Assert.Equal(Options.Length, lines.Length);
                Assert.Contains("SheriffKillCooldown 27", lines);

                // Resets values by hand without sending anything, so the load must both restore
                // the saved bytes and send them.
                foreach (var option in Options) option.Value = option.DefaultValue;
                AmongUsClient.Instance.Outbox.Clear();
                LobbyButton(SpriteName.GreenIcon).OnClick.Invoke();
                Assert.Equal(saved, Snapshot());
                Assert.Equal(saved, LastSyncValues());
            }
            finally
            {
                File.Delete(SettingsFile);
            }
        }

        [Fact]
        public void LoadWithoutAFileChangesNothingAndSkipsUnknownNames()
        {
            File.Delete(SettingsFile);
            try
            {
                Host.Lobby();
                CustomGameOptions.GetCustomGameOption(OptionReference.SheriffCount).Value = 3;
                var before = Snapshot();
                // With no file, load leaves the changed SheriffCount of 3 as it is.
                LobbyButton(SpriteName.GreenIcon).OnClick.Invoke();
                Assert.Equal(before, Snapshot());

                // An unknown name is skipped, a known one is applied, and options missing from the
                // file keep their values.
                File.WriteAllLines(SettingsFile, new[] { "NoSuchOption 7", "DoctorCount 4" });
                LobbyButton(SpriteName.GreenIcon).OnClick.Invoke();
                Assert.Equal(4, Stored(OptionReference.DoctorCount));
                Assert.Equal(3, Stored(OptionReference.SheriffCount));
            }
            finally
            {
                File.Delete(SettingsFile);
            }
        }
    }
}
