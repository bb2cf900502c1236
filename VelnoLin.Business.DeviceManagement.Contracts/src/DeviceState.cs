namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// The state a device reports to the station.
    /// </summary>
    public enum DeviceState
    {
        /// <summary>The device has not reported a state.</summary>
        Unknown,

        /// <summary>The device is ready.</summary>
        Ok,

        /// <summary>The device is busy with something else.</summary>
        Busy,

        /// <summary>The device reports an error.</summary>
        Error,

        /// <summary>The device is in rescue (service) mode.</summary>
        Rescue,

        /// <summary>The device is acquiring right now.</summary>
        Acquiring
    }

    /// <summary>
    /// What a device currently reports about itself.
    /// </summary>
    public sealed class DeviceStatus
    {
        public DeviceStatus(DeviceState state)
        {
            State = state;
        }

        public DeviceState State { get; }
    }
}
