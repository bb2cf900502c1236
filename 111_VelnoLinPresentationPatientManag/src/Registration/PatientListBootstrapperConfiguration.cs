using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Presentation.PatientManagement.PatientList.ViewModel;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Presentation.PatientManagement.Registration
{
    /// <summary>
    /// Registers the patient list view model: each screen that shows a patient list gets its own and disposes it.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.PresentationAndRendering, RestRole.Client, RestRole.Host)]
    public class PatientListBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Register<IPatientListViewModel, PatientListViewModel>();
        }
    }
}
