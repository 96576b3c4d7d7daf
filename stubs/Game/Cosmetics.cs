// Stand-in for the game's own types: looks and movement (hats, pets, skins, physics, network transform, palette, sounds).
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>The colour palette.</summary>
public static class GLNPIJPGGNJ
{
    /// <summary>Colour names.</summary>
    public static UnhollowerBaseLib.Il2CppStructArray<StringNames> OCCIKHJPJPK = new StringNames[12];
    /// <summary>Short colour names.</summary>
    public static UnhollowerBaseLib.Il2CppStructArray<StringNames> BHKNAPNFGEB = new StringNames[12];
    /// <summary>Shadow colours.</summary>
    public static UnhollowerBaseLib.Il2CppStructArray<Color32> CHIIBPFJACF = new Color32[]
    {
        new Color32(122, 8, 56, 255), new Color32(9, 21, 142, 255), new Color32(10, 77, 46, 255), new Color32(172, 43, 174, 255),
        new Color32(180, 62, 21, 255), new Color32(195, 136, 34, 255), new Color32(30, 31, 38, 255), new Color32(132, 149, 192, 255),
        new Color32(59, 23, 124, 255), new Color32(94, 38, 21, 255), new Color32(36, 168, 190, 255), new Color32(21, 168, 66, 255)
    };
    /// <summary>Body colours.</summary>
    public static UnhollowerBaseLib.Il2CppStructArray<Color32> CALCLMEEPGL = new Color32[]
    {
        new Color32(198, 17, 17, 255), new Color32(19, 46, 210, 255), new Color32(17, 128, 45, 255), new Color32(238, 84, 187, 255),
        new Color32(240, 125, 13, 255), new Color32(246, 246, 87, 255), new Color32(63, 71, 78, 255), new Color32(215, 225, 241, 255),
        new Color32(107, 47, 188, 255), new Color32(113, 73, 30, 255), new Color32(56, 255, 221, 255), new Color32(80, 240, 57, 255)
    };
}

public class HatBehaviour : ScriptableObject
{
    public Sprite MainImage;
    public string ProductId;
    public int Order;
    public bool InFront;
    public bool NoBounce;
    public Vector2 ChipOffset;
}

public class HatManager : DestroyableSingleton<HatManager>
{
    public Il2CppSystem.Collections.Generic.List<HatBehaviour> AllHats = new Il2CppSystem.Collections.Generic.List<HatBehaviour>();
    public Il2CppSystem.Collections.Generic.List<PetBehaviour> AllPets = new Il2CppSystem.Collections.Generic.List<PetBehaviour>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public HatBehaviour GetHatById(uint hatId)
    {
        return hatId < AllHats.Count ? AllHats[(int)hatId] : null;
    }

    /// <summary>The pet with that id.</summary>
    public PetBehaviour BIEOOOMIPCN(uint petId)
    {
        return petId < AllPets.Count ? AllPets[(int)petId] : null;
    }
}

public class PetBehaviour : MonoBehaviour
{
    public SpriteRenderer rend;
    public SpriteRenderer shadowRend;
    public PlayerControl Source;
}

public class HatParent : MonoBehaviour
{
    public HatBehaviour Hat;
    public SpriteRenderer FrontLayer;
    public SpriteRenderer BackLayer;

    public void SetHat(uint hatId, int color)
    {
        Hat = DestroyableSingleton<HatManager>.Instance?.GetHatById(hatId);
        FrontLayer.sprite = Hat?.MainImage;
    }
}

public class SkinLayer : MonoBehaviour
{
    public SpriteRenderer layer;
    public uint SkinId;

    /// <summary>Shows the skin with that id, facing as given.</summary>
    public void MPEPCGDPFOD(uint skinId, bool flipX)
    {
        SkinId = skinId;
        layer.flipX = flipX;
    }
}

public class PlayerPhysics : MonoBehaviour
{
    /// <summary>The player this physics belongs to.</summary>
    public PlayerControl BADPLKHHINK;
    public SkinLayer Skin;
    public AnimationClip IdleAnim;
    /// <summary>The body's animator.</summary>
    public PowerTools.SpriteAnim NDIJGONKPMC;

    public void SetSkin(uint skinId)
    {
        Skin?.MPEPCGDPFOD(skinId, false);
    }

    public void ResetMoveState(bool stopCoroutines)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ResetAnimState()
    {
    }
}

public class CustomNetworkTransform : MonoBehaviour
{
    /// <summary>Where the body is seen by the others while it is dragged.</summary>
    public Vector2 HaxxMode;

    public void SnapTo(Vector2 position)
    {
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public void Halt()
    {
    }
}

public class SoundManager : MonoBehaviour
{
    public static SoundManager FODPBCKIIOM = new SoundManager();

    /// <summary>
    /// This stub's empty body plays nothing and ignores the clip, loop and volume, unlike the game,
    /// whose PlaySound plays the clip.
    /// </summary>
    public void PlaySound(AudioClip clip, bool loop, float volume)
    {
    }
}

/// <summary>Sound settings.</summary>
public static class NFONDPLFBCP
{
    /// <summary>Whether sound effects play.</summary>
    public static bool IMDPNBBIMCH() => false;
}

namespace PowerTools
{
    public class SpriteAnim : MonoBehaviour
    {
        public AnimationClip Clip;

        /// <summary>
        /// This stub only records the clip and ignores the speed, unlike the PowerTools animator,
        /// whose Play starts the clip at the given speed.
        /// </summary>
        public void Play(AnimationClip clip, float speed)
        {
            Clip = clip;
        }
    }
}
