/*
 * Moves the active workflow step forward or backward in response to Next and Back, along a chain
 * of home, patient selection, registration, media or device selection, media display or
 * examination, plan-and-treat and output overview. Each move first asks the workflow manager
 * whether the target step can be performed and only then performs it. Both methods return true
 * only when a step was performed. Back from output overview depends on a step remembered by the
 * ActiveWorkflowChanged handler, so that handler and Back share the _backNavigationWorkflowStep
 * field.
 */
namespace Evvovik.Sidexis.Business.Common.Workflow
{
    using System;
    using System.Linq;

    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Tools;

    using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

    using Void = Evvovik.Sidexis.Business.Common.Contracts.Workflow.Void;

    public class KeyWorkflow : IKeyWorkflow
    {
        private readonly IWorkflowManager _workflowManager;
        /// <summary>
        /// The step Back returns to from output overview. It is written only by
        /// ActiveWorkflowChanged, and it stays null until examination, media display or
        /// plan-and-treat becomes active.
        /// </summary>
        private IWorkflowStep _backNavigationWorkflowStep;

        public KeyWorkflow(IWorkflowManager workflowManager)
        {
            _workflowManager = workflowManager;
            // Without this subscription the remembered step would stay null, and Back from output
            // overview would always return false.
            _workflowManager.ActiveWorkflowChanged += ActiveWorkflowChanged;

            _backNavigationWorkflowStep = null;
        }

        /// <summary>
        /// The active step is tested against each known type in turn, and the first match decides
        /// the target. An unmatched step yields false.
        /// </summary>
        public bool Next()
        {
            var currentWorkflowStep = _workflowManager.ActiveWorkflowStep as HomeWorkflowStep;
            var addPatientStep = _workflowManager.ActiveWorkflowStep as PatientRegistrationWorkflowStep;

            if (currentWorkflowStep != null)
            {
                // Uses the overload that calls the manager's payload-less CanPerform and Perform,
                // so no Guid is passed.
                return TryPerformWorkflowStep<PatientSelectionWorkflowStep, Guid>();
            }

            if (addPatientStep != null)
            {
                return TryPerformWorkflowStep<PatientSelectionWorkflowStep, Guid>();
            }

            var pSelectWorkflowStep = _workflowManager.ActiveWorkflowStep as PatientSelectionWorkflowStep;

            if (pSelectWorkflowStep != null)
            {
                var patient = pSelectWorkflowStep.SelectedPatient;
                if (patient == null)
                {
                    return false;
                }

                // The deleted flag travels with the Guid so the registration step can act on it.
                // If registration cannot be performed, Next stops at patient selection.
                var payload = new RegisterPatientPayload(patient.Guid);
                payload.IsPatientDeleted = patient.IsDeleted;
                var patientIsRegistered = TryPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(payload);

                if (!patientIsRegistered)
                {
                    return false;
                }

                // Only navigate to media overview if past media are stored for the patient.
                var latestMediaDate = patient.LatestMediaDate;
                // Registration has already been performed at this point, so a false result from
                // either target below still leaves the registration step active.
                if (latestMediaDate != null)
                {
                    // Go to media selection step.
                    return this.TryPerformWorkflowStep<MediaSelectionWorkflowStep, Void>(null);
                }
                else
                {
                    // Patients without media will be directed towards device selection.
                    return this.TryPerformWorkflowStep<DeviceSelectionWorkflowStep, DeviceSelectionPayload>(null);
                }
            }

            var mediaSelectionWorkflowStep = _workflowManager.ActiveWorkflowStep as MediaSelectionWorkflowStep;
            // Retrieved once here because the media selection branch, the examination or display
            // branch and the final plan-and-treat check all use it.
            var nextPlanAndTreatWorkflow = _workflowManager.TryRetrieveWorkflowStep<IPlanAndTreatWorkflowStep>();

            if (mediaSelectionWorkflowStep != null)
            {
                // The `== true` comparison treats a null SelectedMedia the same as an empty one,
                // so only a non-empty selection opens the display step.
                if (mediaSelectionWorkflowStep.SelectedMedia?.Any() == true)
                {
                    var payload = new DisplayMediaPayload(mediaSelectionWorkflowStep.SelectedMedia, null);
                    return TryPerformWorkflowStep<DisplayMediaWorkflowStep, DisplayMediaPayload>(payload);
                }

                // With nothing selected, examination is tried first, then plan-and-treat. If
                // neither can be performed, Next returns false.
                if (this.TryPerformWorkflowStep<ExaminationWorkflowStep>())
                {
                    return true;
                }

                if (nextPlanAndTreatWorkflow != null &&
                    _workflowManager.CanPerformWorkflowStep<IPlanAndTreatWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<IPlanAndTreatWorkflowStep>();
                    return true;
                }

                return false;
            }

            // After examination or media display, plan-and-treat is preferred when it exists and
            // can be performed. Otherwise output overview is tried.
            if (_workflowManager.ActiveWorkflowStep is ExaminationWorkflowStep ||
                _workflowManager.ActiveWorkflowStep is DisplayMediaWorkflowStep)
            {
                if (nextPlanAndTreatWorkflow != null &&
                    _workflowManager.CanPerformWorkflowStep<IPlanAndTreatWorkflowStep>())
                {
                    _workflowManager.PerformWorkflowStep<IPlanAndTreatWorkflowStep>();
                    return true;
                }

                return this.TryPerformWorkflowStep<OutputOverviewWorkflowStep, Void>(null);
            }

            if (nextPlanAndTreatWorkflow is null)
            {
                return false;
            }

            // Reference comparison: only when the retrieved plan-and-treat step is itself active
            // does Next lead to output overview.
            if (nextPlanAndTreatWorkflow == _workflowManager.ActiveWorkflowStep)
            {
                return this.TryPerformWorkflowStep<OutputOverviewWorkflowStep, Void>(null);
            }

            return false;
        }

        public bool Back()
        {
            if (_workflowManager.ActiveWorkflowStep is ExaminationWorkflowStep)
            {
                return this.TryPerformWorkflowStep<PatientSelectionWorkflowStep, Guid>();
            }

            var displayMediaStep = _workflowManager.ActiveWorkflowStep as DisplayMediaWorkflowStep;
            if (displayMediaStep != null)
            {
                return this.TryPerformWorkflowStep<PatientSelectionWorkflowStep, Guid>();
            }

            var currentWorkflowStep = _workflowManager.ActiveWorkflowStep as MediaSelectionWorkflowStep;
            var deviceSelectionWorkflowStep = _workflowManager.ActiveWorkflowStep as DeviceSelectionWorkflowStep;
            var fmxDeviceSelection = _workflowManager.ActiveWorkflowStep as FmxContinueOrRetakeDeviceSelectionWorkflowStep;
            // Media selection, device selection and the FMX continue-or-retake selection all lead
            // back to patient selection.
            if (currentWorkflowStep != null || deviceSelectionWorkflowStep != null || fmxDeviceSelection != null)
            {
                return this.TryPerformWorkflowStep<PatientSelectionWorkflowStep, Guid>();
            }

            if (_workflowManager.ActiveWorkflowStep is IndicationWorkflowStep)
            {
                return this.TryPerformWorkflowStep<DeviceSelectionWorkflowStep, DeviceSelectionPayload>(null);
            }

            if (_workflowManager.ActiveWorkflowStep is PatientSelectionWorkflowStep)
            {
                return this.TryPerformWorkflowStep<HomeWorkflowStep, HomePayload>();
            }

            // Plan-and-treat goes back to examination if possible, and falls back to patient
            // selection otherwise.
            if (_workflowManager.ActiveWorkflowStep is IPlanAndTreatWorkflowStep)
            {
                if (this.TryPerformWorkflowStep<ExaminationWorkflowStep>())
                {
                    return true;
                }

                return this.TryPerformWorkflowStep<PatientSelectionWorkflowStep, Guid>();
            }

            // Example: examination becomes active, so the handler stores the examination step.
            // Next then opens output overview, and the handler leaves the field untouched. Back
            // then performs examination. If media display was active before output overview, the
            // stored step is still the examination step, so Back opens examination rather than the
            // display. If nothing is stored, Back falls through to false.
            if (_workflowManager.ActiveWorkflowStep is OutputOverviewWorkflowStep)
            {
                if (_backNavigationWorkflowStep is ExaminationWorkflowStep)
                {
                    if (_workflowManager.CanPerformWorkflowStep<ExaminationWorkflowStep>())
                    {
                        _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
                        return true;
                    }

                    return false;
                }

                if (_backNavigationWorkflowStep is IPlanAndTreatWorkflowStep)
                {
                    if (_workflowManager.CanPerformWorkflowStep<IPlanAndTreatWorkflowStep>())
                    {
                        _workflowManager.PerformWorkflowStep<IPlanAndTreatWorkflowStep>();
                        return true;
                    }

                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Passes the payload to both the check and the perform call, so the manager judges the
        /// same payload it will receive.
        /// </summary>
        private bool TryPerformWorkflowStep<TStep, TPayload>(TPayload payload)
            where TStep : IWorkflowStep<TPayload>
        {
            if (!_workflowManager.CanPerformWorkflowStep<TStep, TPayload>(payload))
            {
                return false;
            }

            _workflowManager.PerformWorkflowStep<TStep, TPayload>(payload);
            return true;
        }

        /// <summary>
        /// TPayload serves only the type constraint. The manager is called without any payload.
        /// </summary>
        private bool TryPerformWorkflowStep<TStep, TPayload>()
            where TStep : IWorkflowStep<TPayload>
        {
            if (!_workflowManager.CanPerformWorkflowStep<TStep>())
            {
                return false;
            }

            _workflowManager.PerformWorkflowStep<TStep>();
            return true;
        }

        /// <summary>
        /// For steps typed on Void, where no payload exists at all.
        /// </summary>
        private bool TryPerformWorkflowStep<TStep>()
            where TStep : IWorkflowStep<Void>
        {
            if (!_workflowManager.CanPerformWorkflowStep<TStep>())
            {
                return false;
            }

            _workflowManager.PerformWorkflowStep<TStep>();
            return true;
        }

        /// <summary>
        /// Records which step Back should restore from output overview, based on the step that just
        /// became active.
        /// </summary>
        private void ActiveWorkflowChanged(ActiveWorkflowChangedEventArgs activeWorkflowChangedEvent)
        {
            if (activeWorkflowChangedEvent.ActiveWorkflowStep is ExaminationWorkflowStep ||
                activeWorkflowChangedEvent.ActiveWorkflowStep is DisplayMediaWorkflowStep)
            {
                // Media display also maps to the examination step, so going back from output
                // overview never reopens the display step.
                _backNavigationWorkflowStep = _workflowManager.TryRetrieveWorkflowStep<ExaminationWorkflowStep>();
                return;
            }

            if (activeWorkflowChangedEvent.ActiveWorkflowStep is IPlanAndTreatWorkflowStep)
            {
                _backNavigationWorkflowStep = (IWorkflowStep)activeWorkflowChangedEvent.ActiveWorkflowStep;
                return;
            }

            // Returning without clearing keeps the remembered step available while output overview
            // is active, which is when Back reads it.
            if (activeWorkflowChangedEvent.ActiveWorkflowStep is OutputOverviewWorkflowStep)
            {
                return;
            }

            // Any other active step clears the remembered step, so a later visit to output
            // overview through another path has no back target.
            _backNavigationWorkflowStep = null;
        }
    }
}
