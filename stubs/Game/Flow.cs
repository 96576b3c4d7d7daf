// Stand-in for the game's own flow: the few plain steps the real game runs by itself (lobby, HUD, round, frames,
// meetings, exile, round end), each calling the same game methods the real game calls, so the mod's patches run.
using System.Collections.Generic;
using System.Linq;
using Hazel;
using UnhollowerBaseLib;
using UnityEngine;

public static class Game
{
    public static GameOptionsMenu OptionsMenu;
    public static EndGameManager EndScreen;
    public static ExileController ExileScreen;
    public static IntroCutscene.MDIMNFHLFBN Intro;
    /// <summary>The reason of a round end the host has sent, handled at the end of the frame.</summary>
    public static JBJHCLOILBF? EndingReason;

    /// <summary>
    /// A lobby of <paramref name="count"/> players, the first the host and <paramref name="localIndex"/> the local
    /// one; the HUD starts, then the lobby. The players of the lobby before leave first (their OnDestroy runs).
    /// </summary>
    public static void Lobby(int count, int localIndex = 0)
    {
        foreach (var player in PlayerControl.AllPlayerControls.ToList()) player.OnDestroy();
        foreach (var go in GameObject.live.ToList()) Object.Destroy(go);
        PlayerControl.AllPlayerControls.Clear();
        PlayerControl.LocalPlayer = null;
        PlayerControl.GameOptions = new IGDMNKLDEPI();
        MeetingHud.Instance = null;
        ExileController.Instance = null;
        ShipStatus.Instance = null;
        MapBehaviour.Instance = null;
        Minigame.Instance = null;
        Input.keysDown.Clear();
        EndingReason = null;

        // Unity's Camera.main is read-only and looks up the enabled camera tagged MainCamera; here
        // it is assigned directly, and that assignment alone makes this object the main camera.
        Camera.main = new GameObject("Main Camera").AddComponent<Camera>();
        Camera.main.gameObject.AddComponent<FollowerCamera>();
        AmongUsClient.Instance = new GameObject("AmongUsClient").AddComponent<AmongUsClient>();
        AmongUsClient.Instance.HostId = 0;
        AmongUsClient.Instance.ClientId = localIndex;
        DestroyableSingleton<TranslationController>.Instance = new GameObject("TranslationController").AddComponent<TranslationController>();
        var hats = new GameObject("HatManager").AddComponent<HatManager>();
        DestroyableSingleton<HatManager>.Instance = hats;
        hats.AllHats.Add(new HatBehaviour { ProductId = "hat_NoHat" });
        hats.AllHats.Add(new HatBehaviour { ProductId = "hat_Cap", MainImage = Sprite.Create(new Texture2D(2, 2, TextureFormat.ARGB32, false), new Rect(0, 0, 2, 2), Vector2.zero, 100f) });
        for (int i = 0; i < 2; i++)
        {
            var pet = new GameObject("Pet" + i).AddComponent<PetBehaviour>();
            pet.rend = pet.gameObject.AddComponent<SpriteRenderer>();
            pet.shadowRend = Child(pet.transform, "Shadow").AddComponent<SpriteRenderer>();
            pet.gameObject.SetActive(false);
            hats.AllPets.Add(pet);
        }

        GameData.Instance = new GameObject("GameData").AddComponent<GameData>();
        for (int i = 0; i < count; i++) AddPlayer((byte)i, "Player" + i);
        PlayerControl.LocalPlayer = PlayerControl.AllPlayerControls[localIndex];

        var ping = new GameObject("PingTracker");
        ping.AddComponent<TextRenderer>();
        ping.transform.SetParent(Camera.main.transform, false);
        ping.AddComponent<PingTracker>().text = ping.GetComponent<TextRenderer>();
        ping.AddComponent<AspectPosition>();
        new GameObject("BottomButtons");
        var version = new GameObject("VersionShower");
        version.AddComponent<VersionShower>().text = version.AddComponent<TextRenderer>();
        version.GetComponent<VersionShower>().Start();

        BuildHud();
        // Unity calls Start once by itself, before a component's first Update; here Start,
        // OnEnable and similar methods run only where this flow calls them, so changing the order
        // of these calls changes what each one finds set up.
        DestroyableSingleton<HudManager>.Instance.Start();
        var start = new GameObject("GameStartManager").AddComponent<GameStartManager>();
        start.GameRoomName = Child(start.transform, "GameRoomName").AddComponent<TextRenderer>();
        start.Start();
        new GameObject("Lobby").AddComponent<LobbyBehaviour>().Start();
    }

    private static PlayerControl AddPlayer(byte id, string name)
    {
        var go = new GameObject(name);
        var player = go.AddComponent<PlayerControl>();
        player.PlayerId = id;
        player.NetId = 100u + id;
        player.LNMJKMLHMIM = go.AddComponent<SpriteRenderer>();
        player.nameText = Child(go.transform, "NameText").AddComponent<TextRenderer>();
        player.nameText.Text = name;
        player.HatRenderer = Child(go.transform, "Hat").AddComponent<HatParent>();
        player.HatRenderer.FrontLayer = Child(player.HatRenderer.transform, "FrontLayer").AddComponent<SpriteRenderer>();
        player.HatRenderer.BackLayer = Child(player.HatRenderer.transform, "BackLayer").AddComponent<SpriteRenderer>();
        player.MyPhysics = go.AddComponent<PlayerPhysics>();
        player.MyPhysics.BADPLKHHINK = player;
        player.MyPhysics.IdleAnim = new AnimationClip { length = 1f };
        player.MyPhysics.NDIJGONKPMC = go.AddComponent<PowerTools.SpriteAnim>();
        player.MyPhysics.Skin = Child(go.transform, "Skin").AddComponent<SkinLayer>();
        player.MyPhysics.Skin.layer = player.MyPhysics.Skin.gameObject.AddComponent<SpriteRenderer>();
        player.NetTransform = go.AddComponent<CustomNetworkTransform>();
        player.KillAnimations = new[] { Child(go.transform, "KillAnimation").AddComponent<KillAnimation>() };
        player.KillAnimations[0].BlurAnim = new AnimationClip { length = 0.5f };
        player.KillSfx = new AudioClip();
        go.AddComponent<Rigidbody2D>();
        player.transform.position = new Vector3(id * 2f, 0f, 0f);
        var info = new GameData.OFKOJOKOOAK(player) { JCLLONBMJCP = name, JFHFMIKFHGG = id % 12 };
        player.JCLEEAHKPKG = info;
        GameData.Instance.AllPlayers.Add(info);
        player.SetColor(info.JFHFMIKFHGG);
        player.SetPet(0);
        player.Start();
        return player;
    }

    internal static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>The HUD: kill and report buttons, menu button, chat, shadow, room tracker and map.</summary>
    private static void BuildHud()
    {
        var hud = new GameObject("Hud").AddComponent<HudManager>();
        Child(hud.transform, "MenuButton");
        DestroyableSingleton<HudManager>.Instance = hud;
        hud.KillButton = Child(hud.transform, "KillButton").AddComponent<KillButtonManager>();
        hud.KillButton.transform.localPosition = new Vector3(0.9f, -2f, 0f);
        hud.KillButton.renderer = hud.KillButton.gameObject.AddComponent<SpriteRenderer>();
        hud.KillButton.TimerText = Child(hud.KillButton.transform, "TimerText").AddComponent<TextRenderer>();
        var kill = hud.KillButton;
        Child(kill.transform, "Button").AddComponent<PassiveButton>().OnClick.AddListener(() => kill.PerformKill());
        hud.KillButton.gameObject.SetActive(false);
        hud.ReportButton = Child(hud.transform, "ReportButton").AddComponent<ReportButtonManager>();
        hud.ReportButton.renderer = hud.ReportButton.gameObject.AddComponent<SpriteRenderer>();
        hud.Chat = Child(hud.transform, "ChatUi").AddComponent<ChatController>();
        hud.Chat.TextArea = Child(hud.Chat.transform, "TextArea").AddComponent<TextBox>();
        hud.Chat.TextArea.outputText = hud.Chat.TextArea.gameObject.AddComponent<TextRenderer>();
        hud.Chat.TypingArea = Child(hud.Chat.transform, "TypingArea").transform;
        hud.Chat.Awake();
        hud.Chat.SetVisible(false);
        hud.ShadowQuad = Child(hud.transform, "ShadowQuad").AddComponent<MeshRenderer>();
        Child(hud.transform, "GameSettings").AddComponent<TextRenderer>();
        hud.roomTracker = Child(hud.transform, "RoomTracker").AddComponent<RoomTracker>();
        hud.KillOverlay = Child(hud.transform, "KillOverlay").AddComponent<KillOverlay>();
        hud.MapPrefab = new GameObject("ShipMap").AddComponent<MapBehaviour>();
        hud.MapPrefab.HerePoint = Child(hud.MapPrefab.transform, "HerePoint").AddComponent<SpriteRenderer>();
        var roomNames = Child(hud.MapPrefab.transform, "RoomNames");
        var roomName = Child(roomNames.transform, "Cafeteria");
        roomName.AddComponent<TextRenderer>().Text = "Cafeteria";
        roomName.AddComponent<TextTranslator>();
        hud.MapPrefab.gameObject.SetActive(false);
    }

    /// <summary>
    /// The game settings open: the first time the menu is built with the game's rows (kill cooldown and kill distance
    /// number rows, a toggle) in a scroller, each row is enabled, then the menu starts; later it is shown again and
    /// each row is enabled again.
    /// </summary>
    public static GameOptionsMenu OpenOptionsMenu()
    {
        bool build = OptionsMenu == null;
        if (build)
        {
            var settings = new GameObject("Game Settings").AddComponent<GameSettingMenu>();
            Child(settings.transform, "GameTab-Background").AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(2, 2, TextureFormat.ARGB32, false), new Rect(0, 0, 2, 2), Vector2.zero, 100f);
            var scroller = Child(settings.transform, "GameGroup").AddComponent<Scroller>();
            OptionsMenu = Child(scroller.transform, "SliderInner").AddComponent<GameOptionsMenu>();
            scroller.Inner = OptionsMenu.transform;
            AddNumberRow(StringNames.GameKillCooldown, PlayerControl.GameOptions.ELBDIKIOHHH, 10f, 60f, 2.5f, -0.5f);
            AddNumberRow(StringNames.GameKillDistance, PlayerControl.GameOptions.MLLMFMOMIAC, 0f, 2f, 1f, -1f);
            var toggle = Child(OptionsMenu.transform, "Toggle").AddComponent<ToggleOption>();
            toggle.Title = (StringNames)275;
            toggle.transform.localPosition = new Vector3(0f, -1.5f, 0f);
            toggle.TitleText = Child(toggle.transform, "Title_TMP").AddComponent<TextRenderer>();
            toggle.CheckMark = Child(Child(toggle.transform, "CheckBox").transform, "CheckMark").AddComponent<SpriteRenderer>();
            Child(toggle.transform, "Button").AddComponent<PassiveButton>();
        }
        var menu = OptionsMenu.GetComponentInParent<GameSettingMenu>();
        menu.gameObject.SetActive(true);
        menu.OnEnable();
        foreach (var row in OptionsMenu.GetComponentsInChildren<NumberOption>()) row.OnEnable();
        foreach (var row in OptionsMenu.GetComponentsInChildren<ToggleOption>()) row.OnEnable();
        if (build) OptionsMenu.Start();
        return OptionsMenu;
    }

    public static void CloseOptionsMenu() => OptionsMenu.GetComponentInParent<GameSettingMenu>().gameObject.SetActive(false);

    /// <summary>A number row: its title, its value, and its buttons.</summary>
    private static void AddNumberRow(StringNames title, float value, float min, float max, float step, float y)
    {
        var row = Child(OptionsMenu.transform, title.ToString()).AddComponent<NumberOption>();
        row.Title = title;
        row.transform.localPosition = new Vector3(0f, y, 0f);
        row.TitleText = Child(row.transform, "Title_TMP").AddComponent<TextRenderer>();
        Child(row.transform, "Value_TMP").AddComponent<TextRenderer>();
        Child(row.transform, "Buttons");
        row.Value = value;
        row.ValidRange.min = min;
        row.ValidRange.max = max;
        row.Increment = step;
    }

    /// <summary>The host starts the round: it picks the impostors, the ship starts, the tasks are handed out, the intro shows the team.</summary>
    public static void StartRound(params byte[] impostorIds)
    {
        if (impostorIds.Length == 0) impostorIds = new[] { (byte)(PlayerControl.AllPlayerControls.Count - 1) };
        Object.Destroy(LobbyBehaviour.Instance?.gameObject);
        var infected = impostorIds.Select(id => PlayerControl.AllPlayerControls.First(p => p.PlayerId == id).JCLEEAHKPKG).ToArray();
        PlayerControl.AllPlayerControls[0].RpcSetInfected(new Il2CppReferenceArray<GameData.OFKOJOKOOAK>(infected));

        var ship = new GameObject("Ship").AddComponent<ShipStatus>();
        var fuel = Child(ship.transform, "FuelTask").AddComponent<NormalPlayerTask>();
        fuel.TaskType = CBFIAGIGOFA.FuelEngines;
        fuel.MinigamePrefab = Child(fuel.transform, "RefuelStage").AddComponent<RefuelStage>();
        var scan = Child(ship.transform, "ScanTask").AddComponent<NormalPlayerTask>();
        scan.TaskType = CBFIAGIGOFA.SubmitScan;
        scan.MinigamePrefab = Child(scan.transform, "ScanMinigame").AddComponent<Minigame>();
        ship.NormalTasks = new[] { scan };
        ship.LongTasks = new[] { fuel };
        for (int i = 0; i < 2; i++)
        {
            var vent = Child(ship.transform, "Vent" + i).AddComponent<Vent>();
            vent.Id = i;
            vent.transform.position = new Vector3(-5f - i * 5f, 3f, 0f);
        }
        var medBay = Child(ship.transform, "MedBay").AddComponent<PlainShipRoom>();
        medBay.RoomId = LGBKLKNAINN.MedBay;
        medBay.transform.position = new Vector3(20f, 0f, 0f);
        AddSystemConsole(ship, "SurvConsole", ImageNames.SecurityCameraIcon, new Vector3(10f, 5f, 0f), Child(ship.transform, "SurveillanceMinigame").AddComponent<Minigame>());
        AddSystemConsole(ship, "DoorLogConsole", ImageNames.DoorLogsIcon, new Vector3(12f, 5f, 0f), Child(ship.transform, "SecurityLogGame").AddComponent<SecurityLogGame>());
        AddSystemConsole(ship, "VitalsConsole", ImageNames.VitalsIcon, new Vector3(14f, 5f, 0f), Child(ship.transform, "VitalsMinigame").AddComponent<VitalsMinigame>());
        var map = Child(ship.transform, "MapConsole").AddComponent<MapConsole>();
        map.useIcon = ImageNames.AdminMapIcon;
        map.transform.position = new Vector3(16f, 5f, 0f);
        map.gameObject.AddComponent<PassiveButton>().OnClick.AddListener(map.Use);
        var gasCan = Child(ship.transform, "gasCanConsole").AddComponent<Console>();
        gasCan.TaskPrefab = fuel;
        gasCan.transform.position = new Vector3(-10f, -5f, 0f);
        var commsConsole = Child(ship.transform, "CommsConsole").AddComponent<Console>();
        commsConsole.AllowImpostor = true;
        commsConsole.transform.position = new Vector3(8f, -5f, 0f);
        foreach (var minigame in ship.GetComponentsInChildren<Minigame>()) minigame.gameObject.SetActive(false);

        ship.Start();
        foreach (var player in PlayerControl.AllPlayerControls.ToList())
        {
            var task = Child(player.transform, "Task").AddComponent<NormalPlayerTask>();
            task.TaskType = CBFIAGIGOFA.SubmitScan;
            task.Owner = player;
            player.SetTasks(new List<PlayerTask> { task });
        }

        var intro = new GameObject("IntroCutscene").AddComponent<IntroCutscene>();
        intro.Title = Child(intro.transform, "Title").AddComponent<TextRenderer>();
        intro.ImpostorText = Child(intro.transform, "ImpostorText").AddComponent<TextRenderer>();
        intro.BackgroundBar = Child(intro.transform, "BackgroundBar").AddComponent<SpriteRenderer>();
        bool localImpostor = PlayerControl.LocalPlayer.JCLEEAHKPKG.CIDDOFDJHJH;
        var team = new Il2CppSystem.Collections.Generic.List<PlayerControl>();
        foreach (var player in PlayerControl.AllPlayerControls)
            if (!localImpostor || player.JCLEEAHKPKG.CIDDOFDJHJH) team.Add(player);
        Intro = new IntroCutscene.MDIMNFHLFBN { __4__this = intro, yourTeam = team };
        Intro.MoveNext();
    }

    private static void AddSystemConsole(ShipStatus ship, string name, ImageNames icon, Vector3 position, Minigame minigame)
    {
        var console = Child(ship.transform, name).AddComponent<SystemConsole>();
        console.useIcon = icon;
        console.transform.position = position;
        console.MinigamePrefab = minigame;
        console.gameObject.AddComponent<PassiveButton>().OnClick.AddListener(console.Use);
    }

    /// <summary>
    /// One frame: the keys pressed, the players, the bodies moved by their velocity, the room tracker, the HUD, an open
    /// door log, the lobby and its settings text, the host's end check, then a round end the host has sent.
    /// </summary>
    public static void Frame(float deltaTime = 0.02f, params KeyCode[] keys)
    {
        // Unity's Time.deltaTime is read-only and set by the engine each frame; here the frame
        // assigns it, so the caller picks each frame's length (0.02 seconds by default).
        Time.deltaTime = deltaTime;
        Input.keysDown.Clear();
        foreach (var key in keys) Input.keysDown.Add(key);
        // Unity calls FixedUpdate, Update and the other frame methods on active components by
        // itself; this frame calls them by hand, in the fixed order below, and only on the objects
        // named here. A component not listed never gets a frame call.
        foreach (var player in PlayerControl.AllPlayerControls.ToList()) player.FixedUpdate();
        foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
        TrackRoom();
        DestroyableSingleton<HudManager>.Instance?.Update();
        DestroyableSingleton<HudManager>.Instance?.Chat?.Update();
        (Minigame.Instance as SecurityLogGame)?.Update();
        MeetingHud.Instance?.Update();
        LobbyBehaviour.Instance?.FixedUpdate();
        if (OptionsMenu != null && OptionsMenu.gameObject.activeInHierarchy) OptionsMenu.Update();
        if (LobbyBehaviour.Instance != null) GameObject.Find("GameSettings").GetComponent<TextRenderer>().Text = PlayerControl.GameOptions.PGDIEOCAHEK(PlayerControl.AllPlayerControls.Count);
        if (ShipStatus.Instance != null && AmongUsClient.Instance.AmHost) ShipStatus.Instance.NBEBPPBCGLJ();
        if (EndingReason is JBJHCLOILBF reason) EndRound(reason);
        Input.keysDown.Clear();
    }

    /// <summary>The room tracker notes the room the local player stands in: a room reaches 3 units from its centre.</summary>
    private static void TrackRoom()
    {
        var tracker = DestroyableSingleton<HudManager>.Instance?.roomTracker;
        if (tracker == null || PlayerControl.LocalPlayer == null) return;
        tracker.LastRoom = Object.FindObjectsOfType<PlainShipRoom>().FirstOrDefault(room => Vector2.Distance(room.transform.position, PlayerControl.LocalPlayer.GetTruePosition()) <= 3f);
    }

    /// <summary>Kills through the game's own path: the kill is performed locally and the RPC goes out.</summary>
    public static void RpcMurderPlayer(PlayerControl killer, PlayerControl target)
    {
        killer.MurderPlayer(target);
    }

    /// <summary>Hands a message from the outbox to the player it names, as a receiving client does.</summary>
    public static void Deliver(byte[] message)
    {
        var rpc = MessageReader.Get(message).ReadMessage();
        uint netId = rpc.ReadPackedUInt32();
        byte callId = rpc.ReadByte();
        PlayerControl.AllPlayerControls.First(p => p.NetId == netId).HandleRpc(callId, rpc);
    }

    /// <summary>A meeting opens: one vote area for each player.</summary>
    public static void StartMeeting(PlayerControl reporter, GameData.OFKOJOKOOAK body)
    {
        var meeting = new GameObject("MeetingHub").AddComponent<MeetingHud>();
        meeting.DHCOPOOJCLN = PlayerControl.AllPlayerControls.Select(p =>
        {
            var area = Child(meeting.transform, "Vote" + p.PlayerId).AddComponent<PlayerVoteArea>();
            area.TargetPlayerId = p.PlayerId;
            area.NameText = area.gameObject.AddComponent<TextRenderer>();
            area.NameText.Text = p.JCLEEAHKPKG.JCLLONBMJCP;
            return area;
        }).ToArray();
        meeting.Start();
        meeting.CoIntro(reporter.JCLEEAHKPKG, new Il2CppReferenceArray<GameData.OFKOJOKOOAK>(body == null ? new GameData.OFKOJOKOOAK[0] : new[] { body }));
    }

    /// <summary>The meeting closes and the exile screen runs, then destroys itself.</summary>
    public static void CloseMeeting(PlayerControl exiled)
    {
        MeetingHud.Instance.MJMOOPLLNPO = MeetingHud.DDMMMDGMFIK.Results;
        MeetingHud.Instance.Update();
        MeetingHud.Instance.Close();
        var exile = ExileScreen = new GameObject("ExileCutscene").AddComponent<ExileController>();
        exile.Begin(exiled?.JCLEEAHKPKG, false);
        Object.Destroy(exile.gameObject);
        ExileController.Instance = null;
        // The exile wraps up: when deaths ended the round, the host's end check runs at once.
        if (ShipStatus.Instance != null && ShipStatus.Instance.IsGameOverDueToDeath()) ShipStatus.Instance.NBEBPPBCGLJ();
    }

    /// <summary>A comms sabotage: the local player gets the comms-fix task.</summary>
    public static void SabotageComms()
    {
        var task = Child(PlayerControl.LocalPlayer.transform, "FixComms").AddComponent<PlayerTask>();
        task.TaskType = CBFIAGIGOFA.FixComms;
        PlayerControl.LocalPlayer.myTasks.Add(task);
    }

    public static void FixComms()
    {
        foreach (var task in PlayerControl.LocalPlayer.myTasks.Where(t => t.TaskType == CBFIAGIGOFA.FixComms).ToList())
            PlayerControl.LocalPlayer.RemoveTask(task);
    }

    /// <summary>A player finishes a task: the task is marked complete, then the player's CompleteTask runs.</summary>
    public static void CompleteTask(PlayerControl player, PlayerTask task)
    {
        task.IsComplete = true;
        player.CompleteTask(task.Id);
    }

    /// <summary>The round ends: the winners are set, the ship goes away and the end screen is set up.</summary>
    public static void EndRound(JBJHCLOILBF reason)
    {
        EndingReason = null;
        if (ShipStatus.Instance == null) return;
        bool impostorsWin = reason == JBJHCLOILBF.ImpostorByKill || reason == JBJHCLOILBF.ImpostorByVote || reason == JBJHCLOILBF.HumansDisconnect;
        DIJKKMDMDCM.NAGLJKKDGEM = reason;
        DIJKKMDMDCM.BDGOKPKHCNB = new Il2CppSystem.Collections.Generic.List<KBEBEPNGKOD>();
        foreach (var info in GameData.Instance.AllPlayers)
            if (info.CIDDOFDJHJH == impostorsWin) DIJKKMDMDCM.BDGOKPKHCNB.Add(new KBEBEPNGKOD(info));
        var ship = ShipStatus.Instance;
        ship.OnDestroy();
        Object.Destroy(ship.gameObject);
        Object.Destroy(DestroyableSingleton<HudManager>.Instance?.gameObject);
        EndScreen = new GameObject("EndGameManager").AddComponent<EndGameManager>();
        EndScreen.WinText = Child(EndScreen.transform, "WinText").AddComponent<TextRenderer>();
        EndScreen.BackgroundBar = Child(EndScreen.transform, "BackgroundBar").AddComponent<SpriteRenderer>();
        EndScreen.BIGANIAENKO();
    }
}
