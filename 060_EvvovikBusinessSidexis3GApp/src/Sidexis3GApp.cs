/*
 * Sets up the application module through four lifecycle stages that run in order.
 * OnPreInitialization stores the container, resolves core services and registers the app model,
 * workflow models and named workflow steps. OnInitialization adds the F1 help command, the general
 * settings section and the launch-pad commands. OnPostInitialization registers global help items
 * and keyboard bindings. OnStartUp places the logo, message and home views and waits for the
 * extension modules before starting the home step. Later stages read fields set by earlier ones,
 * and F12, Alt+F4, Backspace and Return all go through one key handler that can block Alt+F4 and
 * otherwise drives workflow navigation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Shell.Contracts.Events;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.KeyboardCommandManager.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using Evvovik.Business.Sidexis3GApp.Contracts.Settings;
using Evvovik.Business.Sidexis3GApp.License;
using Evvovik.Business.Sidexis3GApp.Contracts.Registration;
using Evvovik.Business.Sidexis3GApp.Registration;
using Evvovik.Business.Sidexis3GApp.WorkspaceNavigation;
using Evvovik.Presentation.Sidexis3GApp.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.CommonEvents;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;
using Evvovik.Sidexis3GApp.Resources.Properties;
using Evvovik.Sidexis.Common.Resources.Properties;
using Resources = Evvovik.Sidexis3GApp.Resources.Properties.Resources;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;

namespace Evvovik.Business.Sidexis3GApp;

/// <summary>
/// Loaded with load order 2, and registered in the container as the ISidexis3GAppModel singleton,
/// so the home view model is given this same object.
/// </summary>
[OwsModule(ModuleName = "Business.Sidexis3GApp", LoadOrder = 2)]
public class Sidexis3GApp : OwsModuleBase, ISidexis3GAppModel
{
    /// <summary>
    /// The extended-style index passed to GetWindowLong, and the no-activate style bit that
    /// HandleKeyEvent tests in the returned value.
    /// </summary>
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_NOACTIVATE = 0x08000000;
    private const int WS_DISABLED_MASK = 0x07FFFFFF;

    #region Private Fields
    private IOwsEventAggregator _eventAggregator;
    private IOwsContainer _container;
    private IOwsCommandManager _commandManager;
    /// <summary>
    /// Backing fields for the lazily built views below; each stays null until its property is first
    /// read.
    /// </summary>
    private LayoutableView _companyLogoView;
    private LayoutableView _productLogoView;
    private LayoutableView _homeView;
    private IHelpManager _helpManager;
    private IWorkflowManager _workflowManager;
    private IRegionMappingManager _regionMappingManager;
    private ILayoutManager _layoutManager;
    private IKeyWorkflow _keyWorkflow;
    /// <summary>
    /// Starts false and is flipped by the window-mode toggle command, which publishes the new value
    /// each time.
    /// </summary>
    private bool _isInWindowMode;
    private IKeyboardCommandDispatcher _keyboardHandler;
    private LayoutableView _staticMessageView;
    /// <summary>
    /// The 32-bit user32 export; GetWindowLong below chooses between this and the 64-bit
    /// GetWindowLongPtr export.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
    private static extern IntPtr GetWindowLong32(IntPtr hWnd, int nIndex);
    [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = CharSet.Auto)]
    private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);
    #endregion Private Fields

    /// <summary>
    /// Builds a new Uri on every read rather than caching one.
    /// </summary>
    public Uri ImageUri => new Uri("pack://application:,,,/Evvovik.Sidexis3GApp.Resources;component/Images/Sidexis3g_Home.png");

    /// <summary>
    /// Each logo or message view is resolved from the container on first read and cached, so it is
    /// registered with its layout region once; OnPreInitialization must have set _container before
    /// these are read.
    /// </summary>
    private LayoutableView ProductLogoView => _productLogoView ??= new LayoutableView(_container.Resolve<IProductLogoView>(), ContextCategory.LayoutRegionLeftTopBar, null);

    private LayoutableView CompanyLogoView =>
        _companyLogoView ??= new LayoutableView(_container.Resolve<ICompanyLogoView>(), ContextCategory.LayoutRegionMiddleTopBar, null);

    private LayoutableView StaticMessageView =>
        _staticMessageView ??= new LayoutableView(_container.Resolve<IStaticMessageView>(), ContextCategory.UnencodablePatientBarcode, null);
    #region Public Properties

    private LayoutableView HomeView
    {
        get
        {
            if (_homeView == null)
            {
                // Created by the layout manager with this module as the model, so it needs
                // _layoutManager from OnPreInitialization.
                _homeView = _layoutManager.CreateLayoutableView<IHomeView, IHomeViewModel, ISidexis3GAppModel>(ContextCategory.LayoutRegionMainContent, this);
                // Context help is attached once, when the view is first built, not on later reads.
                _homeView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
            }

            return _homeView;
        }
    }

    /// <summary>
    /// Defaults to true; nothing in this class sets it.
    /// </summary>
    public bool IsGraphicsCardSufficient { get; set; } = true;

    #endregion Public Properties

    #region PropertyChangedEventHandler

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion PropertyChangedEventHandler

    #region Public Methods

    /// <summary>
    /// The services stored here are used by every later stage. ConfigureContainer then registers
    /// the models and workflow steps before anything in a later stage resolves them.
    /// </summary>
    public override void OnPreInitialization(IOwsContainer container)
    {
        _container = container;
        _eventAggregator = _container.Resolve<IOwsEventAggregator>();
        _layoutManager = _container.Resolve<ILayoutManager>();
        _commandManager = _container.Resolve<IOwsCommandManager>();
        _helpManager = _container.Resolve<IHelpManager>();
        _workflowManager = _container.Resolve<IWorkflowManager>();
        ConfigureContainer();
    }

    public override void OnInitialization(IOwsContainer container)
    {
        // Uses _container from pre-initialization rather than the parameter; HandleKeyEvent needs
        // this manager to check for modal content.
        _regionMappingManager = _container.Resolve<IRegionMappingManager>();

        CreateKeyCommands();
        ISettingsManager settingsManager = container.Resolve<ISettingsManager>();
        // The section is created with sort position 1 and is handed on as a fixed constructor
        // argument below.
        ISection settingsSectionDefault = settingsManager.CreateSection("UiWorkspaceSelect_General", BasicResources.GeneralSettings, BasicResources.GeneralSettings, new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconSettings.png"), 1);
        // The settings model gets that section instance, while the other three constructor
        // arguments are resolved by type from the container.
        container.RegisterSingletonInstance<IPresentationSettingsConfigModel, PresentationSettingsConfigModel>(
            new OwsInjectionConstructor(settingsSectionDefault, typeof(ILayoutManager), typeof(IOwsCategorizedConfiguration), typeof(IOwsEventAggregator)));
        // The settings manager is torn down once the section exists; the section lives on inside
        // the registered settings model.
        container.Teardown(settingsManager);
        RegisterAppStandardCommands(container);
    }

    public override void OnPostInitialization(IOwsContainer container)
    {
        _helpManager.RegisterGlobalHelpItem(Help.HelpFilename, Resources.HelpTitle);
        _helpManager.RegisterGlobalHelpItem(QuickGuide.QuickGuideFilename, Resources.QuickGuideTitle);
        // The dispatcher is resolved and the four global key bindings are registered on it right
        // away.
        _keyboardHandler = _container.Resolve<IKeyboardCommandDispatcher>();
        RegisterGlobalKeyboardEvents(_keyboardHandler);
        // Resolved after the bindings are registered; Return and Backspace navigation uses it in
        // HandleKeyboardNavigation.
        _keyWorkflow = container.Resolve<IKeyWorkflow>();
    }

    public override void OnStartUp(IOwsContainer container)
    {
        ShellApplicationInfo.Logo = new BitmapImage(new Uri(UIResources.PackUri_ApplicationIcon));
        _workflowManager.SubscribeForWorkflowStepEvents();
        // Both are resolved only to create their singletons at startup; the returned objects are
        // discarded.
        container.Resolve<IConfirmMessageController>();
        container.Resolve<IPresentationSettingsConfigModel>();

        _layoutManager.RegisterView(CompanyLogoView);
        _layoutManager.RegisterView(ProductLogoView);
        _layoutManager.RegisterView(StaticMessageView);

        // The home view fills the main content beneath every workspace; when the modules are ready the workflow
        // starts with the home step (the home phase, "displayed after app startup").
        _layoutManager.RegisterView(HomeView);
        // The first-screen decision runs on the UI thread once the extension modules report they
        // are initialized.
        _eventAggregator.GetEvent<ExtensionModulesInitializedEvent>().Subscribe(OnExtensionModulesInitialized, OwsThreadOption.UIThread, true);
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// IntPtr.Size is 4 in a 32-bit process, which calls GetWindowLong; any other size calls
    /// GetWindowLongPtr, because user32 exports that name only on 64-bit Windows.
    /// </summary>
    private static IntPtr GetWindowLong(IntPtr hWnd, int nIndex)
    {
        if (IntPtr.Size != 4)
        {
            return GetWindowLongPtr64(hWnd, nIndex);
        }

        return GetWindowLong32(hWnd, nIndex);
    }


    private void CreateKeyCommands()
    {
        var keyCommands = new List<IOwsCommand>();

        // The F1 shortcut invokes OnF1HelpCommand, which shows help for the current workspace.
        IOwsCommand helpCommand = _commandManager.CreateCommand("GlobalHelpF1", ContextCategory.AppLaunchPadButtonOptionsF1, OnF1HelpCommand);
        helpCommand.Shortcuts = new[] { new OwsCommandShortcut(Key.F1) };
        keyCommands.Add(helpCommand);

        _commandManager.RegisterCommands(keyCommands, Guid.Empty);
    }

    private void ConfigureContainer()
    {
        _container.RegisterSingletonInstance<ISidexis3GAppModel>(this);

        _container.RegisterSingletonInstance<IRegNoLicenseModel, RegNoLicenseModel>();
        _container.RegisterSingletonInstance<IRegistrationModel, RegistrationModel>();
        _container.RegisterSingletonInstance<IMainWorkflowPhaseModel, MainWorkflowPhaseModel>();
        _container.RegisterSingletonInstance<IMainWorkflowPhaseControl, MainWorkflowPhaseModel>();

        //Note: These steps are triggered by several different input devices and only have single instances (commands, buttons, etc.)
        _container.RegisterSingletonInstance<CloseApplicationWorkflow, CloseApplicationWorkflow>();
        _container.RegisterSingletonInstance<OpenPatientAndShowMediaWorkflow, OpenPatientAndShowMediaWorkflow>();
        // Registers the object that may interrupt the end of the examination step.
        _container.RegisterSingletonInstance<IWorkflowStepTerminationInterruptor<ExaminationWorkflowStep>, ExaminationWorkflowStepTerminationInterruptor>();

        _container.RegisterSingletonInstance<IWorkflowStep, HomeWorkflowStep>("Home");
        _container.RegisterSingletonInstance<IWorkflowStep, PatientSelectionWorkflowStep>("PatientSelection");
        _container.RegisterSingletonInstance<IWorkflowStep, PatientRegistrationWorkflowStep>("PatientRegistration");
        _container.RegisterSingletonInstance<IWorkflowStep, MediaSelectionWorkflowStep>("MediaSelection");
        _container.RegisterSingletonInstance<IWorkflowStep, DisplayMediaWorkflowStep>("DisplayMedia");
        _container.RegisterSingletonInstance<IWorkflowStep, DeviceSelectionWorkflowStep>("DeviceSelection");
        _container.RegisterSingletonInstance<IWorkflowStep, IndicationWorkflowStep>("Indication");
        _container.RegisterSingletonInstance<IWorkflowStep, FmxContinueOrRetakeDeviceSelectionWorkflowStep>("FmxContinueOrRetakeDeviceSelection");
        _container.RegisterSingletonInstance<IWorkflowStep, FmxContinueOrRetakeAcquisitionWorkflowStep>("FmxContinueOrRetakeAcquisition");
        _container.RegisterSingletonInstance<IWorkflowStep, ExaminationWorkflowStep>("Examination");
        _container.RegisterSingletonInstance<IWorkflowStep, OutputOverviewWorkflowStep>("OutputOverview");
        _container.RegisterSingletonInstance<IWorkflowStep, CloseApplicationWorkflowStep>("CloseApplication");
        _container.RegisterSingletonInstance<IWorkflowStep, RasterImageExportWorkfowStep>("RasterImageExport");
        _container.RegisterSingletonInstance<IWorkflowStep, EMailExportWorkflowStep>("EMailExport");
    }

    /// <summary>
    /// The first screen after the start: the home step, unless the modules failed or a step is active already (the
    /// command line may have opened a patient).
    /// </summary>
    private void OnExtensionModulesInitialized(ModulesInitializedEventArgs args)
    {
        // All three conditions must hold: no module errors, no step already active, and the
        // workflow manager allowing the home step.
        if (args.Errors.Count == 0 && _workflowManager.ActiveWorkflowStep == null && _workflowManager.CanPerformWorkflowStep<HomeWorkflowStep>())
        {
            _workflowManager.PerformWorkflowStep<HomeWorkflowStep>();
        }
    }

    private void OnF1HelpCommand(object parameter)
    {
        // The current workspace's description is used as the help item key.
        _helpManager.ShowContextHelpItem(_layoutManager.CurrentWorkspace.Description);
    }

    private void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion Private Methods

    #region KeyBoardCommands
    /// <summary>
    /// Blocks Alt+F4 in two cases and then hands the key to navigation. Example: Alt+F4 arrives as
    /// Key.System with SystemKey F4; if patient registration without a patient cannot be performed,
    /// Handled becomes true so the window does not close.
    /// </summary>
    private void HandleKeyEvent(KeyEventArgs e)
    {
        if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient))
        {
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                e.Handled = true;
            }
        }

        // Without an application or a main window there is no handle to inspect, so the method
        // returns and skips navigation as well.
        if (Application.Current == null)
        {
            return;
        }

        Window window = Application.Current.MainWindow;
        if (window == null)
        {
            return;
        }

        WindowInteropHelper helper = new WindowInteropHelper(window);

        // Example: if the main window's extended style has the no-activate bit set, the AND
        // returns that bit, the values are equal, and Alt+F4 is consumed.
        if ((GetWindowLong(helper.Handle, GWL_EXSTYLE).ToInt32() & WS_EX_NOACTIVATE) == WS_EX_NOACTIVATE)
        {
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                e.Handled = true;
            }
        }

        // While modal content is shown, Return, Backspace and F12 do not drive the workflow.
        if (!_regionMappingManager.HasModalContent)
        {
            HandleKeyboardNavigation(e);
        }
    }

    private void RegisterGlobalKeyboardEvents(IKeyboardCommandDispatcher dispatcher)
    {
        // Every binding has the same guard: it fires only outside a modal context and when no
        // input field has focus, so Return and Backspace still work normally in text boxes. High
        // priority lets these bindings see the keys early.
        dispatcher.RegisterKeyboardCommand(
            new KeyboardCommandBindingItem(
                typeof(Sidexis3GApp),
                Key.F12,
                ModifierKeys.None,
                HandleKeyEvent,
                (isInModalContext, isInputFieldFocussed) => !isInModalContext && !isInputFieldFocussed,
                KeyboardEventPriority.High));
        // Alt+F4 reaches the dispatcher as Key.System (F4 is its SystemKey), which is the key it matches.
        dispatcher.RegisterKeyboardCommand(
            new KeyboardCommandBindingItem(
                typeof(Sidexis3GApp),
                Key.System,
                ModifierKeys.Alt,
                HandleKeyEvent,
                (isInModalContext, isInputFieldFocussed) => !isInModalContext && !isInputFieldFocussed,
                KeyboardEventPriority.High));
        dispatcher.RegisterKeyboardCommand(
            new KeyboardCommandBindingItem(
                typeof(Sidexis3GApp),
                Key.Back,
                ModifierKeys.None,
                HandleKeyEvent,
                (isInModalContext, isInputFieldFocussed) => !isInModalContext && !isInputFieldFocussed,
                KeyboardEventPriority.High));
        dispatcher.RegisterKeyboardCommand(
            new KeyboardCommandBindingItem(
                typeof(Sidexis3GApp),
                Key.Return,
                ModifierKeys.None,
                HandleKeyEvent,
                (isInModalContext, isInputFieldFocussed) => !isInModalContext && !isInputFieldFocussed,
                KeyboardEventPriority.High));
    }

    private void HandleKeyboardNavigation(KeyEventArgs e)
    {
        // SystemKey 0 (Key.None) excludes Alt combinations, so the Alt+F4 event that arrives here
        // never triggers navigation.
        if (e.Key == Key.Return && e.SystemKey == 0)
        {
            // The key is consumed only when Next reports that it acted; otherwise other handlers
            // still receive it.
            if (_keyWorkflow.Next())
            {
                e.Handled = true;
            }
        }

        if (e.Key == Key.Back && e.SystemKey == 0)
        {
            if (_keyWorkflow.Back())
            {
                e.Handled = true;
            }
        }

        if (e.Key == Key.F12 && e.SystemKey == 0)
        {
            IWorkflowManager workflowManager =
                _container.Resolve<IWorkflowManager>();

            if (workflowManager.CanPerformWorkflowStep<HomeWorkflowStep>())
            {
                workflowManager.PerformWorkflowStep<HomeWorkflowStep>();
            }

            // F12 is consumed even when the home step cannot be performed.
            e.Handled = true;
        }
    }
    #endregion

    /// <summary>
    /// Creates three commands for the launch-pad bottom bar: help choice, window-mode toggle and
    /// close application. Their OrderHint strings "100", "999" and "9999" set where each one
    /// appears.
    /// </summary>
    private void RegisterAppStandardCommands(IOwsContainer container)
    {
        IOwsCommandManager commandManager =
            container.Resolve<IOwsCommandManager>();

        // Resolved once here and captured by the close command's execute and can-execute
        // delegates.
        CloseApplicationWorkflow closeApplicationWorkflow =
            container.Resolve<CloseApplicationWorkflow>();

        IOwsCommand helpChoiceCommand = commandManager.CreateCommand(
            "HelpChoice", 
            ContextCategory.SelectionWorkspaceAppLaunchPadBottomBar,
            o =>
            {
                // Only a HelpItem parameter opens help; any other parameter does nothing, even
                // though the command can always execute.
                if (o is HelpItem helpItem &&
                    _helpManager != null)
                {
                    _helpManager.ShowGlobalHelpItem(helpItem);

                    // Announces that help was opened, with an empty string as the payload.
                    _eventAggregator.GetEvent<HelpOpenedEvent>().Publish(string.Empty);
                }
            },
            o => true);
        helpChoiceCommand.Title = string.Empty;
        helpChoiceCommand.ImageUri = new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconHelp.png");


        // TryFindResource returns null when the key is not found, and the ?. operator gives null
        // when there is no application, so the brush may be left null.
        helpChoiceCommand.ImageBrush = Application.Current?.TryFindResource(@"UIControls_IconHelp") as System.Windows.Media.Brush;


        helpChoiceCommand.OrderHint = "100";
        helpChoiceCommand.Tooltip = Resources.HelpTitle;
        commandManager.RegisterCommand(helpChoiceCommand, Guid.Empty);

        IOwsCommand windowModeToggle = commandManager.CreateCommand("Sidexis3GWindowModeToggle", ContextCategory.SelectionWorkspaceAppLaunchPadBottomBar,
            o =>
            {
                // The first run switches to window mode and publishes true; the next run publishes
                // false.
                _isInWindowMode = !_isInWindowMode;
                _eventAggregator.GetEvent<ShellEvents.WindowModeChangeEvent>().Publish(_isInWindowMode);
            }, o => true);
        windowModeToggle.Title = string.Empty;
        windowModeToggle.ImageUri = new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconExit.png");
        windowModeToggle.OrderHint = "999";
        windowModeToggle.Tooltip = Resources.Tooltip_WindowMode;
        commandManager.RegisterCommand(windowModeToggle, Guid.Empty);

        IOwsCommand closeAppCommand = commandManager.CreateCommand("Sidexis3GCloseApp", ContextCategory.SelectionWorkspaceAppLaunchPadBottomBar,
            o =>
            {
                closeApplicationWorkflow.ExecuteIfPossible();
            }, o => closeApplicationWorkflow.CanExecute);
        windowModeToggle.Title = string.Empty;
        closeAppCommand.ImageUri = new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconExit.png");


        closeAppCommand.ImageBrush = Application.Current?.TryFindResource(@"UIControls_IconExit") as System.Windows.Media.Brush;


        closeAppCommand.OrderHint = "9999";
        closeAppCommand.Tooltip = Resources.Tooltip_AppClose;
        commandManager.RegisterCommand(closeAppCommand, Guid.Empty);
    }
}
