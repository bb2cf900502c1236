/*
 * Context contract to check and show device selection for a DeviceSelectionPayload.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IDeviceSelectionWorkflowStepContext
    {
        void ShowDeviceSelection(DeviceSelectionPayload payload);
        bool CanShowDeviceSelection(DeviceSelectionPayload payload);
    }
}
