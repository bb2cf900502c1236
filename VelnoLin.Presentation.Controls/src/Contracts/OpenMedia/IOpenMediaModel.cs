using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;

namespace VelnoLin.Presentation.Controls.Contracts.OpenMedia
{
    /// <summary>
    /// The workspaces the selected media can be opened in, and opening them there.
    /// </summary>
    public interface IOpenMediaModel
    {
        /// <summary>Every registered workspace type that exists, whether the selection fits it or not, in registration order.</summary>
        IReadOnlyList<OpenMediaWorkspaceInfo> Workspaces { get; }

        /// <summary>The workspaces the current selection can be opened in; the first one is the preferred one.</summary>
        IReadOnlyList<OpenMediaWorkspaceInfo> SuitableNewWorkspaces { get; }

        /// <summary>Opens the selected media in <paramref name="workspace"/>.</summary>
        void Open(IWorkspaceInfo workspace);

        /// <summary>Raised when the workspaces or their suitability may have changed.</summary>
        event EventHandler WorkspacesChanged;

        /// <summary>Tells the views to read the workspaces again (after the selection changed): raises <see cref="WorkspacesChanged"/>.</summary>
        void Refresh();
    }
}
