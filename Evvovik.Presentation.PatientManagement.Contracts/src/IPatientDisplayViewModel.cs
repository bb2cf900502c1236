using Evvovik.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    /// <summary>
    /// The view model of the patient display panel; it shows the display model it is built with.
    /// </summary>
    public interface IPatientDisplayViewModel : IReadOnlyViewModel<IPatientDisplayModel>
    {
    }
}
