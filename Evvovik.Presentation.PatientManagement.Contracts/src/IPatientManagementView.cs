using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    /// <summary>
    /// The patient management screen (patient list, card and editor).
    /// </summary>
    public interface IPatientManagementView : IView<IPatientManagementViewModel>
    {
    }
}
