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
    /// Registers the application's order manager. The data services it stores through are resolved
    /// when first used, the user manager only if it is registered.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class OrderManagementBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register(() => new OrderManager(
                        () => container.Resolve<IOrderDataService>(),
                        () => container.Resolve<IMediaBaseDataService>(),
                        container.Resolve<IOwsEventAggregator>(),
                        () => container.IsTypeRegistered<IUserManager>() ? container.Resolve<IUserManager>() : null))
                    .SetRole<IOrderManager>()
                    .Singleton();
            });
        }
    }
}
