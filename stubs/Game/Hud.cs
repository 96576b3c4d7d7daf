// Stand-in for the game's own types: the HUD (HudManager, kill button, text, buttons, arrows, map, ping and version lines).
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DestroyableSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; set; }
    public static T PNHJJOPNHNC { get => Instance; set => Instance = value; }
}

public class HudManager : DestroyableSingleton<HudManager>
{
    public KillButtonManager KillButton;
    public ReportButtonManager ReportButton;
    public ChatController Chat;
    public MeshRenderer ShadowQuad;
    public RoomTracker roomTracker;
    public MapBehaviour MapPrefab;
    public KillOverlay KillOverlay;

    /// <summary>Opens the map, building it from the prefab the first time.</summary>
    public void OpenMap()
    {
        if (MapBehaviour.Instance == null && MapPrefab != null) MapBehaviour.Instance = Instantiate(MapPrefab, transform);
        MapBehaviour.Instance?.gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
    }

    /// <summary>
    /// Does nothing in this stub, whereas the game's HUD refreshes its elements every frame.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
    }
}

public class KillButtonManager : MonoBehaviour
{
    public SpriteRenderer renderer;
    public TextRenderer TimerText;
    public PlayerControl CurrentTarget;
    public bool isCoolingDown;

    /// <summary>Shows the time left; the button counts as cooling down while any is left.</summary>
    public void SetCoolDown(float timer, float maxTimer)
    {
        isCoolingDown = timer > 0f;
        TimerText.Text = isCoolingDown ? Mathf.CeilToInt(timer).ToString() : "";
    }

    public void SetTarget(PlayerControl target) => CurrentTarget = target;

    /// <summary>The local impostor kills the current target when the button is ready.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PerformKill()
    {
        var local = PlayerControl.LocalPlayer;
        if (isCoolingDown || CurrentTarget == null || local == null || local.JCLEEAHKPKG == null || !local.JCLEEAHKPKG.CIDDOFDJHJH || local.JCLEEAHKPKG.FGNJJFABIHJ) return;
        Game.RpcMurderPlayer(local, CurrentTarget);
        SetTarget(null);
    }
}

public class ReportButtonManager : MonoBehaviour
{
    public SpriteRenderer renderer;

    public void SetActive(bool isActive)
    {
        renderer.enabled = isActive;
    }
}

public class TextRenderer : MonoBehaviour
{
    public string Text = "";
    public Color Color = Color.white;
    public float scale = 1f;
    public bool Centered;
    public bool scaleToFit;
    public float maxWidth;
    public Object FontData;

    internal override void OnAdded()
    {
        if (GetComponent<MeshRenderer>() == null) AddComponent<MeshRenderer>();
    }

    /// <summary>
    /// Empty in this stub, so no text mesh is built, unlike the game's renderer, which rebuilds its
    /// mesh from the current text here.
    /// </summary>
    public void RefreshMesh()
    {
    }
}

public class TextTranslator : MonoBehaviour
{
}

public class PassiveButton : MonoBehaviour
{
    public Button.ButtonClickedEvent OnClick = new Button.ButtonClickedEvent();
    public UnityEvent OnMouseOver = new UnityEvent();
    public UnityEvent OnMouseOut = new UnityEvent();
}

public class ButtonBehavior : PassiveButton
{
    public void OnEnable()
    {
    }
}

public class AspectPosition : MonoBehaviour
{
    public enum FMKHPBKCONH
    {
        Left,
        LeftTop
    }

    public FMKHPBKCONH Alignment;
    public Vector3 DistanceFromEdge;

    public void AdjustPosition()
    {
        transform.localPosition = DistanceFromEdge;
    }
}

public class ArrowBehaviour : MonoBehaviour
{
    public Vector3 target;
    public SpriteRenderer image;
}

public class MapBehaviour : MonoBehaviour
{
    public static MapBehaviour Instance;
    public SpriteRenderer HerePoint;
}

public class RoomTracker : MonoBehaviour
{
    public PlainShipRoom LastRoom;
}

public class PlainShipRoom : MonoBehaviour
{
    public LGBKLKNAINN RoomId;
}

public class FollowerCamera : MonoBehaviour
{
    public bool Locked;
}

public class PingTracker : MonoBehaviour
{
    public TextRenderer text;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        // Always shows a fixed ping in this stub, unlike the game's tracker, which reports the
        // measured round-trip time to the server.
        text.Text = "Ping: 50 ms";
    }
}

public class VersionShower : MonoBehaviour
{
    public TextRenderer text;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
        text.Text = "v2021.3.5s";
    }
}
