/*
 * Event data for an added workflow step, which the base class stores.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class WorkflowStepAddedEventArgs : CanPerformWorkflowChangedEventArgs
    {
        public WorkflowStepAddedEventArgs(IWorkflowStep step)
            : base(step)
        {
        }
    }
}
