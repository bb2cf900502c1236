using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.DeviceManagement
{
    /// <summary>
    /// Keeps the devices of the station in the order they were registered (the modules register their
    /// local devices, e.g. the file import, while they initialize) and announces each one through the
    /// <see cref="DeviceRegisteredEvent"/>.
    /// </summary>
    /// <remarks>
    /// A device with a unique id (<see cref="IDeviceModelWithVersion.Uid"/>) that registers again, as a
    /// network device does when its registration is updated, replaces the one kept under that id: the old
    /// one is announced by the <see cref="DeviceUnregisteredEvent"/>, the new one by the
    /// <see cref="DeviceRegisteredEvent"/>. Registering the same instance twice changes nothing.
    /// The network device lookup is opened and closed in nested scopes (each DeviceManagerContext opens
    /// one, and an open device selection keeps its own open while others come and go), so it runs from
    /// the first <see cref="InitializeNetworkDeviceManagers"/> until the matching last
    /// <see cref="CloseNetworkDeviceManagers"/>. The devices stay listed when it closes: the network
    /// device settings read the list without opening the lookup.
    /// </remarks>
    public class DeviceManager : IDeviceManager
    {
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly object _lock = new object();
        private readonly List<IDeviceModel> _devices = new List<IDeviceModel>();
        private readonly Func<IEnumerable<IDeviceModel>> _findNetworkDevices;
        private int _openNetworkLookups;

        /// <param name="findNetworkDevices">The network device lookup; without one no network device is found.</param>
        public DeviceManager(IOwsEventAggregator eventAggregator, Func<IEnumerable<IDeviceModel>> findNetworkDevices = null)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _findNetworkDevices = findNetworkDevices;
        }

        /// <summary>
        /// A snapshot, so callers can enumerate it while devices register on other threads.
        /// </summary>
        public IEnumerable<IDeviceModel> ExistingDeviceModels
        {
            get
            {
                lock (_lock)
                {
                    return _devices.ToList();
                }
            }
        }

        /// <summary>
        /// True while at least one network device lookup is open.
        /// </summary>
        public bool IsLookingForNetworkDevices
        {
            get
            {
                lock (_lock)
                {
                    return _openNetworkLookups > 0;
                }
            }
        }

        public void RegisterDevice(IDeviceModel deviceModel)
        {
            if (deviceModel == null)
            {
                throw new ArgumentNullException(nameof(deviceModel));
            }

            IDeviceModel replaced = null;
            lock (_lock)
            {
                if (_devices.Any(device => ReferenceEquals(device, deviceModel)))
                {
                    return;
                }

                var uid = (deviceModel as IDeviceModelWithVersion)?.Uid;
                var index = uid == null
                    ? -1
                    : _devices.FindIndex(device => (device as IDeviceModelWithVersion)?.Uid == uid);
                if (index >= 0)
                {
                    replaced = _devices[index];
                    _devices[index] = deviceModel;
                }
                else
                {
                    _devices.Add(deviceModel);
                }
            }

            // Published outside the lock: subscribers on the publisher's thread may read the list.
            if (replaced != null)
            {
                _eventAggregator.GetEvent<DeviceUnregisteredEvent>().Publish(replaced);
            }

            _eventAggregator.GetEvent<DeviceRegisteredEvent>().Publish(deviceModel);
        }

        public void UnregisterDevice(IDeviceModel deviceModel)
        {
            lock (_lock)
            {
                if (_devices.RemoveAll(device => ReferenceEquals(device, deviceModel)) == 0)
                {
                    return;
                }
            }

            _eventAggregator.GetEvent<DeviceUnregisteredEvent>().Publish(deviceModel);
        }

        /// <summary>
        /// Opens one lookup; the first one open registers the network devices the lookup finds (a device
        /// kept under the same id is replaced by the one found).
        /// </summary>
        public void InitializeNetworkDeviceManagers()
        {
            bool first;
            lock (_lock)
            {
                first = ++_openNetworkLookups == 1;
            }

            if (!first || _findNetworkDevices == null)
            {
                return;
            }

            foreach (var device in _findNetworkDevices() ?? Enumerable.Empty<IDeviceModel>())
            {
                RegisterDevice(device);
            }
        }

        /// <summary>
        /// Closes one lookup opened by <see cref="InitializeNetworkDeviceManagers"/>; a close without an
        /// open lookup is ignored.
        /// </summary>
        public void CloseNetworkDeviceManagers()
        {
            lock (_lock)
            {
                if (_openNetworkLookups > 0)
                {
                    _openNetworkLookups--;
                }
            }
        }
    }
}
