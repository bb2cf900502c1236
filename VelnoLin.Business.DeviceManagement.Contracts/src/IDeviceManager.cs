using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// Keeps the devices of the station, local ones and those reached over the network.
    /// </summary>
    public interface IDeviceManager
    {
        IEnumerable<IDeviceModel> ExistingDeviceModels { get; }

        /// <summary>
        /// Adds the device; it is then announced by the <see cref="DeviceRegisteredEvent"/>.
        /// </summary>
        void RegisterDevice(IDeviceModel deviceModel);

        /// <summary>
        /// Removes a registered device (announced by the <see cref="DeviceUnregisteredEvent"/>); an unknown one changes nothing.
        /// </summary>
        void UnregisterDevice(IDeviceModel deviceModel);

        /// <summary>
        /// Starts looking for network devices.
        /// </summary>
        void InitializeNetworkDeviceManagers();

        /// <summary>
        /// Stops looking for network devices and lets go of them.
        /// </summary>
        void CloseNetworkDeviceManagers();
    }

    /// <summary>
    /// Published when a device was registered; the payload is the device.
    /// </summary>
    public class DeviceRegisteredEvent : OwsCompositePresentationEvent<IDeviceModel>
    {
    }
}
