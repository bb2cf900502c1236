using Evvovik.Business.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    /// <summary>
    /// The patient editor; it edits the <see cref="IPatientManagementModel.EditPatient"/> of its model.
    /// </summary>
    public interface IPatientEditorViewModel
    {
        IPatientManagementModel Model { get; set; }
    }
}
