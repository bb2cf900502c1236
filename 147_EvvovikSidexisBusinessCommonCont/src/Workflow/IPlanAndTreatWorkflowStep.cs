using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Marks a <see cref="IWorkflowStep"/> for Plan&amp;Treat to provide additional info
    /// to render this step differently in the workflow bar.
    /// </summary>
    public interface IPlanAndTreatWorkflowStep : IWorkflowStep
    {
        /// <summary>
        /// The Uri to a svg icon to show in the workflow bar
        /// </summary>
        public Uri IconUri { get; }

        /// <summary>
        /// The title of the step (required for a11y)
        /// </summary>
        public string Title { get; }
    }
}
