using VelnoLin.Shell.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Closes the application through the <see cref="CloseApplicationWorkflowStep"/>, so closing
    /// follows the same rules as every other workflow step.
    /// </summary>
    public class CloseApplicationWorkflow
    {
        private readonly IWorkflowManager _workflowManager;

        public CloseApplicationWorkflow(IWorkflowManager workflowManager)
        {
            _workflowManager = workflowManager;
        }

        /// <summary>
        /// Whether the close step can be performed now (the ordinary close, server not down).
        /// </summary>
        public bool CanExecute =>
            _workflowManager.CanPerformWorkflowStep<CloseApplicationWorkflowStep, CloseApplicationPayload>(new CloseApplicationPayload(false));

        /// <summary>
        /// Performs the close step if it can be performed; a null payload is the ordinary close.
        /// </summary>
        public void ExecuteIfPossible(CloseApplicationPayload payload = null)
        {
            var input = payload ?? new CloseApplicationPayload(false);
            if (!_workflowManager.CanPerformWorkflowStep<CloseApplicationWorkflowStep, CloseApplicationPayload>(input))
            {
                return;
            }

            _workflowManager.PerformWorkflowStep<CloseApplicationWorkflowStep, CloseApplicationPayload>(input);
        }
    }
}
