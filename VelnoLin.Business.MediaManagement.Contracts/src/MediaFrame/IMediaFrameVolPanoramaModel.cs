using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// A volume frame showing the panorama reconstructed along the panorama curve.
    /// </summary>
    public interface IMediaFrameVolPanoramaModel : IMediaFrameVolProjection
    {
    }
}
