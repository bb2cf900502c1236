/*
 * Lets callers move the workflow to the output overview phase, performing that step through the
 * workflow manager only when the manager allows it.
 */
using Evvovik.Api.Planning.V4.Runtime.Other;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Api.Planning.V4.Internal.Other
{
  internal class NavigationController : INavigationController
  {
    public NavigationController(IWorkflowManager workflowManager)
    {
      _workflowManager = workflowManager;
    }

    public bool CanOpenOutputPhase => _workflowManager.CanPerformWorkflowStep<OutputOverviewWorkflowStep>();

    public bool OpenOutputPhase()
    {
      // When the step isn't allowed, the method returns false and changes nothing.
      if (!CanOpenOutputPhase)
      {
        return false;
      }
      _workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>();
      return true;
    }

    private readonly IWorkflowManager _workflowManager;
  }
}
