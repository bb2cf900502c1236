/*
 * Turns active-workflow changes into a highlighted main phase. At construction it subscribes to
 * the workflow manager's ActiveWorkflowChanged event and registers itself as the phase setter with
 * the indicator. On each change, the type of the active step selects a main phase. That phase is
 * stored, passed to the indicator and raised through ActiveMainWorkflowPhaseRefreshed. A step that
 * matches none of the types leaves the current phase unchanged and raises nothing.
 */
namespace Evvovik.Business.Sidexis3GApp.WorkspaceNavigation
{
    using System;
    using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
    using VelnoLin.Business.Model.Contracts.Workflow;

    /// <summary>
    /// signals <see cref="IWorkflowPhaseIndicator"/>, which main phase should be highlighted
    /// based on the active workflow info passed by <see cref="IWorkflowManager"/>.
    /// </summary>
    public class MainWorkflowPhaseModel : IMainWorkflowPhaseModel, IMainWorkflowPhaseControl, IWorkflowPhaseSetter
    {
        #region constructors and destructors

        public MainWorkflowPhaseModel(IWorkflowManager workflowManager, IWorkflowPhaseIndicator workflowPhaseIndicator)
        {
            workflowManager.ActiveWorkflowChanged += this.WorkflowManagerOnActiveWorkflowChanged;
            _workflowPhaseIndicator = workflowPhaseIndicator;
            workflowPhaseIndicator.RegisterAsWorkflowSetter(this);
        }

        #endregion

        private readonly IWorkflowPhaseIndicator _workflowPhaseIndicator;

        #region methods

        /// <summary>
        /// The checks run in order and the first match wins, so a step that matches several
        /// branches takes the earliest one. Several step types share a phase: media selection maps
        /// to PATIENTS_PHASE like patient selection. Device selection, indication and both FMX
        /// continue-or-retake steps map to EXPOSURE_PHASE.
        /// </summary>
        private void WorkflowManagerOnActiveWorkflowChanged(ActiveWorkflowChangedEventArgs activeWorkflowChangedEvent)
        {			
			var activeWorkflowStep = activeWorkflowChangedEvent.ActiveWorkflowStep;

            if (activeWorkflowStep is HomeWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.HOME_PHASE);
            }
            else if (activeWorkflowStep is PatientSelectionWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.PATIENTS_PHASE);
            }
            else if (activeWorkflowStep is MediaSelectionWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.PATIENTS_PHASE);
            }
            else if (activeWorkflowStep is DeviceSelectionWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.EXPOSURE_PHASE);
            }
            else if (activeWorkflowStep is IndicationWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.EXPOSURE_PHASE);
            }
		    // this is to handle the devices selection
		    else if (activeWorkflowStep is FmxContinueOrRetakeDeviceSelectionWorkflowStep || activeWorkflowStep is FmxContinueOrRetakeAcquisitionWorkflowStep)
		    {
		        ActivateMainWorkflowPhase(MainWorkflowPhases.EXPOSURE_PHASE);
		    }
            else if (activeWorkflowStep is ExaminationWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.EXAMINATION_PHASE);
            }
            else if (activeWorkflowChangedEvent.ActiveWorkflowStep is IPlanAndTreatWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.PLAN_AND_TREAT_PHASE);
            }
            else if (activeWorkflowStep is OutputOverviewWorkflowStep)
            {
                ActivateMainWorkflowPhase(MainWorkflowPhases.OUTPUT_PHASE);
            }
        }

        /// <summary>
        /// The property is set before the indicator and subscribers are notified, so code reading
        /// ActiveMainWorkflowPhase during those calls sees the new phase. Repeating the same phase
        /// is not filtered out and still notifies again.
        /// </summary>
        private void ActivateMainWorkflowPhase(MainWorkflowPhases phase)
        {
            //set the main phase state
            this.ActiveMainWorkflowPhase = phase;

            //trigger highlighting in ui elements
            _workflowPhaseIndicator.SetActiveWorkflowPhase(this, phase);

            //signal call chanign event
            ActiveMainWorkflowPhaseRefreshed?.Invoke(phase);
        }

        #endregion

        #region Implementation of IWorkflowPhaseSetter

        /// <summary>
        /// Raised after the indicator has been updated. It carries the phase just set and is
        /// skipped when there are no subscribers.
        /// </summary>
        public event Action<MainWorkflowPhases> ActiveMainWorkflowPhaseRefreshed;
        /// <summary>
        /// Null until the first step that maps to a phase arrives.
        /// </summary>
        public MainWorkflowPhases? ActiveMainWorkflowPhase { get; private set; }

        #endregion
    }
}
