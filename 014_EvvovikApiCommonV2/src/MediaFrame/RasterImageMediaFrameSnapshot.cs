using System;
using System.Windows;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// This is the snapshot type for raster images, and it adds nothing to the base class. The
    /// shared base state is what the frame factory and the renderer work with, so this type is told
    /// apart from the others only by its runtime type. That follows the base class's rule that each
    /// snapshot type maps to exactly one media frame type.
    /// </summary>
    public class RasterImageMediaFrameSnapshot : MediaFrameSnapshot
    {
        /// <summary>
        /// Initialize a <see cref="MediaFrameSnapshot"/> instance.
        /// </summary>
        /// <param name="referencedFrame">The guid of the referenced frame.</param>
        /// <param name="frameSize">The <see cref="Size"/>.</param>
        /// <param name="panning">The <see cref="Vector"/>.</param>
        /// <param name="contrast">The contrast value.</param>
        /// <param name="brightness">The brightness value.</param>
        /// <param name="gamma">The gamma value.</param>
        /// <param name="mediaRootGuid">The <see cref="Guid"/> of the media root</param>
        /// <param name="mediaDescriptorSummary">The matching <see cref="IMediaDescriptorSummary"/>.</param>
        /// <param name="resolution">The resolution of the image.</param>
        public RasterImageMediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaRootGuid, IMediaDescriptorSummary mediaDescriptorSummary, double resolution)
            : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaRootGuid, mediaDescriptorSummary, resolution)
        {
        }
    }
}
