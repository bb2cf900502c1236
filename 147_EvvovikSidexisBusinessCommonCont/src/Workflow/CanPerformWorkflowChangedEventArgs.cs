using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Names the workflow step whose ability to be performed has changed.
    /// </summary>
    public class CanPerformWorkflowChangedEventArgs : EventArgs
    {
        public CanPerformWorkflowChangedEventArgs(IWorkflowStep workflowStep)
        {
            WorkflowStep = workflowStep;
        }

        public IWorkflowStep WorkflowStep { get; }
    }
}
