using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.DeviceManagement.Registration
{
    /// <summary>
    /// Registers the station's device manager, one for the process, so every module registers its devices
    /// in, and every screen lists them from, the same list.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class DeviceManagementBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<IDeviceManager>(() => new DeviceManager(container.Resolve<IOwsEventAggregator>()))
                    .Singleton();
            });
        }
    }
}
