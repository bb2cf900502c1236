
namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// Declares no members, so implementing it adds no obligations.
    /// </summary>
    public interface IMediaFrameVolSliceViewModel
    {
    }
}
