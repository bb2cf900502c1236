using System;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.TypeMapping;

// Namespace VelnoLin.Tools.Extensions.Media as its callers use it; kept in this assembly because
// it needs WPF's Media3D types and the type mapper.
namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// A rectangle in 3D: corner P and the side vectors U and V (the far corner is P + U + V). The
    /// standard slice orientations are unit squares in volume coordinates (x to the patient's left,
    /// y to the back, z up); each flipped one is its unflipped one seen from the other side (U
    /// reversed).
    /// </summary>
    public struct OrientedRectangle : IEquatable<OrientedRectangle>
    {
        /// <summary>Axial, seen from above.</summary>
        public static readonly OrientedRectangle Axial = Create(new Point3D(0, 0, 0), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0));

        /// <summary>Axial, seen from below.</summary>
        public static readonly OrientedRectangle FlippedAxial = Create(new Point3D(1, 0, 0), new Vector3D(-1, 0, 0), new Vector3D(0, 1, 0));

        /// <summary>Coronal, seen from the front.</summary>
        public static readonly OrientedRectangle Coronal = Create(new Point3D(0, 0, 1), new Vector3D(1, 0, 0), new Vector3D(0, 0, -1));

        /// <summary>Coronal, seen from the back.</summary>
        public static readonly OrientedRectangle FlippedCoronal = Create(new Point3D(1, 0, 1), new Vector3D(-1, 0, 0), new Vector3D(0, 0, -1));

        /// <summary>Sagittal, seen from the right.</summary>
        public static readonly OrientedRectangle Sagittal = Create(new Point3D(0, 0, 1), new Vector3D(0, 1, 0), new Vector3D(0, 0, -1));

        /// <summary>Sagittal, seen from the left.</summary>
        public static readonly OrientedRectangle FlippedSagittal = Create(new Point3D(0, 1, 1), new Vector3D(0, -1, 0), new Vector3D(0, 0, -1));

        /// <summary>Stores and restores rectangles (e.g. a clipping plane in a view state).</summary>
        public static readonly GenericTypeMapper MetaDataMapper = CreateMapper();

        public Point3D P { get; set; }

        public Vector3D U { get; set; }

        public Vector3D V { get; set; }

        /// <summary>The unit normal U x V; NaN components when U and V are parallel.</summary>
        public Vector3D Normal
        {
            get
            {
                Vector3D normal = Vector3D.CrossProduct(U, V);
                normal.Normalize();
                return normal;
            }
        }

        /// <summary>The point at the rectangle's relative coordinates (0..1 along U and V).</summary>
        public Point3D PointAt(double u, double v) => P + u * U + v * V;

        public Point3D Center => PointAt(0.5, 0.5);

        /// <summary>A rectangle of the same place and axes.</summary>
        public OrientedRectangle Copy() => new OrientedRectangle { P = P, U = U, V = V };

        public bool Equals(OrientedRectangle other) => P.Equals(other.P) && U.Equals(other.U) && V.Equals(other.V);

        public override bool Equals(object obj) => obj is OrientedRectangle other && Equals(other);

        public override int GetHashCode()
        {
            unchecked
            {
                return (P.GetHashCode() * 397 ^ U.GetHashCode()) * 397 ^ V.GetHashCode();
            }
        }

        public static bool operator ==(OrientedRectangle left, OrientedRectangle right) => left.Equals(right);

        public static bool operator !=(OrientedRectangle left, OrientedRectangle right) => !left.Equals(right);

        public override string ToString() => $"OrientedRect. (P:{P} U:{U} V:{V})";

        private static OrientedRectangle Create(Point3D p, Vector3D u, Vector3D v) => new OrientedRectangle { P = p, U = u, V = v };

        private static GenericTypeMapper CreateMapper()
        {
            var mapper = new GenericTypeMapper();
            mapper.DefineMap<OrientedRectangle>(1, "OrientedRectangle", true)
                  .Prop(rectangle => rectangle.P)
                  .Prop(rectangle => rectangle.U)
                  .Prop(rectangle => rectangle.V);
            return mapper;
        }
    }
}
