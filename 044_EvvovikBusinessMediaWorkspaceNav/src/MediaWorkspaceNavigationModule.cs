using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Business.MediaWorkspaceNavigation
{
  /// <summary>
  /// This module provides access to the Evvovik.Business.MediaWorkspaceNavigation.Contracts.
  /// </summary>
  [OwsModule(ModuleName = @"Business.MediaWorkspaceNavigation", LoadOrder = 100000, DependsOn = new[] { @"Business.Sidexis3GApp" }, IsLegacy = false)]
  public class MediaWorkspaceNavigationModule : OwsModuleBase
  {
    #region IOwsModule Members

    /// <summary>
    /// Is called during the Registration process of the Framework and is called subsequently of the current Modules.
    /// </summary>
    /// <param name="container">
    /// The IOwsContainer.
    /// </param>
    public override void OnPreInitialization(IOwsContainer container)
    {
      // Register model as singleton
      container.RegisterSingletonInstance<IMediaWorkspaceNavigationModel, MediaWorkspaceNavigationModel>();
      // The controller gets an explicit injection constructor listing the six dependencies in the
      // order its constructor declares them; this list must change with that constructor.
      container.RegisterSingletonInstance<IMediaWorkspaceNavigationVisibilityController, MediaWorkspaceNavigationVisibilityController>(
        new OwsInjectionConstructor(
          typeof(IOwsEventAggregator),
          typeof(ILayoutManager),
          typeof(IMainWorkflowPhaseModel),
          typeof(IMediaWorkspaceNavigationModel),
          typeof(IOwsCommandManager),
          typeof(IMediaSessionManager)));
    }

    /// <summary>
    /// Is called during the Registration process of the Framework and is called subsequently of the current Modules.
    /// </summary>
    /// <param name="container">The IOwsContainer.</param>
    public override void OnInitialization(IOwsContainer container)
    {
    }

    /// <summary>
    /// Called after all modules are registered and initialized inside the container.
    /// Forcing constructor calls on VisibilityController and ViewModel.
    /// </summary>
    /// <param name="container">The IOwsContainer.</param>
    public override void OnStartUp(IOwsContainer container)
    {
      // Resolve model to trigger the EventHandling.
      container.Resolve<IMediaWorkspaceNavigationModel>();

      // Access the ViewModel to trigger the Proxy() and FrameworkElementView() processes.
      container.Resolve<IMediaWorkspaceNavigationViewModel>();

      // Access the VisibiltyController to trigger the Events Subscription process.
      container.Resolve<IMediaWorkspaceNavigationVisibilityController>();
    }
    #endregion
  }
}
