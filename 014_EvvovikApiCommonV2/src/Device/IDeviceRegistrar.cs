namespace Evvovik.Api.Common.V2.Device
{
    /// <summary>
    /// Defines the registration application interface of
    /// Evvovik.Api.Common.V2.
    /// </summary>
    public interface IDeviceRegistrar
    {
        /// <summary>
        /// Registers a new device model of a capturing device.
        /// </summary>
        /// <typeparam name="TContext">The type of the associated <see cref="IAcquisitionContext"/>.</typeparam>
        /// <param name="deviceRegistration">
        /// An instance of a DeviceRegistration which provides all needed information about the device.
        /// </param>
        /// <returns>A resolved <see cref="IDevice"/> to remove the created device registration later.</returns>
        IDevice RegisterDeviceModel<TContext>(DeviceRegistration<TContext> deviceRegistration)
            where TContext : IAcquisitionContext;
    }
}
