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
    }
}
