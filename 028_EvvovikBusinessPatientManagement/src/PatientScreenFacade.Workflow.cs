namespace Evvovik.Business.PatientManagement
{
    /// <summary>
    /// The members the patient selection workflow step calls, handed on to the patient selection
    /// of the model.
    /// </summary>
    public sealed partial class PatientScreenFacade
    {
        public void Show() => ShowPatientSelection();

        public void Show(System.Guid patientGuid) => ShowPatientSelection(patientGuid);

        /// <summary>
        /// The selection step was terminated; the model is told it was closed. The screen's view
        /// stays with the model, which reuses it on the next selection.
        /// </summary>
        public void OnClosed() => _patientManagementModel.OnClosed();
    }
}
