using System;
using System.Windows;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// Represents a <see cref="MediaFrameSnapshot"/> that allows to display a PanoramaMedia.
    /// </summary>
    public class PanoramaMediaFrameSnapshot : MediaFrameSnapshot
    {
        /// <summary>
        /// Initializes an instance of the <see cref="PanoramaMediaFrameSnapshot" /> class.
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
        /// <returns>An instance of the <see cref="PanoramaMediaFrameSnapshot" /> class.</returns>
        public PanoramaMediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaGuid, IMediaDescriptorSummary mediaDescriptorSummary, double resolution) : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaGuid, mediaDescriptorSummary, resolution)
        {
        }
    }
}
