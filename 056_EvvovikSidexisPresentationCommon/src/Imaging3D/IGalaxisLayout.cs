using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D
{
    /// <summary>
    /// Layout containing the Galaxis media frames.
    /// </summary>
    public interface IGalaxisLayout : IImaging3DLayout
    {
        /// <summary>
        /// Lateral Slice-Stack Volume.
        /// </summary>
        IMediaFrameVolSliceCurvedModel LsaVolume { get; }

        /// <summary>
        /// Transverse Slice-Stack.
        /// </summary>
        IMediaFrameVolSliceCurvedModel TsaVolume { get; }

        /// <summary>
        /// Panorama volume.
        /// </summary>
        IMediaFrameVolPanoramaModel PanoramaVolume { get; }

        /// <summary>
        /// Panorama inspector.
        /// </summary>
        IMediaFramePanoramaInspectorModel PanoramaInspector { get; }

        /// <summary>
        /// Gets or sets the default <see cref="ISplineComputation"/>.
        /// </summary>
        ISplineComputation DefaultSplineComputation { get; set; }
    }
}
