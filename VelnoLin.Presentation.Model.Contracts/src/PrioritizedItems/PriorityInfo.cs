using System;

namespace VelnoLin.Presentation.Model.Contracts.PrioritizedItems
{
    /// <summary>
    /// The priority of an item that is kept in order with others of its kind, such as the
    /// interactors of a media frame: a lower value comes first.
    /// </summary>
    public sealed class PriorityInfo : IComparable<PriorityInfo>
    {
        public PriorityInfo(double value)
        {
            Value = value;
        }

        public double Value { get; }

        /// <summary>Orders by <see cref="Value"/>; null comes first.</summary>
        public int CompareTo(PriorityInfo other)
        {
            return other == null ? 1 : Value.CompareTo(other.Value);
        }

        public override string ToString()
        {
            return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
