/*
 * Context contract that pairs a check and a show call for the Fmx continue-or-retake device
 * selection step, both taking FmxContinueOrRetakePayload.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IFmxContinueOrRetakeDeviceSelectionWorkflowStepContext
    {
        void ShowFmxContinueOrRetakeDeviceSelection(FmxContinueOrRetakePayload payload);
        bool CanShowFmxContinueOrRetakeDeviceSelection(FmxContinueOrRetakePayload payload);
    }
}
