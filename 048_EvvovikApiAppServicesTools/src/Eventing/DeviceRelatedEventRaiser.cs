/*
 * Fires the shared static device handlers in DeviceRelatedEvents. The three parameterless ones
 * pass a null sender and null args, and the network one forwards the pair as the event args.
 */
using System.Collections.Generic;
using Evvovik.Api.AppServices.CommonTypes;

namespace Evvovik.Api.AppServicesTools.Eventing
{
    public class DeviceRelatedEventRaiser
    {
        public static void TriggerV3DeviceListChangedEvent()
        {
            // The null-conditional call does nothing when no handler is attached; a handler that
            // throws stops the ones after it.
            DeviceRelatedEvents.OnV3DeviceListChanged?.Invoke(null, null);
        }

        public static void TriggerV4DeviceListChangedEvent()
        {
            DeviceRelatedEvents.OnV4DeviceListChanged?.Invoke(null, null);
        }

        public static void TriggerRequestAvailableNetworkDevicesEvent()
        {
            DeviceRelatedEvents.OnRequestAvailableNetworkDevices?.Invoke(null, null);
        }
 
        public static void TriggerNetworkDeviceListChangedEvent(KeyValuePair<int, IEnumerable<NetworkDeviceSettings>> networkDevices)
        {
            DeviceRelatedEvents.OnNetworkDeviceSettingsChanged?.Invoke(null, networkDevices);
        }
    }
}
