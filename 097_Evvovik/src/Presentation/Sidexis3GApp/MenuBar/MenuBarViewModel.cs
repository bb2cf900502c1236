/*
 * Builds the menu bar's command list from a command manager. Assigning Model moves the
 * RegisteredCommandsChanged subscription from the old manager to the new one and rebuilds Commands
 * at once, and every later change event rebuilds it again from scratch. Commands are queried for a
 * fixed set of context categories. The command keyed HelpChoice is wrapped in a
 * CommandHelpViewModel that carries the help, about-dialog, event and logging services kept from
 * the constructor, while every other command gets a plain CommandViewModel.
 */
using System.Collections.ObjectModel;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts.MenuBar;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;

namespace Evvovik.Presentation.Sidexis3GApp.MenuBar
{
    public class MenuBarViewModel : ViewModelBase, IMenuBarViewModel
    {
        #region Fields

        private readonly IAboutDialogRegistrar _aboutDialogRegistrar;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IConfirmMessageController _confirmMessageController;
        private readonly IHelpManager _helpManager;
        private readonly ILoggerService _loggerService;

        /// <summary>
        /// Not readonly because it is replaced through Model; it is null until the first
        /// assignment, so command items can only be generated after Model is set.
        /// </summary>
        private IOwsCommandManager _commandManager;
        #endregion

        public MenuBarViewModel(IHelpManager helpManager, IAboutDialogRegistrar aboutDialogRegistrar, IOwsEventAggregator eventAggregator,
            IConfirmMessageController confirmMessageController, ILoggerService loggerService)
        {
            _helpManager = helpManager;
            _aboutDialogRegistrar = aboutDialogRegistrar;
            _eventAggregator = eventAggregator;
            _confirmMessageController = confirmMessageController;
            _loggerService = loggerService;
            Commands = new ObservableCollection<CommandViewModel>();
        }

        #region Properties

        public ObservableCollection<CommandViewModel> Commands { get; private set; }

        public new IOwsCommandManager Model
        {
            get => _commandManager;

            set
            {
                // Detaching from the previous manager keeps its change events from rebuilding this
                // list after the swap.
                if (_commandManager != null)
                    _commandManager.RegisteredCommandsChanged -= _commandManager_RegisteredCommandsChanged;

                _commandManager = value;

                // The value is dereferenced here, so Model must not be set to null.
                _commandManager.RegisteredCommandsChanged += _commandManager_RegisteredCommandsChanged;

                GenerateCommandItems();
            }
        }

        #endregion

        #region Methods

        private void _commandManager_RegisteredCommandsChanged(object sender, System.EventArgs args)
        {
            GenerateCommandItems();
        }

        private void GenerateCommandItems()
        {
            // Clearing first means each rebuild replaces the list instead of appending duplicates.
            Commands.Clear();

            // The application-wide commands and those of the bottom bar (help, window mode, close, tools area, settings),
            // queried with an empty context id.
            _commandManager.GetRegisteredCommands(ContextCategory.Application | ContextCategory.SelectionWorkspaceAppLaunchPadBottomBar | ContextCategory.DefaultHome | ContextCategory.SettingsWorkspace, System.Guid.Empty).ForEach(cmd =>
            {
                // Only the command keyed exactly HelpChoice gets the help-specific view model with
                // its extra menu lists.
                if (cmd.Key == "HelpChoice")
                {
                    Commands.Add(new CommandHelpViewModel(cmd, _helpManager, _aboutDialogRegistrar, _eventAggregator, _loggerService));
                }
                else
                {
                    Commands.Add(new CommandViewModel(cmd));
                }
            });
        }

        #endregion
    }
}
