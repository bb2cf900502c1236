using System;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.Extensions
{
    /// <summary>
    /// A point of an anchored annotation in volume coordinates, with the normal of the view it was
    /// placed in.
    /// </summary>
    public struct MediaAnchor : IEquatable<MediaAnchor>
    {
        public MediaAnchor(Point3D position, Vector3D normal)
        {
            Position = position;
            Normal = normal;
        }

        public Point3D Position { get; }

        public Vector3D Normal { get; }

        public bool Equals(MediaAnchor other) => Position.Equals(other.Position) && Normal.Equals(other.Normal);

        public override bool Equals(object obj) => obj is MediaAnchor other && Equals(other);

        public override int GetHashCode() => unchecked((Position.GetHashCode() * 397) ^ Normal.GetHashCode());

        public override string ToString() => $"{Position} ({Normal})";
    }
}
