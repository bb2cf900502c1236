using VelnoLin.Business.DeviceManagement.Contracts;
using Evvovik.Api.Common.V1.Device;

namespace Evvovik.Api.Common.V1.Internal.Device
{
    /// <summary>
    /// The first API version's device registrar: the second version's, on the first version's device arguments.
    /// </summary>
    internal class DeviceRegistrar : V2.Internal.Device.DeviceRegistrar, IDeviceRegistrar
    {
        public DeviceRegistrar(IDeviceManager deviceManager, WrappingDeviceModelDiArgs args)
            : base(deviceManager, args)
        {
        }
    }
}
