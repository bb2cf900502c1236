using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// A frame inspecting the panorama curve region of a volume.
    /// </summary>
    public interface IMediaFramePanoramaInspectorModel : IMediaFrameVolProjection
    {
        /// <summary>The region of the volume's panorama curve, the one the frame shows unless another is set; null before there is one.</summary>
        PanoramaRegion DefaultPanoramaRegion { get; }
    }
}
