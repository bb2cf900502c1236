using System.Windows;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Distances in the canvas plane.
    /// </summary>
    public static class DistanceComputation
    {
        /// <summary>
        /// Distance of <paramref name="point"/> from the segment from <paramref name="start"/> to
        /// <paramref name="end"/>; <paramref name="segmentParameter"/> is where the nearest point
        /// lies on it (0 at the start, 1 at the end).
        /// </summary>
        public static double PointLineSegment2D(Point point, Point start, Point end, out double segmentParameter)
        {
            var segment = end - start;
            var lengthSquared = segment.LengthSquared;
            segmentParameter = lengthSquared > 0 ? (point - start) * segment / lengthSquared : 0;
            if (segmentParameter < 0) segmentParameter = 0;
            if (segmentParameter > 1) segmentParameter = 1;
            return (point - (start + segmentParameter * segment)).Length;
        }
    }
}
