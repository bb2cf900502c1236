using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Api.Planning.V4.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement
{
  /// <summary>
  /// Workflow step that shows the planning workspace only while its instance is open.
  /// </summary>
  internal class PlanAndTreatWorkflowStep : WorkspaceAndPhaseWorkflowStepBase, IPlanAndTreatWorkflowStep
  {
    private readonly PhaseConfiguration      _phaseConfiguration;
    private readonly PrototypeWorkspaceModel _prototypeWorkspace;

    public PlanAndTreatWorkflowStep(IMediaSessionManager mediaSessionManager, PhaseConfiguration phaseConfiguration, PrototypeWorkspaceModel prototypeWorkspace)
      : base(mediaSessionManager)
    {
      _phaseConfiguration = phaseConfiguration;
      _prototypeWorkspace = prototypeWorkspace;
    }

    /// <summary>
    /// PhaseIconResourceKey must be an absolute URI string, or the Uri constructor throws on every
    /// read.
    /// </summary>
    public Uri IconUri => new Uri(_phaseConfiguration.PhaseIconResourceKey);
    public string Title => _phaseConfiguration.PhaseDisplayName;

    public override bool CanPerform() => _prototypeWorkspace.IsWorkspaceInstanceOpen;

    protected override IMediaWorkspaceModelInternal TryGetWorkspaceToShow(IMediaSessionModel currentSession)
    {
      // Returning null means there is nothing to show for this session; the session argument is
      // not used.
      if (!_prototypeWorkspace.IsWorkspaceInstanceOpen)
      {
        return null;
      }

      return _prototypeWorkspace.WorkspaceInstance;
    }
  }
}
