using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.UserManagement.Registration
{
    /// <summary>
    /// Registers the application's user manager, one for the process; the user and role data services it
    /// stores through are resolved when first used.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class UserManagementBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<IUserManager>(() => new UserManager(
                        () => container.Resolve<IUserDataService>(),
                        () => container.Resolve<IRoleDataService>(),
                        container.Resolve<IOwsEventAggregator>()))
                    .Singleton();
            });
        }
    }
}
