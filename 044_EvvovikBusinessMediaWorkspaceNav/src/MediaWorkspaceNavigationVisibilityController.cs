/*
 * Controls the dockable media workspace navigation view and the two save commands that go with it.
 * The view is visible only while no main workflow phase is active. Each visibility check also
 * registers or unregisters both commands, so their shortcuts are live only in that state. The
 * commands delegate to the navigation model, with Save asking only for unsaved sessions and Save
 * As always asking.
 */
using System;
using System.Linq;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;
using Evvovik.MediaWorkspaceNavigation.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Presentation.Common.Converters;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace Evvovik.Business.MediaWorkspaceNavigation
{
  public class MediaWorkspaceNavigationVisibilityController : DockableViewVisibiltyControllerBase, IMediaWorkspaceNavigationVisibilityController
  {
    #region Fields

    private readonly IMediaSessionManager _mediaSessionManager;
    private readonly IMediaWorkspaceNavigationModel _mediaWorkspaceNavigationModel;
    private readonly IOwsCommandManager _owsCommandManager;
    private readonly IMainWorkflowPhaseModel _mainWorkflowPhaseModel;

    private LayoutableView _mediaWorkspaceNavigation;
    private readonly IOwsCommand _saveMediaSessionAsCommand;
    private readonly IOwsCommand _saveMediaSessionCommand;

    #endregion

    #region Construction
    public MediaWorkspaceNavigationVisibilityController(
      IOwsEventAggregator eventAggregator,
      ILayoutManager layoutManager,
      IMainWorkflowPhaseModel mainWorkflowPhaseModel,
      IMediaWorkspaceNavigationModel mediaWorkspaceNavigationModel,
      IOwsCommandManager owsCommandManager,
      IMediaSessionManager mediaSessionManager)
      : base(eventAggregator, layoutManager)
    {
      _mediaSessionManager = mediaSessionManager;
      _mainWorkflowPhaseModel = mainWorkflowPhaseModel;
      _mediaWorkspaceNavigationModel = mediaWorkspaceNavigationModel;
      _owsCommandManager = owsCommandManager;

      // Both commands can execute only while a current media session exists; shortcuts come from
      // resource strings.
      _saveMediaSessionAsCommand = _owsCommandManager.CreateCommand(@"MediaWorkspaceNavigationVisibilityController_SaveMediaSessionAsCommand", ContextCategory.Anonymous, o => this.OnSaveMediaSessionAs(), o => _mediaSessionManager.CurrentMediaSession != null);
      _saveMediaSessionAsCommand.Shortcuts = OwsKeyGestureConverter.GetOwsCommandShortcutsFromString(Shortcuts.SaveCurrentSessionAs_Shortcut);
      _saveMediaSessionCommand = _owsCommandManager.CreateCommand(@"MediaWorkspaceNavigationVisibilityController_SaveMediaSessionCommand", ContextCategory.Anonymous, o => this.OnSaveMediaSession(), o => _mediaSessionManager.CurrentMediaSession != null);
      _saveMediaSessionCommand.Shortcuts = OwsKeyGestureConverter.GetOwsCommandShortcutsFromString(Shortcuts.SaveCurrentSession_Shortcut);
    }
    #endregion

    #region IMediaWorkspaceNavigationVisibilityController Members

    protected override LayoutableView LayoutableView
    {
      // Created lazily on first access and cached, so the view is built once per controller.
      get { return _mediaWorkspaceNavigation ?? (_mediaWorkspaceNavigation = LayoutManager.CreateLayoutableView<IMediaWorkspaceNavigationView, IMediaWorkspaceNavigationViewModel, IMediaWorkspaceNavigationModel>(ContextCategory.MediaWorkspace, _mediaWorkspaceNavigationModel, null)); }
    }

    protected void UnregisterCommonCommands(LayoutableView view)
    {
      var registeredCommands = _owsCommandManager.GetRegisteredCommands(Guid.Empty);

      // The interface references are compared by identity, so only these exact command objects are
      // unregistered, and only if they are currently present.
      if(registeredCommands.Any(c => c == _saveMediaSessionAsCommand))
        _owsCommandManager.UnregisterCommand(_saveMediaSessionAsCommand.Key, Guid.Empty);

      if (registeredCommands.Any(c => c == _saveMediaSessionCommand))
        _owsCommandManager.UnregisterCommand(_saveMediaSessionCommand.Key, Guid.Empty);
    }

    protected void RegisterCommonCommands(LayoutableView view)
    {
      var registeredCommands = _owsCommandManager.GetRegisteredCommands(Guid.Empty);

      // Registers each command only when it is absent, so repeated visibility checks never
      // register it twice.
      if(registeredCommands.All(c => c != _saveMediaSessionAsCommand))
        _owsCommandManager.RegisterCommand(_saveMediaSessionAsCommand, Guid.Empty);

      if (registeredCommands.All(c => c != _saveMediaSessionCommand))
        _owsCommandManager.RegisterCommand(_saveMediaSessionCommand, Guid.Empty);
    }

    private void OnSaveMediaSession()
    {
      // Passing true saves in place without a dialog when the session already exists for the
      // patient.
      _mediaWorkspaceNavigationModel.TrySaveCurrentSession(true);
    }

    private void OnSaveMediaSessionAs()
    {
      // Passing false always opens the Save As dialog.
      _mediaWorkspaceNavigationModel.TrySaveCurrentSession(false);
    }

    protected override bool IsVisible(LayoutableView layoutableView)
    {
      // Visibility doubles as the switch for command registration: entering any workflow phase
      // hides the view and removes the save commands, and returning to NoPhase restores them.
      var isActive = _mainWorkflowPhaseModel.ActiveMainWorkflowPhase == MainWorkflowPhases.NoPhase;

      if (isActive)
        RegisterCommonCommands(LayoutableView);
      else
        UnregisterCommonCommands(LayoutableView);

      return isActive;
    }

    #endregion
  }
}
