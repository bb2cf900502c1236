namespace Evvovik.Sidexis.Business.Common.Contracts.Security
{
    /// <summary>
    /// Reason for which the device gets authenticated
    /// </summary>
    public enum DeviceAuthenticationReason
    {
        /// <summary>
        /// Unknown is 0, the value of an uninitialized reason.
        /// </summary>
        Unknown,
        DeviceSettings,
        Acquisition,
        DeviceStatus
    }
}
