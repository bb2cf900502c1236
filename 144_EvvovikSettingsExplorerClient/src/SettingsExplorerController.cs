/*
 * Controls a single Settings Explorer view, opened and closed through commands and events. The
 * constructor registers a "SettingsExplorer" command whose can-execute check stays false until the
 * extension-modules-initialized event has set a flag. ShowSettingsExplorer opens the view inside a
 * user-input lock and keeps the view, its F1 help command and the lock's close handle together in
 * `_currentScope`. The view model's CloseRequest event leads to Close, which moves to the view's
 * dispatcher thread if needed and then releases everything in DoClose. `_currentScope` being
 * non-null is the only marker that the explorer is open.
 */
using System;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.CommonEvents;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.SettingsManagement.Resources.Properties;
using Application = System.Windows.Application;
using Assertion = VelnoLin.Infrastructure.Core.Assertions.Assertion;

namespace Evvovik.SettingsExplorer.Client
{
    public class SettingsExplorerController : ISettingsExplorerController
    {
        private readonly IWorkflowManager _workflowManager;

        private readonly Func<SettingsExplorerView> _viewFactory;

        private readonly IOwsEventAggregator _eventAggregator;

        private readonly IUserInputController _userInputController;

        private readonly IOwsCommandManager _commandManager;

        private readonly IHelpManager _helpManager;


        /// <summary>
        /// Null while closed. While open, it holds the three resources DoClose must release
        /// together.
        /// </summary>
        private SettingsExplorerControllerScope _currentScope;

        /// <summary>
        /// Set only by OnExtensionModulesInitialized and never reset, so once modules are
        /// initialized the show command stays enabled as far as this flag is concerned.
        /// </summary>
        private bool _modulesInitialized;

        public SettingsExplorerController(IOwsEventAggregator eventAggregator,
                                          IUserInputController userInputController,
                                          IOwsCommandManager commandManager,
                                          IHelpManager helpManager,
                                          IWorkflowManager workflowManager,
                                          Func<SettingsExplorerView> viewFactory)
        {
            _workflowManager = workflowManager;
            _viewFactory = viewFactory;
            _eventAggregator = eventAggregator;
            _userInputController = userInputController;
            _commandManager = commandManager;
            _helpManager = helpManager;
            _modulesInitialized = false;
            // Created and registered in the constructor, so the command exists before modules
            // finish initializing; CanShowSettingsExplorer keeps it disabled until then.
            IOwsCommand showCommand = commandManager.CreateCommand(
                "SettingsExplorer",
                ContextCategory.SettingsWorkspace,
                param => ShowSettingsExplorer(),
                param => CanShowSettingsExplorer());
            showCommand.Title = Resources.SettingsWorkspaceName;
            showCommand.ImageUri = new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconSettings.png");
            // Stays null when there is no current Application or when the resource is missing or
            // is not a Brush.
            showCommand.ImageBrush = Application.Current?.TryFindResource("UIControls_IconSettings") as System.Windows.Media.Brush;
            showCommand.OrderHint = "679";
            showCommand.Tooltip = Resources.SettingsWorkspaceName;
            commandManager.RegisterCommand(showCommand, Guid.Empty);
            // CallerThread runs the handler on whichever thread publishes the event; the handler
            // only sets a flag.
            _eventAggregator.GetEvent<ExtensionModulesInitializedEvent>().Subscribe(OnExtensionModulesInitialized, OwsThreadOption.CallerThread);
        }

        private void OnExtensionModulesInitialized(ModulesInitializedEventArgs args)
        {
            _modulesInitialized = true;
        }

        /// <summary>
        /// Precondition: the explorer must be open.
        /// </summary>
        public void SaveIfModifiedAndClose()
        {
            AssertIsOpen();
            ((SettingsExplorerViewModel)_currentScope.View.ViewModel).SaveIfModifiedAndClose();
        }

        private bool IsSettingsExplorerOpen()
        {
            return _currentScope != null;
        }

        private bool CanShowSettingsExplorer()
        {
            if(!_modulesInitialized )
                return false;
            // Even after initialization, the workflow manager must allow the patient registration
            // step with the NoPatient payload.
            return _workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient);
        }

        private void ShowSettingsExplorer()
        {
            // A show request while the explorer is already open does nothing, so at most one view
            // exists at a time.
            if(!IsSettingsExplorerOpen())
            {
                // Published before the lock and before the view is created.
                _eventAggregator.GetEvent<SettingsOpenedEvent>().Publish(string.Empty);

                // The factory lambda receives the lock's close handle. The handle is stored in the
                // scope so DoClose can dispose it later.
                _userInputController.Lock(closeHandle =>
                    {
                        var view = _viewFactory();
                        ((SettingsExplorerViewModel)view.ViewModel).CloseRequest += Close;
                        IOwsCommand helpCommand = RegisterHelpForSettings(view);
                        _currentScope = new SettingsExplorerControllerScope(view, helpCommand, closeHandle);
                        return view;
                    }, false, false);
            }
        }

        private IOwsCommand RegisterHelpForSettings(SettingsExplorerView view)
        {
            var helpCommand = _commandManager.CreateCommand(
                "SettingsGlobalHelpF1",
                ContextCategory.GlobalHelpAction,
                param => _helpManager.ShowContextHelpItem(view.GetType().Name, ""));
            helpCommand.Shortcuts = new IOwsCommandShortcut[]
            {
                new OwsCommandShortcut(System.Windows.Input.Key.F1)
            };

            // Registered under the view's content id; DoClose unregisters with the same id.
            _commandManager.RegisterCommand(helpCommand, view.GetContentId());
            return helpCommand;
        }

        private void DoClose()
        {
            // The null check makes a second call do nothing, for example a dispatched close
            // arriving after the scope was already cleared.
            if(_currentScope != null)
            {
                ((SettingsExplorerViewModel)_currentScope.View.ViewModel).ClearCache();
                ((SettingsExplorerViewModel)_currentScope.View.ViewModel).CloseRequest -= Close;
                _commandManager.UnregisterCommands(_currentScope.HelpF1Command.AsEnumerable(), _currentScope.View.GetContentId());
                _currentScope.CloseHandle.Dispose();
                // Cleared last because the steps above read the view, command and handle from the
                // scope.
                _currentScope = null;
            }
        }

        private void Close()
        {
            AssertIsOpen();
            // Close can be raised off the UI thread. BeginInvoke queues DoClose on the view's
            // dispatcher and returns before the close actually happens.
            if(!_currentScope.View.Dispatcher.CheckAccess())
            {
                _currentScope.View.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DispatchedClose(DoClose));
                return;
            }
            DoClose();
        }

        private void AssertIsOpen()
        {
            Assertion.IsTrue(IsSettingsExplorerOpen(), "Settings explorer is not opened.");
        }

        /// <summary>
        /// Delegate type that wraps DoClose for Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void DispatchedClose();
    }
}
