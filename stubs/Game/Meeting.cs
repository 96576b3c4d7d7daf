// Stand-in for the game's own types: the intro, meetings, exile, the kill animation and the end screen.
using System.Runtime.CompilerServices;
using UnityEngine;

public class IntroCutscene : MonoBehaviour
{
    public TextRenderer Title;
    public TextRenderer ImpostorText;
    public SpriteRenderer BackgroundBar;

    /// <summary>The intro coroutine object: the team shown and the cutscene it draws on.</summary>
    public class MDIMNFHLFBN
    {
        public IntroCutscene __4__this;
        public Il2CppSystem.Collections.Generic.List<PlayerControl> yourTeam;

        /// <summary>Shows the local player's team with the title of its side.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MoveNext()
        {
            bool impostor = PlayerControl.LocalPlayer.JCLEEAHKPKG.CIDDOFDJHJH;
            __4__this.Title.Text = impostor ? "Impostor" : "Crewmate";
            __4__this.Title.Color = impostor ? Color.red : new Color(0.55f, 0.98f, 1f, 1f);
            return false;
        }
    }
}

public class PlayerVoteArea : MonoBehaviour
{
    public byte TargetPlayerId;
    public TextRenderer NameText;
}

public class MeetingHud : MonoBehaviour
{
    /// <summary>Meeting states.</summary>
    public enum DDMMMDGMFIK
    {
        Discussion,
        Voted,
        Results,
        Proceeding
    }

    public static MeetingHud Instance;

    public UnhollowerBaseLib.Il2CppReferenceArray<PlayerVoteArea> DHCOPOOJCLN = new PlayerVoteArea[0];
    public DDMMMDGMFIK MJMOOPLLNPO;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
        Instance = this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CoIntro(GameData.OFKOJOKOOAK reporter, UnhollowerBaseLib.Il2CppReferenceArray<GameData.OFKOJOKOOAK> deadBodies)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Close()
    {
        if (Instance == this) Instance = null;
        Destroy(gameObject);
    }
}

public class ExileController : MonoBehaviour
{
    public static ExileController Instance;

    public GameData.OFKOJOKOOAK KLHCDCKJHKC;
    public string completeString;

    /// <summary>Shows the exiled player with the game's exile text; the screen ends by destroying itself.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Begin(GameData.OFKOJOKOOAK exiled, bool tie)
    {
        Instance = this;
        KLHCDCKJHKC = exiled;
        var translation = DestroyableSingleton<TranslationController>.Instance;
        if (exiled == null) completeString = translation.GetString(tie ? StringNames.NoExileTie : StringNames.NoExileSkip, null);
        else
        {
            bool impostor = exiled.CIDDOFDJHJH;
            completeString = translation.GetString(impostor ? StringNames.ExileTextPN : StringNames.ExileTextSN, null)
                + "\n" + translation.GetString(StringNames.ImpostorsRemainP, null);
            exiled.HGBCDDFNCAC?.Die(KAPJFCMEBJE.Exile);
        }
    }
}

public class KillAnimation : MonoBehaviour
{
    public AnimationClip BlurAnim;

    public static void SetMovement(PlayerControl source, bool canMove)
    {
    }
}

/// <summary>The HUD's kill overlay: it plays one kill animation over the screen of the player killed.</summary>
public class KillOverlay : MonoBehaviour
{
    public void ShowOne(GameData.OFKOJOKOOAK killer, GameData.OFKOJOKOOAK victim)
    {
        var animation = new GameObject("KillAnimation").AddComponent<OverlayKillAnimation>();
        animation.transform.SetParent(transform, false);
        animation.Begin(killer, victim);
    }
}

public class OverlayKillAnimation : MonoBehaviour
{
    /// <summary>The killer as drawn: colour, hat, skin and pet.</summary>
    public int KillerColorId;
    public uint KillerHatId;
    public uint KillerSkinId;
    public uint KillerPetId;

    /// <summary>Draws the killer from the killer's data.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Begin(GameData.OFKOJOKOOAK kInfo, GameData.OFKOJOKOOAK vInfo)
    {
        KillerColorId = kInfo.JFHFMIKFHGG;
        KillerHatId = kInfo.MFIOGLKPMGD;
        KillerSkinId = kInfo.LFDAHOFPIAM;
        KillerPetId = kInfo.GKFOHNJHFOE;
    }
}

/// <summary>One winner on the end screen.</summary>
public class KBEBEPNGKOD
{
    public string GEDNCGBDPKC;
    public bool IsImpostor;

    public KBEBEPNGKOD(GameData.OFKOJOKOOAK info)
    {
        GEDNCGBDPKC = info.JCLLONBMJCP;
        IsImpostor = info.CIDDOFDJHJH;
    }
}

/// <summary>Data carried from the round to the end screen: the winners and how the round ended.</summary>
public static class DIJKKMDMDCM
{
    public static Il2CppSystem.Collections.Generic.List<KBEBEPNGKOD> BDGOKPKHCNB = new Il2CppSystem.Collections.Generic.List<KBEBEPNGKOD>();
    public static JBJHCLOILBF NAGLJKKDGEM;
    public static KAPJFCMEBJE EBGJMGKCIFN;
}

public class EndGameManager : MonoBehaviour
{
    public TextRenderer WinText;
    public SpriteRenderer BackgroundBar;

    /// <summary>Sets up the end screen from the winners list.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BIGANIAENKO()
    {
        bool localWon = false;
        foreach (var winner in DIJKKMDMDCM.BDGOKPKHCNB)
            if (winner.GEDNCGBDPKC == PlayerControl.LocalPlayer?.JCLEEAHKPKG?.JCLLONBMJCP) localWon = true;
        WinText.Text = localWon ? "Victory" : "Defeat";
    }
}
