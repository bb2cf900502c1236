/*
 * Context contract that pairs a check and a show call for the Fmx continue-or-retake acquisition
 * step, both taking FmxContinueOrRetakePayload.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IFmxContinueOrRetakeAcquisitionWorkflowStepContext
    {
        void ShowFmxContinueOrRetakeAcquisition(FmxContinueOrRetakePayload payload);
        bool CanShowFmxContinueOrRetakeAcquisition(FmxContinueOrRetakePayload payload);
    }
}
