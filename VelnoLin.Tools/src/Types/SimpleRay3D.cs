using System;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A ray in 3D: a start point and a direction. A frame's display focus is such a ray (the
    /// focused point and the direction the frame looks along it).
    /// </summary>
    public struct SimpleRay3D : IEquatable<SimpleRay3D>
    {
        public SimpleRay3D(Point3D point, Vector3D direction)
        {
            Point = point;
            Direction = direction;
        }

        public Point3D Point { get; }

        public Vector3D Direction { get; }

        public bool Equals(SimpleRay3D other) => Point.Equals(other.Point) && Direction.Equals(other.Direction);

        public override bool Equals(object obj) => obj is SimpleRay3D other && Equals(other);

        public override int GetHashCode() => (Point.GetHashCode() * 397) ^ Direction.GetHashCode();

        public static bool operator ==(SimpleRay3D left, SimpleRay3D right) => left.Equals(right);

        public static bool operator !=(SimpleRay3D left, SimpleRay3D right) => !left.Equals(right);

        public override string ToString() => $"Ray(P:{Point} D:{Direction})";
    }
}
