// Stand-in for the game's own types: the ship (ShipStatus, vents, consoles, bodies, rooms) and its end-of-round checks.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>Room ids.</summary>
public enum LGBKLKNAINN
{
    Hallway,
    MedBay,
    Laboratory,
    Medical
}

public enum ImageNames
{
    UseButton,
    AdminMapIcon,
    AllMapIcon,
    SabotageMapIcon,
    SecurityCameraIcon,
    DoorLogsIcon,
    VitalsIcon,
    TasksIcon
}

/// <summary>Physics helpers; the stand-in has no walls, so nothing ever stands between two points.</summary>
public static class IEPBCHBGDOA
{
    public static bool HKFKKEKGLHF(Vector2 source, Vector2 direction, float distance, int layerMask) => false;
}

public class ShipStatus : MonoBehaviour
{
    public static ShipStatus Instance;

    public float MapScale = 4.4f;
    public bool BeginCalled;
    public UnhollowerBaseLib.Il2CppReferenceArray<NormalPlayerTask> NormalTasks = new NormalPlayerTask[0];
    public UnhollowerBaseLib.Il2CppReferenceArray<NormalPlayerTask> LongTasks = new NormalPlayerTask[0];

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
        Instance = this;
        BeginCalled = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AFELMHCCKCO()
    {
    }

    /// <summary>The host's end check: the round ends when no impostor is left alive, or no more crewmates than impostors.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void NBEBPPBCGLJ()
    {
        var (impostors, crew) = CountAlive();
        if (impostors == 0) PBKIGLMJEDH(JBJHCLOILBF.HumansByVote);
        else if (impostors >= crew) PBKIGLMJEDH(JBJHCLOILBF.ImpostorByKill);
    }

    /// <summary>The impostors and crewmates still alive and connected.</summary>
    private static (int impostors, int crew) CountAlive()
    {
        int impostors = 0, crew = 0;
        foreach (var info in GameData.Instance.AllPlayers)
        {
            if (info.GBPMEHJFECK || info.FGNJJFABIHJ) continue;
            if (info.CIDDOFDJHJH) impostors++; else crew++;
        }
        return (impostors, crew);
    }

    /// <summary>The host ends the round: the end message is handled once the frame is over.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PBKIGLMJEDH(JBJHCLOILBF endReason)
    {
        Game.EndingReason ??= endReason;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsGameOverDueToDeath()
    {
        var (impostors, crew) = CountAlive();
        return impostors == 0 || impostors >= crew;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float CalculateLightRadius(GameData.OFKOJOKOOAK player)
    {
        if (player == null || player.FGNJJFABIHJ) return 5f;
        return 5f * PlayerControl.GameOptions.OJCJDCMDKKC;
    }
}

public class Vent : MonoBehaviour
{
    public int Id;
    public float UsableDistance = 0.75f;

    /// <summary>Entering the vent.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AFIBGDGMNEA(PlayerControl pc)
    {
        pc.inVent = true;
    }

    /// <summary>Leaving the vent.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void NFFLCEOEGNF(PlayerControl pc)
    {
        pc.inVent = false;
        pc.transform.position = transform.position;
    }

    /// <summary>The local player uses the vent: when it may, it goes in, or comes out when already inside.</summary>
    public void Use()
    {
        var pc = PlayerControl.LocalPlayer;
        CanUse(pc.JCLEEAHKPKG, out bool canUse, out _);
        if (!canUse) return;
        if (pc.inVent) NFFLCEOEGNF(pc);
        else AFIBGDGMNEA(pc);
    }

    /// <summary>Only impostors may vent, within reach.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public float CanUse(GameData.OFKOJOKOOAK pc, out bool canUse, out bool couldUse)
    {
        var player = pc.HGBCDDFNCAC;
        float distance = Vector2.Distance(player.GetTruePosition(), transform.position);
        couldUse = pc.CIDDOFDJHJH && !pc.FGNJJFABIHJ;
        canUse = couldUse && distance <= UsableDistance;
        return distance;
    }
}

public class Console : MonoBehaviour
{
    public bool AllowImpostor;
    public float usableDistance = 1f;
    public NormalPlayerTask TaskPrefab;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float CanUse(GameData.OFKOJOKOOAK pc, out bool canUse, out bool couldUse)
    {
        var player = pc.HGBCDDFNCAC;
        float distance = Vector2.Distance(player.GetTruePosition(), transform.position);
        couldUse = !pc.FGNJJFABIHJ && (!pc.CIDDOFDJHJH || AllowImpostor);
        canUse = couldUse && distance <= usableDistance;
        return distance;
    }

    /// <summary>Opens the console's task minigame when the local player can use it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Use()
    {
        CanUse(PlayerControl.LocalPlayer.JCLEEAHKPKG, out bool canUse, out _);
        if (!canUse || TaskPrefab == null) return;
        var minigame = Instantiate(TaskPrefab.GetMinigamePrefab());
        minigame.Console = this;
        minigame.Begin(TaskPrefab);
    }
}

/// <summary>A console that opens a system minigame (cameras, door log, vitals) through its button.</summary>
public class SystemConsole : MonoBehaviour
{
    public ImageNames useIcon;
    public float usableDistance = 1f;
    public Minigame MinigamePrefab;

    public void Use()
    {
        if (Vector2.Distance(PlayerControl.LocalPlayer.GetTruePosition(), transform.position) > usableDistance) return;
        Minigame.Instance = Instantiate(MinigamePrefab);
        Minigame.Instance.Begin(null);
    }
}

/// <summary>The admin map console, which opens the map through its button.</summary>
public class MapConsole : MonoBehaviour
{
    public ImageNames useIcon;
    public float usableDistance = 1f;

    public void Use()
    {
        if (Vector2.Distance(PlayerControl.LocalPlayer.GetTruePosition(), transform.position) > usableDistance) return;
        HudManager.Instance.OpenMap();
    }
}

public class DeadBody : MonoBehaviour
{
    public byte ParentId;
}

public class MapRoom : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SabotageComms()
    {
        Game.SabotageComms();
    }
}

public class MedScannerBehaviour : MonoBehaviour
{
}

public class NoShadowBehaviour : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LateUpdate()
    {
    }
}
