using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Services.Client.Registration;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.OrderManagement.Client.Registration
{
    /// <summary>
    /// In the processes that reach the data services over HTTP (every role but the service and device processes,
    /// which host them), the order data service is the data services' one, reached through this assembly's client.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Client, RestRole.Host, RestRole.RestClient, RestRole.PreviewImageGen, RestRole.ImageTransfer)]
    public class OrderClientBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterDataServiceClient<IOrderDataService, OrderDataServiceClient>();
        }
    }
}
