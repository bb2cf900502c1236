/*
 * Connects patient selection workflow steps to a patient management model: once Start supplies the
 * model, the selected patient and selection requests are forwarded to it.
 */
using Evvovik.Business.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.PatientManagement
{
    public sealed partial class PatientScreenFacade : IPatientSelectionWorkflowStepContext
    {
        private PatientManagementModel _patientManagementModel;

        public VelnoLin.Business.PatientManagement.Contracts.IPatientModel SelectedPatient 
            => _patientManagementModel.SelectedPatient;

        /// <summary>
        /// Must run before SelectedPatient or either ShowPatientSelection overload; until then the
        /// field is null and those members throw NullReferenceException.
        /// </summary>
        public void Start(PatientManagementModel patientManagementModel) 
            => _patientManagementModel = patientManagementModel;

        public void ShowPatientSelection() => ShowPatientSelection(System.Guid.Empty);

        public void ShowPatientSelection(System.Guid patientGuid) 
            => _patientManagementModel.ShowPatientSelection(patientGuid);
    }
}
