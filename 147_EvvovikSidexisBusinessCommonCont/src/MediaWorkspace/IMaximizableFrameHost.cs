/*
 * Declares maximizing one frame and demaximizing, with the maximized frame read back through
 * MaximizedFrame; DemaximizeFrame takes no frame argument.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    public interface IMaximizableFrameHost
    {
        void MaximizeFrame(IMediaFrameModel frame);

        void DemaximizeFrame();

        IMediaFrameModel MaximizedFrame { get; }
    }
}
