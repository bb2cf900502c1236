using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    /// <summary>
    /// The outcome of restoring one frame of a workspace: the frame, or the error met.
    /// </summary>
    public sealed class FrameRestorationResult
    {
        public FrameRestorationResult(IMediaFrameModel frame)
        {
            Frame = frame ?? throw new ArgumentNullException(nameof(frame));
        }

        public FrameRestorationResult(WorkspaceRestorationIssue issue)
        {
            Issue = issue;
        }

        public IMediaFrameModel Frame { get; }

        public WorkspaceRestorationIssue? Issue { get; }

        public bool HasError => Frame == null;
    }
}
