using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.SiteManagement.Registration
{
    /// <summary>
    /// Registers the application's site manager, one for the process; the categorized configuration it keeps
    /// the site data in is resolved when first used.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class SiteManagementBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<ISiteManager>(() => new SiteManager(
                        () => container.Resolve<IOwsCategorizedConfiguration>(),
                        container.Resolve<IOwsEventAggregator>(),
                        SiteManager.DefaultConfigurationFilePath))
                    .Singleton();
            });
        }
    }
}
