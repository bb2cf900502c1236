using System;
using System.Windows;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// A media frame snapshot for a thick slice.
    /// </summary>
    public class ThickSliceMediaFrameSnapshot : MediaFrameSnapshot
    {
        /// <summary>
        /// Initializes an instance of the <see cref="ThickSliceMediaFrameSnapshot" /> class.
        /// </summary>
        /// <param name="referencedFrame">The referenced media frame in case the current media frame has been created to display features. Otherwise it is <see cref="Guid.Empty" />.</param>
        /// <param name="frameSize">The size of the media frame.</param>
        /// <param name="panning">The panning of the media frame.</param>
        /// <param name="contrast">The contrast of the media frame.</param>
        /// <param name="brightness">The brightness of the media frame.</param>
        /// <param name="gamma">The gamma of the media frame.</param>
        /// <param name="mediaGuid">The unique identifier of the media to which the snapshot belongs to.</param>
        /// <param name="mediaDescriptorSummary">The media descriptor summary</param>
        /// <param name="resolution">The resolution (pixel size) of the media frame</param>
        /// <param name="sliceOrientation">The orientation of the media frame</param>
        /// <param name="thickness">The thickness of the slice in mm.</param>
        public ThickSliceMediaFrameSnapshot(Guid referencedFrame,
            Size frameSize,
            Vector panning,
            double contrast,
            double brightness,
            double gamma,
            Guid mediaGuid,
            IMediaDescriptorSummary mediaDescriptorSummary,
            double resolution,
            SliceOrientationForThickSliceMediaFrame sliceOrientation,
            double thickness)
            : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaGuid,
                mediaDescriptorSummary, resolution)
        {
            // Thickness is in mm and not checked, so zero or a negative value is stored as given.
            SliceOrientation = sliceOrientation;
            Thickness = thickness;
        }

        /// <summary>
        /// The slice orientation of the frame.
        /// </summary>
        public SliceOrientationForThickSliceMediaFrame SliceOrientation { get; set; }

        /// <summary>
        /// The thickness of the slice.
        /// </summary>
        public double Thickness { get; set; }
    }
}
