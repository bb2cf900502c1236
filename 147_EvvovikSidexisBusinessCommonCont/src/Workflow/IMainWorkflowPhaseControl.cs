/*
 * Contract with an event that carries a MainWorkflowPhases value when the active phase is
 * refreshed.
 */
using System;
using VelnoLin.Business.Model.Contracts.Workflow;


namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IMainWorkflowPhaseControl
    {
        event Action<MainWorkflowPhases> ActiveMainWorkflowPhaseRefreshed;
    }
}
