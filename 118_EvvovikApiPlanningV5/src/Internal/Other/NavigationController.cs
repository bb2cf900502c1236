namespace Evvovik.Api.Planning.V5.Internal.Other;

using Evvovik.Api.Planning.V5.Runtime.Other;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

/// <summary>
/// This class implements the <see cref="INavigationController"/> interface.
/// </summary>
internal class NavigationController : INavigationController
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NavigationController"/> class.
    /// </summary>
    /// <param name="workflowManager">
    /// The workflow manager.
    /// </param>
    public NavigationController(IWorkflowManager workflowManager)
    {
        this._workflowManager = workflowManager;
    }

    private readonly IWorkflowManager _workflowManager;
    /// <summary>
    /// Gets a value indicating whether to open the output phase.
    /// </summary>
    /// <value>
    /// <see langword="true"/> if it is possible to open the output phase; otherwise, <see langword="false"/>.
    /// </value>
    public bool CanOpenOutputPhase => this._workflowManager.CanPerformWorkflowStep<OutputOverviewWorkflowStep>();
    /// <summary>
    /// Navigates to the output overview phase.
    /// </summary>
    /// <returns>
    /// <see langword="true"/> if the navigation is successful; otherwise, <see langword="false"/>.
    /// </returns>
    public bool OpenOutputPhase()
    {
        // Returns false without performing the step when the workflow manager reports it cannot
        // run, so callers can tell a refused move from a completed one.
        if (!this.CanOpenOutputPhase)
        {
            return false;
        }

        // True is returned after this call returns, based only on the earlier check; the step's
        // own outcome is not inspected.
        this._workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>();
        return true;
    }
}
