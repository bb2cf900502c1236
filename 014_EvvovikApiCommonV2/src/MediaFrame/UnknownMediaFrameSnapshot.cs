using System;
using System.Windows;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// Class to use if the type of media frame is not known.
    /// </summary>
    public class UnknownMediaFrameSnapshot : MediaFrameSnapshot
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
        /// <param name="mediaGuid">The <see cref="Guid"/> of the media root</param>
        /// <param name="mediaDescriptorSummary">The matching <see cref="IMediaDescriptorSummary"/>.</param>
        /// <param name="resolution">The resolution of the image.</param>
        public UnknownMediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaGuid, IMediaDescriptorSummary mediaDescriptorSummary, double resolution)
            : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaGuid, mediaDescriptorSummary, resolution)
        {
        }
    }
}
