using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using IPatientManagementHipaaConfigurationGateway = VelnoLin.Business.PatientManagement.Contracts.Configuration.IHipaaConfigurationGateway;

namespace Evvovik.Sidexis.Business.Common.Configuration.PatientManagement
{
    /// <summary>
    /// Registers the application's HIPAA settings gateway, one for the process in every role, as reader (both
    /// gateway contracts) and writer. The categorized configuration and the notification sender are
    /// resolved when first used.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business)]
    public class HipaaConfigurationBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register(() => new HipaaConfigurationGateway(
                        () => container.Resolve<IOwsCategorizedConfiguration>(),
                        () => container.Resolve<INotificationSender>()))
                    .SetRole<IPatientManagementHipaaConfigurationGateway>()
                    .SetRole<IHipaaConfigurationGateway>()
                    .SetRole<IHipaaConfigurationWriter>()
                    .Singleton();
            });
        }
    }
}
