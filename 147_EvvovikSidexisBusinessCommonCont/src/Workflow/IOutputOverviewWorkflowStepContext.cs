/*
 * Context contract to check, show and hide the output overview.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IOutputOverviewWorkflowStepContext
    {
        bool CanShowOutputOverview { get; }

        void ShowOutputOverview();

        void HideOutputOverview();
    }
}
