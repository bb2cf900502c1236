using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Api.AppServices.V4.Device.Backend;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;

namespace VelnoLin.Business.DeviceManagement
{
    /// <summary>
    /// Finds the network devices registered through the app services: the registry the device backend
    /// keeps in the key-value store. Each device becomes a <see cref="NetworkDeviceModel"/>: its display
    /// name, the station it is bound to as its location, the media descriptors of its accepted take types
    /// (logical names; unknown ones are left out), X-ray when one of them is, and its settings page.
    /// </summary>
    public class NetworkDeviceLookup
    {
        private readonly Func<DevicePersistenceGateway> _registry;
        private readonly Func<IMediaBaseDescriptorManager> _descriptorManager;

        public NetworkDeviceLookup(Func<DevicePersistenceGateway> registry, Func<IMediaBaseDescriptorManager> descriptorManager)
        {
            _registry = registry ?? throw new ArgumentNullException(nameof(registry));
            _descriptorManager = descriptorManager ?? throw new ArgumentNullException(nameof(descriptorManager));
        }

        public IEnumerable<IDeviceModel> FindDevices()
        {
            var descriptorManager = _descriptorManager();
            return _registry().LoadAllV3()
                .Where(device => device != null && !string.IsNullOrEmpty(device.Uid))
                .Select(device => ToModel(device, descriptorManager))
                .ToList();
        }

        private static NetworkDeviceModel ToModel(V3DeviceRegistrationDtoInternal device, IMediaBaseDescriptorManager descriptorManager)
        {
            var supportedMedia = (device.AcceptedTakeTypes ?? new string[0])
                .Where(takeType => !string.IsNullOrEmpty(takeType))
                .Select(descriptorManager.TryGetByLogicalName)
                .Where(descriptor => descriptor != null)
                .ToList();
            Uri.TryCreate(device.SettingsViewUrl, UriKind.Absolute, out var settingsViewUrl);
            return new NetworkDeviceModel(device.Uid, device.DisplayName, device.ExclusivelyBoundMachineName,
                supportedMedia.Any(descriptor => descriptor.IsXRay), supportedMedia, settingsViewUrl, null);
        }
    }
}
