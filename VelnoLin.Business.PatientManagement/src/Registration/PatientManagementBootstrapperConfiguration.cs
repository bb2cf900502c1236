using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.PatientManagement.Registration
{
    /// <summary>
    /// Registers the application's patient manager: one instance that is both the
    /// <see cref="IPatientManager"/> and the <see cref="IPatientClosable"/>. The data services it
    /// stores through, the locker, the user manager and the patient storage are resolved when first
    /// used. Also registers the registration manager over that
    /// patient manager.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.Service, RestRole.PreviewImageGen)]
    public class PatientManagementBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register(() => new PatientManager(
                        () => container.Resolve<IPatientDataService>(),
                        () => container.Resolve<IMediaBaseDataService>(),
                        container.Resolve<IOwsEventAggregator>(),
                        () => container.Resolve<IUserManager>(),
                        () => container.Resolve<ILocker>(),
                        () => container.Resolve<IPatientStorageService>()))
                    .SetRole<IPatientManager>()
                    .SetRole<IPatientClosable>()
                    .SetRole<IAppClosable>()
                    .Singleton();
                config
                    .Register<IPatientRegistrationManager>(() => new PatientRegistrationManager(
                        container.Resolve<IPatientManager>(),
                        container.Resolve<IPatientClosable>(),
                        container.Resolve<IOwsEventAggregator>()))
                    .Singleton();
            });
        }
    }
}
