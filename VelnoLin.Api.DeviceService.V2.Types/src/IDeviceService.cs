namespace VelnoLin.Api.DeviceService.V2.Types
{
    /// <summary>
    /// The device service (version 2): the registered devices and their quality checks.
    /// </summary>
    public interface IDeviceService
    {
        /// <summary>
        /// Gets all devices.
        /// </summary>
        /// <param name="deviceTypeFilter">Optional device type; null lists every type.</param>
        /// <param name="includeDeleted">True to list deleted devices too.</param>
        DeviceInfo[] GetDevices(string deviceTypeFilter = null, bool includeDeleted = false);

        /// <summary>
        /// Gets all quality checks.
        /// </summary>
        /// <param name="includeDeleted">True to list deleted quality checks too.</param>
        QualityCheckInfo[] GetQualityChecks(bool includeDeleted = false);
    }
}
