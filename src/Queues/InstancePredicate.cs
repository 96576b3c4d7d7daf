using HarmonyLib;
using TownOfImpostors.Common;
using TownOfImpostors.Wrappers;
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;
using TownOfImpostors.Workers;

namespace TownOfImpostors.Queues
{
    /// <summary>
    /// Version text, credits and the streamer-mode toggle on the main menu, plus extra lines under
    /// the ping display.
    /// </summary>
    internal static class InstancePredicate
    {
        /// <summary>
        /// The menu text object whose text contains "Reactor". When none is found, the
        /// VersionShower's own text is used instead.
        /// </summary>
        public static TextRenderer m_ConfigPredicate = null;
        public static bool m_MethodPredicate = false;
        /// <summary>
        /// Base menu text without the streamer-mode line. It is kept so the full text can be
        /// rebuilt without appending the line twice.
        /// </summary>
        public static string m_ProcessPredicate = "";
        public static string _ModelPredicate = "";
        /// <summary>
        /// Streamer mode starts off and is flipped only by ToggleStreamerMode.
        /// </summary>
        public static bool m_CallbackPredicate = false;
        public static SpriteRenderer _EventPredicate = null;
        public static Sprite _MockPredicate = null;

        [HarmonyPatch(typeof(VersionShower), "Start")]
        private static class VersionShowerStartPatch
        {
            private static void Postfix(VersionShower __instance)
            {
                TextRenderer[] array = UnityEngine.Object.FindObjectsOfType<TextRenderer>();
                int i;
                // If several TextRenderers contain "Reactor", the last one found wins.
                for (i = 0; i < array.Length; i++)
                {
                    if (array[i].Text.Contains("Reactor"))
                    {
                        m_ConfigPredicate = array[i];
                    }
                }
                var onText = m_CallbackPredicate ? "On" : "Off";
                // Unity's bool conversion treats a destroyed object as false, not only null.
                if (m_ConfigPredicate)
                {
                    m_MethodPredicate = true;
                    m_ConfigPredicate.Text += "\n[FFA500FF]Town Of Impostors v1.8.1\nMod by Alex (Alex#0001)\nArt by Sam (Sam#0002)[FFFFFFFF]\n[15EA2AFF]invite.example/town[FFFFFFFF]";
                    m_ProcessPredicate = m_ConfigPredicate.Text;
                }
                else
                {
                    m_MethodPredicate = false;
                    // Without the "Reactor" text, the credits go onto the game's version text,
                    // prefixed with the game name.
                    __instance.text.Text = "Among Us " + __instance.text.Text + "\n[FFA500FF]Town Of Impostors v1.8.1\nMod by Alex (Alex#0001)\nArt by Sam (Sam#0002)[FFFFFFFF]\n[15EA2AFF]invite.example/town[FFFFFFFF]";
                    m_ProcessPredicate = __instance.text.Text;
                }
                // The streamer line is appended only after the base text is stored, so
                // m_ProcessPredicate never includes it.
                _ModelPredicate = "\n[1FB8FFFF]Streamer Mode: " + onText + "[FFFFFFFF]";
                if (m_ConfigPredicate)
                {
                    m_ConfigPredicate.Text = m_ProcessPredicate + _ModelPredicate;
                }
                else
                {
                    __instance.text.Text = m_ProcessPredicate + _ModelPredicate;
                }
                GameObject gameObject = GameObject.Find("BottomButtons");
                // The toggle button is created only when a "BottomButtons" object exists.
                if (gameObject != null)
                {
                    var path = m_CallbackPredicate ? "TownOfImpostors.Resources.UI.stream_mode_on.png" : "TownOfImpostors.Resources.UI.stream_mode.png";
                    // The sprite rect reads texture.width and texture.height after loading, so it
                    // covers the loaded image rather than the initial 2x2 size.
                    Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                    var assembly = Assembly.GetExecutingAssembly();
                    using var stream = assembly.GetManifestResourceStream(path);
                    var bytesArray = IssuerTask.ReadFully(stream);
                    SchemaPredicateQueue.LoadImage(texture, bytesArray, false);
                    // Pivot at the center, 175 pixels per unit.
                    _MockPredicate = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 175f);
                    GameObject gameObject2 = new GameObject("StreamerModeButton");
                    gameObject2.transform.SetParent(gameObject.transform, false);
                    // Layer 5 is Unity's built-in UI layer.
                    gameObject2.layer = 5;
                    gameObject2.transform.position = new Vector3(0f, 0f, 0f);
                    gameObject2.transform.localPosition = new Vector3(0f, 0f, 0f);
                    _EventPredicate = gameObject2.AddComponent<SpriteRenderer>();
                    _EventPredicate.sprite = _MockPredicate;
                    PassiveButton passiveButton = gameObject2.AddComponent<PassiveButton>();
                    BoxCollider2D boxCollider = gameObject2.AddComponent<BoxCollider2D>();
                    boxCollider.isTrigger = true;
                    boxCollider.size = new Vector2(0.75f, 0.75f);
                    // Hover events are replaced with empty ones and the click event is rebuilt, so
                    // a click runs only the streamer toggle.
                    passiveButton.OnMouseOver = new UnityEngine.Events.UnityEvent();
                    passiveButton.OnMouseOut = new UnityEngine.Events.UnityEvent();
                    passiveButton.OnClick.m_Calls.Clear();
                    passiveButton.OnClick = new Button.ButtonClickedEvent();
                    // The closure keeps this VersionShower, so later toggles rewrite the same text
                    // when there is no "Reactor" text.
                    passiveButton.OnClick.AddListener((System.Action)(() => ToggleStreamerMode(__instance)));
                }
            }
        }

        /// <summary>
        /// Flips streamer mode, swaps the button image and rebuilds the menu text from the stored
        /// base plus the new streamer line. It writes to the button created in the Start postfix.
        /// </summary>
        public static void ToggleStreamerMode(VersionShower __instance)
        {
            m_CallbackPredicate = !m_CallbackPredicate;
            var onText = m_CallbackPredicate ? "On" : "Off";
            _ModelPredicate = "\n[1FB8FFFF]Streamer Mode: " + onText + "[FFFFFFFF]";
            var path = m_CallbackPredicate ? "TownOfImpostors.Resources.UI.stream_mode_on.png" : "TownOfImpostors.Resources.UI.stream_mode.png";
            Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            var assembly = Assembly.GetExecutingAssembly();
            using var stream = assembly.GetManifestResourceStream(path);
            var bytesArray = IssuerTask.ReadFully(stream);
            SchemaPredicateQueue.LoadImage(texture, bytesArray, false);
            Object.Destroy(_MockPredicate.texture);
            Object.Destroy(_MockPredicate);
            _MockPredicate = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 175f);
            _EventPredicate.sprite = _MockPredicate;
            if (m_ConfigPredicate)
            {
                m_ConfigPredicate.Text = m_ProcessPredicate + _ModelPredicate;
            }
            else
            {
                __instance.text.Text = m_ProcessPredicate + _ModelPredicate;
            }
        }

        [HarmonyPatch(typeof(PingTracker), "Update")]
        private static class PingTrackerUpdatePatch
        {
            private static void Postfix(ref PingTracker __instance)
            {
                // This text is appended, not assigned, on every Update call.
                __instance.text.Text += "\n[FFA500FF]Town Of Impostors\nv1.8.1\nMod by Alex & Art by Sam[FFFFFFFF]\n[15EA2AFF]invite.example/town[FFFFFFFF]";
                if (PlayerControl.LocalPlayer.PlayerDataNotNull() && PlayerControl.LocalPlayer.HatRenderer?.Hat != null)
                {
                    var hatName = PlayerControl.LocalPlayer.HatRenderer.Hat.name;
                    // _Token is checked before m_Specification, so a hat in both uses the _Token
                    // entry. An empty or null m_WriterTask credits "the community".
                    if (Merchant._Token.ContainsKey(hatName))
                    {
                        if (!string.IsNullOrEmpty(Merchant._Token[hatName].m_WriterTask))
                        {
                            __instance.text.Text += "\n[1FB8FFFF]" + Merchant._Token[hatName].poolTask + " by " + Merchant._Token[hatName].m_WriterTask + "[FFFFFFFF]";
                        }
                        else
                        {
                            __instance.text.Text += "\n[1FB8FFFF]" + Merchant._Token[hatName].poolTask + " by the community[FFFFFFFF]";
                        }
                    }
                    else if (Merchant.m_Specification.ContainsKey(hatName))
                    {
                        if (!string.IsNullOrEmpty(Merchant.m_Specification[hatName].m_WriterTask))
                        {
                            __instance.text.Text += "\n[1FB8FFFF]" + Merchant.m_Specification[hatName].poolTask + " by " + Merchant.m_Specification[hatName].m_WriterTask + "[FFFFFFFF]";
                        }
                        else
                        {
                            __instance.text.Text += "\n[1FB8FFFF]" + Merchant.m_Specification[hatName].poolTask + " by the community[FFFFFFFF]";
                        }
                    }
                }
                // The warning goes after the credits whenever SchemaTask reports a mismatch.
                if (SchemaTask.CheckForVersionMismatch())
                {
                    __instance.text.Text += "\n[FF0000FF]Warning: Player Version Mismatch[FFFFFFFF]";
                }
            }
        }
    }
}
