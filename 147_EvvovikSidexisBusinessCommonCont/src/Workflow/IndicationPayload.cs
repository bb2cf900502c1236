using VelnoLin.Business.DeviceManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Inout Payload for the <see ref="IndicationWorkflowStep"/>
    /// </summary>
    public class IndicationPayload
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IndicationPayload"/> class.
        /// </summary>
        /// <param name="deviceModel">The <see cref="DeviceModel"/> that shall be used for this <see cref="ExaminationModel"/>.</param>
        /// <param name="orderModel">The <see cref="ExaminationModel"/> to choose a <see cref="DeviceModel"/> for.</param>
        /// <param name="autoAccept">if the acquisition view should start immediately (used in case of next image when started by somebody else).</param>
        public IndicationPayload(IDeviceModel deviceModel, IScheduledOrderSource orderModel, bool autoAccept)
        {
            // Nothing is validated, so DeviceModel and OrderModel may be null.
            DeviceModel = deviceModel;
            OrderModel = orderModel;
            AutoAccept = autoAccept;
        }

        /// <summary>
        /// If set, this is the device that should be selected. 
        /// </summary>
        public IDeviceModel DeviceModel { get; set; }

        /// <summary>
        /// Gets the <see cref="ExaminationModel"/> to choose a <see cref="DeviceModel"/> for.
        /// </summary>
        public IScheduledOrderSource OrderModel { get; private set; }

        /// <summary>
        /// If set to <c>true</c>, the acquisition view should start immediately (used in case of next image when started by somebody else).
        /// </summary>
        public bool AutoAccept { get; set; }
    }
}
