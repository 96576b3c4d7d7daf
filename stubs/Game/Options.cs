// Stand-in for the game's own types: the game options, their menu rows and (de)serialization, the lobby and the strings.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Hazel;
using UnhollowerBaseLib;
using UnityEngine;

/// <summary>The game options.</summary>
public class IGDMNKLDEPI
{
    /// <summary>Kill distances by setting.</summary>
    public static float[] FECFGOOCIJL = { 1f, 1.8f, 2.5f };

    public byte MapId;
    public float ELBDIKIOHHH = 25f;
    public int MLLMFMOMIAC = 1;
    public float OJCJDCMDKKC = 0.5f;

    /// <summary>The lobby's settings text.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string PGDIEOCAHEK(int numPlayers)
    {
        return $"Map: {MapId}\nKill Cooldown: {ELBDIKIOHHH}s\nKill Distance: {MLLMFMOMIAC}\nCrewmate Vision: {OJCJDCMDKKC}x";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IGDMNKLDEPI BBEAAOOCKOP(Il2CppSystem.IO.BinaryReader reader)
    {
        return new IGDMNKLDEPI { MapId = reader.ReadByte(), ELBDIKIOHHH = reader.ReadSingle(), MLLMFMOMIAC = reader.ReadByte(), OJCJDCMDKKC = reader.ReadSingle() };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IGDMNKLDEPI BBEAAOOCKOP(MessageReader reader)
    {
        return new IGDMNKLDEPI { MapId = reader.ReadByte(), ELBDIKIOHHH = reader.ReadSingle(), MLLMFMOMIAC = reader.ReadByte(), OJCJDCMDKKC = reader.ReadSingle() };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BKHEOGPCJNC(Il2CppSystem.IO.BinaryWriter writer, byte version)
    {
        writer.Write(MapId);
        writer.Write(ELBDIKIOHHH);
        writer.Write((byte)MLLMFMOMIAC);
        writer.Write(OJCJDCMDKKC);
    }

    /// <summary>The options as bytes, as the game sends them.</summary>
    public byte[] ToBytes()
    {
        var stream = new MemoryStream();
        BKHEOGPCJNC(new Il2CppSystem.IO.BinaryWriter(stream), 1);
        return stream.ToArray();
    }
}

[Serializable]
public class FloatRange
{
    public float min;
    public float max;
}

public class OptionBehaviour : MonoBehaviour
{
    public StringNames Title;
    public Il2CppSystem.Action<OptionBehaviour> OnValueChanged;

    public virtual int GetInt() => 0;

    public virtual bool GetBool() => false;
}

public class NumberOption : OptionBehaviour
{
    public TextRenderer TitleText;
    public float Value;
    public float Increment = 1f;
    public FloatRange ValidRange = new FloatRange();

    public override int GetInt() => (int)Value;

    public void Increase() => SetValue(Math.Min(Value + Increment, ValidRange.max));

    public void Decrease() => SetValue(Math.Max(Value - Increment, ValidRange.min));

    private void SetValue(float value)
    {
        Value = value;
        OnValueChanged?.Invoke(this);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnable()
    {
        TitleText.Text = DestroyableSingleton<TranslationController>.Instance.GetString(Title, null);
        OnValueChanged = new Action<OptionBehaviour>(o => { });
    }
}

public class ToggleOption : OptionBehaviour
{
    public TextRenderer TitleText;
    public SpriteRenderer CheckMark;

    public override bool GetBool() => CheckMark.enabled;

    public void Toggle()
    {
        CheckMark.enabled = !CheckMark.enabled;
        OnValueChanged?.Invoke(this);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnable()
    {
        TitleText.Text = DestroyableSingleton<TranslationController>.Instance.GetString(Title, null);
        OnValueChanged = new Action<OptionBehaviour>(o => { });
    }
}

public class Scroller : MonoBehaviour
{
    public Transform Inner;
    public FloatRange YBounds = new FloatRange();
}

public class GameOptionsMenu : MonoBehaviour
{
    /// <summary>The menu's rows.</summary>
    public Il2CppReferenceArray<OptionBehaviour> IGFJIPMAJHF = new OptionBehaviour[0];

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
        IGFJIPMAJHF = GetComponentsInChildren<OptionBehaviour>(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
    }
}

public class GameSettingMenu : MonoBehaviour
{
    public Il2CppReferenceArray<Transform> HideForOnline = new Il2CppReferenceArray<Transform>(0);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnable()
    {
    }
}

public class CustomPlayerMenu : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
    }
}

public class ColorChip : MonoBehaviour
{
}

public class PlayerTab : MonoBehaviour
{
    public Il2CppSystem.Collections.Generic.List<ColorChip> ColorChips = new Il2CppSystem.Collections.Generic.List<ColorChip>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnable()
    {
    }
}

public class LobbyBehaviour : MonoBehaviour
{
    public static LobbyBehaviour Instance;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
        Instance = this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FixedUpdate()
    {
    }
}

public class GameStartManager : MonoBehaviour
{
    public TextRenderer GameRoomName;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
        GameRoomName.Text = GANMLJCDGFH.LKMOFAMKMGE(AmongUsClient.Instance.GameId);
    }
}

/// <summary>The game code helpers.</summary>
public static class GANMLJCDGFH
{
    /// <summary>The game id as its six-letter code.</summary>
    public static string LKMOFAMKMGE(int gameId)
    {
        var code = new char[6];
        uint value = (uint)gameId;
        for (int i = 0; i < 6; i++)
        {
            code[i] = (char)('A' + value % 26);
            value /= 26;
        }
        return new string(code);
    }
}

public class TextBox : MonoBehaviour
{
    public string text = "";
    public TextRenderer outputText;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetText(string input)
    {
        text = input;
        outputText.Text = input;
    }
}

public class TranslationController : DestroyableSingleton<TranslationController>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetString(StringNames id, Il2CppReferenceArray<Il2CppSystem.Object> parts)
    {
        // The parts argument is ignored and no language table is consulted: the five ids listed
        // get fixed English text, and any other id gives its enum member name, or the plain number
        // for an undefined value such as 275.
        return id switch
        {
            StringNames.ExileTextPN or StringNames.ExileTextSN => (ExileController.Instance?.KLHCDCKJHKC?.JCLLONBMJCP ?? "") + (id == StringNames.ExileTextPN ? " was The Impostor." : " was not The Impostor."),
            StringNames.ImpostorsRemainP or StringNames.ImpostorsRemainS => "1 Impostor remains.",
            StringNames.NoExileSkip => "No one was ejected. (Skipped)",
            StringNames.NoExileTie => "No one was ejected. (Tie)",
            _ => id.ToString()
        };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetStringWithDefault(StringNames id, string defaultStr, Il2CppReferenceArray<Il2CppSystem.Object> parts)
    {
        return Enum.IsDefined(typeof(StringNames), id) ? GetString(id, parts) : defaultStr;
    }
}
