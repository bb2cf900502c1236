using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Represents a 2D projection of the 3D space based on a <see cref="SplineDefinedRoi"/>.
    /// Pixelwise view rays are parallel to surface normals along the <see cref="SplineDefinedRoi"/>. I.e. the model volume is routed along the <see cref="SplineDefinedRoi"/>'s <see cref="BSplineCurve"/> .
    /// </summary>
    public class SplineDefinedProjection<TRoiType> : Projection
        where TRoiType : SplineDefinedRoi
    {
        #region Properties
        /// <summary>
        /// <see cref="SplineDefinedRoi"/> spanning this projection.
        /// </summary>
        public TRoiType Roi { get; private set; }

        #endregion
        #region Constructors
        /// <summary>
        /// Creates a new <see cref="SplineDefinedProjection{TRoiType}"/> instance.
        /// </summary>
        /// <param name="roi"><see cref="SplineDefinedRoi"/> spanning this projection.</param>
        public SplineDefinedProjection(TRoiType roi)
        {
            Roi = roi;
        }

        #endregion
        /// <summary>
        /// Builds the view ray for a continuous ROI coordinate; only position.X is used, so every
        /// row of a column shares one ray.
        /// </summary>
        public override Ray GetRay(Point position)
        {
            Ray ray = new Ray();
            Matrix3D m = Roi.CurrentTransform.GetFinalMatrix();
            var splineParam = Roi.RoiCoordToSplineParam(position.X);
            // The normal is scaled by Thickness before transforming, so the direction's length
            // equals the slab thickness in world units.
            var normalAtPoint = m.Transform(Roi.Thickness * Roi.Spline.GetNormal(splineParam));
            var splinePointAtPoint = m.Transform(Roi.Spline.GetPoint(splineParam));
            // Starting half a normal back centers the ray on the spline point, so it spans the
            // full thickness, from -Thickness/2 to +Thickness/2.
            ray.Start = (splinePointAtPoint - 0.5 * normalAtPoint);
            ray.Direction = normalAtPoint;
            return ray;
        }

        public override Ray GetRay(int x, int y)
        {
            // Integer pixel lookup always throws; callers need the Point overload or a ray
            // sampler.
            throw new NotSupportedException("Get ray is not supported.");
        }

        public SplineDefinedProjectionRaySampler<TRoiType> GetRaySampler(double startZ, double height, double heightSampling, double samplingAlongRay, Matrix3D additionalTransform)
        {
            return new SplineDefinedProjectionRaySampler<TRoiType>(Roi, startZ, height, heightSampling, samplingAlongRay, additionalTransform);
        }

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>A cloned object.</returns>
        public SplineDefinedProjection<SplineDefinedRoi> Clone()
        {
            // A memberwise copy is used when TRoiType is exactly SplineDefinedRoi; for any other
            // generic argument a new projection is built around the ROI with the same settings.
            var clone = MemberwiseClone() as SplineDefinedProjection<SplineDefinedRoi>
                ?? new SplineDefinedProjection<SplineDefinedRoi>(Roi) { Thickness = Thickness, SamplingU = SamplingU, SamplingV = SamplingV, SamplingW = SamplingW };

            // The ROI gets its own clone so the copy's ROI is separate from this one's.
            clone.Roi = Roi.Clone();

            return clone;
        }
    }
}
