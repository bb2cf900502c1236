/*
 * Tracks which main workflow phase is active by watching step changes from the workflow manager.
 * The constructor subscribes to ActiveWorkflowChanged and registers this object with the phase
 * indicator as the setter. Each change is tested against the step types in turn, and the first
 * match sets the phase. Steps that match no test, such as registration, closing or export, leave
 * the previous phase unchanged.
 */
using VelnoLin.Business.Model.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;

namespace Evvovik.Business.Sidexis3GApp.WorkspaceNavigation;

public class MainWorkflowPhaseModel : IMainWorkflowPhaseModel, IMainWorkflowPhaseControl, IWorkflowPhaseSetter
{
    private readonly IWorkflowPhaseIndicator _workflowPhaseIndicator;
    public event Action<MainWorkflowPhases> ActiveMainWorkflowPhaseRefreshed;

    /// <summary>
    /// Null until the first step that maps to a phase becomes active.
    /// </summary>
    public MainWorkflowPhases? ActiveMainWorkflowPhase { get; private set; }

    public MainWorkflowPhaseModel(IWorkflowManager workflowManager, IWorkflowPhaseIndicator workflowPhaseIndicator)
    {
        workflowManager.ActiveWorkflowChanged += WorkflowManagerOnActiveWorkflowChanged;
        _workflowPhaseIndicator = workflowPhaseIndicator;
        _workflowPhaseIndicator.RegisterAsWorkflowSetter(this);
    }

    private void WorkflowManagerOnActiveWorkflowChanged(ActiveWorkflowChangedEventArgs activeWorkflowChangedEvent)
    {
        if (activeWorkflowChangedEvent.ActiveWorkflowStep is HomeWorkflowStep)
        {
            ActivateMainWorkflowPhase(MainWorkflowPhases.HOME_PHASE);
            return;
        }

        // Example: activating the media selection step sets PATIENTS_PHASE, the same phase as
        // patient selection.
        if (activeWorkflowChangedEvent.ActiveWorkflowStep is PatientSelectionWorkflowStep ||
            activeWorkflowChangedEvent.ActiveWorkflowStep is MediaSelectionWorkflowStep)
        {
            ActivateMainWorkflowPhase(MainWorkflowPhases.PATIENTS_PHASE);
            return;
        }

        if (activeWorkflowChangedEvent.ActiveWorkflowStep is DeviceSelectionWorkflowStep ||
            activeWorkflowChangedEvent.ActiveWorkflowStep is IndicationWorkflowStep ||
            activeWorkflowChangedEvent.ActiveWorkflowStep is FmxContinueOrRetakeDeviceSelectionWorkflowStep ||
            activeWorkflowChangedEvent.ActiveWorkflowStep is FmxContinueOrRetakeAcquisitionWorkflowStep)
        {
            ActivateMainWorkflowPhase(MainWorkflowPhases.EXPOSURE_PHASE);
            return;
        }

        if (activeWorkflowChangedEvent.ActiveWorkflowStep is ExaminationWorkflowStep)
        {
            ActivateMainWorkflowPhase(MainWorkflowPhases.EXAMINATION_PHASE);
            return;
        }

        // The media display step shows the media workspaces, which belong to no main phase.
        if (activeWorkflowChangedEvent.ActiveWorkflowStep is DisplayMediaWorkflowStep)
        {
            ActivateMainWorkflowPhase(MainWorkflowPhases.NoPhase);
            return;
        }

        // This is an interface test, so any step that implements IPlanAndTreatWorkflowStep selects
        // the plan-and-treat phase.
        if (activeWorkflowChangedEvent.ActiveWorkflowStep is IPlanAndTreatWorkflowStep)
        {
            ActivateMainWorkflowPhase(MainWorkflowPhases.PLAN_AND_TREAT_PHASE);
            return;
        }

        if (activeWorkflowChangedEvent.ActiveWorkflowStep is OutputOverviewWorkflowStep)
        {
            ActivateMainWorkflowPhase(MainWorkflowPhases.OUTPUT_PHASE);
        }
    }

    /// <summary>
    /// The property is set first, so the indicator and event handlers that read it see the new
    /// phase.
    /// </summary>
    private void ActivateMainWorkflowPhase(MainWorkflowPhases phase)
    {
        ActiveMainWorkflowPhase = phase;
        _workflowPhaseIndicator.SetActiveWorkflowPhase(this, phase);
        ActiveMainWorkflowPhaseRefreshed?.Invoke(phase);
    }
}
