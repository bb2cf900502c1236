using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// The bounds of everything in a scene: an axis-aligned box in world coordinates. Radius is
    /// half the box diagonal, the radius of the sphere around the centre that holds the box.
    /// </summary>
    public struct SceneExtent : IEquatable<SceneExtent>
    {
        public SceneExtent(Rect3D box)
        {
            Box = box;
        }

        public SceneExtent(Point3D min, Point3D max)
        {
            // max must not lie below min on any axis, because Size3D rejects negative sizes.
            var size = max - min;
            Box = new Rect3D(min, new Size3D(size.X, size.Y, size.Z));
        }

        public Rect3D Box { get; set; }

        /// <summary>
        /// An empty box yields the origin here and in Max and Center, and 0 for Radius.
        /// </summary>
        public Point3D Min => Box.IsEmpty ? new Point3D() : Box.Location;

        public Point3D Max => Box.IsEmpty ? new Point3D() : new Point3D(Box.X + Box.SizeX, Box.Y + Box.SizeY, Box.Z + Box.SizeZ);

        public Point3D Center => Box.IsEmpty ? new Point3D() : new Point3D(Box.X + Box.SizeX / 2, Box.Y + Box.SizeY / 2, Box.Z + Box.SizeZ / 2);

        /// <summary>
        /// A 2 x 3 x 6 box has diagonal 7 and radius 3.5.
        /// </summary>
        public double Radius => Box.IsEmpty ? 0.0 : 0.5 * Math.Sqrt(Box.SizeX * Box.SizeX + Box.SizeY * Box.SizeY + Box.SizeZ * Box.SizeZ);

        /// <summary>
        /// The points where the box edges cross the plane through <paramref name="pointOnPlane"/>
        /// with normal <paramref name="normal"/>, ordered around their centre (a convex polygon of
        /// 3 to 6 points); empty when the plane misses the box.
        /// </summary>
        public List<Point3D> GetIntersectionPointsWithPlane(Point3D pointOnPlane, Vector3D normal)
        {
            var result = new List<Point3D>();
            // A zero normal defines no plane, so the result is empty.
            if (Box.IsEmpty || normal.LengthSquared == 0)
                return result;

            // Bit 0 of the index picks the far X side, bit 1 Y and bit 2 Z. Corner 5 is far X,
            // near Y, far Z.
            var corners = new Point3D[8];
            for (int i = 0; i < 8; i++)
            {
                corners[i] = new Point3D(
                    Box.X + ((i & 1) != 0 ? Box.SizeX : 0.0),
                    Box.Y + ((i & 2) != 0 ? Box.SizeY : 0.0),
                    Box.Z + ((i & 4) != 0 ? Box.SizeZ : 0.0));
            }

            const double eps = 1e-9;
            for (int a = 0; a < 8; a++)
            {
                // Each edge joins two corners that differ in one bit. Starting only from the
                // corner with that bit clear visits each of the 12 edges once.
                for (int bit = 1; bit < 8; bit <<= 1)
                {
                    if ((a & bit) != 0)
                        continue;
                    int b = a | bit;
                    double da = Vector3D.DotProduct(corners[a] - pointOnPlane, normal);
                    double db = Vector3D.DotProduct(corners[b] - pointOnPlane, normal);
                    // Corners within eps of the plane are taken as they are. The crossing test
                    // below needs both ends beyond eps on opposite sides, so an edge ending on the
                    // plane adds no second point.
                    if (Math.Abs(da) < eps)
                        AddUnique(result, corners[a]);
                    if (Math.Abs(db) < eps)
                        AddUnique(result, corners[b]);
                    if ((da < -eps && db > eps) || (da > eps && db < -eps))
                    {
                        // The signs differ, so t lies strictly between 0 and 1. da = 2, db = -1
                        // gives t = 2/3.
                        double t = da / (da - db);
                        AddUnique(result, corners[a] + t * (corners[b] - corners[a]));
                    }
                }
            }

            // One or two points (the plane touches a corner or an edge) are returned unsorted.
            if (result.Count > 2)
                SortAroundCentre(result, normal);
            return result;
        }

        /// <summary>
        /// Exact Rect3D equality, with no tolerance.
        /// </summary>
        public bool Equals(SceneExtent other) => Box.Equals(other.Box);

        public override bool Equals(object obj) => obj is SceneExtent other && Equals(other);

        public override int GetHashCode() => Box.GetHashCode();

        public override string ToString() => $"SceneExtent({Box})";

        private static void AddUnique(List<Point3D> points, Point3D point)
        {
            foreach (var existing in points)
            {
                // Points closer than 1e-9 (squared distance 1e-18) count as one.
                if ((existing - point).LengthSquared < 1e-18)
                    return;
            }
            points.Add(point);
        }

        private static void SortAroundCentre(List<Point3D> points, Vector3D normal)
        {
            double cx = 0, cy = 0, cz = 0;
            foreach (var p in points)
            {
                cx += p.X;
                cy += p.Y;
                cz += p.Z;
            }
            var centre = new Point3D(cx / points.Count, cy / points.Count, cz / points.Count);
            var u = points[0] - centre;
            u.Normalize();
            var n = normal;
            n.Normalize();
            // u and v are perpendicular axes in the plane. Sorting by atan2 gives
            // counter-clockwise order seen from the side the normal points to, starting near -π.
            var v = Vector3D.CrossProduct(n, u);
            points.Sort((p, q) =>
            {
                var ap = Math.Atan2(Vector3D.DotProduct(p - centre, v), Vector3D.DotProduct(p - centre, u));
                var aq = Math.Atan2(Vector3D.DotProduct(q - centre, v), Vector3D.DotProduct(q - centre, u));
                return ap.CompareTo(aq);
            });
        }
    }
}
