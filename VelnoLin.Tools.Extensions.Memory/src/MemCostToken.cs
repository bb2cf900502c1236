using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.Memory
{
    /// <summary>
    /// The memory one step of a workflow (loading a medium, creating a frame, opening a workspace)
    /// costs: the bytes it keeps once done (permanent) and the most bytes it holds at once while
    /// it runs (load peak, which includes the permanent bytes).
    /// </summary>
    public sealed class MemCostToken : IEquatable<MemCostToken>
    {
        public static readonly MemCostToken None = new MemCostToken(0, 0);

        /// <summary>
        /// A load peak below the permanent cost is raised to it: a step never holds less memory
        /// while running than it keeps afterwards.
        /// </summary>
        public MemCostToken(long permanentCostInByte, long loadPeakCostInByte)
        {
            if (permanentCostInByte < 0)
                throw new ArgumentOutOfRangeException(nameof(permanentCostInByte), permanentCostInByte, "A memory cost cannot be negative.");
            if (loadPeakCostInByte < 0)
                throw new ArgumentOutOfRangeException(nameof(loadPeakCostInByte), loadPeakCostInByte, "A memory cost cannot be negative.");

            PermanentCostInByte = permanentCostInByte;
            LoadPeakCostInByte = Math.Max(permanentCostInByte, loadPeakCostInByte);
        }

        public long PermanentCostInByte { get; }

        public long LoadPeakCostInByte { get; }

        /// <summary>
        /// The cost of running the steps one after another in the given order: the permanent bytes
        /// add up, and the peak is the highest point reached while each step runs on top of what
        /// the steps before it keep.
        /// </summary>
        public static MemCostToken Sum(IEnumerable<MemCostToken> tokens)
        {
            if (tokens == null)
                throw new ArgumentNullException(nameof(tokens));

            long permanent = 0;
            long peak = 0;
            foreach (MemCostToken token in tokens)
            {
                if (token == null)
                    continue;

                peak = Math.Max(peak, checked(permanent + token.LoadPeakCostInByte));
                permanent = checked(permanent + token.PermanentCostInByte);
            }

            return new MemCostToken(permanent, peak);
        }

        public bool Equals(MemCostToken other) =>
            other != null && PermanentCostInByte == other.PermanentCostInByte && LoadPeakCostInByte == other.LoadPeakCostInByte;

        public override bool Equals(object obj) => Equals(obj as MemCostToken);

        public override int GetHashCode() => (PermanentCostInByte.GetHashCode() * 397) ^ LoadPeakCostInByte.GetHashCode();

        public override string ToString() => $"MemCost(permanent {PermanentCostInByte} B, peak {LoadPeakCostInByte} B)";
    }
}
