/*
 * Keeps in-memory lists of V4 and V3 device registrations that mirror a persistence gateway, and
 * applies registrations and removals to both the list and the store. Each list is guarded by
 * locking on the list itself, and reads return copies taken under that lock. After each change the
 * manager raises a device-list-changed event and sends a notification. It also subscribes to
 * shared device-list-changed events and, on each one, clears and reloads the matching list from
 * the gateway.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Extensions.Services;
using Evvovik.Api.AppServices.V4.Types.Device;
using Evvovik.Api.AppServicesTools.Eventing;

namespace Evvovik.Api.AppServices.V4.Device.Backend
{
    public class DeviceRegistrationManager
    {
        private readonly DevicePersistenceGateway _devicePersistenceGateway;
        private readonly INotificationSender _notificationSender;
        /// <summary>
        /// Lookups use SingleOrDefault on Uid, so two entries with the same Uid make later register
        /// or remove calls throw InvalidOperationException.
        /// </summary>
        private readonly List<DeviceRegistrationDtoInternal> _devices = new List<DeviceRegistrationDtoInternal>();
        private readonly List<V3DeviceRegistrationDtoInternal> _v3devices = new List<V3DeviceRegistrationDtoInternal>();

        public DeviceRegistrationManager(DevicePersistenceGateway devicePersistenceGateway, INotificationSender notificationSender)
        {
            _devicePersistenceGateway = devicePersistenceGateway;
            _notificationSender = notificationSender;

            DeviceRelatedEvents.OnV3DeviceListChanged += OnV3DeviceListChanged;
            DeviceRelatedEvents.OnV4DeviceListChanged += OnV4DeviceListChanged;
            LoadDevices();
            LoadV3Devices();
        }

        private void OnV3DeviceListChanged(object sender, EventArgs eventArgs)
        {
            // Clearing and reloading happen under one lock, so readers never see the list empty
            // between the two steps.
            lock (_v3devices)
            {
                _v3devices.Clear();
                LoadV3Devices();
            }
        }

        private void OnV4DeviceListChanged(object sender, EventArgs e)
        {
            lock (_devices)
            {
                _devices.Clear();
                LoadDevices();
            }
        }

        /// <summary>
        /// Returns a snapshot copy, so callers can enumerate it while other threads change the
        /// list.
        /// </summary>
        public IEnumerable<DeviceRegistrationDtoInternal> Devices { get { lock (_devices) { return _devices.ToList(); } } }

        public IEnumerable<V3DeviceRegistrationDtoInternal> V3Devices { get { lock (_v3devices) { return _v3devices.ToList(); } } }

        public void RegisterOrUpdate(DeviceRegistrationDtoInternal device)
        {
            lock (_devices)
            {
                // Set device image
                var existingDevice = _devices.SingleOrDefault(deviceRegistrationDtoInternal =>
                    deviceRegistrationDtoInternal.Uid == device.Uid);
                // A known device is replaced, not updated in place. If the incoming device has an
                // empty image, it keeps the stored image.
                if (existingDevice != null)
                {
                    _devices.Remove(existingDevice);
                    if (device.DeviceImage.Length == 0)
                    {
                        device.DeviceImage = existingDevice.DeviceImage;
                    }
                }
                else
                {
                    if (device.DeviceImage.Length == 0)
                    {
                        // A new device with no image gets the embedded network-device icon.
                        device.DeviceImage = GetType().Assembly
                            .GetManifestResourceStream("Evvovik.Api.AppServices.V4.Device.Resources.Icon_NetworkDevice.png").ToArray();
                    }
                }
                _devices.Add(device);


                // Persisting inside the lock keeps the list and the store updated in the same
                // order across threads.
                _devicePersistenceGateway.PersistDevice(device);
            }
            // The event and notification are raised only after the lock is released, so handlers
            // on other threads that reload the list are not blocked by this call.
            DeviceRelatedEventRaiser.TriggerV4DeviceListChangedEvent();
            _notificationSender.Inform(new DeviceListUpdatedNotification());
        }

        public void Remove(string deviceUId)
        {
            lock (_devices)
            {
                var device = _devices.SingleOrDefault(deviceRegistrationDtoInternal =>
                    deviceRegistrationDtoInternal.Uid == deviceUId);
                // An unknown Uid is a silent no-op: nothing is deleted, and no event or
                // notification is sent.
                if (device == null)
                {
                    return;
                }
                _devices.Remove(device);
                _devicePersistenceGateway.Delete(device);
            }
            DeviceRelatedEventRaiser.TriggerV4DeviceListChangedEvent();
            _notificationSender.Inform(new DeviceListUpdatedNotification());
        }

        public void RemoveV3(string deviceUId)
        {
            lock (_v3devices)
            {
                var device = _v3devices.SingleOrDefault(deviceRegistrationDtoInternal =>
                    deviceRegistrationDtoInternal.Uid == deviceUId);
                if (device == null)
                {
                    return;
                }
                _v3devices.Remove(device);
                _devicePersistenceGateway.DeleteV3(device);
            }
            DeviceRelatedEventRaiser.TriggerV3DeviceListChangedEvent();
            _notificationSender.Inform(new Evvovik.Api.AppServices.V3.Types.Device.DeviceListUpdatedNotification());
        }

        private void LoadDevices()
        {
            // Appends without clearing. The constructor calls this on an empty list, and the
            // change handlers clear the list first.
            _devices.AddRange(_devicePersistenceGateway.LoadAll());
        }

        private void LoadV3Devices()
        {
            _v3devices.AddRange(_devicePersistenceGateway.LoadAllV3());
        }
    }
}
