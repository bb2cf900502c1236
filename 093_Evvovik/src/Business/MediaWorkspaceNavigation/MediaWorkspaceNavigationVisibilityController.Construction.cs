using Evvovik.MediaWorkspaceNavigation.Resources.Properties;
using Evvovik.Presentation.MediaWorkspaceNavigation;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Common.Converters;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace Evvovik.Business.MediaWorkspaceNavigation;

/// <summary>
/// Fields and construction of the controller: the navigation panel view and the two save-session
/// commands whose registration <see cref="IsVisible"/> switches with the main workflow phase.
/// </summary>
public partial class MediaWorkspaceNavigationVisibilityController
{
	private readonly IMainWorkflowPhaseModel _mainWorkflowPhaseModel;
	private readonly IOwsCommandManager _owsCommandManager;
	private readonly IMediaSessionManager _mediaSessionManager;
	private readonly MediaWorkspaceNavigationViewModel _mediaWorkspaceNavigationViewModel;
	private readonly IOwsCommand _saveMediaSessionAsCommand;
	private readonly IOwsCommand _saveMediaSessionCommand;
	private readonly LayoutableView _layoutableView;

	public MediaWorkspaceNavigationVisibilityController(
		IOwsEventAggregator eventAggregator,
		ILayoutManager layoutManager,
		IMainWorkflowPhaseModel mainWorkflowPhaseModel,
		IOwsCommandManager owsCommandManager,
		IMediaSessionManager mediaSessionManager,
		MediaWorkspaceNavigationViewModel mediaWorkspaceNavigationViewModel,
		IOwsCategorizedConfiguration categorizedConfiguration)
		: base(eventAggregator, layoutManager)
	{
		_mainWorkflowPhaseModel = mainWorkflowPhaseModel;
		_owsCommandManager = owsCommandManager;
		_mediaSessionManager = mediaSessionManager;
		_mediaWorkspaceNavigationViewModel = mediaWorkspaceNavigationViewModel;

		// Both commands can run only while a media session exists; their shortcuts come from the
		// resource strings.
		_saveMediaSessionAsCommand = _owsCommandManager.CreateCommand(@"MediaWorkspaceNavigationVisibilityController_SaveMediaSessionAsCommand", ContextCategory.Anonymous, o => OnSaveMediaSessionAs(), o => _mediaSessionManager.CurrentMediaSession != null);
		_saveMediaSessionAsCommand.Shortcuts = OwsKeyGestureConverter.GetOwsCommandShortcutsFromString(Shortcuts.SaveCurrentSessionAs_Shortcut);
		_saveMediaSessionCommand = _owsCommandManager.CreateCommand(@"MediaWorkspaceNavigationVisibilityController_SaveMediaSessionCommand", ContextCategory.Anonymous, o => OnSaveMediaSession(), o => _mediaSessionManager.CurrentMediaSession != null);
		_saveMediaSessionCommand.Shortcuts = OwsKeyGestureConverter.GetOwsCommandShortcutsFromString(Shortcuts.SaveCurrentSession_Shortcut);

		_layoutableView = new LayoutableView(new MediaWorkspaceNavigationView(mediaWorkspaceNavigationViewModel, categorizedConfiguration), ContextCategory.MediaWorkspace);
	}

	/// <summary>
	/// Saves silently when the session is already stored for the patient, else asks for a title.
	/// </summary>
	private void OnSaveMediaSession()
	{
		_mediaWorkspaceNavigationViewModel.TrySaveCurrentSession(true);
	}

	/// <summary>
	/// Always asks for a title.
	/// </summary>
	private void OnSaveMediaSessionAs()
	{
		_mediaWorkspaceNavigationViewModel.TrySaveCurrentSession(false);
	}
}
