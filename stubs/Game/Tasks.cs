// Stand-in for the game's own types: player tasks and their minigames.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>Task types.</summary>
public enum CBFIAGIGOFA
{
    SubmitScan,
    FixComms,
    FuelEngines
}

public class PlayerTask : MonoBehaviour
{
    public uint Id;
    public PlayerControl Owner;
    public CBFIAGIGOFA TaskType;
    public bool IsComplete;

    /// <summary>Sets the task's id.</summary>
    public void GJAPPOMNAIO(uint id) => Id = id;
}

public class ImportantTextTask : PlayerTask
{
    public string Text;
}

public class NormalPlayerTask : PlayerTask
{
    public Minigame MinigamePrefab;

    /// <summary>Sets the task's owner.</summary>
    public void IAIHFLJJGNN(PlayerControl owner) => Owner = owner;

    public void Initialize()
    {
    }

    public Minigame GetMinigamePrefab() => MinigamePrefab;
}

public class Minigame : MonoBehaviour
{
    public static Minigame Instance;
    public Console Console;

    public virtual void Begin(PlayerTask task)
    {
        Instance = this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Close()
    {
        if (Instance == this) Instance = null;
        Destroy(gameObject);
    }
}

public class VitalsMinigame : Minigame
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Begin(PlayerTask task)
    {
        base.Begin(task);
    }
}

/// <summary>The door log; the stand-in has no door sensors, so every player stands in its log.</summary>
public class SecurityLogGame : Minigame
{
    public List<string> Lines = new List<string>();

    /// <summary>Writes one line for each logged player, with the name the player's data holds.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        Lines.Clear();
        foreach (var info in GameData.Instance.AllPlayers) Lines.Add(info.JCLLONBMJCP);
    }
}

/// <summary>The refuelling minigame; KNAMGBIICAG is set once the tank is full.</summary>
public class RefuelStage : Minigame
{
    public bool KNAMGBIICAG;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Close()
    {
        base.Close();
    }
}
