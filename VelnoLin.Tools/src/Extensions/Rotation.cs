using System;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// The rotation of a volume view, as angles in degrees about its U, V and Z axes. Immutable:
    /// SetU, SetV and SetZ return a changed copy.
    /// </summary>
    public partial struct Rotation : IEquatable<Rotation>
    {
        public static readonly Rotation None = new Rotation(0, 0, 0);

        public Rotation(double u, double v, double z)
        {
            U = u;
            V = v;
            Z = z;
        }

        public double U { get; }

        public double V { get; }

        public double Z { get; }

        public Rotation SetU(double u) => new Rotation(u, V, Z);

        public Rotation SetV(double v) => new Rotation(U, v, Z);

        public Rotation SetZ(double z) => new Rotation(U, V, z);

        public bool Equals(Rotation other) => U.Equals(other.U) && V.Equals(other.V) && Z.Equals(other.Z);

        public override bool Equals(object obj) => obj is Rotation other && Equals(other);

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = U.GetHashCode();
                hash = (hash * 397) ^ V.GetHashCode();
                return (hash * 397) ^ Z.GetHashCode();
            }
        }

        public static bool operator ==(Rotation left, Rotation right) => left.Equals(right);

        public static bool operator !=(Rotation left, Rotation right) => !left.Equals(right);

        public override string ToString() => $"Rotation(U:{U} V:{V} Z:{Z})";
    }
}
