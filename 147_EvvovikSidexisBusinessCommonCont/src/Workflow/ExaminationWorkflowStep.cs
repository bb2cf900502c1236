#region

using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

#endregion

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Examination step; it can only be performed while the current media session has a workspace
    /// in the category below.
    /// </summary>
    public class ExaminationWorkflowStep: WorkspaceAndPhaseWorkflowStepBase
    {
        #region Constants and Statics
        private const string WORKSPACE_CATEGORY = "Evvovik";
        #endregion

        #region Fields
        private readonly IMediaSessionManager _mediaSessionManager;
        private IWorkflowStepTerminationInterruptor<ExaminationWorkflowStep> _interruptor;
        #endregion

        #region Constructors
        public ExaminationWorkflowStep(IMediaSessionManager mediaSessionManager, IWorkflowStepTerminationInterruptor<ExaminationWorkflowStep> interruptor)
            : base(mediaSessionManager)
        {
            _mediaSessionManager = mediaSessionManager;
            _interruptor = interruptor;
        }
        #endregion

        #region Interface Implementations: WorkspaceAndPhaseWorkflowStepBase
        /// <summary>
        /// Checks if it is allowed to perform this workflow step.
        /// </summary>
        /// <returns><c>true</c> in case it is allowed, otherwise <c>false</c>.</returns>
        public override bool CanPerform()
        {
            // A null session or a session with no matching workspace both yield null, which means
            // the step cannot be performed.
            return TryGetWorkspaceToShow(_mediaSessionManager.CurrentMediaSession) != null;
        }

        /// <summary>
        /// Checks if it is allowed to terminate this workflow step.
        /// </summary>
        /// <returns><c>true</c> in case it is allowed, otherwise <c>false</c>.</returns>
        public override bool CanTerminate()
        {
            // Without an interruptor, termination is always allowed; otherwise the interruptor can
            // veto leaving the step.
            return _interruptor == null || _interruptor.CanTerminate();
        }   
        #endregion

        #region Interface Implementations
        protected override IMediaWorkspaceModelInternal TryGetWorkspaceToShow(IMediaSessionModel currentSession)
        {
            if (currentSession == null)
            {
                return null;
            }

            // prefer current workspace
            var currentWorkspace = currentSession.CurrentMediaWorkspace as IMediaWorkspaceModelInternal;
            // The active workspace wins when it matches, so the step does not switch the user to
            // another workspace of the same category.
            if (currentWorkspace != null && currentWorkspace.LogicalCategoryName == WORKSPACE_CATEGORY)
            {
                return currentWorkspace;
            }

            // any other workspace with the same category
            return currentSession.OpenMediaWorkspaces.OfType<IMediaWorkspaceModelInternal>().FirstOrDefault(mediaWorkspaceModelInternal => mediaWorkspaceModelInternal.LogicalCategoryName == WORKSPACE_CATEGORY);
        }
        #endregion
    }
}
