/*
 * Decides whether the media workspace navigation view is visible from the active main workflow
 * phase, and keeps the save-media-session commands registered only while it is. In the examination
 * phase it registers the save and save-as commands under Guid.Empty if absent and reports visible.
 * In any other phase it unregisters them and reports hidden.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Presentation.Common.Converters;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using Evvovik.MediaWorkspaceNavigation.Resources.Properties;
using Evvovik.Presentation.MediaWorkspaceNavigation;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;
using System.Linq;

namespace Evvovik.Business.MediaWorkspaceNavigation;

public partial class MediaWorkspaceNavigationVisibilityController : DockableViewVisibiltyControllerBase
{
	protected override LayoutableView LayoutableView => _layoutableView;

	protected override bool IsVisible(LayoutableView layoutableView)
	{
		MainWorkflowPhases? mainWorkflowPhases = _mainWorkflowPhaseModel.ActiveMainWorkflowPhase;
		// Snapshot taken once before any change; each check below compares by reference against
		// it, so each command is added or removed at most once per call.
		IOwsCommand[] registeredCommands = _owsCommandManager.GetRegisteredCommands(Guid.Empty).ToArray();
		// A null phase compares unequal, so having no active phase hides the view.
		if (mainWorkflowPhases == MainWorkflowPhases.EXAMINATION_PHASE)
		{
			if (registeredCommands.All((IOwsCommand c) => c != _saveMediaSessionAsCommand))
			{
				_owsCommandManager.RegisterCommand(_saveMediaSessionAsCommand, Guid.Empty);
			}
			if (registeredCommands.All((IOwsCommand c) => c != _saveMediaSessionCommand))
			{
				_owsCommandManager.RegisterCommand(_saveMediaSessionCommand, Guid.Empty);
			}
			return true;
		}
		if (registeredCommands.Any((IOwsCommand c) => c == _saveMediaSessionAsCommand))
		{
			// Removal goes by the command's key, while presence was tested by reference.
			_owsCommandManager.UnregisterCommand(_saveMediaSessionAsCommand.Key, Guid.Empty);
		}
		if (registeredCommands.Any((IOwsCommand c) => c == _saveMediaSessionCommand))
		{
			_owsCommandManager.UnregisterCommand(_saveMediaSessionCommand.Key, Guid.Empty);
		}
		return false;
	}
}
