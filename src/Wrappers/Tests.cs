using System.Collections.Generic;

namespace TownOfImpostors.Wrappers
{
    /// <summary>
    /// Immutable pair compared by value. Two instances are equal only when both components are
    /// equal under the default comparers.
    /// </summary>
    internal sealed class Tests<T, TT>
    {
        public T AssetTests { get; }
        public TT PatchTests { get; }

        public Tests(T value, TT order)
        {
            AssetTests = value;
            PatchTests = order;
        }

        public override bool Equals(object value)
        {
            Tests<T, TT> other = value as Tests<T, TT>;
            return other != null && EqualityComparer<T>.Default.Equals(AssetTests, other.AssetTests) && EqualityComparer<TT>.Default.Equals(PatchTests, other.PatchTests);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes both component hashes so equal pairs hash alike. unchecked lets the
                // multiplications wrap instead of throwing on overflow.
                return (1197792363 * -1521134295 + EqualityComparer<T>.Default.GetHashCode(AssetTests)) * -1521134295 + EqualityComparer<TT>.Default.GetHashCode(PatchTests);
            }
        }

        public override string ToString()
        {
            return string.Format("{{ value = {0}, order = {1} }}", AssetTests?.ToString(), PatchTests?.ToString());
        }
    }
}
