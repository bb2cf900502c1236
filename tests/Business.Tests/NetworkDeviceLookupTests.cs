using System;
using System.IO;
using System.Linq;
using Evvovik.Api.AppServices.V3.Device.Backend;
using Evvovik.Sidexis.Business.Common.Device;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.DeviceManagement.Registration;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Management.File;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;
using AppServicesDeviceState = Evvovik.Api.AppServices.V3.Types.Device.DeviceState;

namespace Business.Tests
{
    /// <summary>
    /// The station's device manager, as the start registers it, finds the network devices registered through the app
    /// services (the device registry in the key-value store on the media share) when the first lookup opens.
    /// </summary>
    public class NetworkDeviceLookupTests
    {
        [Fact]
        public void OpeningTheLookup_RegistersTheAppServicesDevices_WithTheirMediaAndStation()
        {
            // A unique directory per run, so runs never share a device registry.
            var share = Path.Combine(Path.GetTempPath(), "h16c-share-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(share);
            try
            {
                // The store writes under the fake share's UNC path, which is the temporary
                // directory.
                var keyValueStore = new FileKeyValueStore(ProxyFake<IMediaShare>.Create(("get_UncPath", _ => share)));
                // The device lists two logical names, but only the first is known to the
                // descriptor manager below.
                new DevicePersistenceGateway(keyValueStore).PersistDevice(new DeviceRegistrationDtoInternal("sensor-7", "Sensor 7", new byte[0],
                    default(AppServicesDeviceState), "STATION-2", new[] { "XRay2D.Intraoral", "Unknown.Take" }, null, false, "http://127.0.0.1:8080/settings", null));
                var intraoral = ProxyFake<IMediaBaseDescriptorModel>.Create(("get_LogicalName", _ => "XRay2D.Intraoral"), ("get_IsXRay", _ => true));

                var container = new OwsContainer();
                container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
                container.RegisterSingletonInstance<IKeyValueStore>(keyValueStore);
                // Unknown names give null, which drops them from the device's supported media.
                container.RegisterSingletonInstance(ProxyFake<IMediaBaseDescriptorManager>.Create(("TryGetByLogicalName", args => (string)args[0] == "XRay2D.Intraoral" ? intraoral : null)));
                new DeviceManagementBootstrapperConfiguration().ConfigureContainer(container);
                var deviceManager = container.Resolve<IDeviceManager>();

                // Nothing is registered until the first lookup opens.
                Assert.Empty(deviceManager.ExistingDeviceModels);
                using (new DeviceManagerContext(deviceManager))
                {
                    var device = Assert.IsType<NetworkDeviceModel>(Assert.Single(deviceManager.ExistingDeviceModels));
                    Assert.Equal("sensor-7", device.Uid);
                    Assert.Equal("Sensor 7", device.Name);
                    Assert.Equal("STATION-2", device.Location);
                    Assert.True(device.IsXRayDevice);
                    // Only the known descriptor remains; "Unknown.Take" is left out.
                    Assert.Same(intraoral, Assert.Single(device.GetSupportedMedia()));
                    Assert.Equal(new Uri("http://127.0.0.1:8080/settings"), device.SettingsViewUrl);
                    Assert.True(device.CheckAvailability(ProxyFake<IOrderModel>.Create(("get_OrderMediaType", _ => intraoral))));
                }

                // The device stays registered after the lookup closes.
                Assert.Single(deviceManager.ExistingDeviceModels);
            }
            finally
            {
                // Removes the share recursively even when an assertion fails.
                Directory.Delete(share, true);
            }
        }
    }
}
