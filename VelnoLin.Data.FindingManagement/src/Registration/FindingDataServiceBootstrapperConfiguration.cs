using NHibernate;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.FindingManagement.Registration
{
    /// <summary>
    /// In the service process, which hosts the data services: the finding data service over the server's database.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class FindingDataServiceBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.Register<IFindingDataService>(() => new FindingDataService(container.Resolve<ISessionFactory>())).Singleton();
                // The same service for a controller on the data services' base (011), which takes the records' CRUD calls.
                config.Register<IDataServiceBase<FindingDto>>(() => (FindingDataService)container.Resolve<IFindingDataService>()).Singleton();
            });
        }
    }
}
