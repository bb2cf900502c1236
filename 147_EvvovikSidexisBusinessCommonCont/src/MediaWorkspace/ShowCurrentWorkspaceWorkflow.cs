using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// Shows the current workspace of the current media session. When the workspace belongs to a
    /// workspace phase (examination, plan and treat), it is shown by performing that phase's
    /// workflow step, so the active phase follows the shown workspace; any other workspace is shown
    /// directly.
    /// </summary>
    public class ShowCurrentWorkspaceWorkflow
    {
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly Func<IWorkflowManager> _workflowManager;

        /// <param name="mediaSessionManager">Gives the current session and its current workspace.</param>
        /// <param name="workflowManager">Resolved on use, because the workflow steps themselves use this workflow.</param>
        public ShowCurrentWorkspaceWorkflow(IMediaSessionManager mediaSessionManager, Func<IWorkflowManager> workflowManager)
        {
            _mediaSessionManager = mediaSessionManager ?? throw new ArgumentNullException(nameof(mediaSessionManager));
            _workflowManager = workflowManager ?? throw new ArgumentNullException(nameof(workflowManager));
        }

        /// <summary>
        /// Shows the current workspace.
        /// </summary>
        /// <returns>
        /// <c>false</c> when there is no current workspace, or when its phase step cannot be
        /// performed now; otherwise <c>true</c>.
        /// </returns>
        public bool TryExecute()
        {
            var workspace = _mediaSessionManager.CurrentMediaSession?.CurrentMediaWorkspace;
            if (workspace == null)
            {
                return false;
            }

            var workflowManager = _workflowManager();
            bool? performed = TryPerformOwningStep<ExaminationWorkflowStep>(workflowManager, workspace)
                              ?? TryPerformOwningStep<IPlanAndTreatWorkflowStep>(workflowManager, workspace);
            if (performed.HasValue)
            {
                return performed.Value;
            }

            workspace.Show();
            return true;
        }

        /// <summary>
        /// <c>null</c> when no registered step of type <typeparamref name="TStep"/> shows the
        /// workspace; else whether the step could be performed.
        /// </summary>
        private static bool? TryPerformOwningStep<TStep>(IWorkflowManager workflowManager, IMediaWorkspaceModel workspace)
            where TStep : IWorkflowStep
        {
            if (workflowManager == null)
            {
                return null;
            }

            var step = workflowManager.TryRetrieveWorkflowStep<TStep>() as WorkspaceAndPhaseWorkflowStepBase;
            if (step == null || !step.IsWorkspaceShownByStep(workspace))
            {
                return null;
            }

            if (!workflowManager.CanPerformWorkflowStep<TStep>())
            {
                return false;
            }

            workflowManager.PerformWorkflowStep<TStep>();
            return true;
        }
    }
}
