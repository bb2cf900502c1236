/*
 * Creates one application-context command that moves the workflow to the output overview step and
 * binds it to the shortcut text from resources. RegisterShortcuts creates this command on its
 * first call and registers it with the command manager each time. UnregisterShortcuts removes it
 * again. Execution and availability are both delegated to the workflow manager.
 */
using System;
using System.Collections.ObjectModel;
using VelnoLin.Presentation.Common.Converters;
using VelnoLin.Tools;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using Evvovik.Export.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.Export
{
    public class ShortcutsHandler
    {
        private readonly IWorkflowManager _workflowManager;
        private readonly IOwsCommandManager _commandManager;

        private IOwsCommand _goToOutputPhaseCommand;

        /// <summary>
        /// Guards the one-time creation, so repeated RegisterShortcuts calls reuse the same command
        /// instance instead of creating new ones.
        /// </summary>
        private bool _commandsInitialized;

        public ShortcutsHandler(IWorkflowManager workflowManager, IOwsCommandManager commandManager)
        {
            _workflowManager = workflowManager;
            _commandManager = commandManager;
        }

        public void UnregisterShortcuts()
        {
            // Uses the same Guid.Empty as registration, so the pairing with RegisterShortcuts
            // matches.
            _commandManager.UnregisterCommands(new Collection<IOwsCommand>
            { _goToOutputPhaseCommand }, Guid.Empty);
        }

        public void RegisterShortcuts()
        {
            if (!_commandsInitialized)
            {
                InitializeCommands();
                _commandsInitialized = true;
            }

            _commandManager.RegisterCommands(new Collection<IOwsCommand>
            { _goToOutputPhaseCommand }, Guid.Empty);
        }

        private void InitializeCommands()
        {
            // The command name is prefixed with the module name; the execute lambda calls
            // GoToOutputPhase and the can-execute lambda calls CanGoToOutputPhase.
            _goToOutputPhaseCommand = _commandManager.CreateCommand(
                $"{nameof(ExportModule)}_GoToOutputPhaseCommand", ContextCategory.Application, o => GoToOutputPhase(), o => CanGoToOutputPhase());
            // The key gestures are parsed from the resource string.
            _goToOutputPhaseCommand.Shortcuts = OwsKeyGestureConverter.GetOwsCommandShortcutsFromString(Shortcuts.GoToOutputPhase);
        }

        private bool CanGoToOutputPhase()
        {
            // Serves as the command's can-execute check, so the shortcut is only active when the
            // workflow allows the output step.
            return _workflowManager.CanPerformWorkflowStep<OutputOverviewWorkflowStep>();
        }

        private void GoToOutputPhase()
        {
            _workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>();
        }
    }
}
