using NHibernate;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.Management.NHibernate.Registration
{
    /// <summary>
    /// In the service process: the session factory contract over the server's one NHibernate session factory, which
    /// the server modules' record repositories open their sessions with.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class OwsSessionFactoryBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config => config
                .Register<IOwsSessionFactory>(() => new OwsSessionFactory(container.Resolve<ISessionFactory>()))
                .Singleton());
        }
    }
}
