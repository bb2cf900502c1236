using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Environment.Contracts;
using VelnoLin.Data.Management;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.Environment.Registration
{
    /// <summary>
    /// In the service process, which hosts the data services: the environment information of this server, from its
    /// configuration and its data folder.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class EnvironmentInformationBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<IEnvironmentInformationService>(() => new EnvironmentInformationService(
                        DatabaseSettings.FromConfiguration().DataFolder, ServiceConsumerConfiguration.GetInstance))
                    .Singleton();
            });
        }
    }
}
