using VelnoLin.Tools.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Evvovik.Presentation.VolumeAdjustment.Tools
{
    /// <summary>
    /// Static class to help with handling the bounding boxes 
    /// </summary>
    public static class BoundingBoxVectorMath
    {
        /// <summary>
        /// Use this routine to find the offset to the bounding box world coordinates that a given offset will cause the bounding box to exceed.  Since there
        /// is a scaling and panning contract that prevents getting outside the bounds, we just need to limit the movement vector to be as close to the bound
        /// that we intersect with.
        /// </summary>
        /// <param name="points">The points to test for translation past the given Xmin, Xmax, Ymin, and Ymax.</param>
        /// <param name="translationVector">The vector that points will be moved by.</param>
        /// <param name="bounds">The bounds to confine the movement to.</param>
        /// <returns>A collection of vector movements that will be too long; prime for limiting to their worst cases.</returns>
        public static IEnumerable<Vector> LimitTranslationVectorsToBounds(this IEnumerable<Point> points, Vector translationVector, Rect bounds)
        {
            // Materialized once so the four edge passes below don't enumerate the source four
            // times.
            var list = points.ToList();

            // Xmin
            var returnList = list.Select(p => Intersects(p, p + translationVector, bounds.TopLeft, bounds.BottomLeft) - p).ToList();

            // Ymin
            returnList.AddRange(list.Select(p => Intersects(p, p + translationVector, bounds.TopLeft, bounds.TopRight) - p));

            // Ymax
            returnList.AddRange(list.Select(p => Intersects(p, p + translationVector, bounds.BottomLeft, bounds.BottomRight) - p));

            // Xmax
            returnList.AddRange(list.Select(p => Intersects(p, p + translationVector, bounds.TopRight, bounds.BottomRight) - p));

            // Holds four vectors per point, in order Xmin, Ymin, Ymax, Xmax. A pair that misses an
            // edge yields a zero vector, since Intersects then returns the start point.
            return returnList;
        }

        /// <summary>
        /// Finds where segment a1-a2 crosses segment b1-b2, returning a1 when they are parallel or
        /// the crossing lies outside either segment.
        /// </summary>
        public static Point Intersects(Point a1, Point a2, Point b1, Point b2)
        {
            var computedPoint = a1;
            var d = a2 - a1;
            var e = b2 - b1;
            // 2D cross product of the two directions; zero means the segments are parallel or
            // collinear.
            var f = d.X * e.Y - d.Y * e.X;

            if (f.AlmostEqual(0f))
            {
                return computedPoint;                    //parallel lines
            }

            var i = b1 - a1;
            // t is the fraction along a1-a2, u along b1-b2; both must lie in [0,1] for a real
            // crossing. Example: a1=(0,0), a2=(2,0), b1=(1,-1), b2=(1,1) gives t=0.5, u=0.5, point
            // (1,0).
            var t = (i.X * e.Y - i.Y * e.X) / f;
            if (t < 0)
            {
                return computedPoint;
            }

            if (t > 1)
            {
                return computedPoint;
            }

            var u = (i.X * d.Y - i.Y * d.X) / f;
            if (u < 0)
            {
                return computedPoint;
            }

            if (u > 1)
            {
                return computedPoint;
            }

            computedPoint = a1 + t * d;
            return computedPoint;
        }
    }

}
