using System;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    /// <summary>
    /// Serves as the (SIDEXIS) centralized component for order handling.
    /// </summary>
    public interface IOrderProcessor
    {
        /// <summary>
        /// Mail entry point for dealing with orders.
        /// Takes orderModel to be processed and determines a suitable device to be used for order execution.
        /// If a device is found, the order execution is deferred to it.
        /// Does not throw any exceptions.
        /// </summary>
        /// <param name="orderModel">The order to be processed.</param>
        /// <param name="showDialogs">Defines whether to show work queue information and error messages dialogs that might happen during order processing</param>
        /// <param name="devicePreSelector">
        /// Function to preselect a subset of matching devices found in the network.
        /// If the function is not set that method never filter some devices
        /// </param>
        void ProcessOrderSafe(IOrderModel orderModel, bool showDialogs, Func<IDeviceModel, bool> devicePreSelector = null);

        /// <summary>
        /// Resumes viewset with the user defined actions at current scan id
        /// </summary>
        /// <param name="viewsetScan">the scan to resume from</param>
        /// <param name="currentOrderPosition">the current order position, we want to resume with</param>
        /// <param name="continueWithRetake">indicates whether to take a retake with current order.</param>
        void ResumeViewsetSafe(IScanModel viewsetScan, int currentOrderPosition, bool continueWithRetake);
    }
}
