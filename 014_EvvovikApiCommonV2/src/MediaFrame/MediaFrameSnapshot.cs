using System;
using System.Windows;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// Represents a snapshot of a media frame.
    /// </summary>
    /// <remarks>It is guaranteed that each object of a media frame snapshot type corresponds to exactly one media frame type.</remarks>
    public abstract class MediaFrameSnapshot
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
        protected MediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaRootGuid, IMediaDescriptorSummary mediaDescriptorSummary, double resolution)
        {
            // The constructor stores every argument as given and checks none of them, so a null
            // summary or a zero frame size is kept as it is. Every property also has a public
            // setter, so a caller can change a snapshot after it is built, and the values need not
            // match the frame any more.
            ReferencedFrame = referencedFrame;
            // Size and Vector are WPF value types, so the frame size and panning stored here are
            // copies that later changes to the caller's variables do not affect.
            FrameSize = frameSize;
            Panning = panning;
            Contrast = contrast;
            Brightness = brightness;
            Gamma = gamma;
            // MediaRootGuid and MediaDescriptorSummary are two separate arguments, and nothing
            // here checks that the summary belongs to that media root.
            MediaRootGuid = mediaRootGuid;
            MediaDescriptorSummary = mediaDescriptorSummary;
            Resolution = resolution;
        }

        /// <summary>
        /// The guid of the media root.
        /// </summary>
        public Guid MediaRootGuid { get; set; }

        /// <summary>
        /// The <see cref="IMediaDescriptorSummary"/> of the media root guid.
        /// </summary>
        public IMediaDescriptorSummary MediaDescriptorSummary { get; set; }

        /// <summary>
        /// The guid of the referenced frame.
        /// </summary>
        public Guid ReferencedFrame { get; set; }

        /// <summary>
        /// The <see cref="System.Windows.Size"/>.
        /// </summary>
        public Size FrameSize { get; set; }

        /// <summary>
        /// The <see cref="Vector"/>.
        /// </summary>
        public Vector Panning { get; set; }

        /// <summary>
        /// The contrast value.
        /// </summary>        
        public double Contrast { get; set; }

        /// <summary>
        /// The brightness value.
        /// </summary>        
        public double Brightness { get; set; }

        /// <summary>
        /// The gamma value.
        /// </summary>        
        public double Gamma { get; set; }

        /// <summary>
        /// The resolution.
        /// </summary>        
        public double Resolution { get; set; }
    }
}
