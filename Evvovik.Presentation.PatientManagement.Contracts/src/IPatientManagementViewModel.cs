using Evvovik.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    /// <summary>
    /// The view model of the patient management screen; its model can be replaced.
    /// </summary>
    public interface IPatientManagementViewModel : IViewModel<IPatientManagementModel>
    {
    }
}
