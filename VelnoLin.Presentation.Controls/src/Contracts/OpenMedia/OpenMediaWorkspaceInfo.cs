using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;

namespace VelnoLin.Presentation.Controls.Contracts.OpenMedia
{
    /// <summary>A workspace type offered by the open-media control, with whether the selected media fit it.</summary>
    public sealed class OpenMediaWorkspaceInfo : IWorkspaceInfo
    {
        public OpenMediaWorkspaceInfo(IMediaWorkspacePrototype targetWorkspace, bool isSuitable, bool isPrefered)
        {
            TargetWorkspace = targetWorkspace;
            IsSuitable = isSuitable;
            IsPrefered = isPrefered;
        }

        public IMediaWorkspacePrototype TargetWorkspace { get; }

        public string LogicalTypeName => TargetWorkspace?.LogicalTypeName;

        /// <summary>The selected media can be opened in this workspace.</summary>
        public bool IsSuitable { get; }

        /// <summary>The workspace the media open in by default.</summary>
        public bool IsPrefered { get; }
    }
}
