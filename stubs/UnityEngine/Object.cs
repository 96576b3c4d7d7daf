// Stand-in for the engine (UnityEngine): the object model (objects, game objects, components, transforms).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object : UnhollowerBaseLib.Il2CppObjectBase
    {
        internal bool destroyed;

        internal object CloneRaw() => MemberwiseClone();

        public virtual string name { get; set; } = "";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && this == null;

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// Marks everything destroyed at once in this stub, whereas Unity defers destruction until
        /// after the current update loop, so DestroyImmediate below behaves no differently here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(Object obj)
        {
            if (obj is null) return;
            if (obj is GameObject go)
            {
                foreach (var o in go.AllInHierarchy())
                {
                    o.destroyed = true;
                    foreach (var c in o.components) c.destroyed = true;
                    GameObject.live.RemoveAll(g => ReferenceEquals(g, o));
                }
                go.transform.SetParent(null, false);
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return (T)original.CloneRaw();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = source.CloneTree(map);
            foreach (var pair in map.ToList())
            {
                if (pair.Value is Component comp) RemapFields(comp, map);
            }
            copy.transform.SetParent(parent, worldPositionStays);
            return (T)map[original];
        }

        private static void RemapFields(object target, Dictionary<object, object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsValueType) continue;
                    object value = f.GetValue(target);
                    if (value != null && map.TryGetValue(value, out var mapped)) f.SetValue(target, mapped);
                    // Serializable data (such as a range) is copied with the object, as the engine does.
                    else if (value != null && !(value is Object) && value.GetType().Assembly == typeof(Object).Assembly && value.GetType().Attributes.HasFlag(TypeAttributes.Serializable))
                        f.SetValue(target, typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null));
                }
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in GameObject.live.ToList())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T t) found.Add(t);
                foreach (var c in go.components) if (c is T tc) found.Add(tc);
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public Transform transform { get; private set; }
        public int layer { get; set; }
        public string tag { get; set; }
        public override string name { get; set; }

        public GameObject() : this("GameObject") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            live.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only flips the flag here; Unity also calls OnEnable or OnDisable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public static GameObject Find(string name) => live.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            c.gameObject = this;
            components.Add(c);
            c.OnAdded();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            AllInHierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        internal IEnumerable<GameObject> AllInHierarchy()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.AllInHierarchy()) yield return g;
        }

        internal GameObject CloneTree(Dictionary<object, object> map)
        {
            var copy = new GameObject(name) { layer = layer, tag = tag, active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.CopyFrom(transform);
            foreach (var c in components)
            {
                if (c is Transform) continue;
                var cc = (Component)c.CloneRaw();
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in transform.children)
            {
                var childCopy = child.gameObject.CloneTree(map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public override string name { get => gameObject?.name; set { if (gameObject != null) gameObject.name = value; } }
        public string tag { get => gameObject?.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T AddComponent<T>() where T : Component, new() => gameObject.AddComponent<T>();

        /// <summary>Runs when the component is added, as the engine's Awake and required components do.</summary>
        internal virtual void OnAdded() { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        /// <summary>
        /// These three rotation properties are independent of one another in this stub, unlike
        /// Unity, where eulerAngles, localEulerAngles and rotation are views of one rotation.
        /// </summary>
        public Vector3 eulerAngles { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Quaternion rotation { get; set; }

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        /// <summary>
        /// World position is the parent's position plus localPosition in this stub, unlike Unity,
        /// which also applies the parent's rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Matches only direct children by exact name here, unlike Unity's Transform.Find, which
        /// also accepts a slash-separated path to deeper descendants.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);

        public Transform FindChild(string name) => Find(name);

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>
        /// Only the position is kept when worldPositionStays is true in this stub; Unity also keeps
        /// world rotation and scale.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            eulerAngles = other.eulerAngles;
            localEulerAngles = other.localEulerAngles;
            rotation = other.rotation;
        }
    }
}

namespace UnityEngine
{
    public class ScriptableObject : Object { }
}
