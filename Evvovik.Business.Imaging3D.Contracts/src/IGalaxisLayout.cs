using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Galaxis layout: panorama with its inspector and the transversal (TSA) and lateral (LSA)
    /// slice stacks along the panorama curve.
    /// </summary>
    public interface IGalaxisLayout : IImaging3DLayout
    {
        IMediaFrameVolSliceCurvedModel LsaVolume { get; }

        IMediaFrameVolSliceCurvedModel TsaVolume { get; }

        IMediaFrameVolPanoramaModel PanoramaVolume { get; }

        IMediaFramePanoramaInspectorModel PanoramaInspector { get; }

        /// <summary>
        /// The spline computation along the volume's panorama curve that places the curve
        /// annotations.
        /// </summary>
        ISplineComputation DefaultSplineComputation { get; set; }
    }
}
