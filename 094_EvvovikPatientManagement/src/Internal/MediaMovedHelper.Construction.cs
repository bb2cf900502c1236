using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.PatientManagement.Internal
{
    public partial class MediaMovedHelper
    {
        /// <summary>
        /// Every dependency is required, and the first null argument throws ArgumentNullException.
        /// </summary>
        public MediaMovedHelper(IMediaSessionManager sessionManager,
            IMediaWorkspaceSelectionStrategies selectionStrategies,
            ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow,
            ILoggerService loggerService)
        {
            _sessionManager = sessionManager ?? throw new ArgumentNullException(nameof(sessionManager));
            _selectionStrategies = selectionStrategies ?? throw new ArgumentNullException(nameof(selectionStrategies));
            _showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow ?? throw new ArgumentNullException(nameof(showCurrentWorkspaceWorkflow));
            // The logger is named after the runtime type, so a derived class logs under its own
            // name.
            _logger = (loggerService ?? throw new ArgumentNullException(nameof(loggerService))).GetLogger(GetType());
        }
    }
}
