using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.OrderManagement.Registration
{
    /// <summary>
    /// Registers the application's order manager. The data services it stores through and the user
    /// manager are resolved when first used.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.Service, RestRole.PreviewImageGen)]
    public class OrderManagementBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                // The data services and the user manager are passed as functions, so the container
                // resolves them only when the manager calls them. The event aggregator is resolved
                // once, when the singleton is built.
                config
                    .Register(() => new OrderManager(
                        () => container.Resolve<IOrderDataService>(),
                        () => container.Resolve<IMediaBaseDataService>(),
                        container.Resolve<IOwsEventAggregator>(),
                        () => container.Resolve<IUserManager>()))
                    .SetRole<IOrderManager>()
                    .Singleton();
            });
        }
    }
}
