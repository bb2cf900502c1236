/*
 * Contract for moving a workflow forward or back, with each call returning a bool.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IKeyWorkflow
    {
        bool Next();

        bool Back();
    }
}
