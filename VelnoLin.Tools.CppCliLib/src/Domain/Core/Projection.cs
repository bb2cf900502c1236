using System.Windows;
using VelnoLin.Tools.CppCliLib;

namespace VelnoLin.Tools.Domain.Core
{
    /// <summary>
    /// Maps positions of a 2D projection image to view rays through 3D space. Sampling steps are
    /// in world units per pixel along the image axes (U, V) and along the ray (W).
    /// </summary>
    public abstract class Projection
    {
        protected Projection()
        {
            SamplingU = SamplingV = SamplingW = 1.0;
        }

        /// <summary>
        /// Depth of the projected slab along the rays.
        /// </summary>
        public double Thickness { get; set; }

        public double SamplingU { get; set; }

        public double SamplingV { get; set; }

        public double SamplingW { get; set; }

        /// <summary>
        /// The view ray for a continuous position in projection coordinates.
        /// </summary>
        public abstract Ray GetRay(Point position);

        /// <summary>
        /// The view ray for an image pixel.
        /// </summary>
        public abstract Ray GetRay(int x, int y);
    }
}
