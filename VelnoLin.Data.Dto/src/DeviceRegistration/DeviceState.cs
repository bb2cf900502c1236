namespace VelnoLin.Data.Dto.DeviceRegistration
{
    /// <summary>
    /// The state a registered device reports.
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
