using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;

namespace VelnoLin.Tools.Domain.Core
{
    /// <summary>
    /// A curved slab along a spline: ROI coordinate x is the arc length along the spline (from
    /// RoiStart to RoiEnd), the slab reaches Thickness/2 to both sides along the spline normal
    /// (shifted by RoiOffsetNormal) and spans Height along Z.
    /// </summary>
    public class SplineDefinedRoi : RegionOfInterest
    {
        public SplineDefinedRoi(SplineBase spline, double thickness, double height)
        {
            Spline = spline ?? throw new ArgumentNullException(nameof(spline));
            Thickness = thickness;
            Height = height;
            RoiStart = 0.0;
            RoiEnd = spline.Length;
        }

        public SplineBase Spline { get; set; }

        public double Thickness { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// Arc length where the ROI begins.
        /// </summary>
        public double RoiStart { get; set; }

        /// <summary>
        /// Arc length where the ROI ends.
        /// </summary>
        public double RoiEnd { get; set; }

        /// <summary>
        /// Shift of the slab centre along the spline normal.
        /// </summary>
        public double RoiOffsetNormal { get; set; }

        /// <summary>
        /// The spline parameter (0..1) at arc length <paramref name="roiCoord"/>; lengths outside
        /// the spline are clamped to its ends.
        /// </summary>
        public double RoiCoordToSplineParam(double roiCoord)
        {
            var points = Spline.SampledPoints;
            if (points.Count < 2 || roiCoord <= 0.0)
                return 0.0;
            double walked = 0.0;
            for (int i = 1; i < points.Count; i++)
            {
                var segment = (points[i] - points[i - 1]).Length;
                if (walked + segment >= roiCoord)
                {
                    var fraction = segment > 0 ? (roiCoord - walked) / segment : 0.0;
                    return Spline.SamplingIndexToParam(i - 1 + fraction);
                }
                walked += segment;
            }
            return 1.0;
        }

        public override double RoiRadius
        {
            get
            {
                var length = Math.Abs(RoiEnd - RoiStart);
                return 0.5 * Math.Sqrt(length * length + Thickness * Thickness + Height * Height);
            }
        }

        /// <summary>
        /// True if the point is within Thickness/2 of the sampled spline (measured in the XY plane
        /// from the nearest sample) and within 0..Height along Z.
        /// </summary>
        public override bool IsRoiPointInside(Point3D point)
        {
            if (point.Z < 0 || point.Z > Height)
                return false;
            var half = Thickness * 0.5;
            var points = Spline.SampledPoints;
            var normals = Spline.SampledNormals;
            for (int i = 0; i < points.Count; i++)
            {
                var centre = points[i] + normals[i] * RoiOffsetNormal;
                var dx = point.X - centre.X;
                var dy = point.Y - centre.Y;
                if (dx * dx + dy * dy <= half * half)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Corners of the box that holds the slab.
        /// </summary>
        public override IEnumerable<Point3D> GetCornerPoints()
        {
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            var half = Thickness * 0.5;
            var points = Spline.SampledPoints;
            var normals = Spline.SampledNormals;
            for (int i = 0; i < points.Count; i++)
            {
                foreach (var side in new[] { -half, half })
                {
                    var p = points[i] + normals[i] * (RoiOffsetNormal + side);
                    minX = Math.Min(minX, p.X);
                    minY = Math.Min(minY, p.Y);
                    maxX = Math.Max(maxX, p.X);
                    maxY = Math.Max(maxY, p.Y);
                }
            }
            var corners = new List<Point3D>(8);
            if (points.Count == 0)
                return corners;
            for (int i = 0; i < 8; i++)
                corners.Add(new Point3D((i & 1) != 0 ? maxX : minX, (i & 2) != 0 ? maxY : minY, (i & 4) != 0 ? Height : 0.0));
            return corners;
        }

        public new SplineDefinedRoi Clone()
        {
            return (SplineDefinedRoi)base.Clone();
        }
    }
}
