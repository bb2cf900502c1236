using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.MediaFrame.Splines
{
    /// <summary>
    /// Contains splines which match a volume.
    /// </summary>
    public class SplinesForMedia
    {
        /// <summary>
        /// Initializes a SplinesForMedia object.
        /// </summary>
        /// <param name="panoramaSpline">
        /// A collection of <see cref="Spline"/> objects that determine the position and orientation of views
        /// with respect to a 3D image volume on a curved plane, in a well-defined manner.
        /// </param>
        public SplinesForMedia(IEnumerable<Spline> panoramaSpline)
        {
            // The sequence is kept by reference rather than copied, so a lazy or changing source
            // is enumerated again on every read, and a null argument becomes a null property.
            PanoramaSplines = panoramaSpline;
        }

        /// <summary>
        /// A collection of <see cref="Spline"/> objects that determine the position and orientation of views
        /// with respect to a 3D image volume on a curved plane, in a well-defined manner.
        /// </summary>
        public IEnumerable<Spline> PanoramaSplines { get; }
    }
}
