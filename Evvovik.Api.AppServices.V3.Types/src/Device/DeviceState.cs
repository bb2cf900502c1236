namespace Evvovik.Api.AppServices.V3.Types.Device
{
    /// <summary>
    /// The state a device reports when it registers (the same states as
    /// VelnoLin.Data.Dto.DeviceRegistration.DeviceState).
    /// </summary>
    public enum DeviceState
    {
        Uninitialized = 0,

        Initialized = 1,

        Online = 2,

        Offline = 3,

        CoreError = 4
    }
}
