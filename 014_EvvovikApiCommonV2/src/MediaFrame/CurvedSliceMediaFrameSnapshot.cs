using System;
using System.Windows;
using Evvovik.Api.Common.V2.Media;
using Evvovik.Api.Common.V2.MediaFrame.Splines;

namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// A media frame snapshot for a transversal or sagittal curved slices (e.g. panoramic images).
    /// </summary>
    public class CurvedSliceMediaFrameSnapshot : MediaFrameSnapshot
    {
        /// <summary>An instance of the <see cref="CurvedSliceMediaFrameSnapshot"/> class.</summary>
        /// <param name="referencedFrame">The referencedFrame if this frame was created from an other frame otherwise Guid.Empty.</param>
        /// <param name="frameSize">The resolution of the frame in pixel.</param>
        /// <param name="panning">The panning of the frame.</param>
        /// <param name="contrast">The contrast value of the image.</param>
        /// <param name="brightness">The brightness of the image.</param>
        /// <param name="gamma">The gamma of the image.</param>
        /// <param name="mediaGuid">The guid of the media to which this snapshot belongs.</param>
        /// <param name="mediaDescriptorSummary">The summary of the media descriptor.</param>
        /// <param name="resolution">The resolution (pixel size) of the media frame.</param>
        /// <param name="sliceOrientation">The SliceOrientation of the frame.</param>
        /// <param name="splinePosition">A unique name which is needed to set the correct  parameters for different panoramic images.</param>
        public CurvedSliceMediaFrameSnapshot(Guid referencedFrame,
            Size frameSize,
            Vector panning,
            double contrast,
            double brightness,
            double gamma,
            Guid mediaGuid,
            IMediaDescriptorSummary mediaDescriptorSummary,
            double resolution,
            SliceOrientationForCurvedSliceMediaFrame sliceOrientation,
            SplinePosition splinePosition)
            : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaGuid,
                mediaDescriptorSummary, resolution)
        {
            // The orientation and spline position are stored as given and can be changed later
            // through their setters.
            SliceOrientation = sliceOrientation;
            SplinePosition = splinePosition;
        }

        /// <summary>
        /// The slice orientation of the frame.
        /// </summary>
        public SliceOrientationForCurvedSliceMediaFrame SliceOrientation { get; set; }

        /// <summary>
        /// A unique name which is needed to set the correct  parameters for different panoramic images.
        /// </summary>
        public SplinePosition SplinePosition { get; set; }
    }
}
