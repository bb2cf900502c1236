using System;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// A size in whole pixels (X wide, Y high).
    /// </summary>
    public struct Dimension : IEquatable<Dimension>
    {
        public Dimension(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Dimension is a struct. Setting X or Y on a copy, such as a value read from a property,
        /// leaves the original unchanged.
        /// </summary>
        public int X { get; set; }

        public int Y { get; set; }

        /// <summary>
        /// Zero or negative in either direction counts as empty, so 0x5 is empty.
        /// </summary>
        public bool IsEmpty => X <= 0 || Y <= 0;

        public bool Equals(Dimension other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is Dimension other && Equals(other);

        /// <summary>
        /// Equal sizes give equal hashes. X is scaled before mixing, so 3x5 and 5x3 hash
        /// differently (1186 and 1986).
        /// </summary>
        public override int GetHashCode() => (X * 397) ^ Y;

        public static bool operator ==(Dimension left, Dimension right) => left.Equals(right);

        public static bool operator !=(Dimension left, Dimension right) => !left.Equals(right);

        public override string ToString() => $"{X}x{Y}";
    }
}
