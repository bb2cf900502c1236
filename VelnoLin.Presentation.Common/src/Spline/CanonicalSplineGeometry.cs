using System;
using System.Collections.Generic;
using System.Windows;

namespace VelnoLin.Presentation.Common.Spline
{
    /// <summary>
    /// Turns the points of a canonical (cardinal) spline into cubic Bezier segments. The curve
    /// passes through every point; at each point its tangent is <c>tension * (next - previous)</c>,
    /// so tension 0 gives straight lines and 0.5 the Catmull-Rom curve. An open curve uses its end
    /// points as their own outer neighbours; a closed one wraps around.
    /// </summary>
    public static class CanonicalSplineGeometry
    {
        /// <summary>
        /// The Bezier segments as triples (first control point, second control point, end point);
        /// the curve starts at <c>points[0]</c>. Fewer than two points give no segment.
        /// </summary>
        public static IList<Point[]> ComputeBezierSegments(IList<Point> points, double tension, bool isClosed)
        {
            if (points == null)
            {
                throw new ArgumentNullException(nameof(points));
            }

            var segments = new List<Point[]>();
            var count = points.Count;
            if (count < 2)
            {
                return segments;
            }

            var segmentCount = isClosed ? count : count - 1;
            for (var i = 0; i < segmentCount; i++)
            {
                var p0 = PointAt(points, i - 1, isClosed);
                var p1 = points[i];
                var p2 = PointAt(points, i + 1, isClosed);
                var p3 = PointAt(points, i + 2, isClosed);

                var control1 = new Point(p1.X + tension * (p2.X - p0.X) / 3, p1.Y + tension * (p2.Y - p0.Y) / 3);
                var control2 = new Point(p2.X - tension * (p3.X - p1.X) / 3, p2.Y - tension * (p3.Y - p1.Y) / 3);
                segments.Add(new[] { control1, control2, p2 });
            }

            return segments;
        }

        private static Point PointAt(IList<Point> points, int index, bool isClosed)
        {
            var count = points.Count;
            if (isClosed)
            {
                return points[((index % count) + count) % count];
            }

            return points[Math.Max(0, Math.Min(count - 1, index))];
        }
    }
}
