/*
 * Sets up the application's main shell module: it fills the container with workflow steps, models
 * and views, adds the help, window-mode and close commands, places logo, message, phase-bar,
 * menu-bar and connection views in the layout, and binds global keys. Each lifecycle override
 * depends on fields set by an earlier one: OnPreInitialization resolves the shared services,
 * OnInitialization uses them to build commands, OnStartUp builds the connection view model and
 * popups, and OnPostInitialization resolves the key workflow. Key presses pass from the dispatcher
 * to HandleKeyEvent and then to HandleKeyboardNavigation. Connection and system-health events
 * update one shared view model, which decides whether the popups change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Shell.Contracts.Events;
using static VelnoLin.Presentation.Shell.Contracts.Events.ShellEvents;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Events.VideoCard;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Sidexis3G.Settings;
using Evvovik.Business.KeyboardCommandManager.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts;
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using Evvovik.Business.Sidexis3GApp.Contracts.Registration;
using Evvovik.Business.Sidexis3GApp.Contracts.Settings;
using Evvovik.Business.Sidexis3GApp.License;
using Evvovik.Business.Sidexis3GApp.Registration;
using Evvovik.Business.Sidexis3GApp.WorkspaceNavigation;
using Evvovik.Presentation.Sidexis3GApp;
using Evvovik.Presentation.Sidexis3GApp.AboutDialog;
using Evvovik.Presentation.Sidexis3GApp.Connections;
using Evvovik.Presentation.Sidexis3GApp.Contracts.License;
using Evvovik.Presentation.Sidexis3GApp.Contracts.MenuBar;
using Evvovik.Presentation.Sidexis3GApp.Contracts.Registration;
using Evvovik.Presentation.Sidexis3GApp.Contracts.Settings;
using Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation;
using Evvovik.Presentation.Sidexis3GApp.License;
using Evvovik.Presentation.Sidexis3GApp.MenuBar;
using Evvovik.Presentation.Sidexis3GApp.Registration;
using Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.Sidexis.Business.Common.Contracts.CommonEvents;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Traybar;
using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Traybar;
using Evvovik.Sidexis3GApp.Connections;
using Application = System.Windows.Application;

namespace Evvovik.Business.Sidexis3GApp
{
    /// <summary>
    /// Module for the standard UI of Sidexis3G
    /// </summary>
    [OwsModule(
        ModuleName = "Sidexis3GApp",
        LoadOrder = 2,
        DependsOn = new []{ "Evvovik.HomeScreen" },
        IsLegacy = false)]
    public class Sidexis3GApp : OwsModuleBase, INotifyPropertyChanged, ISidexis3GAppModel
    {
        // Resolved in OnPreInitialization and used by every subscribe and publish below, so the
        // later lifecycle methods depend on it being set first.
        private IOwsEventAggregator _eventAggregator;
        private IOwsCommandManager _commandManager;
        private LayoutableView _companyLogoView;
        private LayoutableView _productLogoView;
        private IHelpManager _helpManager;
        private IWorkflowManager _workflowManager;
        private IRegionMappingManager _regionMappingManager;
        private ILayoutManager _layoutManager;
        // Resolved only in OnPostInitialization; HandleKeyboardNavigation calls it for Back and
        // Return, so those keys depend on that step having run.
        private IKeyWorkflow _keyWorkflow;
        // Starts false, so the first toggle publishes true and the next one publishes false.
        private bool _isInWindowMode = false;
        private IKeyboardCommandDispatcher _keyboardHandler;
        private LayoutableView _staticMessageView;

        private ILogger _logger;
        // Created in OnStartUp and shared by both popups and by the connection and system-health
        // handlers, which read it without a null check.
        private ConnectionStateViewModel _connectionStateViewModel;
        // Shown or hidden from OnConnectionStateChanged, according to the flag the shared view
        // model returns.
        private NoConnectionPopup _noConnectionModalOverlay;
        // Shown or hidden from OnSystemHealthEvent whenever the health state is not Green.
        private WarningPopup _warningPopup;

        [UsedImplicitly]
        private ILocker _locker;

        public event PropertyChangedEventHandler PropertyChanged;

        public Uri ImageUri => new Uri(@"pack://application:,,,/Evvovik.Sidexis3GApp.Resources;component/Images/Sidexis3g_Home.png");

        // Starts true so no warning shows before the video card check reports. The setter raises
        // no change itself; OnVideoCardCapabilityChecked raises it for StaticMessageText instead.
        public bool IsGraphicsCardSufficient { get; set; } = true;

        // Derived from IsGraphicsCardSufficient: it is empty while the card is good enough and
        // holds the localized error text otherwise, so the message view only shows text when the
        // card falls short.
        public string StaticMessageText
        {
            get
            {
                if (IsGraphicsCardSufficient)
                {
                    return string.Empty;
                }
                return BasicResources.InsufficientGraphicCardErrorMessage;
            }
        }

        public override Uri ModuleResourceDictionaryUri => new Uri(@"pack://application:,,,/Evvovik.Sidexis3GAppModule;component/Resources/ModuleResourceDictionary.xaml");

        // Built lazily on first read and cached with ??, so the same LayoutableView instance is
        // used each time it is read, including when OnStartUp registers it.
        private LayoutableView ProductLogoView
        {
            get { return _productLogoView ?? (_productLogoView = new LayoutableView(new ProductLogoView(this), ContextCategory.ShellBottomLogo)); }
        }

        // Lazy and cached like ProductLogoView, but placed in the top-logo category rather than
        // the bottom one.
        private LayoutableView CompanyLogoView
        {
            get { return _companyLogoView ?? (_companyLogoView = new LayoutableView(new CompanyLogoView(this), ContextCategory.ShellTopLogo)); }
        }

        // Lazy and cached; its view gets this module as its model so it can bind
        // StaticMessageText.
        private LayoutableView StaticMessageView
        {
            get { return _staticMessageView ?? (_staticMessageView = new LayoutableView(new StaticMessageView(this), ContextCategory.InformationArea)); }
        }

        // Resolves the services the other lifecycle methods use and registers types before any
        // other module resolves them.
        public override void OnPreInitialization(IOwsContainer container)
        {
            _eventAggregator = container.Resolve<IOwsEventAggregator>();
            _commandManager = container.Resolve<IOwsCommandManager>();
            _helpManager = container.Resolve<IHelpManager>();

            _workflowManager = container.Resolve<IWorkflowManager>();
            _layoutManager = container.Resolve<ILayoutManager>();

            var logger = container.Resolve<ILoggerService>();
            _logger = logger.GetLogger(GetType());

            // The handler runs on the UI thread because it raises PropertyChanged for a property
            // bound by a view.
            _eventAggregator.GetEvent<VideoCardCapabilityCheckedEvent>().Subscribe(OnVideoCardCapabilityChecked, OwsThreadOption.UIThread);
            
            // Registers this instance and the workflow steps and models first, so the view and
            // view-model types registered next can be resolved against them.
            ConfigureContainer(container);

            container.Register<IPresentationSettingsConfigViewModel, PresentationSettingsConfigViewModel>();
            container.Register<IPresentationSettingsConfigView, PresentationSettingsConfigView>();
            container.Register<IMenuBarView, MenuBarView>();
            container.Register<IMenuBarViewModel, MenuBarViewModel>();
            container.Register<IPhaseBarView, PhaseBarView>();
            container.Register<IPhaseBarViewModel, PhaseBarViewModel>();
        }
        
        // Needs _commandManager from OnPreInitialization, because CreateKeyCommands uses it to
        // build the F1 command.
        public override void OnInitialization(IOwsContainer container)
        {
            _regionMappingManager = container.Resolve<IRegionMappingManager>();

            CreateKeyCommands();

            ISettingsManager settingsManager = container.Resolve<ISettingsManager>();
            // Creates the general settings section, which is handed to the settings model below as
            // a ready-made constructor argument.
            ISection settingsSection = settingsManager.CreateSection("UiWorkspaceSelect_General", BasicResources.GeneralSettings, BasicResources.GeneralSettings, new Uri(@"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconSettings.png"), 1);
            // The injection constructor mixes one existing object, the section, with three types
            // that the container resolves when it builds the model.
            container.RegisterSingletonInstance<IPresentationSettingsConfigModel, PresentationSettingsConfigModel>(
                new OwsInjectionConstructor(new object[]
                {
                    settingsSection,
                    typeof(ILayoutManager),
                    typeof(IOwsCategorizedConfiguration),
                    typeof(IOwsEventAggregator)
                }));
            container.Teardown(settingsManager);

            RegisterAppStandardCommands(container);

            // The factory runs each time the about dialog is requested, so every call builds a new
            // view and view model from the captured container.
            container.Resolve< VelnoLin.Shell.Contracts.Help.IAboutDialogRegistrar>().RegisterDialogFactory(ApplicationInfo.Product, ()=>
            {
                var view = new SidexisAboutView();
                view.ViewModel = new SidexisAboutViewModel(container.Resolve<IRegNoLicenseModel>(), container.Resolve<ILoggerService>());
                return view;
            }, false);

            _locker = container.Resolve<ILocker>();

            // Both license types are registered as singletons, but the controller is only created
            // at once when the application is not silent; resolving it here builds the instance.
            container.RegisterSingletonInstance<IRegNoLicenseViewModel, RegNoLicenseViewModel>();
            container.RegisterSingletonInstance<IRegNoLicenseController, RegNoLicenseController>();
            if (!ApplicationMode.IsSilent)
            {
                container.Resolve<IRegNoLicenseController>();
            }

            // Uses the same pattern as the license pair: register the singletons, then create the
            // controller only outside silent mode.
            container.RegisterSingletonInstance<IRegistrationViewModel, RegistrationViewModel>();
            container.RegisterSingletonInstance<IRegistrationController, RegistrationController>();
            if (!ApplicationMode.IsSilent)
            {
                container.Resolve<IRegistrationController>();
            }
        }

        // Creates the three bottom-left menu commands. Their order hints "100", "999" and "9999"
        // sort help first, window mode second and close last, whether they are compared as numbers
        // or as text.
        private void RegisterAppStandardCommands(IOwsContainer container)
        {
            IOwsCommandManager commandManager = container.Resolve<IOwsCommandManager>();
            var closeApplicationWorkflow = container.Resolve<CloseApplicationWorkflow>();

            // Always executable; OnHelpCommand only acts when it is given a HelpItem.
            IOwsCommand helpCommand = commandManager.CreateCommand(
                "HelpChoice",
                ContextCategory.BottomLeft,
                OnHelpCommand,
                _ => true);
            helpCommand.Title = string.Empty;
            helpCommand.ImageUri = new Uri(@"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconHelp.png");

            // If there is no application or no such resource, or the resource is not a Brush,
            // ImageBrush is left null and ImageUri remains set.
            helpCommand.ImageBrush = Application.Current?.TryFindResource("UIControls_IconHelp") as Brush;

            helpCommand.OrderHint = "100";
            helpCommand.Tooltip = Evvovik.Sidexis3GApp.Resources.Properties.Resources.HelpTitle;
            commandManager.RegisterCommand(helpCommand);

            IOwsCommand windowCommand = commandManager.CreateCommand("Sidexis3GWindowModeToggle", ContextCategory.BottomLeft, OnToggleWindowModeCommand, _ => true);
            windowCommand.Title = Evvovik.Sidexis3GApp.Resources.Properties.Resources.WindowModeToggleTitle;
            windowCommand.ImageUri = new Uri(@"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconExit.png");
            windowCommand.OrderHint = "999";
            windowCommand.Tooltip = Evvovik.Sidexis3GApp.Resources.Properties.Resources.Tooltip_WindowMode;

        
            commandManager.RegisterCommand(windowCommand);

            // Execution and CanExecute are both handed to the close workflow, so the button is
            // enabled only while that workflow allows closing.
            IOwsCommand closeApplicationCommand = commandManager.CreateCommand("Sidexis3GCloseApp", ContextCategory.BottomLeft, _ => closeApplicationWorkflow.ExecuteIfPossible(null), _ => closeApplicationWorkflow.CanExecute);
            closeApplicationCommand.ImageUri = new Uri(@"pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconExit.png");
            closeApplicationCommand.ImageBrush = Application.Current?.TryFindResource("UIControls_IconExit") as Brush;
            closeApplicationCommand.OrderHint = "9999";
            closeApplicationCommand.Title = Evvovik.Sidexis3GApp.Resources.Properties.Resources.CloseApplicationTitle;
            closeApplicationCommand.Tooltip = Evvovik.Sidexis3GApp.Resources.Properties.Resources.Tooltip_AppClose;

            commandManager.RegisterCommand(closeApplicationCommand);
        }

        // Registers the shell views and creates the connection state view, its view model and the
        // two popups that the event handlers update later.
        public override async void OnStartUp(IOwsContainer container)
        {
            VelnoLin.Tools.ShellApplicationInfo.Logo = new BitmapImage(new Uri(UIResources.PackUri_ApplicationIcon));
            _workflowManager.SubscribeForWorkflowStepEvents();

            var confirmMessageController = container.Resolve<IConfirmMessageController>();
            var presentationSettings = container.Resolve<IPresentationSettingsConfigModel>();

            _layoutManager.RegisterView(CompanyLogoView);
            _layoutManager.RegisterView(ProductLogoView);
            _layoutManager.RegisterView(StaticMessageView);

            var layoutManager = container.Resolve<ILayoutManager>();
            var workflowphase = container.Resolve<IMainWorkflowPhaseModel>();
            var commandManager = container.Resolve<IOwsCommandManager>();

            var phasebar = layoutManager.CreateLayoutableView<IPhaseBarView, IPhaseBarViewModel, IMainWorkflowPhaseModel>(ContextCategory.UpperRight, workflowphase);
            layoutManager.RegisterView(phasebar);
            
            var menubar = layoutManager.CreateLayoutableView<IMenuBarView, IMenuBarViewModel, IOwsCommandManager>(ContextCategory.BottomLeft, commandManager);
            layoutManager.RegisterView(menubar);

            // Both subscriptions run on the UI thread because their handlers update bound
            // view-model state and popups.
            await _eventAggregator.GetEvent<ConnectionStateChangedEvent>().SubscribeAsync(OnConnectionStateChanged,OwsThreadOption.UIThread);

            await _eventAggregator.GetEvent<SystemHealthEvent>().SubscribeAsync(OnSystemHealthEvent,OwsThreadOption.UIThread);

            // Creates the view model here, which _connectionStateViewModel and both popups then
            // share.
            var connectionStateView = CreateConnectionStateView(layoutManager);
            _connectionStateViewModel = connectionStateView.ViewModel;

            var dialogService = container.Resolve<IDialogService>();
            _noConnectionModalOverlay = new NoConnectionPopup(_eventAggregator, layoutManager, connectionStateView, _connectionStateViewModel);
            _warningPopup = new WarningPopup(layoutManager, connectionStateView, _connectionStateViewModel);

            var notificationManager = container.Resolve<VelnoLin.Services.Notifications.Contract.INotificationManager>();
            // Publishes the notification manager's current state once, after the view model and
            // popups exist, so OnConnectionStateChanged starts from the real state instead of
            // waiting for a change.
            await _eventAggregator.GetEvent<ConnectionStateChangedEvent>().PublishAsync(new ConnectionStateChangedEventArgument(ConnectionType.Notifications, EventConversions.Convert(notificationManager.ConnectionState), string.Empty));
        }

        // The global keyboard bindings are registered here, after _keyWorkflow is resolved in this
        // same method so the Back and Return handling can use it.
        public override void OnPostInitialization(IOwsContainer container)
        {
            _helpManager.RegisterGlobalHelpItem(Evvovik.Sidexis.Business.Common.Contracts.Help.Help.HelpFilename, Evvovik.Sidexis3GApp.Resources.Properties.Resources.HelpTitle, Evvovik.Sidexis.Business.Common.Contracts.Help.Help.OnlineHelpUrl);

            _keyboardHandler = container.Resolve<IKeyboardCommandDispatcher>();
            RegisterGlobalKeyboardEvents(_keyboardHandler);

            _keyWorkflow = container.Resolve<IKeyWorkflow>();
        }

        // CallerMemberName fills in the caller's property name; callers that change another
        // property pass its name, as OnVideoCardCapabilityChecked does.
        [NotifyPropertyChangedInvocator]
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local first, so an unsubscription between the null check
            // and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // A 4-byte IntPtr means a 32-bit process, which calls the GetWindowLong export; a 64-bit
        // process calls GetWindowLongPtr instead.
        private static IntPtr GetWindowLong(IntPtr hWnd, int nIndex)
        {
            if (IntPtr.Size == 4)
                return GetWindowLong32(hWnd, nIndex);
            return GetWindowLongPtr64(hWnd, nIndex);
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        
        // Raises the change for StaticMessageText rather than for the flag, because the message
        // view binds the text that is derived from it.
        private void OnVideoCardCapabilityChecked(VideoCardCapabilityCheckedEventArgs args)
        {
                IsGraphicsCardSufficient = args.IsGraphicsCardSufficient;
                RaisePropertyChanged(nameof(StaticMessageText));
        }
        // Creates the global F1 shortcut; it uses ContextCategory.Global, so it is not tied to a
        // single area of the layout.
        private void CreateKeyCommands()
        {
            List<IOwsCommand> commands = new List<IOwsCommand>();

            IOwsCommand helpCommand = _commandManager.CreateCommand("GlobalHelpF1", ContextCategory.Global, OnF1HelpCommand);
            helpCommand.Shortcuts = new IOwsCommandShortcut[] { new OwsCommandShortcut(Key.F1) };
            commands.Add(helpCommand);

            _commandManager.RegisterCommands(commands);
        }

        // Registers this module as a singleton so that views and other types resolving it share
        // the live instance that holds the graphics flag.
        private void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance(this);

            // Each workflow step is registered by name under the same IWorkflowStep interface, so
            // the names must be distinct.
            container.RegisterSingletonInstance<IWorkflowStep, HomeWorkflowStep>("Home");
            container.RegisterSingletonInstance<IWorkflowStep, PatientSelectionWorkflowStep>("PatientSelection");
            container.RegisterSingletonInstance<IWorkflowStep, PatientRegistrationWorkflowStep>("PatientRegistration");
            container.RegisterSingletonInstance<IWorkflowStep, DeviceSelectionWorkflowStep>("DeviceSelection");
            container.RegisterSingletonInstance<IWorkflowStep, IndicationWorkflowStep>("Indication");
            container.RegisterSingletonInstance<IWorkflowStep, MediaSelectionWorkflowStep>("MediaSelection");
            container.RegisterSingletonInstance<IWorkflowStep, FmxContinueOrRetakeDeviceSelectionWorkflowStep>("FmxContinueOrRetakeDeviceSelection");
            container.RegisterSingletonInstance<IWorkflowStep, FmxContinueOrRetakeAcquisitionWorkflowStep>("FmxContinueOrRetakeAcquisition");
            container.RegisterSingletonInstance<IWorkflowStep, ExaminationWorkflowStep>("Examination");
            container.RegisterSingletonInstance<IWorkflowStep, OutputOverviewWorkflowStep>("OutputOverview");
            container.RegisterSingletonInstance<IWorkflowStep, DisplayMediaWorkflowStep>("DisplayMedia");
            container.RegisterSingletonInstance<IWorkflowStep, CloseApplicationWorkflowStep>("CloseApplication");

            container.RegisterSingletonInstance<OpenPatientAndShowMediaWorkflow, OpenPatientAndShowMediaWorkflow>();

            container.RegisterSingletonInstance<CloseApplicationWorkflow, CloseApplicationWorkflow>();

            // Links the termination interruptor to the examination step through its generic
            // interface type.
            container.RegisterSingletonInstance<IWorkflowStepTerminationInterruptor<ExaminationWorkflowStep>, ExaminationWorkflowStepTerminationInterruptor>();

            container.RegisterSingletonInstance<IRegNoLicenseModel, RegNoLicenseModel>();

            container.RegisterSingletonInstance<IRegistrationModel, RegistrationModel>();

            // MainWorkflowPhaseModel is registered under two interfaces, one that OnStartUp hands
            // to the phase bar and a separate control interface.
            container.RegisterSingletonInstance<IMainWorkflowPhaseModel, MainWorkflowPhaseModel >();
            container.RegisterSingletonInstance<IMainWorkflowPhaseControl, MainWorkflowPhaseModel>();
        }

        // Uses the current workspace description as the context key for the help lookup, with an
        // empty second argument.
        private void OnF1HelpCommand(object parameter)
        {
            _helpManager.ShowContextHelpItem(_layoutManager.CurrentWorkspace.Description, "");
        }

        // Every bound key enters here. Alt+F4 can be swallowed for two separate reasons before
        // navigation runs, and navigation is skipped when there is no application, no main window,
        // or modal content is showing.
        private void HandleKeyEvent(KeyEventArgs e)
        {
            // When patient registration cannot run with the no-patient payload, Alt+F4 is marked
            // handled so the window stays open.
            if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient))
            {
                if (e.Key == Key.System && e.SystemKey == Key.F4)
                {
                    e.Handled = true;
                }
            }

            if (Application.Current == null)
            {
                return;
            }

            var window = (Window)Application.Current.MainWindow;
            if (window == null)
            {
                return;
            }

            var interopHelper = new WindowInteropHelper(window);
            // Reads the main window's style value at index -20 and truncates it to int; when bit
            // 0x08000000 is set, Alt+F4 is also swallowed.
            var exStyle = (int)GetWindowLong(interopHelper.Handle, -20);
            if ((exStyle & 0x08000000) == 0x08000000)
            {
                if (e.Key == Key.System && e.SystemKey == Key.F4)
                {
                    e.Handled = true;
                }
            }

            // Modal content blocks navigation only; any Alt+F4 suppression above has already been
            // applied.
            if (_regionMappingManager.HasModalContent)
            {
                return;
            }

            HandleKeyboardNavigation(e);
        }

        // Registers four bindings that all go to HandleKeyEvent at high priority, and each is
        // active only when no modal context is open and no input field has focus.
        private void RegisterGlobalKeyboardEvents(IKeyboardCommandDispatcher dispatcher)
        {
            dispatcher.RegisterKeyboardCommand(new KeyboardCommandBindingItem(
                typeof(Sidexis3GApp),
                Key.F12,
                ModifierKeys.None,
                HandleKeyEvent,
                (isInModalContext, isInputFieldFocussed) => !isInModalContext && !isInputFieldFocussed,
                KeyboardEventPriority.High));

            // Alt+F4 reaches the dispatcher as Key.System (F4 is its SystemKey), which is the key it matches.
            dispatcher.RegisterKeyboardCommand(new KeyboardCommandBindingItem(
                typeof(Sidexis3GApp),
                Key.System,
                ModifierKeys.Alt,
                HandleKeyEvent,
                (isInModalContext, isInputFieldFocussed) => !isInModalContext && !isInputFieldFocussed,
                KeyboardEventPriority.High));

            // With an input field focused the predicate is false, so Backspace is left to the text
            // field and does not navigate back.
            dispatcher.RegisterKeyboardCommand(new KeyboardCommandBindingItem(
                typeof(Sidexis3GApp),
                Key.Back,
                ModifierKeys.None,
                HandleKeyEvent,
                (isInModalContext, isInputFieldFocussed) => !isInModalContext && !isInputFieldFocussed,
                KeyboardEventPriority.High));

            // With an input field focused the binding does not fire, so Return is not taken for
            // the next-step navigation.
            dispatcher.RegisterKeyboardCommand(new KeyboardCommandBindingItem(
                typeof(Sidexis3GApp),
                Key.Return,
                ModifierKeys.None,
                HandleKeyEvent,
                (isInModalContext, isInputFieldFocussed) => !isInModalContext && !isInputFieldFocussed,
                KeyboardEventPriority.High));
        }

        // Acts only on the unmodified keys, which is why each branch requires SystemKey to be
        // None.
        private void HandleKeyboardNavigation(KeyEventArgs e)
        {
            if (e.Key == Key.F12)
            {
                if (e.SystemKey == Key.None)
                {
                    // F12 is marked handled even when the home step is not allowed, so the key is
                    // consumed either way.
                    if (_workflowManager.CanPerformWorkflowStep<HomeWorkflowStep>())
                    {
                        _workflowManager.PerformWorkflowStep<HomeWorkflowStep>();
                    }
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Back)
            {
                if (e.SystemKey == Key.None)
                {
                    // Back and Return are only marked handled when the key workflow reports that
                    // it moved, which leaves the key to other handlers otherwise.
                    if (_keyWorkflow.Back())
                    {
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key == Key.Return)
            {
                if (e.SystemKey == Key.None)
                {
                    if (_keyWorkflow.Next())
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        // Any parameter other than a HelpItem, including null, does nothing; help is only shown
        // when a help manager is present.
        private void OnHelpCommand(object parameter)
        {
            switch (parameter)
            {
                case HelpItem hi:
                    if(_helpManager == null)
                        break;
                    _helpManager.ShowGlobalHelpItem(hi);
                    // HelpOpenedEvent is published only after the item has been shown, with an
                    // empty string as its payload.
                    _eventAggregator.GetEvent<HelpOpenedEvent>().Publish(string.Empty);
                    break;
            }
        }

        // Flips the stored flag and publishes it; subscribers of WindowModeChangeEvent decide what
        // the window does.
        private void OnToggleWindowModeCommand(object parameter)
        {
            _isInWindowMode = !_isInWindowMode;
            _eventAggregator.GetEvent<WindowModeChangeEvent>().Publish(_isInWindowMode);
        }

        // Builds the connection view model, wires its abort button, and places the view in the
        // traybar as a command item before returning it to OnStartUp.
        private Evvovik.Presentation.Sidexis3GApp.Connections.ConnectionStateView CreateConnectionStateView(ILayoutManager layoutManager)
        {
                var viewModel = new Evvovik.Presentation.Sidexis3GApp.Connections.ConnectionStateViewModel();
                
                viewModel.ConfigureAbortButton(Evvovik.Sidexis3GApp.Resources.Properties.Resources.NoConnection_Shutdown, () =>
                {
                    // The close request carries true when the server state has the Disconnected or
                    // Connecting flag and false otherwise.
                    bool isConfirmButtonClicked = viewModel.S4ServerConnectionState.HasFlag(VelnoLin.Business.Model.Contracts.Events.ConnectionState.Disconnected) || viewModel.S4ServerConnectionState.HasFlag(VelnoLin.Business.Model.Contracts.Events.ConnectionState.Connecting);
                    _eventAggregator.GetEvent<AppCloseRequest>().Publish(new AppCloseEventPayload(isConfirmButtonClicked));
                });

                var connectionStateView = new Evvovik.Presentation.Sidexis3GApp.Connections.ConnectionStateView();

                connectionStateView.ViewModel = viewModel;

                layoutManager.RegisterView(layoutManager.CreateCommandTraybarItem(new CommandTraybarItemModel(null, connectionStateView, string.Empty)));
            return connectionStateView;
        }

        // A null argument is ignored. Notification states are copied as they are, while S4 states
        // are reduced to Connected or Disconnected before the popup check.
        private void OnConnectionStateChanged(ConnectionStateChangedEventArgument connectionStateChangedEventArgument)
        {
            if (connectionStateChangedEventArgument == null)
                return;

            // NotificationsConnected / DisConnected
            if (connectionStateChangedEventArgument.ConnectionType == ConnectionType.Notifications)
            {
                var notificationsState = connectionStateChangedEventArgument.ConnectionState;
                _connectionStateViewModel.NotificationsConnectionState = connectionStateChangedEventArgument.ConnectionState;
                _logger.Info("RabbitMQ connection state changed: " + notificationsState);
            }
            // S4 Server connects / disconnects
            else if (connectionStateChangedEventArgument.ConnectionType == ConnectionType.S4)
            {
                var connectionState = connectionStateChangedEventArgument.ConnectionState;
                // Every S4 state other than Connected, such as Connecting, is stored as
                // Disconnected.
                _connectionStateViewModel.S4ServerConnectionState = connectionState == ConnectionState.Connected ? ConnectionState.Connected : ConnectionState.Disconnected;
            }

            // The view model decides whether this change affects the popup, so events that change
            // nothing leave the overlay alone.
            if (_connectionStateViewModel.ShouldUpdateConnectionPopupState() == false)
                return;

            // Passes the view model's disabled flag to the overlay, which shows or hides itself
            // accordingly.
            _noConnectionModalOverlay.UpdateState(_connectionStateViewModel.IsConnectionPopupDisabled());
        }

        // A null argument is ignored; otherwise the state, messages and timeout go to the view
        // model before the popup is considered.
        private void OnSystemHealthEvent(SystemHealthEventArgument systemHealthEventArgument)
        {
            if (systemHealthEventArgument == null)
                return;

            _connectionStateViewModel.UpdateSystemHealth(
                systemHealthEventArgument.State,
                systemHealthEventArgument.Messages,
                systemHealthEventArgument.WarningPopupTimeout);

            if (_connectionStateViewModel.ShouldUpdateWarningPopupState() == false)
                return;

            // The warning popup is switched on for any health state other than Green, for example
            // Yellow, and off for Green.
            _warningPopup.UpdateState(systemHealthEventArgument.State != EnumSystemHealthState.Green);
        }
    }
}
