/*
 * Context contract to check and show the acquisition view for a chosen device model and scheduled
 * order; only the show call takes an autoAccept flag.
 */
using VelnoLin.Business.DeviceManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;


namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IIndicationWorkflowStepContext
    {
        void ShowAcquisitionView(IDeviceModel selectedDeviceModel, IScheduledOrderSource selectedOrderModel, bool autoAccept);

        bool CanShowAcquisitionView(IDeviceModel selectedDeviceModel, IScheduledOrderSource selectedOrderModel);
    }
}
