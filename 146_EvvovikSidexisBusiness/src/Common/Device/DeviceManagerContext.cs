using System;
using VelnoLin.Business.DeviceManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Device
{
    /// <summary>
    /// Manages initialization and deinitialization of the IDeviceManager instance
    /// </summary>
    /// <remarks>The <see cref="IDeviceManager.InitializeNetworkDeviceManagers"/> function of the specified <see cref="IDeviceManager"/> is called inside of the constructor
    /// and the <see cref="IDeviceManager.CloseNetworkDeviceManagers"/> function is called inside the <see cref="IDisposable.Dispose"/> function</remarks>
    public class DeviceManagerContext : IDisposable
    {
        private IDeviceManager _deviceManager;

        public DeviceManagerContext(IDeviceManager deviceManager)
        {
            _deviceManager = deviceManager;
            _deviceManager.InitializeNetworkDeviceManagers();
        }

        /// <summary>
        /// Dispose can be called more than once. After the first call _deviceManager is null, so
        /// CloseNetworkDeviceManagers is not called again.
        /// </summary>
        public void Dispose()
        {
            _deviceManager?.CloseNetworkDeviceManagers();
            _deviceManager = null;
        }
    }
}
