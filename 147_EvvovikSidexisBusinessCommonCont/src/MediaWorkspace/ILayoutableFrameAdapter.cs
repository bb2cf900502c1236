/*
 * Declares a check whether a workspace hosts layoutable frames, and three Try operations that
 * arrange its frames side by side, by tooth state, or overlapped.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    public interface ILayoutableFrameAdapter
    {
        bool IsLayoutableFrameHost(IMediaWorkspaceBase workspace);

        void TryArrangeFramesSideBySide(IMediaWorkspaceBase workspace);

        void TryArrangeFramesByToothState(IMediaWorkspaceBase workspace);

        void TryArrangeFramesOverlapped(IMediaWorkspaceBase workspace);
    }
}
