using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaDisplay.Contracts
{
    /// <summary>
    /// One entry of the media workspace navigation list: an open workspace of the current session
    /// with its icon, title and the state of its close button.
    /// </summary>
    public interface IMediaWorkspaceNavigationItemViewModel : IReadOnlyViewModel<IMediaWorkspaceModel>
    {
        Uri Icon { get; }

        string Title { get; }

        /// <summary>
        /// Whether the workspace may be closed now.
        /// </summary>
        bool IsCloseEnabled { get; set; }

        /// <summary>
        /// Whether this is the only workspace open in the session.
        /// </summary>
        bool HasExaminationSingleWorkspace { get; set; }

        /// <summary>
        /// Why the workspace cannot be closed; shown while closing is disabled.
        /// </summary>
        string CloseWorkspaceDisabledToolTip { get; set; }
    }
}
