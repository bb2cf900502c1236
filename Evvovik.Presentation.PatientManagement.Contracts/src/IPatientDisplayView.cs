using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    /// <summary>
    /// The patient display panel (shown in the ribbon bar).
    /// </summary>
    public interface IPatientDisplayView : IView<IPatientDisplayViewModel>
    {
    }
}
