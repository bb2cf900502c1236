using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A closed interval [<see cref="Min"/>, <see cref="Max"/>] of comparable values.
    /// </summary>
    public class Range<T> : IEquatable<Range<T>> where T : IComparable<T>
    {
        /// <summary>An empty interval at the type's default value ([0, 0] for numbers).</summary>
        public Range()
        {
        }

        /// <summary>Throws <see cref="ArgumentException"/> when <paramref name="min"/> is greater than <paramref name="max"/>.</summary>
        public Range(T min, T max)
        {
            if (min != null && min.CompareTo(max) > 0)
            {
                throw new ArgumentException($"The minimum {min} is greater than the maximum {max}.", nameof(min));
            }

            Min = min;
            Max = max;
        }

        public T Min { get; }

        public T Max { get; }

        /// <summary>True when <paramref name="value"/> lies in [Min, Max], both ends included.</summary>
        public bool ContainsValue(T value)
        {
            return value != null && !IsNaN(value) && value.CompareTo(Min) >= 0 && value.CompareTo(Max) <= 0;
        }

        /// <summary>
        /// <paramref name="value"/> moved into the interval: Min when below, Max when above, else unchanged.
        /// A value that compares as neither (such as NaN) is returned unchanged.
        /// </summary>
        public T ClampValue(T value)
        {
            // NaN sorts below every number, so it is checked first and handed back as it is.
            if (value == null || IsNaN(value))
            {
                return value;
            }

            if (value.CompareTo(Min) < 0)
            {
                return Min;
            }

            if (value.CompareTo(Max) > 0)
            {
                return Max;
            }

            return value;
        }

        private static bool IsNaN(T value)
        {
            return (value is double d && double.IsNaN(d)) || (value is float f && float.IsNaN(f));
        }

        public bool Equals(Range<T> other)
        {
            return other != null && GetType() == other.GetType() &&
                   EqualityComparer<T>.Default.Equals(Min, other.Min) && EqualityComparer<T>.Default.Equals(Max, other.Max);
        }

        public override bool Equals(object obj) => Equals(obj as Range<T>);

        public override int GetHashCode()
        {
            unchecked
            {
                return (EqualityComparer<T>.Default.GetHashCode(Min) * 397) ^ EqualityComparer<T>.Default.GetHashCode(Max);
            }
        }

        public override string ToString() => $"[{Min}, {Max}]";
    }

    /// <summary>
    /// Factory for <see cref="Range{T}"/>.
    /// </summary>
    public static class Range
    {
        public static Range<T> Of<T>(T min, T max) where T : IComparable<T>
        {
            return new Range<T>(min, max);
        }
    }

    /// <summary>
    /// An interval with a default value that lies inside it.
    /// </summary>
    public class RangeWithDefault<T> : Range<T> where T : IComparable<T>
    {
        /// <summary>An empty interval at the type's default value, which is also the default value.</summary>
        public RangeWithDefault()
        {
        }

        /// <summary>Throws <see cref="ArgumentException"/> when <paramref name="defaultValue"/> lies outside [min, max].</summary>
        public RangeWithDefault(T min, T max, T defaultValue) : base(min, max)
        {
            if (!ContainsValue(defaultValue))
            {
                throw new ArgumentException($"The default value {defaultValue} lies outside [{min}, {max}].", nameof(defaultValue));
            }

            DefaultValue = defaultValue;
        }

        public T DefaultValue { get; }

        public override bool Equals(object obj)
        {
            return base.Equals(obj) && EqualityComparer<T>.Default.Equals(DefaultValue, ((RangeWithDefault<T>)obj).DefaultValue);
        }

        public override int GetHashCode() => base.GetHashCode() ^ EqualityComparer<T>.Default.GetHashCode(DefaultValue);

        public override string ToString() => $"[{Min}, {Max}] (default {DefaultValue})";
    }

    /// <summary>
    /// Factory for <see cref="RangeWithDefault{T}"/>.
    /// </summary>
    public static class RangeWithDefault
    {
        public static RangeWithDefault<T> Of<T>(T min, T max, T defaultValue) where T : IComparable<T>
        {
            return new RangeWithDefault<T>(min, max, defaultValue);
        }
    }
}
