using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;

namespace Evvovik.Business.MediaManagement.Contracts
{
    /// <summary>
    /// The media selection: choosing media of the current patient and opening them in a workspace.
    /// </summary>
    public interface IMediaManagementModel : IMediaCatalogModelBase
    {
        bool IsDentalChartFDI { get; }

        bool IsDentalChartADA { get; }

        /// <summary>The workspaces the selected media can be opened in.</summary>
        IOpenMediaModel OpenMediaModel { get; }

        IEnumerable<ISelectedMediaModel> SelectedMediaModels { get; }

        /// <summary>Raised before the selection is replaced.</summary>
        event Action SelectedMediaModelsStateReseted;

        /// <summary>Raised after the selection was replaced.</summary>
        event Action SelectedMediaModelsChanged;

        void SelectMedia(IEnumerable<IMediaSummaryContainer> mediaSummaries);

        void DeselectAllMedia();

        /// <summary>Opens the selection in the preferred suitable workspace, if there is one.</summary>
        void OpenSuitableWorkspace();

        void OpenSelectedMediaInWorkspace(IWorkspaceInfo workspace);

        void OpenPatientSelectionWorkspace();

        void ShowMediaSelection();

        bool CanShowMediaSelection { get; }
    }
}
