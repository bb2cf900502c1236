using Evvovik.Api.AppServices.V4.Device.Backend;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.DeviceManagement.Registration
{
    /// <summary>
    /// Registers the station's device manager, one for the process, so every module registers its devices
    /// in, and every screen lists them from, the same list; it finds the network devices registered
    /// through the app services (<see cref="NetworkDeviceLookup"/>).
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class DeviceManagementBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<IDeviceManager>(() => new DeviceManager(container.Resolve<IOwsEventAggregator>(),
                        new NetworkDeviceLookup(() => new DevicePersistenceGateway(container.Resolve<IKeyValueStore>()),
                            () => container.Resolve<IMediaBaseDescriptorManager>()).FindDevices))
                    .Singleton();
            });
        }
    }
}
