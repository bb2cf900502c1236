using System;
using System.Windows.Media.Media3D;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.MediaFrame.Splines
{
    /// <summary>
    /// The <see cref="ISplineAdapter"/> is access point to splines.
    /// </summary>
    public interface ISplineAdapter
    {
        /// <summary>
        /// Retrieves all splines for the specified volume media summary.
        /// </summary>
        /// <param name="media">The guid of the media.</param>
        /// <returns>A <see cref="SplinesForMedia"/> object, if the media has splines, or null.</returns>
        SplinesForMedia GetSplines(Guid media);

        /// <summary>
        /// Retrieves the <see cref="SplinePosition"/> of a 3D-vector.
        /// </summary>
        /// <param name="media">The guid of the media.</param>
        /// <param name="positionInVolume">
        /// The <see cref="Point3D"/> represents the position on the cut surface of the volume.
        /// </param>
        /// <returns>
        /// A <see cref="SplinePosition"/> object if media has a valid spline, otherwise null.
        /// </returns>
        SplinePosition GetSplinePosition(Guid media, Point3D positionInVolume);
    }
}
