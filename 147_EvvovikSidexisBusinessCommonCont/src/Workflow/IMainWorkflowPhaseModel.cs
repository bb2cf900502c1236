/*
 * Contract that exposes the active main workflow phase; the value is nullable so it can report
 * that no phase is active.
 */
using VelnoLin.Business.Model.Contracts.Workflow;


namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IMainWorkflowPhaseModel
    {
        MainWorkflowPhases? ActiveMainWorkflowPhase { get; }
    }
}
