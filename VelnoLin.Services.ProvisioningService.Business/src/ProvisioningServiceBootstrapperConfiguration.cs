using NHibernate;
using NHibernate.Engine;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Services.ProvisioningService.Business
{
    /// <summary>
    /// In the service process: the provisioning service over the server's database (the connections of the server's
    /// session factory), which the app services' internal features and the provisioning service's controller take.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class ProvisioningServiceBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.Register<IProvisioningService>(() => new ProvisioningService(
                    () => ((ISessionFactoryImplementor)container.Resolve<ISessionFactory>()).ConnectionProvider.GetConnection())).Singleton();
            });
        }
    }
}
