namespace Evvovik.Exposure.Client.Viewsets.Editor.ViewModels
{
    using VelnoLin.Business.DeviceManagement.Contracts;
    using VelnoLin.Presentation.DeviceManagement;
    using VelnoLin.Fundamentals.Logging.Contracts;

    /// <summary>
    ///     View model for a device model that provides a version.
    /// </summary>
    public class DeviceViewModelWithVersion : DeviceViewModelBase<IDeviceModelWithVersion>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceViewModelWithVersion" /> class.
        /// </summary>
        /// <param name="loggerService">The logger service.</param>
        /// <param name="deviceModel">The device model.</param>
        public DeviceViewModelWithVersion(ILoggerService loggerService, IDeviceModelWithVersion deviceModel)
            : base(loggerService, deviceModel)
        {
        }
    }
}
