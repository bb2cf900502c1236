using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    /// <summary>The workspaces of one category (phase) in the open-media control.</summary>
    public class PhaseViewModel
    {
        public PhaseViewModel(WorkspaceCategoryInfo category, IReadOnlyList<WorkspaceViewModel> newWorkspaces)
        {
            Category = category;
            NewWorkspaces = newWorkspaces;
        }

        /// <summary>The category the workspaces were registered under; null for those registered without one.</summary>
        public WorkspaceCategoryInfo Category { get; }

        public IReadOnlyList<WorkspaceViewModel> NewWorkspaces { get; }
    }
}
