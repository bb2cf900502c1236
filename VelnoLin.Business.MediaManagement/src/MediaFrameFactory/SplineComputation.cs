using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.CppCliLib;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// The panorama curve of a region sampled about every <c>samplingDistance</c> along its arc: the
    /// curve through the region's control points (the Catmull-Rom spline the panorama frames use),
    /// turned by the spline's Z rotation and moved by its XY translation. Points across the curve
    /// are given in slab coordinates: y is the offset along the curve's normal, z the height.
    /// A region without a curve (fewer than two control points) gives no samples and length 0.
    /// </summary>
    public class SplineComputation : ISplineComputation
    {
        /// <summary>Samples taken to measure the curve before it is sampled by distance.</summary>
        private const int MeasuringSampleCount = 200;

        private readonly List<Point3D> _sampledPoints = new List<Point3D>();
        private readonly List<Vector3D> _sampledNormals = new List<Vector3D>();

        public SplineComputation(PanoramaRegion panoramaRegion, double samplingDistance)
        {
            if (double.IsNaN(samplingDistance) || samplingDistance <= 0)
                throw new ArgumentOutOfRangeException(nameof(samplingDistance), samplingDistance, "The sampling distance must be positive.");

            var spline = panoramaRegion?.Spline;
            if (spline == null || spline.ControlPoints.Count < 2)
                return;

            var placement = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), spline.RotationZ)).Value;
            placement.Translate(new Vector3D(spline.TranslationXY.X, spline.TranslationXY.Y, 0));

            var curve = new CatmullRomSpline(spline.ControlPoints.Select(placement.Transform), MeasuringSampleCount);
            // A curve of a whole number of sampling distances is not sampled once more for a
            // rounding error in its length.
            var sampleCount = Math.Max(2, (int)Math.Ceiling(curve.Length / samplingDistance - 1e-9) + 1);
            curve.Resample(sampleCount);

            _sampledPoints.AddRange(curve.SampledPoints);
            _sampledNormals.AddRange(curve.SampledNormals);
            Length = curve.Length;
        }

        /// <summary>The samples along the curve, first to last control point.</summary>
        public IList<Point3D> SampledPoints => _sampledPoints;

        /// <summary>The unit normals of the curve at the samples, in the axial plane.</summary>
        public IList<Vector3D> SampledNormals => _sampledNormals;

        public double Length { get; }

        /// <summary>
        /// The curve through <paramref name="roiPosition"/>: the panorama curve moved by the
        /// position's offset (y) along its normals, at the position's height (z).
        /// </summary>
        public IEnumerable<Point3D> CreateFreehandAnnotationPoints(Point3D roiPosition)
        {
            return OffsetCurve(roiPosition.Y, roiPosition.Z);
        }

        /// <summary>
        /// The outline of the slab at height <paramref name="depth"/>: out along the side
        /// <paramref name="halfThickness"/> behind the curve, back along the side as far in front,
        /// closed by repeating the first point. Empty without a curve.
        /// </summary>
        public IList<Point3D> CreatePointsForSplineHull(double halfThickness, double depth)
        {
            var hull = OffsetCurve(-halfThickness, depth);
            if (hull.Count == 0)
                return hull;

            var otherSide = OffsetCurve(halfThickness, depth);
            otherSide.Reverse();
            hull.AddRange(otherSide);
            hull.Add(hull[0]);
            return hull;
        }

        private List<Point3D> OffsetCurve(double offset, double z)
        {
            var points = new List<Point3D>(_sampledPoints.Count);
            for (var i = 0; i < _sampledPoints.Count; i++)
            {
                var point = _sampledPoints[i] + _sampledNormals[i] * offset;
                points.Add(new Point3D(point.X, point.Y, z));
            }

            return points;
        }
    }

    /// <summary>Creates <see cref="SplineComputation"/>s.</summary>
    public class SplineComputationFactory : ISplineComputationFactory
    {
        public ISplineComputation Create(PanoramaRegion panoramaRegion, double samplingDistance)
        {
            return new SplineComputation(panoramaRegion, samplingDistance);
        }
    }
}
