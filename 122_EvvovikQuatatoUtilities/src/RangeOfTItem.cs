using System;

namespace Evvovik.Quatato.Utilities
{
    /// <summary>
    /// A closed interval [Min, Max] of comparable values.
    /// </summary>
    public struct Range<TItem> where TItem : IComparable<TItem>
    {
        public Range(TItem min, TItem max)
        {
            Min = min;
            Max = max;
        }

        public TItem Min { get; }

        public TItem Max { get; }

        /// <summary>
        /// True if the value lies between Min and Max, both included.
        /// </summary>
        public bool ContainsValue(TItem value)
        {
            return value.CompareTo(Min) >= 0 && value.CompareTo(Max) <= 0;
        }
    }
}
