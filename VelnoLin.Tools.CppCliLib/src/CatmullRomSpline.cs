using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// A uniform Catmull-Rom spline through all control points; every segment between two
    /// neighbouring control points takes an equal share of the parameter range 0..1. The end
    /// segments use the end points as their outer neighbours.
    /// </summary>
    public class CatmullRomSpline : SplineBase
    {
        public CatmullRomSpline(IEnumerable<Point3D> controlPoints, int numberOfSamples)
            : base(controlPoints, numberOfSamples)
        {
        }

        public override Point3D GetPoint(double param)
        {
            Locate(param, out var p0, out var p1, out var p2, out var p3, out var t);
            double t2 = t * t, t3 = t2 * t;
            // Catmull-Rom basis with factor 0.5. At t = 0 it gives p1 and at t = 1 it gives p2, so
            // the curve passes through every control point.
            return new Point3D(
                0.5 * (2 * p1.X + (-p0.X + p2.X) * t + (2 * p0.X - 5 * p1.X + 4 * p2.X - p3.X) * t2 + (-p0.X + 3 * p1.X - 3 * p2.X + p3.X) * t3),
                0.5 * (2 * p1.Y + (-p0.Y + p2.Y) * t + (2 * p0.Y - 5 * p1.Y + 4 * p2.Y - p3.Y) * t2 + (-p0.Y + 3 * p1.Y - 3 * p2.Y + p3.Y) * t3),
                0.5 * (2 * p1.Z + (-p0.Z + p2.Z) * t + (2 * p0.Z - 5 * p1.Z + 4 * p2.Z - p3.Z) * t2 + (-p0.Z + 3 * p1.Z - 3 * p2.Z + p3.Z) * t3));
        }

        /// <summary>
        /// Derivative with respect to t inside one segment. The derivative with respect to param is
        /// this times the segment count.
        /// </summary>
        public override Vector3D GetTangent(double param)
        {
            Locate(param, out var p0, out var p1, out var p2, out var p3, out var t);
            double t2 = t * t;
            return new Vector3D(
                0.5 * ((-p0.X + p2.X) + 2 * (2 * p0.X - 5 * p1.X + 4 * p2.X - p3.X) * t + 3 * (-p0.X + 3 * p1.X - 3 * p2.X + p3.X) * t2),
                0.5 * ((-p0.Y + p2.Y) + 2 * (2 * p0.Y - 5 * p1.Y + 4 * p2.Y - p3.Y) * t + 3 * (-p0.Y + 3 * p1.Y - 3 * p2.Y + p3.Y) * t2),
                0.5 * ((-p0.Z + p2.Z) + 2 * (2 * p0.Z - 5 * p1.Z + 4 * p2.Z - p3.Z) * t + 3 * (-p0.Z + 3 * p1.Z - 3 * p2.Z + p3.Z) * t2));
        }

        private void Locate(double param, out Point3D p0, out Point3D p1, out Point3D p2, out Point3D p3, out double t)
        {
            var points = ControlPoints;
            // Needs at least two control points.
            int segments = points.Count - 1;
            double scaled = Clamp(param) * segments;
            int segment = (int)scaled;
            // A param at the top of the range gives scaled == segments. It is kept in the last
            // segment with t = 1, so the last point is reached. With 5 points (4 segments), param
            // 0.6 gives scaled 2.4, segment 2 and t 0.4.
            if (segment >= segments)
                segment = segments - 1;
            t = scaled - segment;
            p1 = points[segment];
            p2 = points[segment + 1];
            // At either end the end point stands in for the missing outer neighbour.
            p0 = segment > 0 ? points[segment - 1] : p1;
            p3 = segment + 2 < points.Count ? points[segment + 2] : p2;
        }
    }
}
