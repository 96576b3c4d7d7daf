// Stand-in for the game's own types: PlayerControl, the player object with its data, looks, tasks, kills and RPCs.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Hazel;
using UnhollowerBaseLib;
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
    /// <summary>The coroutine object of the task set-up.</summary>
    public class BMAHBGFMEGD
    {
        public PlayerControl __4__this;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MoveNext()
        {
            return false;
        }
    }

    public static Il2CppSystem.Collections.Generic.List<PlayerControl> AllPlayerControls = new Il2CppSystem.Collections.Generic.List<PlayerControl>();
    public static PlayerControl LocalPlayer;
    public static IGDMNKLDEPI GameOptions = new IGDMNKLDEPI();

    public byte PlayerId;
    public uint NetId;
    public GameData.OFKOJOKOOAK JCLEEAHKPKG;
    public SpriteRenderer LNMJKMLHMIM;
    public TextRenderer nameText;
    public PetBehaviour CurrentPet;
    public HatParent HatRenderer;
    public PlayerPhysics MyPhysics;
    public CustomNetworkTransform NetTransform;
    public bool inVent;
    public Il2CppSystem.Collections.Generic.List<PlayerTask> myTasks = new Il2CppSystem.Collections.Generic.List<PlayerTask>();
    public KillAnimation[] KillAnimations = new KillAnimation[0];
    public AudioClip KillSfx;
    public float killTimer;

    internal override void OnAdded() => AllPlayerControls.Add(this);

    public Vector2 GetTruePosition() => transform.position;

    /// <summary>The local player's kill button shows the new cooldown at once.</summary>
    public void SetKillTimer(float time)
    {
        killTimer = time;
        if (IsLocal) DestroyableSingleton<HudManager>.Instance?.KillButton?.SetCoolDown(time, GameOptions.ELBDIKIOHHH);
    }

    public void RemoveTask(PlayerTask task)
    {
        myTasks.Remove(task);
        if (task != null) Destroy(task.gameObject);
    }

    public void SetColor(int colorId)
    {
        JCLEEAHKPKG.JFHFMIKFHGG = colorId;
        if (LNMJKMLHMIM != null)
        {
            LNMJKMLHMIM.material.SetColor("_BackColor", GLNPIJPGGNJ.CHIIBPFJACF[colorId]);
            LNMJKMLHMIM.material.SetColor("_BodyColor", GLNPIJPGGNJ.CALCLMEEPGL[colorId]);
        }
    }

    public void SetHat(uint hatId, int colorId)
    {
        JCLEEAHKPKG.MFIOGLKPMGD = hatId;
        HatRenderer?.SetHat(hatId, colorId);
    }

    public void SetSkin(uint skinId)
    {
        JCLEEAHKPKG.LFDAHOFPIAM = skinId;
        MyPhysics?.SetSkin(skinId);
    }

    public void SetPet(uint petId)
    {
        JCLEEAHKPKG.GKFOHNJHFOE = petId;
        if (CurrentPet != null) Destroy(CurrentPet.gameObject);
        CurrentPet = Instantiate(DestroyableSingleton<HatManager>.Instance.AllPets[(int)petId]);
    }

    public void SetName(string name, bool dontCensor)
    {
        JCLEEAHKPKG.JCLLONBMJCP = name;
        nameText.Text = name;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDestroy()
    {
    }

    /// <summary>For the local living impostor: the kill timer runs down and the kill button aims at the closest crewmate in range.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FixedUpdate()
    {
        var kill = DestroyableSingleton<HudManager>.Instance?.KillButton;
        if (!IsLocal || kill == null || JCLEEAHKPKG == null || !JCLEEAHKPKG.CIDDOFDJHJH) return;
        kill.gameObject.SetActive(!JCLEEAHKPKG.FGNJJFABIHJ);
        if (JCLEEAHKPKG.FGNJJFABIHJ) return;
        killTimer = Mathf.Max(0f, killTimer - Time.fixedDeltaTime);
        kill.SetCoolDown(killTimer, GameOptions.ELBDIKIOHHH);
        PlayerControl closest = null;
        float best = IGDMNKLDEPI.FECFGOOCIJL[GameOptions.MLLMFMOMIAC];
        foreach (var other in AllPlayerControls)
        {
            if (other == this || other.JCLEEAHKPKG == null || other.JCLEEAHKPKG.FGNJJFABIHJ || other.JCLEEAHKPKG.CIDDOFDJHJH || other.inVent) continue;
            float distance = Vector2.Distance(GetTruePosition(), other.GetTruePosition());
            if (distance <= best) { best = distance; closest = other; }
        }
        kill.SetTarget(closest);
    }

    /// <summary>The host marks the chosen players as impostors.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RpcSetInfected(Il2CppReferenceArray<GameData.OFKOJOKOOAK> infected)
    {
        foreach (var info in infected) info.CIDDOFDJHJH = true;
    }

    /// <summary>Game RPCs of another client arrive here; the custom ones are the mod's.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HandleRpc(byte callId, MessageReader reader)
    {
    }

    /// <summary>Refuses a killer who is not an impostor and a target already dead; otherwise the body is laid where the target stands, the target dies and a local killer moves onto it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MurderPlayer(PlayerControl target)
    {
        if (JCLEEAHKPKG == null || !JCLEEAHKPKG.CIDDOFDJHJH || target == null || target.JCLEEAHKPKG == null || target.JCLEEAHKPKG.FGNJJFABIHJ) return;
        var body = new GameObject("DeadBody").AddComponent<DeadBody>();
        body.ParentId = target.PlayerId;
        var bodyRenderer = body.gameObject.AddComponent<SpriteRenderer>();
        bodyRenderer.material.SetColor("_BackColor", GLNPIJPGGNJ.CHIIBPFJACF[target.JCLEEAHKPKG.JFHFMIKFHGG]);
        bodyRenderer.material.SetColor("_BodyColor", GLNPIJPGGNJ.CALCLMEEPGL[target.JCLEEAHKPKG.JFHFMIKFHGG]);
        body.gameObject.AddComponent<Rigidbody2D>();
        body.gameObject.AddComponent<Animator>();
        new GameObject("Sprite").transform.SetParent(body.transform, false);
        body.transform.position = target.transform.position;
        target.Die(KAPJFCMEBJE.Kill);
        if (IsLocal) transform.position = target.transform.position;
        if (target.IsLocal) DestroyableSingleton<HudManager>.Instance?.KillOverlay?.ShowOne(JCLEEAHKPKG, target.JCLEEAHKPKG);
        SetKillTimer(GameOptions.ELBDIKIOHHH);
    }

    private bool IsLocal => LocalPlayer == this;

    /// <summary>Marks the player dead (the local player's shadow goes off); a ghost's text task goes to the top of the task list.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Die(KAPJFCMEBJE reason)
    {
        JCLEEAHKPKG.FGNJJFABIHJ = true;
        if (IsLocal) DestroyableSingleton<HudManager>.Instance?.ShadowQuad?.gameObject.SetActive(false);
        var ghostTask = new GameObject("GhostTask").AddComponent<ImportantTextTask>();
        ghostTask.Text = "You're dead, finish your tasks to win.";
        myTasks.Insert(0, ghostTask);
    }

    public void RemoveInfected()
    {
        JCLEEAHKPKG.CIDDOFDJHJH = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Revive()
    {
        JCLEEAHKPKG.FGNJJFABIHJ = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RpcSyncSettings(IGDMNKLDEPI gameOptions)
    {
        GameOptions = gameOptions;
    }

    /// <summary>Reports a body (or calls the emergency meeting when target is null) and starts the meeting.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CmdReportDeadBody(GameData.OFKOJOKOOAK target)
    {
        CoStartMeeting(target);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CoStartMeeting(GameData.OFKOJOKOOAK target)
    {
        Game.StartMeeting(this, target);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetTasks(List<PlayerTask> tasks)
    {
        myTasks.Clear();
        foreach (var task in tasks) myTasks.Add(task);
        new BMAHBGFMEGD { __4__this = this }.MoveNext();
    }

    /// <summary>Runs after the task at that index has been marked complete.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CompleteTask(uint idx)
    {
    }
}
