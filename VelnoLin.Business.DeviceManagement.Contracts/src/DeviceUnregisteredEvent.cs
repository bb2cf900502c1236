using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// Published when a device is no longer available (the counterpart of <see cref="DeviceRegisteredEvent"/>).
    /// </summary>
    public class DeviceUnregisteredEvent : OwsCompositePresentationEvent<IDeviceModel>
    {
    }
}
