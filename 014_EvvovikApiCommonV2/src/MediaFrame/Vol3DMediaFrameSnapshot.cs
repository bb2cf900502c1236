using System;
using System.Windows;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// A media frame snapshot for a 3D view.
    /// </summary>
    public class Vol3DMediaFrameSnapshot : MediaFrameSnapshot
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
        /// <param name="meshOpacity">The MeshOpacity value of a 3D view.</param>
        /// <param name="rotation">The rotation of the 3DView.</param>
        public Vol3DMediaFrameSnapshot(Guid referencedFrame, Size frameSize, Vector panning, double contrast, double brightness, double gamma, Guid mediaGuid, IMediaDescriptorSummary mediaDescriptorSummary, double resolution, double meshOpacity, Rotation rotation) : base(referencedFrame, frameSize, panning, contrast, brightness, gamma, mediaGuid, mediaDescriptorSummary, resolution)
        {
            // The Rotation instance is kept by reference and its angles are settable, so a shared
            // rotation changes every snapshot that holds it.
            Rotation = rotation;
            // MeshOpacity is stored unchecked; nothing limits it to the 0 to 1 range.
            MeshOpacity = meshOpacity;
        }

        /// <summary>
        /// The rotation of the media frame
        /// </summary>
        public Rotation Rotation { get; set; }

        /// <summary>
        /// Transparency of the isosurface.
        /// </summary>
        public double MeshOpacity { get; set; }
    }
}
