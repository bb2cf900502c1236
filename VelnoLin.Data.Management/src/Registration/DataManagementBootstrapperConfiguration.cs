using NHibernate;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.Management.Registration
{
    /// <summary>
    /// In the service process, which hosts the data services: the session factory over the database that the
    /// server's configuration names (the SQLite file in the data folder unless SQL Server is configured), made on
    /// first resolve, and the record repository over it.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class DataManagementBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<ISessionFactory>(() => SessionFactoryBuilder.Build(DatabaseSettings.FromConfiguration()))
                    .Singleton();
                config
                    .Register<IDataRepository>(() => new DataRepository(container.Resolve<ISessionFactory>()))
                    .Singleton();
            });
        }
    }
}
