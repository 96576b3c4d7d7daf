// Stand-in for the Il2Cpp interop layer (UnhollowerBaseLib): managed object pointers, interop arrays and icalls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnhollowerBaseLib
{
    /// <summary>Base of every interop object; its Pointer is a handle that leads back to the object.</summary>
    public class Il2CppObjectBase
    {
        private IntPtr pointer;

        public IntPtr Pointer
        {
            get
            {
                // Here the pointer is a GCHandle made on first read, which FromPointer turns back
                // into this object; in Unhollower it is the address of the game's native object.
                if (pointer == IntPtr.Zero) pointer = GCHandle.ToIntPtr(GCHandle.Alloc(this));
                return pointer;
            }
        }

        internal static T FromPointer<T>(IntPtr ptr) where T : class => GCHandle.FromIntPtr(ptr).Target as T;
    }

    public class Il2CppArrayBase<T> : Il2CppObjectBase, IEnumerable<T>
    {
        protected readonly T[] items;
        public Il2CppArrayBase(T[] items) { this.items = items; }
        public int Length => items.Length;
        public int Count => items.Length;
        public T this[int index] { get => items[index]; set => items[index] = value; }
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        internal T[] ToManaged() => items;
    }

    public class Il2CppStructArray<T> : Il2CppArrayBase<T>
    {
        public Il2CppStructArray(T[] items) : base(items) { }
        public Il2CppStructArray(long size) : base(new T[size]) { }
        public static implicit operator Il2CppStructArray<T>(T[] items) => new Il2CppStructArray<T>(items);
    }

    public class Il2CppReferenceArray<T> : Il2CppArrayBase<T>
    {
        public Il2CppReferenceArray(T[] items) : base(items) { }
        public Il2CppReferenceArray(long size) : base(new T[size]) { }
        public static implicit operator Il2CppReferenceArray<T>(T[] items) => new Il2CppReferenceArray<T>(items);
    }

    public class Il2CppStringArray : Il2CppArrayBase<string>
    {
        public Il2CppStringArray(string[] items) : base(items) { }
        public static implicit operator Il2CppStringArray(string[] items) => new Il2CppStringArray(items);
    }

    public static class IL2CPP
    {
        private delegate bool LoadImageCall(IntPtr tex, IntPtr data, bool markNonReadable);

        /// <summary>Resolves an engine internal call by name; only the image loader is served.</summary>
        public static T ResolveICall<T>(string signature) where T : Delegate
        {
            // Any other signature throws here, while Unhollower resolves any engine internal call
            // by name; the served call turns its pointer arguments back into the managed texture
            // and byte array.
            if (signature != "UnityEngine.ImageConversion::LoadImage") throw new ArgumentException("Unknown icall " + signature);
            LoadImageCall call = (tex, data, markNonReadable) => UnityEngine.ImageConversion.LoadImage(
                Il2CppObjectBase.FromPointer<UnityEngine.Texture2D>(tex),
                Il2CppObjectBase.FromPointer<Il2CppStructArray<byte>>(data).ToManaged(),
                markNonReadable);
            return (T)Delegate.CreateDelegate(typeof(T), call.Target, call.Method);
        }
    }
}
