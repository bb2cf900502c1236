/*
 * Coordinates patient registration through the workflow manager and the layout manager. Each step
 * is checked with CanPerformWorkflowStep before PerformWorkflowStep runs it, and a false check
 * ends the method quietly. The timeline path continues to media selection, and the exposure path
 * continues to device selection. The id- and Guid-based overloads resolve the patient through the
 * patient manager, register the patient display view, and then run the timeline path.
 */
using System;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Evvovik.Business.PatientManagement.Contracts;
using Evvovik.Presentation.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.PatientManagement
{
    /// <inheritdoc />
    public class PatientManagement : IPatientManagement
    {
        private readonly IPatientManager _patientManager;
        private readonly ILayoutManager _layoutManager;
        private readonly IWorkflowManager _workflowManager;

        /// <summary>
        /// C'tor.
        /// </summary>
        public PatientManagement(IPatientManager patientManager, ILayoutManager layoutManager, IWorkflowManager workflowManager)
        {
            _patientManager = patientManager;
            _layoutManager = layoutManager;
            _workflowManager = workflowManager;
        }

        /// <inheritdoc />
        public void RegisterPatientAndShowTimeline(Guid patientGuid, IPatientDisplayModel patientDisplayModel)
        {
            // Order: resolve the patient, register the display view, then run the registration and
            // media-selection steps.
            var patient = _patientManager.GetPatientModel(patientGuid);
            RegisterPatientDisplayView(patientDisplayModel);
            RegisterPatientAndShowTimeline(patient);
        }

        /// <inheritdoc />
        public void RegisterPatientAndShowTimeline(int patientId, IPatientDisplayModel patientDisplayModel)
        {
            var patient = _patientManager.GetPatientModel(patientId);
            RegisterPatientDisplayView(patientDisplayModel);
            RegisterPatientAndShowTimeline(patient);
        }

        /// <inheritdoc />
        public void RegisterPatientDisplayView(IPatientDisplayModel displayModel)
        {
            // Gated on the registration step accepting the NoPatient payload; if it does not, no
            // view is created or registered.
            if (_workflowManager
                .CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient))
            {
                var patientDisplayView =
                    _layoutManager.CreateLayoutableView<IPatientDisplayView, IPatientDisplayViewModel,
                        IPatientDisplayModel>(ContextCategory.PatientDisplay, displayModel, null);

                _layoutManager.TryRegisterView(patientDisplayView);
            }
        }

        /// <inheritdoc />
        public void RegisterPatientAndShowTimeline(IPatientModel patient)
        {
            // The payload instance is kept so that its Cancel flag can be read after the step
            // runs; the step can set it to stop the sequence.
            var payload = new RegisterPatientModelPayload(patient);
            if (!_workflowManager
                .CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayloadBase>(payload))
            {
                return;
            }

            _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayloadBase>(payload);
            // A cancelled registration skips media selection.
            if (payload.Cancel)
            {
                return;
            }

            // Media selection runs only after an uncancelled registration step and only if the
            // workflow allows it.
            if (!_workflowManager.CanPerformWorkflowStep<MediaSelectionWorkflowStep>())
            {
                return;
            }
            _workflowManager.PerformWorkflowStep<MediaSelectionWorkflowStep>();
        }

        /// <inheritdoc />
        public void RegisterAndShowExposurePhase(IPatientModel patient)
        {
            // Unlike the timeline path, this payload carries only the patient's Guid, so a null
            // patient throws NullReferenceException here.
            var payload = new RegisterPatientPayload(patient.Guid);
            if (!_workflowManager
                .CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(payload))
            {
                return;
            }

            _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(payload);
            // A cancelled registration skips device selection.
            if (payload.Cancel)
            {
                return;
            }

            if (!_workflowManager.CanPerformWorkflowStep<DeviceSelectionWorkflowStep>())
            {
                return;
            }

            _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep>();
        }
    }
}
