using NHibernate;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.UserManagement.Registration
{
    /// <summary>
    /// In the service process, which hosts the data services: the user and role data services over the server's database.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class UserDataServicesBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.Register<IUserDataService>(() => new UserDataService(container.Resolve<ISessionFactory>())).Singleton();
                config.Register<IRoleDataService>(() => new RoleDataService(container.Resolve<ISessionFactory>())).Singleton();
            });
        }
    }
}
