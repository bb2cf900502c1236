using VelnoLin.Business.DeviceManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Contains the order model to select the device for
    /// </summary>
    public class DeviceSelectionPayload
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSelectionPayload"/>
        /// </summary>
        public DeviceSelectionPayload(IScheduledOrderSource orderSource)
        {
            // Stored as given. Null is not rejected, and the property stays publicly settable
            // after construction.
            OrderSource = orderSource;
        }

        /// <summary>
        /// Gets the assigned order model
        /// </summary>
        public IScheduledOrderSource OrderSource { get; set; }
    }
}
