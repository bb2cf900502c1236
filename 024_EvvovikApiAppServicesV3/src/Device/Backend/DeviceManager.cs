/*
 * Keeps an in-memory list of registered devices in step with a persistence gateway and hands out
 * copies of it to callers. DeviceRegistrationDtoInternal carries one device's registration data.
 * DeviceRegistrationManager loads all saved devices when it is constructed. It replaces or removes
 * entries by Uid under a lock on the list, writes each change through to the gateway, then
 * releases the lock before raising the device-list-changed event and sending a
 * DeviceListUpdatedNotification. Whenever that event arrives, the list is reloaded wholesale from
 * the gateway.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Extensions.Services;
using Evvovik.Api.AppServices.V3.Types.Device;
using Evvovik.Api.AppServicesTools.Eventing;

namespace Evvovik.Api.AppServices.V3.Device.Backend
{
    /// <summary>Used for transportation from backend to client.</summary>
    public class DeviceRegistrationDtoInternal
    {
        /// <summary>
        /// Leaves every property at its default, including LastUpdateTime, which only the full
        /// constructor stamps.
        /// </summary>
        public DeviceRegistrationDtoInternal()
        {}

        public DeviceRegistrationDtoInternal(string uid, string displayName, byte[] deviceImage, Types.Device.DeviceState currentDeviceState, string exclusivelyBoundMachineName, string[] acceptedTakeTypes, string acquisitionViewUrl, bool useWholeSpaceForAcquisitionView, string settingsViewUrl, string deviceStatusUrl)
        {
            Uid                             = uid;
            DisplayName                     = displayName;
            CurrentDeviceState              = currentDeviceState;
            DeviceImage                     = deviceImage;
            ExclusivelyBoundMachineName     = exclusivelyBoundMachineName;
            AcceptedTakeTypes               = acceptedTakeTypes;
            AcquisitionViewUrl              = acquisitionViewUrl;
            UseWholeSpaceForAcquisitionView = useWholeSpaceForAcquisitionView;
            SettingsViewUrl                 = settingsViewUrl;
            DeviceStatusUrl                 = deviceStatusUrl;
            // Local time taken when this object is built, not when it is persisted.
            LastUpdateTime = DateTime.Now;
        }

        /// <summary>Unique device Id.</summary>
        public string Uid { get; set; }

        /// <summary>Displaybale name of the device.</summary>
        public string DisplayName { get; set; }

        public Types.Device.DeviceState CurrentDeviceState { get; set; }

        /// <summary>Device image.</summary>
        public byte[] DeviceImage { get; set; }

        /// <summary>This device is exclusively bound to a machine. Use this field to provide the machine name.</summary>
        public string ExclusivelyBoundMachineName { get; set; }

        /// <summary>Types of takes, this device has enough information to create references from.</summary>
        public string[] AcceptedTakeTypes { get; set; }

        /// <summary>Url of the acquisition control.</summary>
        public string AcquisitionViewUrl { get; set; }

        /// <summary>Whether this device wants to request the extra space</summary>
        public bool UseWholeSpaceForAcquisitionView { get; set; }

        /// <summary>Url of optional settings control. Can be null.</summary>
        public string SettingsViewUrl { get; set; }

        /// <summary>Url of optional device status control. Can be null.</summary>
        public string DeviceStatusUrl { get; set; }

        /// <summary>Local timestamp of last registration.</summary>
        public DateTime LastUpdateTime { get; set; }
    }

    /// <summary>
    /// The list object itself is the lock for Devices, RegisterOrUpdate, Remove and the event
    /// handler, so none of them sees a half-finished update from another.
    /// </summary>
    internal class DeviceRegistrationManager
    {
        private readonly DevicePersistenceGateway    _devicePersistenceGateway;
        private readonly INotificationSender         _notificationSender;
        /// <summary>
        /// Lookups use SingleOrDefault, which throws InvalidOperationException if two entries ever
        /// share a Uid.
        /// </summary>
        private readonly List<DeviceRegistrationDtoInternal> _devices = new List<DeviceRegistrationDtoInternal>();

        public DeviceRegistrationManager(DevicePersistenceGateway    devicePersistenceGateway,
                                         INotificationSender         notificationSender)
        {
            _devicePersistenceGateway = devicePersistenceGateway;
            _notificationSender       = notificationSender;
            // The event is reached through its type name, so the subscription keeps this manager
            // reachable for as long as that event holds the handler.
            DeviceRelatedEvents.OnV3DeviceListChanged += OnV3DeviceListChanged;
            LoadDevices();
        }

        private void OnV3DeviceListChanged(object sender, EventArgs eventArgs)
        {
            // RegisterOrUpdate, Remove and Devices take this same lock when they read or write the
            // list.
            lock (_devices)
            {
                // Replaces the whole list with whatever the gateway currently returns instead of
                // merging changes into it.
                _devices.Clear();
                _devices.AddRange(_devicePersistenceGateway.LoadAll());
            }
        }

        /// <summary>
        /// Returns a new list copied under the lock, so callers can enumerate it without holding
        /// the lock. The DTOs inside are the same instances the manager stores, so changing their
        /// properties changes the stored entries.
        /// </summary>
        public IEnumerable<DeviceRegistrationDtoInternal> Devices { get { lock (_devices) { return _devices.ToList(); } } }

        public void RegisterOrUpdate(DeviceRegistrationDtoInternal device)
        {
            lock (_devices)
            {
            // Uids are compared with ordinal, case-sensitive string equality.
            var existingItem = _devices.SingleOrDefault(deviceRegistrationDtoInternal => deviceRegistrationDtoInternal.Uid == device.Uid);

            if (existingItem is not null)
            {
                // The updated device is added after the old entry is removed, so an update moves
                // the device to the end of the list.
                _devices.Remove(existingItem);

                // An empty image means keep the previous one: re-registering Uid "a" with zero
                // bytes keeps the image already stored for "a".
                if (device.DeviceImage.Length == 0)
                {
                    device.DeviceImage = existingItem.DeviceImage;
                }
            }
            else if (device.DeviceImage.Length == 0)
            {
                // A new device that comes with no image gets the bytes of an embedded PNG resource
                // as its image.
                device.DeviceImage = GetType().Assembly.GetManifestResourceStream("Evvovik.Api.AppServices.V3.Device.Resources.Icon_NetworkDevice.png").ToArray();
            }

            _devices.Add(device);
            // Written through while the lock is still held, so the gateway receives changes in the
            // same order as the list.
            _devicePersistenceGateway.PersistDevice(device);
            }

            // Raised only after the lock has been released.
            DeviceRelatedEventRaiser.TriggerV3DeviceListChangedEvent();
            _notificationSender.Inform(new DeviceListUpdatedNotification());
        }

        public void Remove(string deviceId)
        {
            lock (_devices)
            {
            var existingDevice = _devices.SingleOrDefault(deviceRegistrationDtoInternal => deviceRegistrationDtoInternal.Uid == deviceId);

            // An unknown id changes nothing: nothing is deleted and no event or notification is
            // sent.
            if (existingDevice == null)
            {
                return;
            }

           _devices.Remove(existingDevice);
           _devicePersistenceGateway.Delete(existingDevice);
            }

           DeviceRelatedEventRaiser.TriggerV3DeviceListChangedEvent();
            _notificationSender.Inform(new DeviceListUpdatedNotification());
        }

        private void LoadDevices()
        {
            // Runs once from the constructor without taking the lock.
            _devices.AddRange(_devicePersistenceGateway.LoadAll());
        }
    }
}
