using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Opens the media selected in the open-media control in a workspace.
    /// </summary>
    public interface IOpenMediaModelAdapter
    {
        IEnumerable<ISelectedMediaModel> SelectedMediaModels { get; }

        void OpenSelectedMediaInWorkspace(IWorkspaceInfo workspace);
    }
}
