namespace Evvovik.Api.Common.V1.Device
{
    /// <summary>
    /// Registers devices of add-ons of the first API version with the device management.
    /// </summary>
    public interface IDeviceRegistrar : Evvovik.Api.Common.V2.Device.IDeviceRegistrar
    {
    }
}
