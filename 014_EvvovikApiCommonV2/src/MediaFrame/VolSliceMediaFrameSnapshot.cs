using System;
using System.Windows;
using Evvovik.Api.Common.V2.Media;


namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// A media frame snapshot for a volume slice.
    /// </summary>
    public class VolSliceMediaFrameSnapshot : MediaFrameSnapshot
    {
        /// <summary>
        /// Initializes an instance of the <see cref="MediaFrameSnapshot"/> class.
        /// </summary>
        /// <param name="referencedFrame">The referenced media frame in case the current media frame has been created to display features. Otherwise it is <see cref="Guid.Empty"/>.</param>
        /// <param name="frameSize">The size of the media frame.</param>
        /// <param name="panning">The panning of the media frame.</param>
        /// <param name="contrast">The contrast of the media frame.</param>
        /// <param name="brightness">The brightness of the media frame.</param>
        /// <param name="gamma">The gamma of the media frame.</param>
        /// <param name="mediaGuid">The unique identifier of the media to which the snapshot belongs to.</param>
        /// <param name="mediaDescriptorSummary">The media descriptor summary</param>
        /// <param name="resolution">The resolution (pixel size) of the media frame</param>
        /// <param name="slice">The slice specification of the media frame.</param>
        /// <param name="sliceOrientation">The orientation of the media frame</param>
        public VolSliceMediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaGuid, IMediaDescriptorSummary mediaDescriptorSummary, double resolution, Slice slice, SliceOrientationForVolSliceMediaFrame sliceOrientation) : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaGuid, mediaDescriptorSummary, resolution)
        {
            // The Slice instance is kept by reference, and its settable members can be changed
            // after the snapshot is taken.
            Slice = slice;
            SliceOrientation = sliceOrientation;
        }

        /// <summary>
        /// The slice specification of the media frame.
        /// </summary>
        public Slice Slice { get; set; }

        /// <summary>
        /// The orientation of the media frame
        /// </summary>
        public SliceOrientationForVolSliceMediaFrame SliceOrientation { get; set; }
    }
}
