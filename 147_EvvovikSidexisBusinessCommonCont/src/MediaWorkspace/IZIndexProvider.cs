/*
 * Supplies an integer z-index for a given media frame model.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    public interface IZIndexProvider
    {
        int GetZIndex(IMediaFrameModel mediaFrame);
    }
}
