/*
 * Adds mod credits and a streamer-mode toggle to the main menu, and adds credits, a hat credit and
 * a version-mismatch warning to the ping display. When the menu starts, the version postfix picks
 * a text target. That target is a renderer whose text contains "Reactor" if one exists, and
 * otherwise the VersionShower's own text. The postfix stores the credited text in BaseText and
 * then writes BaseText plus StreamerModeLine. It also builds a clickable button under
 * BottomButtons whose click calls ToggleStreamerMode, which flips StreamerMode, swaps the button
 * sprite and rewrites the same target from BaseText. The static fields carry this state from the
 * start postfix to later toggles.
 */
using HarmonyLib;
using TownOfImpostors.Common;
using TownOfImpostors.Wrappers;
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;
using TownOfImpostors.Workers;

namespace TownOfImpostors.Queues
{
    internal static class VersionText
    {
        /// <summary>
        /// Set by the start postfix. When it is non-null, it receives the credits and streamer line
        /// instead of the VersionShower text.
        /// </summary>
        public static TextRenderer ReactorText = null;
        public static bool HasReactorText = false;
        /// <summary>
        /// Holds the target text without the streamer line. Every rewrite appends the current
        /// StreamerModeLine to it, so the streamer line is replaced each time rather than stacked.
        /// </summary>
        public static string BaseText = "";
        public static string StreamerModeLine = "";
        public static bool StreamerMode = false;
        /// <summary>
        /// Set only when BottomButtons is found. ToggleStreamerMode dereferences this renderer and
        /// StreamerButtonSprite, so it relies on the button having been built first.
        /// </summary>
        public static SpriteRenderer StreamerButtonRenderer = null;
        public static Sprite StreamerButtonSprite = null;

        [HarmonyPatch(typeof(VersionShower), "Start")]
        private static class VersionShowerStartPatch
        {
            private static void Postfix(VersionShower __instance)
            {
                TextRenderer[] textRenderers = UnityEngine.Object.FindObjectsOfType<TextRenderer>();
                int i;
                // Every TextRenderer in the scene is scanned. If several contain "Reactor", the
                // last one in the array is kept.
                for (i = 0; i < textRenderers.Length; i++)
                {
                    if (textRenderers[i].Text.Contains("Reactor"))
                    {
                        ReactorText = textRenderers[i];
                    }
                }
                var onText = StreamerMode ? "On" : "Off";
                if (ReactorText)
                {
                    HasReactorText = true;
                    ReactorText.Text += "\n[FFA500FF]Town Of Impostors v1.8.1\nMod by Alex (Alex#0001)\nArt by Sam (Sam#0002)[FFFFFFFF]\n[15EA2AFF]invite.example/town[FFFFFFFF]";
                    BaseText = ReactorText.Text;
                }
                else
                {
                    HasReactorText = false;
                    // With no Reactor renderer, the game's own version text gets an "Among Us "
                    // prefix followed by the credits.
                    __instance.text.Text = "Among Us " + __instance.text.Text + "\n[FFA500FF]Town Of Impostors v1.8.1\nMod by Alex (Alex#0001)\nArt by Sam (Sam#0002)[FFFFFFFF]\n[15EA2AFF]invite.example/town[FFFFFFFF]";
                    BaseText = __instance.text.Text;
                }
                // The streamer line is appended only after the base text is stored, so
                // BaseText never includes it.
                StreamerModeLine = "\n[1FB8FFFF]Streamer Mode: " + onText + "[FFFFFFFF]";
                if (ReactorText)
                {
                    ReactorText.Text = BaseText + StreamerModeLine;
                }
                else
                {
                    __instance.text.Text = BaseText + StreamerModeLine;
                }
                GameObject bottomButtons = GameObject.Find("BottomButtons");
                // If BottomButtons is not found, no button is made and streamer mode cannot be
                // toggled from this menu.
                if (bottomButtons != null)
                {
                    // The image is chosen from the current StreamerMode, so a menu reload shows
                    // the icon for the mode already in effect.
                    var path = StreamerMode ? "TownOfImpostors.Resources.UI.stream_mode_on.png" : "TownOfImpostors.Resources.UI.stream_mode.png";
                    Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                    var assembly = Assembly.GetExecutingAssembly();
                    using var stream = assembly.GetManifestResourceStream(path);
                    var bytesArray = Utils.ReadFully(stream);
                    ImageLoader.LoadImage(texture, bytesArray, false);
                    // The (0.5, 0.5) pivot centres the sprite. At 175 pixels per unit, an image
                    // 175 pixels wide is one world unit wide.
                    StreamerButtonSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 175f);
                    GameObject streamerButton = new GameObject("StreamerModeButton");
                    streamerButton.transform.SetParent(bottomButtons.transform, false);
                    // Layer 5 is Unity's built-in UI layer.
                    streamerButton.layer = 5;
                    streamerButton.transform.position = new Vector3(0f, 0f, 0f);
                    // localPosition is assigned after position, so the button ends up at its
                    // parent's origin.
                    streamerButton.transform.localPosition = new Vector3(0f, 0f, 0f);
                    StreamerButtonRenderer = streamerButton.AddComponent<SpriteRenderer>();
                    StreamerButtonRenderer.sprite = StreamerButtonSprite;
                    PassiveButton passiveButton = streamerButton.AddComponent<PassiveButton>();
                    BoxCollider2D boxCollider = streamerButton.AddComponent<BoxCollider2D>();
                    boxCollider.isTrigger = true;
                    // This 0.75 by 0.75 trigger collider is the clickable area, and its size does
                    // not follow the sprite's size.
                    boxCollider.size = new Vector2(0.75f, 0.75f);
                    passiveButton.OnMouseOver = new UnityEngine.Events.UnityEvent();
                    passiveButton.OnMouseOut = new UnityEngine.Events.UnityEvent();
                    passiveButton.OnClick.m_Calls.Clear();
                    // Replacing OnClick with a fresh event leaves the toggle listener added next
                    // as its only handler.
                    passiveButton.OnClick = new Button.ButtonClickedEvent();
                    // The lambda captures __instance so the toggle can rewrite the VersionShower
                    // text when there is no Reactor renderer.
                    passiveButton.OnClick.AddListener((System.Action)(() => ToggleStreamerMode(__instance)));
                }
            }
        }

        /// <summary>
        /// Each call flips the mode and rebuilds the line, the sprite and the text, so two clicks
        /// return to the starting state.
        /// </summary>
        public static void ToggleStreamerMode(VersionShower versionShower)
        {
            StreamerMode = !StreamerMode;
            var onText = StreamerMode ? "On" : "Off";
            StreamerModeLine = "\n[1FB8FFFF]Streamer Mode: " + onText + "[FFFFFFFF]";
            var path = StreamerMode ? "TownOfImpostors.Resources.UI.stream_mode_on.png" : "TownOfImpostors.Resources.UI.stream_mode.png";
            Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            var assembly = Assembly.GetExecutingAssembly();
            using var stream = assembly.GetManifestResourceStream(path);
            var bytesArray = Utils.ReadFully(stream);
            ImageLoader.LoadImage(texture, bytesArray, false);
            // The old sprite and its texture are destroyed before being replaced, because Unity
            // objects are not released by garbage collection alone.
            Object.Destroy(StreamerButtonSprite.texture);
            Object.Destroy(StreamerButtonSprite);
            StreamerButtonSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 175f);
            StreamerButtonRenderer.sprite = StreamerButtonSprite;
            if (ReactorText)
            {
                ReactorText.Text = BaseText + StreamerModeLine;
            }
            else
            {
                versionShower.text.Text = BaseText + StreamerModeLine;
            }
        }

        [HarmonyPatch(typeof(PingTracker), "Update")]
        private static class PingTrackerUpdatePatch
        {
            /// <summary>
            /// Runs after each PingTracker update and appends, in order, the credits, any hat
            /// credit and then the warning.
            /// </summary>
            private static void Postfix(ref PingTracker __instance)
            {
                __instance.text.Text += "\n[FFA500FF]Town Of Impostors\nv1.8.1\nMod by Alex & Art by Sam[FFFFFFFF]\n[15EA2AFF]invite.example/town[FFFFFFFF]";
                // The hat credit is added only when the local player has player data and a hat
                // renderer holding a hat.
                if (PlayerControl.LocalPlayer.PlayerDataNotNull() && PlayerControl.LocalPlayer.HatRenderer?.Hat != null)
                {
                    var hatName = PlayerControl.LocalPlayer.HatRenderer.Hat.name;
                    // MainHats is checked before OtherHats, so a hat in both uses the MainHats
                    // entry. An empty or null Author credits "the community".
                    if (CustomHats.MainHats.ContainsKey(hatName))
                    {
                        if (!string.IsNullOrEmpty(CustomHats.MainHats[hatName].Author))
                        {
                            __instance.text.Text += "\n[1FB8FFFF]" + CustomHats.MainHats[hatName].DisplayName + " by " + CustomHats.MainHats[hatName].Author + "[FFFFFFFF]";
                        }
                        else
                        {
                            __instance.text.Text += "\n[1FB8FFFF]" + CustomHats.MainHats[hatName].DisplayName + " by the community[FFFFFFFF]";
                        }
                    }
                    else if (CustomHats.OtherHats.ContainsKey(hatName))
                    {
                        if (!string.IsNullOrEmpty(CustomHats.OtherHats[hatName].Author))
                        {
                            __instance.text.Text += "\n[1FB8FFFF]" + CustomHats.OtherHats[hatName].DisplayName + " by " + CustomHats.OtherHats[hatName].Author + "[FFFFFFFF]";
                        }
                        else
                        {
                            __instance.text.Text += "\n[1FB8FFFF]" + CustomHats.OtherHats[hatName].DisplayName + " by the community[FFFFFFFF]";
                        }
                    }
                }
                // The warning goes after the credits whenever VersionMismatchChecker reports a mismatch.
                if (VersionMismatchChecker.CheckForVersionMismatch())
                {
                    __instance.text.Text += "\n[FF0000FF]Warning: Player Version Mismatch[FFFFFFFF]";
                }
            }
        }
    }
}
