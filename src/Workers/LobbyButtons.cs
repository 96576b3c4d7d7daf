/*
 * Builds the lobby's extra option buttons when the lobby starts and wires each one to a handler
 * that changes CustomGameOptions. LobbyStartPatch runs after LobbyBehaviour.Start and gives every
 * player the next and previous page buttons and the section shortcuts. Only the host also gets the
 * reset, save and load buttons, and SetMaxHudPage runs last. LobbyFixedUpdatePatch rescans the
 * options on each fixed update to set OptionsChanged and to dim or brighten the reset sprite, and
 * a reset click acts only while that flag is set. Save and load share one text file holding one
 * reference and value pair per line, and reset and load both finish by calling RpcSyncSettings.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using Hazel;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace TownOfImpostors.Workers
{
    /// <summary>
    /// Harmony patches and builders for the lobby option buttons; every object created here goes
    /// into Buttons so DestroyLobbyButtons can remove them all together.
    /// </summary>
    [HarmonyPatch]
    public static class LobbyButtons
    {
        /// <summary>
        /// Each Create method appends its new object here, and DestroyLobbyButtons destroys every
        /// entry and then empties the list.
        /// </summary>
        public static List<GameObject> Buttons = new List<GameObject>();

        /// <summary>
        /// Set here only by CreateResetSettingsButton, which runs only for the host; while it is
        /// null, the FixedUpdate patch skips its scan.
        /// </summary>
        public static SpriteRenderer ResetButtonRenderer;

        /// <summary>
        /// Adds one text button per entry of Tabs that jumps straight to that entry's
        /// page, laid out four to a row.
        /// </summary>
        public static void CreateSettingsShortcuts()
        {
            // Borrows the ping display's font data and material so the shortcut labels look like
            // it. This needs a PingTracker and an object named "MenuButton" to already exist in
            // the scene.
            PingTracker tracker = UnityEngine.Object.FindObjectOfType<PingTracker>();
            var pingText = tracker.GetComponent<TextRenderer>();
            var pingRenderer = tracker.GetComponent<MeshRenderer>();
            var menuButton = GameObject.Find("MenuButton").transform;

            for (int i = 0; i < CustomGameOptions.Tabs.Length; i++)
            {
                // Page is copied into a local because a lambda that captured the loop variable i
                // would read its final value when clicked, not this tab's index.
                int page = CustomGameOptions.Tabs[i].Page;
                
                GameObject buttonObj = new GameObject(CustomGameOptions.Tabs[i].Section.ToString());
                buttonObj.transform.SetParent(menuButton, false);
                var button = buttonObj.AddComponent<ButtonBehavior>();
                var buttonCollider = buttonObj.AddComponent<BoxCollider2D>();
                var aspectPosition = buttonObj.AddComponent<AspectPosition>();

                var textObj = new GameObject(CustomGameOptions.Tabs[i].Section.ToString() + "_text");
                textObj.transform.SetParent(buttonObj.transform, false);
                // Layer 5 is Unity's built-in UI layer, and the button object is put on it below
                // as well.
                textObj.layer = 5;
                textObj.transform.position += new Vector3(0f, 0.1f, 0f);
                var text = textObj.AddComponent<TextRenderer>();
                var renderer = textObj.GetComponent<MeshRenderer>();
                text.Centered = true;
                renderer.material = pingRenderer.material;
                text.FontData = pingText.FontData;
                text.Text = CustomGameOptions.Tabs[i].Section.ToString();
                text.Color = CustomGameOptions.Tabs[i].Color;
                text.scale = 0.5f;
                text.scaleToFit = true;
                text.maxWidth = 0.6f;

                // Parenting first to MenuButton and then moving to MenuButton's parent puts the
                // button beside the menu button under the same parent; AspectPosition then places
                // it from the top-left corner.
                buttonObj.transform.SetParent(buttonObj.transform.parent.parent, false);
                aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
                // The shortcuts form four columns 0.7 apart starting at 0.35, and each row sits
                // 0.25 lower. For i = 5 that gives column 1 and row 1, so the distance is (1.05,
                // 1.65).
                aspectPosition.DistanceFromEdge = new Vector3(.35f + (i % 4) * 0.7f, 1.9f - 0.25f * (i / 4), 0);
                aspectPosition.AdjustPosition();

                buttonCollider.isTrigger = true;
                // The collider is as wide as the column spacing and as tall as the row step, so
                // neighbouring shortcuts do not overlap.
                buttonCollider.size = new Vector2(0.7f, 0.25f);
                buttonObj.layer = 5;

                // A new event with a single listener means a click on this button runs only
                // JumpToPage for this tab's page.
                button.OnClick = new Button.ButtonClickedEvent();
                button.OnClick.AddListener((System.Action)(() => JumpToPage(page)));
                button.OnEnable();
                buttonObj.gameObject.SetActive(true);
                Buttons.Add(buttonObj);
            }
        }

        /// <summary>
        /// Recomputed on each fixed update by LobbyFixedUpdatePatch, and true when at least one
        /// option differs from its default. It changes only while ResetButtonRenderer is set, so
        /// for a non-host it stays false.
        /// </summary>
        public static bool OptionsChanged = false;
        [HarmonyPatch(typeof(LobbyBehaviour), nameof(LobbyBehaviour.Start))]
        public static class LobbyStartPatch
        {
            public static void Postfix()
            {
                // Every player gets the page buttons and the shortcuts. AmongUsClient.Instance is
                // checked for null before AmHost is read, so the host-only buttons are skipped
                // when there is no client.
                CreateNextSettingsButton();
                CreatePrevSettingsButton();
                if(AmongUsClient.Instance != null && AmongUsClient.Instance.AmHost)
                {
                    CreateResetSettingsButton();
                    CreateSaveSettingsButton();
                    CreateLoadSettingsButton();
                }
                CreateSettingsShortcuts();
                // HandleCustomOptionsButtonToggle wraps against MaxHudPage.
                CustomGameOptions.SetMaxHudPage();
            }
        }

        [HarmonyPatch(typeof(LobbyBehaviour), nameof(LobbyBehaviour.FixedUpdate))]
        public static class LobbyFixedUpdatePatch
        {
            public static void Postfix()
            {
                // Each pass starts dimmed at alpha 0.5 with OptionsChanged false. The first option
                // whose Value differs from its DefaultValue sets full alpha and the flag, then
                // stops the scan. With no options, or with every option at its default, the button
                // stays dimmed.
                if(ResetButtonRenderer != null)
                {
                    OptionsChanged = false;
                    ResetButtonRenderer.color = new Color(1f, 1f, 1f, .5f);
                    for(int i = 0; i < CustomGameOptions.Options.Length; i++)
                    {
                        if(CustomGameOptions.Options[i].Value != CustomGameOptions.Options[i].DefaultValue)
                        {
                            ResetButtonRenderer.color = new Color(1f, 1f, 1f, 1f);
                            OptionsChanged = true;
                            break;
                        }
                    }
                }
            }
        }

        public static void CreateSaveSettingsButton()
        {
            var menuButton = GameObject.Find("MenuButton").transform;

            // Save sits at (1, 0.85) from the top-left corner, on the same row as load and above
            // the previous and next buttons.
            GameObject saveButton = new GameObject("PrevButton");
            saveButton.transform.SetParent(menuButton);
            var renderer = saveButton.AddComponent<SpriteRenderer>();
            var clickable = saveButton.AddComponent<ButtonBehavior>();
            var buttonCollider = saveButton.AddComponent<BoxCollider2D>();
            var aspectPosition = saveButton.AddComponent<AspectPosition>();

            saveButton.transform.SetParent(saveButton.transform.parent.parent, false);

            aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
            aspectPosition.DistanceFromEdge = new Vector3(1f, 0.85f, 0f);
            aspectPosition.AdjustPosition();

            buttonCollider.isTrigger = true;
            buttonCollider.size = new Vector2(0.5f, 0.5f);
            saveButton.layer = 5;

            renderer.sprite = Wrappers.CustomSprites.Sprites[Queues.SpriteName.RedIcon];

            clickable.OnClick = new Button.ButtonClickedEvent();
            clickable.OnClick.AddListener((System.Action)(() => SaveSettings()));
            clickable.OnEnable();
            saveButton.gameObject.SetActive(true);
            Buttons.Add(saveButton);
        }

        public static void CreateLoadSettingsButton()
        {
            var menuButton = GameObject.Find("MenuButton").transform;

            GameObject loadButton = new GameObject("NextButton");
            loadButton.transform.SetParent(menuButton, false);
            var renderer = loadButton.AddComponent<SpriteRenderer>();
            var clickable = loadButton.AddComponent<ButtonBehavior>();
            var buttonCollider = loadButton.AddComponent<BoxCollider2D>();
            var aspectPosition = loadButton.AddComponent<AspectPosition>();

            loadButton.transform.SetParent(loadButton.transform.parent.parent, false);

            aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
            // Load sits 0.65 to the right of save on the same row.
            aspectPosition.DistanceFromEdge = new Vector3(1.65f, 0.85f, 0f);
            aspectPosition.AdjustPosition();

            buttonCollider.isTrigger = true;
            buttonCollider.size = new Vector2(0.5f, 0.5f);
            loadButton.layer = 5;

            renderer.sprite = Wrappers.CustomSprites.Sprites[Queues.SpriteName.GreenIcon];

            clickable.OnClick = new Button.ButtonClickedEvent();
            clickable.OnClick.AddListener((System.Action)(() => LoadSettings()));
            clickable.OnEnable();
            loadButton.gameObject.SetActive(true);
            Buttons.Add(loadButton);
        }

        public static void CreatePrevSettingsButton()
        {
            var menuButton = GameObject.Find("MenuButton").transform;

            GameObject prevButton = new GameObject("PrevButton");
            prevButton.transform.SetParent(menuButton);
            var renderer = prevButton.AddComponent<SpriteRenderer>();
            var clickable = prevButton.AddComponent<ButtonBehavior>();
            var buttonCollider = prevButton.AddComponent<BoxCollider2D>();
            var aspectPosition = prevButton.AddComponent<AspectPosition>();

            prevButton.transform.SetParent(prevButton.transform.parent.parent, false);

            aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
            // Previous and next share the 0.45 row, 0.65 apart, below save and load.
            aspectPosition.DistanceFromEdge = new Vector3(1f, 0.45f, 0f);
            aspectPosition.AdjustPosition();

            buttonCollider.isTrigger = true;
            buttonCollider.size = new Vector2(0.5f, 0.5f);
            prevButton.layer = 5;

            renderer.sprite = Wrappers.CustomSprites.Sprites[Queues.SpriteName.Backward];

            clickable.OnClick = new Button.ButtonClickedEvent();
            clickable.OnClick.AddListener((System.Action)(() => HandleCustomOptionsButtonToggle(false)));
            clickable.OnEnable();
            prevButton.gameObject.SetActive(true);
            Buttons.Add(prevButton);
        }

        public static void CreateNextSettingsButton()
        {
            var menuButton = GameObject.Find("MenuButton").transform;

            GameObject nextButton = new GameObject("NextButton");
            nextButton.transform.SetParent(menuButton, false);
            var renderer = nextButton.AddComponent<SpriteRenderer>();
            var clickable = nextButton.AddComponent<ButtonBehavior>();
            var buttonCollider = nextButton.AddComponent<BoxCollider2D>();
            var aspectPosition = nextButton.AddComponent<AspectPosition>();

            nextButton.transform.SetParent(nextButton.transform.parent.parent, false);

            aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
            aspectPosition.DistanceFromEdge = new Vector3(1.65f, 0.45f, 0f);
            aspectPosition.AdjustPosition();

            buttonCollider.isTrigger = true;
            buttonCollider.size = new Vector2(0.5f, 0.5f);
            nextButton.layer = 5;

            renderer.sprite = Wrappers.CustomSprites.Sprites[Queues.SpriteName.Forward];

            clickable.OnClick = new Button.ButtonClickedEvent();
            clickable.OnClick.AddListener((System.Action)(() => HandleCustomOptionsButtonToggle(true)));
            clickable.OnEnable();
            nextButton.gameObject.SetActive(true);
            Buttons.Add(nextButton);
        }

        public static void CreateResetSettingsButton()
        {
            var menuButton = GameObject.Find("MenuButton").transform;

            GameObject resetButton = new GameObject("ResetButton");
            resetButton.transform.SetParent(menuButton);
            // Stored in ResetButtonRenderer so the FixedUpdate patch can change this sprite's
            // alpha.
            ResetButtonRenderer = resetButton.AddComponent<SpriteRenderer>();
            var clickable = resetButton.AddComponent<ButtonBehavior>();
            var buttonCollider = resetButton.AddComponent<BoxCollider2D>();
            var aspectPosition = resetButton.AddComponent<AspectPosition>();

            resetButton.transform.SetParent(resetButton.transform.parent.parent, false);

            aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
            // The reset button is larger than the 0.5 icons: a 0.7 square at (0.35, 0.65), to the
            // left of the other control buttons.
            aspectPosition.DistanceFromEdge = new Vector3(.35f, 0.65f, 0f);
            aspectPosition.AdjustPosition();

            buttonCollider.isTrigger = true;
            buttonCollider.size = new Vector2(0.7f, 0.7f);
            resetButton.layer = 5;

            ResetButtonRenderer.sprite = Wrappers.CustomSprites.Sprites[Queues.SpriteName.YellowIcon];

            clickable.OnClick = new Button.ButtonClickedEvent();
            clickable.OnClick.AddListener((System.Action)(() =>
            {
                // A click does nothing while every option is at its default, as found by the last
                // FixedUpdate scan, and the dimmed sprite shows that state.
                if(OptionsChanged) ResetCustomOptionsToDefault();
            }));
            clickable.OnEnable();
            resetButton.gameObject.SetActive(true);
            Buttons.Add(resetButton);
        }

        public static void DestroyLobbyButtons()
        {
            // DestroyImmediate removes each object at once rather than at the end of the frame.
            // Clear then drops the references, so a later lobby start fills the list from empty.
            for(int i = 0; i < Buttons.Count; i++)
            {
                UnityEngine.Object.DestroyImmediate(Buttons[i]);
            }
            Buttons.Clear();
        }

        public static void HandleCustomOptionsButtonToggle(bool forward)
        {
            if(forward)
            {
                // Wraps past MaxHudPage back to 0, so MaxHudPage is itself a valid
                // page: with MaxHudPage 2, next cycles 0, 1, 2, 0.
                CustomGameOptions.HudPage = (CustomGameOptions.HudPage + 1) > CustomGameOptions.MaxHudPage ? 0 : (CustomGameOptions.HudPage + 1);
            }
            else
            {
                // Wraps below 0 to MaxHudPage, the mirror of the forward step.
                CustomGameOptions.HudPage = (CustomGameOptions.HudPage - 1) < 0 ? CustomGameOptions.MaxHudPage : (CustomGameOptions.HudPage - 1);
            }
        }

        public static void ResetCustomOptionsToDefault()
        {
            for(int i = 0; i < CustomGameOptions.Options.Length; i++)
            {
                // Copies each DefaultValue back. The next FixedUpdate pass then finds no changes,
                // dims the reset button and clears OptionsChanged.
                CustomGameOptions.Options[i].Value = CustomGameOptions.Options[i].DefaultValue;
            }
            var localPlayer = PlayerControl.LocalPlayer;
            // The current GameOptions are sent through RpcSyncSettings only when a local player
            // exists.
            if(localPlayer != null) localPlayer.RpcSyncSettings(PlayerControl.GameOptions);
        }

        public static void JumpToPage(int page)
        {
            // The page is set with no range check; the shortcuts pass a Tabs entry's Page.
            CustomGameOptions.HudPage = page;
        }

        public static void SaveSettings()
        {
            // The file is placed in the process's current working directory, so save and load find
            // the same file only while that directory stays the same.
            var path = Path.Combine(Directory.GetCurrentDirectory(), "TownOfImpostorsSettings.txt");

            // The using statement covers the whole for loop below, so the writer is closed after
            // the last line is written. CreateText replaces any earlier file at this path.
            using(var file = File.CreateText(path))

            for(int i = 0; i < CustomGameOptions.Options.Length; i++)
            {
                // Each line holds the option's Reference name, one space, then its Value, for
                // example "<reference> 3". LoadSettings splits each line on that space.
                file.WriteLine(CustomGameOptions.Options[i].Reference.ToString() + " " + CustomGameOptions.Options[i].Value.ToString());
            }
        }

        public static void LoadSettings()
        {
            var path = Path.Combine(Directory.GetCurrentDirectory(), "TownOfImpostorsSettings.txt");
            // If there is no saved file, no option changes and no sync is sent.
            if(!File.Exists(path)) return;

            using(var file = File.OpenText(path))
            {
                string line = "";
                while((line = file.ReadLine()) != null)
                {
                    var parts = line.Split(' ');
                    // Lines whose first word does not parse as an OptionReference are skipped, and
                    // so are references that have no matching option.
                    if(Enum.TryParse(parts[0], out Common.OptionReference option))
                    {
                        var opt = CustomGameOptions.GetCustomGameOption(option);
                        if(opt != null)
                        {
                            // The text is parsed as an int and then cast to byte, which keeps the
                            // low eight bits, so 300 becomes 44.
                            opt.Value = (byte)int.Parse(parts[1]);
                        }
                    }
                }
            }
            // Sends the loaded settings to the other players, as the reset does.
            var localPlayer = PlayerControl.LocalPlayer;
            if(localPlayer != null) localPlayer.RpcSyncSettings(PlayerControl.GameOptions);
        }
    }
}
