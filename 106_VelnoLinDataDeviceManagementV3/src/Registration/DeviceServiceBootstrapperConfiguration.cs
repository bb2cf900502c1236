using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.DeviceManagement.V3.Registration
{
    /// <summary>
    /// In the service process, which hosts the data services: the device service (V3) over the server's record
    /// repository, with the quality checks' files on the secure media share. The service is also the controller the
    /// server serves at "v3/...".
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class DeviceServiceBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.Register<DeviceServiceRepositoryFactory>(() => new DeviceServiceRepositoryFactory(container.Resolve<IDataRepository>())).Singleton();
                config.Register<QualityCheckStorage>(() => new QualityCheckStorage(container.Resolve<IChunkRepository>(), container.Resolve<VelnoLin.Tools.ISecureMediaShare>())).Singleton();
            });
            container.Register<IDeviceService, V3DeviceService>();
        }
    }
}
