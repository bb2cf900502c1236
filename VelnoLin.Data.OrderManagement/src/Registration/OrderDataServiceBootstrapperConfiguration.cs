using NHibernate;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.OrderManagement.Registration
{
    /// <summary>
    /// In the service process, which hosts the data services: the order data service over the server's database.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class OrderDataServiceBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.Register<IOrderDataService>(() => new OrderDataService(container.Resolve<ISessionFactory>())).Singleton();
                // The same service for a controller on the data services' base (011), which takes the records' CRUD calls.
                config.Register<IDataServiceBase<OrderDto>>(() => (OrderDataService)container.Resolve<IOrderDataService>()).Singleton();
            });
        }
    }
}
