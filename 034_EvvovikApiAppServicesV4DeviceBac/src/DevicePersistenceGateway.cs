using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.Api.AppServices.V4.Device.Backend
{
    /// <summary>
    /// The stored lists of registered devices in the server's key-value store: the V4 devices,
    /// and the V3 devices under the entry the V3 backend keeps them in.
    /// </summary>
    public class DevicePersistenceGateway
    {
        /// <summary>Anchor, prefix and V3 key shared with the V3 backend's device registry.</summary>
        internal static readonly Guid RegistryAnchor = new Guid("6f1d7c1e-3a52-4d0b-9a4e-2f8b6c9d0e13");
        internal const string RegistryPrefix = "DeviceRegistration";
        internal const string V3DevicesKey = "V3Devices";
        internal const string V4DevicesKey = "V4Devices";

        private readonly IKeyValueStore _keyValueStore;
        private readonly object _lock = new object();

        public DevicePersistenceGateway(IKeyValueStore keyValueStore)
        {
            _keyValueStore = keyValueStore;
        }

        /// <summary>All stored V4 devices; empty when none were stored yet.</summary>
        public IEnumerable<DeviceRegistrationDtoInternal> LoadAll()
        {
            lock (_lock)
            {
                return LoadV4List().Devices.ToList();
            }
        }

        /// <summary>All stored V3 devices; empty when none were stored yet.</summary>
        public IEnumerable<V3DeviceRegistrationDtoInternal> LoadAllV3()
        {
            lock (_lock)
            {
                return LoadV3List().Devices.ToList();
            }
        }

        /// <summary>Stores <paramref name="device"/>, replacing a stored V4 device with the same Uid.</summary>
        public void PersistDevice(DeviceRegistrationDtoInternal device)
        {
            lock (_lock)
            {
                var list = LoadV4List();
                list.Devices.RemoveAll(stored => stored.Uid == device.Uid);
                list.Devices.Add(device);
                _keyValueStore.Save(RegistryAnchor, RegistryPrefix, V4DevicesKey, list);
            }
        }

        /// <summary>Removes the stored V4 device with the Uid of <paramref name="device"/>; an unknown one is ignored.</summary>
        public void Delete(DeviceRegistrationDtoInternal device)
        {
            lock (_lock)
            {
                var list = LoadV4List();
                if (list.Devices.RemoveAll(stored => stored.Uid == device.Uid) > 0)
                {
                    _keyValueStore.Save(RegistryAnchor, RegistryPrefix, V4DevicesKey, list);
                }
            }
        }

        /// <summary>Removes the stored V3 device with the Uid of <paramref name="device"/>; an unknown one is ignored.</summary>
        public void DeleteV3(V3DeviceRegistrationDtoInternal device)
        {
            lock (_lock)
            {
                var list = LoadV3List();
                if (list.Devices.RemoveAll(stored => stored.Uid == device.Uid) > 0)
                {
                    _keyValueStore.Save(RegistryAnchor, RegistryPrefix, V3DevicesKey, list);
                }
            }
        }

        private DeviceRegistrationList LoadV4List()
        {
            var list = _keyValueStore.TryLoad<DeviceRegistrationList>(RegistryAnchor, RegistryPrefix, V4DevicesKey) ?? new DeviceRegistrationList();
            list.Devices = list.Devices ?? new List<DeviceRegistrationDtoInternal>();
            return list;
        }

        private V3DeviceRegistrationList LoadV3List()
        {
            var list = _keyValueStore.TryLoad<V3DeviceRegistrationList>(RegistryAnchor, RegistryPrefix, V3DevicesKey) ?? new V3DeviceRegistrationList();
            list.Devices = list.Devices ?? new List<V3DeviceRegistrationDtoInternal>();
            return list;
        }
    }

    /// <summary>The stored form of the V4 device registry.</summary>
    public class DeviceRegistrationList
    {
        public List<DeviceRegistrationDtoInternal> Devices { get; set; } = new List<DeviceRegistrationDtoInternal>();
    }

    /// <summary>The stored form of the V3 device registry (same shape as the V3 backend's).</summary>
    public class V3DeviceRegistrationList
    {
        public List<V3DeviceRegistrationDtoInternal> Devices { get; set; } = new List<V3DeviceRegistrationDtoInternal>();
    }
}
