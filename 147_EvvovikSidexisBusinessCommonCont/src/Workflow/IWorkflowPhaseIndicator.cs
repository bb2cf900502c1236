using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

// Its callers import it from VelnoLin.Business.Model.Contracts.Workflow (beside IWorkflowPhaseSetter);
// it lives in this assembly because its phases are the MainWorkflowPhases declared here.
namespace VelnoLin.Business.Model.Contracts.Workflow
{
    /// <summary>
    /// Tells which main workflow phase is active. One object, the workflow phase setter, registers
    /// itself and sets the phase; everybody else reads it.
    /// </summary>
    public interface IWorkflowPhaseIndicator
    {
        /// <summary>
        /// Registers the object that sets the active phase from now on.
        /// </summary>
        void RegisterAsWorkflowSetter(IWorkflowPhaseSetter workflowPhaseSetter);

        /// <summary>
        /// Sets the active phase; only the registered setter may do so.
        /// </summary>
        void SetActiveWorkflowPhase(IWorkflowPhaseSetter workflowPhaseSetter, MainWorkflowPhases phase);

        /// <summary>
        /// The phase set last.
        /// </summary>
        MainWorkflowPhases GetActiveWorkflowPhase();
    }
}
