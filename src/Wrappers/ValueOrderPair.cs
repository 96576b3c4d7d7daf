/*
 * Pairs a value with an ordering key, both fixed at construction. Two pairs are equal when both
 * parts match under the default comparers, and the hash combines both parts so that equal pairs
 * hash alike.
 */
using System.Collections.Generic;

namespace TownOfImpostors.Wrappers
{
    internal sealed class ValueOrderPair<TValue, TOrder>
    {
        public TValue Value { get; }
        public TOrder Order { get; }

        public ValueOrderPair(TValue value, TOrder order)
        {
            Value = value;
            Order = order;
        }

        public override bool Equals(object obj)
        {
            // The as-cast yields null for null or any other type, and both then compare unequal.
            ValueOrderPair<TValue, TOrder> other = obj as ValueOrderPair<TValue, TOrder>;
            return other != null && EqualityComparer<TValue>.Default.Equals(Value, other.Value) && EqualityComparer<TOrder>.Default.Equals(Order, other.Order);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiplications wrap instead of throwing. Because each step
                // multiplies before adding, swapping Value and Order usually changes the hash.
                return (1197792363 * -1521134295 + EqualityComparer<TValue>.Default.GetHashCode(Value)) * -1521134295 + EqualityComparer<TOrder>.Default.GetHashCode(Order);
            }
        }

        public override string ToString()
        {
            return string.Format("{{ value = {0}, order = {1} }}", Value?.ToString(), Order?.ToString());
        }
    }
}
