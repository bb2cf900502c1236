/*
 * Event data for a switch of the active workflow step. It holds the previously active step and the
 * new one, both fixed at construction.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class ActiveWorkflowChangedEventArgs
    {
        public ActiveWorkflowChangedEventArgs(
            IWorkflowStep previousActiveWorkflowStep,
            IWorkflowStep activeWorkflowStep)
        {
            PreviousActiveWorkflowStep = previousActiveWorkflowStep;
            ActiveWorkflowStep = activeWorkflowStep;
        }

        /// <summary>
        /// Private, so outside code must supply both steps through the public constructor.
        /// </summary>
        private ActiveWorkflowChangedEventArgs()
        {
        }

        public IWorkflowStep PreviousActiveWorkflowStep { get; private set; }

        public IWorkflowStep ActiveWorkflowStep { get; private set; }
    }
}
