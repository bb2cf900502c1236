using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// The acquisition data of a medium.
    /// </summary>
    public interface IAcquisitionInfo
    {
        MediaFrameConfiguration MediaFrameConfiguration { get; }
    }
}
