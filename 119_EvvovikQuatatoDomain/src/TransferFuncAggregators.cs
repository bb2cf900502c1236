using System;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Ways to combine the colours of two transfer function elements whose ranges overlap at a
    /// value (first: the value so far, second: the next element's value).
    /// </summary>
    public static class TransferFuncAggregators
    {
        /// <summary>
        /// Channel by channel maximum, alpha included.
        /// </summary>
        public static readonly Func<ArgbColor, ArgbColor, ArgbColor> Max = (first, second) =>
            new ArgbColor(Math.Max(first.A, second.A), Math.Max(first.R, second.R), Math.Max(first.G, second.G), Math.Max(first.B, second.B));

        /// <summary>
        /// Channel by channel mean (rounded), so two neighbouring linear segments that meet at a
        /// control point keep that point's colour.
        /// </summary>
        public static readonly Func<ArgbColor, ArgbColor, ArgbColor> AggregateLinear = (first, second) =>
            new ArgbColor(Mean(first.A, second.A), Mean(first.R, second.R), Mean(first.G, second.G), Mean(first.B, second.B));

        /// <summary>
        /// Channel by channel maximum of red, green and blue; the alpha of the first colour is
        /// kept and the second one's discarded.
        /// </summary>
        public static readonly Func<ArgbColor, ArgbColor, ArgbColor> MaxRgbDiscardSecondA = (first, second) =>
            new ArgbColor(first.A, Math.Max(first.R, second.R), Math.Max(first.G, second.G), Math.Max(first.B, second.B));

        private static byte Mean(byte a, byte b)
        {
            return (byte)((a + b + 1) / 2);
        }
    }
}
