// Stand-in for the engine (UnityEngine): renderers, sprites, textures, physics bodies, time, input and UI events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public enum TextureFormat { ARGB32 = 5 }

    public class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
    }

    /// <summary>The engine's PNG loader: reads the width and height from the image header.</summary>
    public static class ImageConversion
    {
        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable)
        {
            // Unity's loader decodes PNG and JPG pixels; this one accepts only data whose bytes 1
            // to 3 spell PNG, reads just the big-endian width and height at bytes 16 to 23, and
            // keeps no pixels.
            if (data == null || data.Length < 24 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G') return false;
            tex.width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            tex.height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Material() { }
        public Material(Material source) { colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Renderer : Component
    {
        private Material ownMaterial;
        private bool instanced;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>As in the engine, reading it gives this renderer its own copy of an assigned material.</summary>
        public Material material
        {
            get { if (!instanced) { ownMaterial = ownMaterial == null ? new Material() : new Material(ownMaterial); instanced = true; } return ownMaterial; }
            set { ownMaterial = value; instanced = false; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; }
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class Animator : Behaviour { }

    public class Camera : Behaviour
    {
        public static Camera main { get; set; }
    }

    public struct LayerMask
    {
        public static int GetMask(UnhollowerBaseLib.Il2CppStringArray layerNames)
        {
            int mask = 0;
            // The bit comes from the name's hash modulo 31, not from the layer's index in the
            // project settings as in Unity, so masks differ from the engine's.
            foreach (var layer in layerNames) mask |= 1 << (Math.Abs(layer.GetHashCode()) % 31);
            return mask;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Unity measures deltaTime each frame and lets no code set it; here it is a settable value
        /// that starts at 0.02.
        /// </summary>
        public static float deltaTime { get; set; } = 0.02f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public enum KeyCode
    {
        Q = 113,
        X = 120,
        Z = 122,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Keypad0 = 256
    }

    public static class Input
    {
        /// <summary>The keys pressed this frame; the host's frame sets them.</summary>
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        public readonly List<Action> m_Calls = new List<Action>();
        public void AddListener(Action call) => m_Calls.Add(call);
        public void Invoke()
        {
            foreach (var call in m_Calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Button
    {
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }
    }
}

namespace UnityEngine
{
    public class AudioClip : Object { }

    public static class GUIUtility
    {
        /// <summary>
        /// A plain stored string here; in Unity it reads and writes the system clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; }
    }
}
