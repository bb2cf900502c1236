using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Shell.Contracts.ToolsArea;
using Evvovik.Sidexis.Business.Common.Contracts.ToolsArea;
using VelnoLin.Shell.Contracts.UserInput;
using Sidexis.ToolsArea.Resources.Properties;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.ToolsArea.Client
{
    /// <summary>
    ///     This class represents the controller for our ToolsAreaModule.
    /// </summary>
    public class ToolsAreaController : IToolsAreaController
    {
        private readonly IOwsCategorizedConfiguration _owsCategorizedConfiguration;
        private readonly IToolsAreaRepository _toolsAreaRepository;
        private readonly IUserInputController _userInputController;
        private readonly IUserManager _userManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly IOwsCommandManager _commandManager;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IUIDispatcherContext _uiDispatcherContext;

        /// <summary>
        /// Null means the tools area is closed. A non-null value holds the open view and the
        /// input-lock handle.
        /// </summary>
        private ToolsAreaControllerScope _currentScope;

        private bool _modulesInitialized;

        /// <summary>
        ///     Creates a new instance of type <see name="ToolsAreaController"/>.
        /// </summary>
        /// <param name="toolsAreaRepository">The Tools Area repository.</param>
        /// <param name="userInputController">The UserInputcontroller.</param>
        /// <param name="workflowManager">The Workflowmanager.</param>
        /// <param name="commandManager">The Commanbdmanager.</param>
        /// <param name="userManager">The Usermanager.</param>
        /// <param name="owsCategorizedConfiguration">The Config</param>
        /// <param name="eventAggregator">EventAggregator</param>
        /// <param name="uiDispatcherContext">UIDispatchContext</param>
        public ToolsAreaController(IToolsAreaRepository toolsAreaRepository, IUserInputController userInputController,
            IWorkflowManager workflowManager, IOwsCommandManager commandManager, IUserManager userManager, IOwsCategorizedConfiguration owsCategorizedConfiguration, IOwsEventAggregator eventAggregator, IUIDispatcherContext uiDispatcherContext)
        {
            _toolsAreaRepository = toolsAreaRepository;
            _userInputController = userInputController;
            _workflowManager = workflowManager;
            _commandManager = commandManager;
            _userManager = userManager;
            _owsCategorizedConfiguration = owsCategorizedConfiguration;
            _eventAggregator = eventAggregator;
            _uiDispatcherContext = uiDispatcherContext;

            _modulesInitialized = false;
            // The command is only created once this event arrives, so nothing appears in the
            // toolbar before extension modules load.
            _eventAggregator.GetEvent<ExtensionModulesInitializedEvent>().Subscribe(OnModulesInitialized);
        }

        /// <summary>
        ///     Closes the tools area.
        /// </summary>
        public void Close()
        {
            AssertIsOpen();
            // Unhooking first stops a repeated close request from reaching Close again, where the
            // assertion would fail.
            _currentScope.View.ViewModel.CloseRequest -= Close;
            // Disposing the handle from the input lock releases the lock taken when the area was
            // shown.
            _currentScope.CloseHandle.Dispose();
            // Clearing the scope lets ShowToolsArea open a new instance later.
            _currentScope = null;
        }

        /// <summary>
        ///     Checks if any tool is registered.
        /// </summary>
        private bool IsAnyToolRegistered =>
            _toolsAreaRepository.GetTools().Any();

        private static ToolsAreaControllerScope CreateNewScope(ToolsAreaView view, IDisposable closeHandle)
            => new ToolsAreaControllerScope(view, closeHandle);

        private void OnModulesInitialized(ModulesInitializedEventArgs args)
        {
            // Set even when no tool is registered, so CanShowToolsArea still rejects the command
            // through the tool check.
            _modulesInitialized = true;

            // With no tools registered, the command and button are never created.
            if (!IsAnyToolRegistered)
            {
                return;
            }

            //Must be called on the ui thread!
            _uiDispatcherContext.BeginInvoke(() => CreateAndRegisterToolsAreaCommandAndButton(_commandManager));
        }

        /// <summary>
        ///     Ensures the tools area is open.
        /// </summary>
        private void AssertIsOpen()
        {
            Assertion.IsTrue(IsToolsAreaOpen(), "Tools area is not opened.");
        }

        /// <summary>
        ///     Checks whether the Tools Area can be presented to the user at a given time.
        /// </summary>
        /// <returns>Whether the Tools Area can be presented to the user at a given time.</returns>
        private bool CanShowToolsArea()
        {
            //No ModulesInitializedEvent - disable Button
            if (!_modulesInitialized)
            {
                return false;
            }

            if (!IsAnyToolRegistered)
            {
                return false;
            }

            // The area is available only when the workflow allows a step with no patient, that is,
            // while no patient is registered.
            return _workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(
                RegisterPatientPayload.NoPatient);
        }

        /// <summary>
        ///     Creates new command and button instances of <see name="IOwsCommand"/> and
        ///     registers it at different OCs (such as button container, command manager, etc.).
        /// </summary>
        private void CreateAndRegisterToolsAreaCommandAndButton(IOwsCommandManager commandManager)
        {
            // CanShowToolsArea is re-evaluated by the command, so the button enables and disables
            // as modules, tools and patient state change.
            configChoiceCommand = commandManager.CreateCommand("ToolsArea", ContextCategory.DefaultHome,
                param => ShowToolsArea(), param => CanShowToolsArea());
            configChoiceCommand.Title = Resources.ToolSection_Title;
            configChoiceCommand.ImageUri =
                new Uri("pack://application:,,,/Evvovik.ToolsAreaModule;component/Resources/Icon.png");
            configChoiceCommand.OrderHint = "670"; // hardcoded value.
            configChoiceCommand.Tooltip = Resources.Tooltip;
            commandManager.RegisterCommand(configChoiceCommand, Guid.Empty);
        }

        /// <summary>
        ///     Basic entry point to create and show the Tools Area in the UI.
        /// </summary>
        private void CreateAndShowToolsArea()
        {
            // Lock calls CreateToolsArea with a close handle. The view it returns is shown while
            // user input is locked.
            _userInputController.Lock(CreateToolsArea, false, false);
        }

        /// <summary>
        ///     Creates new tools area view and view model instance.
        /// </summary>
        /// <returns></returns>
        private ToolsAreaView CreateToolsAreaView()
        {
            var toolsAreaView =
                new ToolsAreaView(new ToolsAreaViewModel(_toolsAreaRepository.GetSections(), _toolsAreaRepository.GetTools(), _userManager, _owsCategorizedConfiguration));
            toolsAreaView.ViewModel.CloseRequest += Close;
            return toolsAreaView;
        }

        /// <summary>
        ///     Checks if tools area is open.
        /// </summary>
        /// <returns></returns>
        private bool IsToolsAreaOpen()
        {
            return _currentScope != null;
        }

        /// <summary>
        ///     Shows Tools Area if no open instance exists and if
        ///     all requested preconditions are fulfilled.
        /// </summary>
        private void ShowToolsArea()
        {
            // Only one tools area may be open, so a second invocation is ignored.
            if (IsToolsAreaOpen())
            {
                return;
            }

            CreateAndShowToolsArea();
        }

        private IOwsCommand configChoiceCommand;

        /// <summary>
        /// The scope must be stored before returning, because Close relies on it to dispose the
        /// handle.
        /// </summary>
        private object CreateToolsArea(IDisposable closeHandle)
        {
            _currentScope = CreateNewScope(CreateToolsAreaView(), closeHandle);
            return _currentScope.View;
        }

    }
}
