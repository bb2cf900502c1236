using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// The frames to add to a workspace together with the workspace they come from.
    /// </summary>
    public sealed class AddFramesContext
    {
        private readonly IMediaWorkspaceBase _sourceWorkspace;

        public AddFramesContext(IEnumerable<IMediaFrameModel> frames, IMediaWorkspaceBase sourceWorkspace, bool tryDisableAutoLayout)
        {
            Frames = (frames ?? throw new ArgumentNullException(nameof(frames))).ToList();
            _sourceWorkspace = sourceWorkspace;
            TryDisableAutoLayout = tryDisableAutoLayout;
        }

        public IReadOnlyList<IMediaFrameModel> Frames { get; }

        public bool TryDisableAutoLayout { get; }

        /// <summary>
        /// The workspace the frames come from, or null when they come from no workspace.
        /// </summary>
        public IMediaWorkspaceBase TryGetSourceWorkspace() => _sourceWorkspace;
    }
}
