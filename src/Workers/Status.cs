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
    /// into m_Worker so DestroyLobbyButtons can remove them all together.
    /// </summary>
    [HarmonyPatch]
    public static class Status
    {
        /// <summary>
        /// Owns every button GameObject this class creates; it only empties when
        /// DestroyLobbyButtons runs.
        /// </summary>
        public static List<GameObject> m_Worker = new List<GameObject>();

        /// <summary>
        /// Holds the reset button's renderer, assigned only when the local player is host, so the
        /// FixedUpdate tint is skipped for everyone else.
        /// </summary>
        public static SpriteRenderer _Resolver;

        /// <summary>
        /// Adds one text button per entry of m_MapPredicate that jumps straight to that entry's
        /// page, laid out four to a row.
        /// </summary>
        public static void CreateSettingsShortcuts()
        {
            // Borrows the ping display's font and material so the labels match the game's own
            // text, so a PingTracker must already exist.
            PingTracker tracker = UnityEngine.Object.FindObjectOfType<PingTracker>();
            var pingText = tracker.GetComponent<TextRenderer>();
            var pingRenderer = tracker.GetComponent<MeshRenderer>();
            var refCameraController = GameObject.Find("MenuButton").transform;

            for (int i = 0; i < EventPredicateWorker.m_MapPredicate.Length; i++)
            {
                // Copied to a local before the lambda is built, so each click handler keeps its
                // own page rather than reading the array later.
                int page = EventPredicateWorker.m_MapPredicate[i]._VisitorIssuer;
                
                GameObject buttonObj = new GameObject(EventPredicateWorker.m_MapPredicate[i].m_PrinterIssuer.ToString());
                buttonObj.transform.SetParent(refCameraController, false);
                var button = buttonObj.AddComponent<ButtonBehavior>();
                var buttonCollider = buttonObj.AddComponent<BoxCollider2D>();
                var aspectPosition = buttonObj.AddComponent<AspectPosition>();

                var textObj = new GameObject(EventPredicateWorker.m_MapPredicate[i].m_PrinterIssuer.ToString() + "_text");
                textObj.transform.SetParent(buttonObj.transform, false);
                textObj.layer = 5;
                // Raises the label 0.1 above the button's centre.
                textObj.transform.position += new Vector3(0f, 0.1f, 0f);
                var text = textObj.AddComponent<TextRenderer>();
                var renderer = textObj.GetComponent<MeshRenderer>();
                text.Centered = true;
                renderer.material = pingRenderer.material;
                text.FontData = pingText.FontData;
                text.Text = EventPredicateWorker.m_MapPredicate[i].m_PrinterIssuer.ToString();
                text.Color = EventPredicateWorker.m_MapPredicate[i].m_TemplateIssuer;
                text.scale = 0.5f;
                text.scaleToFit = true;
                text.maxWidth = 0.6f;

                // Moves the button up to MenuButton's parent, so it leaves the menu button's
                // transform while staying in the same HUD tree.
                buttonObj.transform.SetParent(buttonObj.transform.parent.parent, false);
                aspectPosition.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
                // Column is i % 4 and row is i / 4, so entry 5 sits at x = .35 + 1 * 0.7 = 1.05
                // and y = 1.9 - 0.25 * 1 = 1.65 from the top-left.
                aspectPosition.DistanceFromEdge = new Vector3(.35f + (i % 4) * 0.7f, 1.9f - 0.25f * (i / 4), 0);
                aspectPosition.AdjustPosition();

                buttonCollider.isTrigger = true;
                buttonCollider.size = new Vector2(0.7f, 0.25f);
                buttonObj.layer = 5;

                button.OnClick = new Button.ButtonClickedEvent();
                button.OnClick.AddListener((System.Action)(() => JumpToPage(page)));
                button.OnEnable();
                buttonObj.gameObject.SetActive(true);
                m_Worker.Add(buttonObj);
            }
        }

        /// <summary>
        /// Set by the FixedUpdate patch to true when any option differs from its default; the reset
        /// click does nothing while it is false.
        /// </summary>
        public static bool getter = false;
        [HarmonyPatch(typeof(LobbyBehaviour), nameof(LobbyBehaviour.Start))]
        public static class PagePredicateQueue
        {
            /// <summary>
            /// Paging and shortcut buttons appear for every player, but reset, save and load are
            /// only created for the host.
            /// </summary>
            public static void Postfix()
            {
                CreateNextSettingsButton();
                CreatePrevSettingsButton();
                if(AmongUsClient.Instance != null && AmongUsClient.Instance.AmHost)
                {
                    CreateResetSettingsButton();
                    CreateSaveSettingsButton();
                    CreateLoadSettingsButton();
                }
                CreateSettingsShortcuts();
                // Runs after the shortcuts exist so the page count is set before any paging click.
                EventPredicateWorker.SetMaxHudPage();
            }
        }

        [HarmonyPatch(typeof(LobbyBehaviour), nameof(LobbyBehaviour.FixedUpdate))]
        public static class ValTask
        {
            public static void Postfix()
            {
                // Each tick the reset icon dims to half alpha and turns fully opaque at the first
                // option whose value differs from its default.
                if(_Resolver != null)
                {
                    getter = false;
                    _Resolver.color = new Color(1f, 1f, 1f, .5f);
                    for(int i = 0; i < EventPredicateWorker.m_MessagePredicate.Length; i++)
                    {
                        if(EventPredicateWorker.m_MessagePredicate[i].m_SpecificationIssuer != EventPredicateWorker.m_MessagePredicate[i].tokenIssuer)
                        {
                            _Resolver.color = new Color(1f, 1f, 1f, 1f);
                            getter = true;
                            break;
                        }
                    }
                }
            }
        }

        public static void CreateSaveSettingsButton()
        {
            var _refer = GameObject.Find("MenuButton").transform;

            GameObject setButton = new GameObject("PrevButton");
            setButton.transform.SetParent(_refer);
            var renderer = setButton.AddComponent<SpriteRenderer>();
            var clickable = setButton.AddComponent<ButtonBehavior>();
            var selector = setButton.AddComponent<BoxCollider2D>();
            var position = setButton.AddComponent<AspectPosition>();

            // The first SetParent keeps world position, but the second uses false, so the local
            // offset is reapplied under the grandparent before AspectPosition places the button.
            setButton.transform.SetParent(setButton.transform.parent.parent, false);

            position.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
            position.DistanceFromEdge = new Vector3(1f, 0.85f, 0f);
            position.AdjustPosition();

            selector.isTrigger = true;
            selector.size = new Vector2(0.5f, 0.5f);
            setButton.layer = 5;

            // Takes its sprite from a shared lookup, so that entry must already be loaded when the
            // lobby starts.
            renderer.sprite = Wrappers.Visitor.state[Queues.SpriteName.RedIcon];

            clickable.OnClick = new Button.ButtonClickedEvent();
            clickable.OnClick.AddListener((System.Action)(() => SaveSettings()));
            clickable.OnEnable();
            setButton.gameObject.SetActive(true);
            m_Worker.Add(setButton);
        }

        public static void CreateLoadSettingsButton()
        {
            var _refer = GameObject.Find("MenuButton").transform;

            GameObject setButton = new GameObject("NextButton");
            setButton.transform.SetParent(_refer, false);
            var renderer = setButton.AddComponent<SpriteRenderer>();
            var clickable = setButton.AddComponent<ButtonBehavior>();
            var selector = setButton.AddComponent<BoxCollider2D>();
            var position = setButton.AddComponent<AspectPosition>();

            setButton.transform.SetParent(setButton.transform.parent.parent, false);

            position.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
            position.DistanceFromEdge = new Vector3(1.65f, 0.85f, 0f);
            position.AdjustPosition();

            selector.isTrigger = true;
            selector.size = new Vector2(0.5f, 0.5f);
            setButton.layer = 5;

            renderer.sprite = Wrappers.Visitor.state[Queues.SpriteName.GreenIcon];

            clickable.OnClick = new Button.ButtonClickedEvent();
            clickable.OnClick.AddListener((System.Action)(() => LoadSettings()));
            clickable.OnEnable();
            setButton.gameObject.SetActive(true);
            m_Worker.Add(setButton);
        }

        public static void CreatePrevSettingsButton()
        {
            var _refer = GameObject.Find("MenuButton").transform;

            GameObject setButton = new GameObject("PrevButton");
            setButton.transform.SetParent(_refer);
            var renderer = setButton.AddComponent<SpriteRenderer>();
            var clickable = setButton.AddComponent<ButtonBehavior>();
            var selector = setButton.AddComponent<BoxCollider2D>();
            var position = setButton.AddComponent<AspectPosition>();

            setButton.transform.SetParent(setButton.transform.parent.parent, false);

            position.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
            position.DistanceFromEdge = new Vector3(1f, 0.45f, 0f);
            position.AdjustPosition();

            selector.isTrigger = true;
            selector.size = new Vector2(0.5f, 0.5f);
            setButton.layer = 5;

            renderer.sprite = Wrappers.Visitor.state[Queues.SpriteName.Backward];

            clickable.OnClick = new Button.ButtonClickedEvent();
            clickable.OnClick.AddListener((System.Action)(() => HandleCustomOptionsButtonToggle(false)));
            clickable.OnEnable();
            setButton.gameObject.SetActive(true);
            m_Worker.Add(setButton);
        }

        public static void CreateNextSettingsButton()
        {
            var _refer = GameObject.Find("MenuButton").transform;

            GameObject setButton = new GameObject("NextButton");
            setButton.transform.SetParent(_refer, false);
            var renderer = setButton.AddComponent<SpriteRenderer>();
            var clickable = setButton.AddComponent<ButtonBehavior>();
            var selector = setButton.AddComponent<BoxCollider2D>();
            var position = setButton.AddComponent<AspectPosition>();

            setButton.transform.SetParent(setButton.transform.parent.parent, false);

            position.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
            position.DistanceFromEdge = new Vector3(1.65f, 0.45f, 0f);
            position.AdjustPosition();

            selector.isTrigger = true;
            selector.size = new Vector2(0.5f, 0.5f);
            setButton.layer = 5;

            renderer.sprite = Wrappers.Visitor.state[Queues.SpriteName.Forward];

            clickable.OnClick = new Button.ButtonClickedEvent();
            clickable.OnClick.AddListener((System.Action)(() => HandleCustomOptionsButtonToggle(true)));
            clickable.OnEnable();
            setButton.gameObject.SetActive(true);
            m_Worker.Add(setButton);
        }

        public static void CreateResetSettingsButton()
        {
            var _refer = GameObject.Find("MenuButton").transform;

            GameObject resetButton = new GameObject("ResetButton");
            resetButton.transform.SetParent(_refer);
            _Resolver = resetButton.AddComponent<SpriteRenderer>();
            var clickable = resetButton.AddComponent<ButtonBehavior>();
            var selector = resetButton.AddComponent<BoxCollider2D>();
            var position = resetButton.AddComponent<AspectPosition>();

            resetButton.transform.SetParent(resetButton.transform.parent.parent, false);

            position.Alignment = AspectPosition.FMKHPBKCONH.LeftTop;
            position.DistanceFromEdge = new Vector3(.35f, 0.65f, 0f);
            position.AdjustPosition();

            selector.isTrigger = true;
            selector.size = new Vector2(0.7f, 0.7f);
            resetButton.layer = 5;

            _Resolver.sprite = Wrappers.Visitor.state[Queues.SpriteName.YellowIcon];

            clickable.OnClick = new Button.ButtonClickedEvent();
            clickable.OnClick.AddListener((System.Action)(() =>
            {
                // Reads the flag set in the last FixedUpdate, so a click when nothing differs from
                // default sends no sync.
                if(getter) ResetCustomOptionsToDefault();
            }));
            clickable.OnEnable();
            resetButton.gameObject.SetActive(true);
            m_Worker.Add(resetButton);
        }

        public static void DestroyLobbyButtons()
        {
            // DestroyImmediate removes each object now, not at the end of the frame, so new
            // buttons made straight after cannot overlap the old ones.
            for(int i = 0; i < m_Worker.Count; i++)
            {
                UnityEngine.Object.DestroyImmediate(m_Worker[i]);
            }
            m_Worker.Clear();
        }

        public static void HandleCustomOptionsButtonToggle(bool forward)
        {
            if(forward)
            {
                // Wraps past _ObjectPredicate back to 0, so _ObjectPredicate is itself a valid
                // page: with _ObjectPredicate 2, next cycles 0, 1, 2, 0.
                EventPredicateWorker.m_RequestPredicate = (EventPredicateWorker.m_RequestPredicate + 1) > EventPredicateWorker._ObjectPredicate ? 0 : (EventPredicateWorker.m_RequestPredicate + 1);
            }
            else
            {
                // Wraps below 0 to _ObjectPredicate, the mirror of the forward step.
                EventPredicateWorker.m_RequestPredicate = (EventPredicateWorker.m_RequestPredicate - 1) < 0 ? EventPredicateWorker._ObjectPredicate : (EventPredicateWorker.m_RequestPredicate - 1);
            }
        }

        public static void ResetCustomOptionsToDefault()
        {
            for(int i = 0; i < EventPredicateWorker.m_MessagePredicate.Length; i++)
            {
                // Writes each option's stored default back as its current value.
                EventPredicateWorker.m_MessagePredicate[i].m_SpecificationIssuer = EventPredicateWorker.m_MessagePredicate[i].tokenIssuer;
            }
            var localPlayer = PlayerControl.LocalPlayer;
            // Sends the settings to the other players after the reset; if there is no local
            // player, only the local values change.
            if(localPlayer != null) localPlayer.RpcSyncSettings(PlayerControl.GameOptions);
        }

        public static void JumpToPage(int page)
        {
            EventPredicateWorker.m_RequestPredicate = page;
        }

        public static void SaveSettings()
        {
            // The path is relative to the process working directory, so save and load share the
            // file only if that directory stays the same.
            var path = Path.Combine(Directory.GetCurrentDirectory(), "TownOfImpostorsSettings.txt");

            // The using statement covers the whole loop, so the file is flushed and closed once
            // every line is written.
            using(var file = File.CreateText(path))

            for(int i = 0; i < EventPredicateWorker.m_MessagePredicate.Length; i++)
            {
                // Each line is the option's name and its value with one space between, the format
                // LoadSettings parses.
                file.WriteLine(EventPredicateWorker.m_MessagePredicate[i]._ThreadIssuer.ToString() + " " + EventPredicateWorker.m_MessagePredicate[i].m_SpecificationIssuer.ToString());
            }
        }

        public static void LoadSettings()
        {
            var path = Path.Combine(Directory.GetCurrentDirectory(), "TownOfImpostorsSettings.txt");
            // A missing file leaves every option unchanged.
            if(!File.Exists(path)) return;

            using(var file = File.OpenText(path))
            {
                string line = "";
                while((line = file.ReadLine()) != null)
                {
                    var split = line.Split(' ');
                    // Lines whose first word is not an option name are skipped, and unknown
                    // options leave their values untouched.
                    if(Enum.TryParse(split[0], out Common.LcidList option))
                    {
                        var opt = EventPredicateWorker.GetCustomGameOption(option);
                        if(opt != null)
                        {
                            // The value is parsed as an int and cast to byte, so 300 becomes 44; a
                            // line without a second word or with a non-numeric value throws.
                            opt.m_SpecificationIssuer = (byte)int.Parse(split[1]);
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
