/*
 * Holds process-wide handler slots for device changes as plain static delegate fields, so any code
 * can subscribe, replace all handlers with =, or invoke them directly.
 */
using System;
using System.Collections.Generic;
using Evvovik.Api.AppServices.CommonTypes;

namespace Evvovik.Api.AppServicesTools.Eventing
{
    public class DeviceRelatedEvents
    {
        public static EventHandler OnV3DeviceListChanged;
        public static EventHandler OnV4DeviceListChanged;
        public static EventHandler OnRequestAvailableNetworkDevices;
        public static EventHandler<KeyValuePair<int, IEnumerable<NetworkDeviceSettings>>> OnNetworkDeviceSettingsChanged;
    }
}
