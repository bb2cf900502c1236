using System;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// The focus point of a panorama frame. Its region is the curved slab along the panorama
    /// curve: ROI x is the arc length along the curve, y the offset across the slab, z the height.
    /// The position always stays inside the slab.
    /// </summary>
    public class SplineRoiFocusPoint : OwsFocusPoint, ISplineRoiFocusPoint
    {
        /// <summary>Samples taken along a panorama curve.</summary>
        public const int SplineSampleCount = 200;

        /// <summary>A focus point without a region yet (see <see cref="ChangeRegionOfInterest"/>).</summary>
        public SplineRoiFocusPoint()
            : base(null, new Point3D())
        {
        }

        public SplineRoiFocusPoint(SplineDefinedRoi roi)
            : this(roi, roi == null ? new Point3D() : new Point3D((roi.RoiStart + roi.RoiEnd) / 2, 0, roi.Height / 2))
        {
        }

        public SplineRoiFocusPoint(SplineDefinedRoi roi, Point3D roiPosition)
            : base(roi, ClampToSlab(roi, roiPosition))
        {
        }

        /// <summary>The slab the position is given in; null before a region was set.</summary>
        public SplineDefinedRoi Roi => (SplineDefinedRoi)RoiBase;

        /// <summary>
        /// The focus point on the slab of <paramref name="panoramaRegion"/>, keeping its ROI
        /// position (moved into the new slab). <paramref name="pose"/> places the slab in the
        /// volume; none leaves it where the region gives it.
        /// </summary>
        public SplineRoiFocusPoint ChangeRegionOfInterest(PanoramaRegion panoramaRegion, Pose3D? pose = null)
        {
            if (panoramaRegion == null)
                throw new ArgumentNullException(nameof(panoramaRegion));

            var roi = ToSplineDefinedRoi(panoramaRegion);
            if (roi != null && pose.HasValue)
            {
                var matrix = roi.CurrentTransform.Matrix;
                matrix.Append(pose.Value.ToMatrix());
                roi.CurrentTransform = new Transformation(matrix);
            }

            return Roi == null && roi != null ? new SplineRoiFocusPoint(roi) : new SplineRoiFocusPoint(roi, RoiPosition);
        }

        /// <summary>
        /// The slab of a panorama region: the curve's control points turned by its Z rotation and
        /// moved by its XY translation, with the region's thickness and height, standing along the
        /// region's up direction. Null when the region has no curve (fewer than two points).
        /// </summary>
        public static SplineDefinedRoi ToSplineDefinedRoi(PanoramaRegion panoramaRegion)
        {
            if (panoramaRegion == null)
                throw new ArgumentNullException(nameof(panoramaRegion));

            var spline = panoramaRegion.Spline;
            if (spline == null || spline.ControlPoints.Count < 2)
                return null;

            var placement = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), spline.RotationZ)).Value;
            placement.Translate(new Vector3D(spline.TranslationXY.X, spline.TranslationXY.Y, 0));
            var controlPoints = spline.ControlPoints.Select(placement.Transform);

            var roi = new SplineDefinedRoi(new CatmullRomSpline(controlPoints, SplineSampleCount), panoramaRegion.Thickness, panoramaRegion.Height);
            roi.CurrentTransform = new Transformation(UpRotation(panoramaRegion.Up));
            return roi;
        }

        ISplineRoiFocusPoint ISplineRoiFocusPoint.ChangePosition(Point3D position) => (SplineRoiFocusPoint)ChangePosition(position);

        ISplineRoiFocusPoint ISplineRoiFocusPoint.ChangeRoiPosition(Point3D roiPosition) => (SplineRoiFocusPoint)ChangeRoiPosition(roiPosition);

        protected override Point3D ClampToRoi(Point3D roiPosition) => ClampToSlab(Roi, roiPosition);

        protected override OwsFocusPoint CreateCopy(Point3D roiPosition) => new SplineRoiFocusPoint(Roi, roiPosition);

        /// <summary>The rotation taking Z onto <paramref name="up"/> (identity for no or a Z up).</summary>
        private static Matrix3D UpRotation(Vector3D up)
        {
            var z = new Vector3D(0, 0, 1);
            if (up.LengthSquared <= 0 || double.IsNaN(up.LengthSquared))
                return Matrix3D.Identity;

            up.Normalize();
            var axis = Vector3D.CrossProduct(z, up);
            var angle = Vector3D.AngleBetween(z, up);
            if (axis.LengthSquared < 1e-12)
                return angle < 90 ? Matrix3D.Identity : new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), 180)).Value;

            return new RotateTransform3D(new AxisAngleRotation3D(axis, angle)).Value;
        }

        private static Point3D ClampToSlab(SplineDefinedRoi roi, Point3D p)
        {
            if (roi == null)
                return p;

            var halfThickness = Math.Abs(roi.Thickness) / 2;
            return new Point3D(
                Clamp(p.X, Math.Min(roi.RoiStart, roi.RoiEnd), Math.Max(roi.RoiStart, roi.RoiEnd)),
                Clamp(p.Y, -halfThickness, halfThickness),
                Clamp(p.Z, Math.Min(0, roi.Height), Math.Max(0, roi.Height)));
        }

        private static double Clamp(double value, double min, double max)
        {
            return double.IsNaN(value) ? value : Math.Max(min, Math.Min(max, value));
        }
    }
}
