using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.Api.AppServices.V3.Device.Backend
{
    /// <summary>
    /// The stored list of registered V3 devices, kept as one entry of the server's key-value
    /// store, so registrations survive a restart of the service.
    /// </summary>
    public class DevicePersistenceGateway
    {
        /// <summary>Fixed anchor of the device registry's entries in the key-value store.</summary>
        internal static readonly Guid RegistryAnchor = new Guid("6f1d7c1e-3a52-4d0b-9a4e-2f8b6c9d0e13");
        internal const string RegistryPrefix = "DeviceRegistration";
        internal const string V3DevicesKey = "V3Devices";

        private readonly IKeyValueStore _keyValueStore;
        private readonly object _lock = new object();

        public DevicePersistenceGateway(IKeyValueStore keyValueStore)
        {
            _keyValueStore = keyValueStore;
        }

        /// <summary>All stored devices; empty when none were stored yet.</summary>
        public IEnumerable<DeviceRegistrationDtoInternal> LoadAll()
        {
            lock (_lock)
            {
                return Load().Devices.ToList();
            }
        }

        /// <summary>Stores <paramref name="device"/>, replacing a stored device with the same Uid.</summary>
        public void PersistDevice(DeviceRegistrationDtoInternal device)
        {
            lock (_lock)
            {
                var list = Load();
                list.Devices.RemoveAll(stored => stored.Uid == device.Uid);
                list.Devices.Add(device);
                _keyValueStore.Save(RegistryAnchor, RegistryPrefix, V3DevicesKey, list);
            }
        }

        /// <summary>Removes the stored device with the Uid of <paramref name="device"/>; an unknown one is ignored.</summary>
        public void Delete(DeviceRegistrationDtoInternal device)
        {
            lock (_lock)
            {
                var list = Load();
                if (list.Devices.RemoveAll(stored => stored.Uid == device.Uid) > 0)
                {
                    _keyValueStore.Save(RegistryAnchor, RegistryPrefix, V3DevicesKey, list);
                }
            }
        }

        private DeviceRegistrationList Load()
        {
            var list = _keyValueStore.TryLoad<DeviceRegistrationList>(RegistryAnchor, RegistryPrefix, V3DevicesKey) ?? new DeviceRegistrationList();
            list.Devices = list.Devices ?? new List<DeviceRegistrationDtoInternal>();
            return list;
        }
    }

    /// <summary>The stored form of the V3 device registry.</summary>
    public class DeviceRegistrationList
    {
        public List<DeviceRegistrationDtoInternal> Devices { get; set; } = new List<DeviceRegistrationDtoInternal>();
    }
}
