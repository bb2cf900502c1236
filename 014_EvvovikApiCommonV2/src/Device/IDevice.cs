namespace Evvovik.Api.Common.V2.Device
{
    /// <summary>
    /// Represents a registered device model.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Removes the registered device model from Sidexis
        /// as e.g. it is specified in the Spec Document: Sidexis-side ::
        /// MiddlewareInterface behaviors
        /// </summary>
        void Unregister();
    }
}
