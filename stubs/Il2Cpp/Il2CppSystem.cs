// Stand-in for the Il2Cpp interop layer (Il2CppSystem): the game's copies of the .NET base types.
using System.IO;

namespace Il2CppSystem
{
    public class Object : UnhollowerBaseLib.Il2CppObjectBase { }

    public class Action<T>
    {
        private readonly System.Action<T> call;
        private Action(System.Action<T> call) { this.call = call; }
        public static implicit operator Action<T>(System.Action<T> call) => call == null ? null : new Action<T>(call);
        public void Invoke(T arg) => call(arg);
    }

    public class Comparison<T>
    {
        private readonly System.Func<T, T, int> call;
        private Comparison(System.Func<T, T, int> call) { this.call = call; }
        public static implicit operator Comparison<T>(System.Func<T, T, int> call) => new Comparison<T>(call);
        public int Invoke(T x, T y) => call(x, y);
    }
}

namespace Il2CppSystem.Collections.Generic
{
    /// <summary>
    /// A managed System list underneath, unlike the interop layer's list, which wraps a list living
    /// in the game's Il2Cpp runtime.
    /// </summary>
    public class List<T> : System.Collections.Generic.List<T>
    {
        public void Sort(Il2CppSystem.Comparison<T> comparison) => base.Sort(comparison.Invoke);
    }
}

namespace Il2CppSystem.IO
{
    public class BinaryReader : System.IO.BinaryReader
    {
        public BinaryReader(Stream input) : base(input) { }
    }

    public class BinaryWriter : System.IO.BinaryWriter
    {
        public BinaryWriter(Stream output) : base(output) { }
    }
}

namespace Il2CppSystem.Reflection
{
    public class MethodBase : Object { }
}
