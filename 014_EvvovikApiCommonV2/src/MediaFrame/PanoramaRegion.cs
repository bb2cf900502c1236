using System.Windows.Media.Media3D;

namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// Defines a region for a panorama frame in a panorama media.
    /// </summary>
    public class PanoramaRegion
    {
        ///<summary>
        /// Initializes an instance of the PanoramaRegion class.
        ///</summary>
        ///<param name="up">The center point of the slice in patient space.</param>
        ///<param name="thickness">The thickness of the slice</param>
        ///<param name="height">The height of the media frame</param>
        ///<returns>An instance of the PanoramaRegion class.</returns>
        public PanoramaRegion(Vector3D up, double thickness, double height)
        {
            // Values are stored as given; thickness and height are in mm.
            Up = up;
            Thickness = thickness;
            Height = height;
        }

        ///<summary>
        ///The center point of the slice in patient space.
        ///</summary>
        public Vector3D Up { get; }

        /// <summary>
        /// The thickness of the slice, in mm.
        /// </summary>
        public double Thickness { get; }

        /// <summary>
        /// The height of the media frame, in mm.
        /// </summary>
        public double Height { get; }
    }
}
