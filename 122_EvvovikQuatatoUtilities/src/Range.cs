/*
 * Static helper that infers TItem and builds a Range<TItem> from min and max.
 */
using System;

namespace Evvovik.Quatato.Utilities
{
    public struct Range
    {
        public static Range<TItem> Of<TItem>(TItem min, TItem max) where TItem : IComparable<TItem>
        {
            return new Range<TItem>(min, max);
        }
    }
}
