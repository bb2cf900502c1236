using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// A frame inspecting the panorama curve region of a volume.
    /// </summary>
    public interface IMediaFramePanoramaInspectorModel : IMediaFrameVolProjection
    {
    }
}
