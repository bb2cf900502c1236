using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// The panorama curve of a volume: its up direction, thickness and height.
    /// </summary>
    public sealed class PanoramaRegion
    {
        public PanoramaRegion()
        {
        }

        /// <param name="normal">The up direction of the curved slab.</param>
        /// <param name="thickness">The thickness of the slab (mm).</param>
        /// <param name="width">The height of the slab along <paramref name="normal"/> (mm).</param>
        /// <param name="spline">The curve in the axial plane.</param>
        /// <param name="angleDeg">The offset (tilt, degrees) of the region of interest along the curve.</param>
        public PanoramaRegion(Vector3D normal, double thickness, double width, OwsSpline spline, double angleDeg)
        {
            Up = normal;
            Thickness = thickness;
            Height = width;
            Spline = spline;
            SplineRoiOffset = angleDeg;
        }

        public Vector3D Up { get; }

        public double Thickness { get; }

        public double Height { get; }

        public OwsSpline Spline { get; }

        public double SplineRoiOffset { get; }

        public PanoramaRegion Clone() => (PanoramaRegion)MemberwiseClone();

        /// <summary>This region with the slab thickness <paramref name="thickness"/>.</summary>
        public PanoramaRegion ChangeSplineThickness(double thickness)
        {
            return new PanoramaRegion(Up, thickness, Height, Spline, SplineRoiOffset);
        }

        /// <summary>This region with its curve moved by <paramref name="translationXY"/> (in place of the curve's translation).</summary>
        public PanoramaRegion ChangeSplineTranslation(Vector translationXY)
        {
            return ChangeSplineTransformation(translationXY, Spline?.RotationZ ?? 0);
        }

        /// <summary>This region with its curve turned by <paramref name="rotationZ"/> degrees about Z (in place of the curve's rotation).</summary>
        public PanoramaRegion ChangeSplineRotation(double rotationZ)
        {
            return ChangeSplineTransformation(Spline?.TranslationXY ?? new Vector(), rotationZ);
        }

        /// <summary>This region with the curve's translation and rotation replaced.</summary>
        public PanoramaRegion ChangeSplineTransformation(Vector translationXY, double rotationZ)
        {
            return new PanoramaRegion(Up, Thickness, Height, new OwsSpline(Spline?.ControlPoints, rotationZ, translationXY), SplineRoiOffset);
        }

        /// <summary>This region with a curve through <paramref name="controlPoints"/>, keeping the curve's rotation and translation.</summary>
        public PanoramaRegion SetControlPoints(IEnumerable<Point3D> controlPoints)
        {
            return new PanoramaRegion(Up, Thickness, Height, new OwsSpline(controlPoints, Spline?.RotationZ ?? 0, Spline?.TranslationXY ?? new Vector()), SplineRoiOffset);
        }
    }
}
