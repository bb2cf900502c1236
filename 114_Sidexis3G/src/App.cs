using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using Evvovik.Sidexis.Security;
using Sidexis3G.Bootstrapper;
using Sidexis3G.BootstrapperConfigurations;
using Sidexis3G.Maintenance.CheckEnvironment;
using Sidexis3G.Maintenance.CompatibilityChecker;
using Sidexis3G.Maintenance.SoftwareUpdateChecker;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.License.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Registration.Contracts;
using VelnoLin.Tools.Extensions.WebApi;

namespace Sidexis3G
{
    /// <summary>
    /// The WPF application. <see cref="Main"/> logs the start, clears what a former run left, shows the splash screen
    /// and runs the application; at start-up the client's version is checked against the server's, then the
    /// product bootstrapper runs with the configurations of the station's role. When all modules are initialized,
    /// the splash screen closes, the main window's close button goes through the close workflow, the licence and the
    /// registration checks are asked for and the command line is executed.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// The module role of this application: modules included only in other roles (e.g. "Server") are not loaded.
        /// </summary>
        private const string ModuleRole = "Client";

        private static ILogger _logger;
        private static int _exitStarted;

        private SidexisBootstrapper _bootstrapper;
        private IOwsContainer _container;
        private AppCloseManager _appCloseManager;

        /// <summary>
        /// The components the container created that stop their work at shutdown.
        /// </summary>
        private readonly System.Collections.Generic.List<ISupportShutdown> _shutdownComponents = new System.Collections.Generic.List<ISupportShutdown>();

        public App()
        {
            // Nothing opens a window before the shell does, so the application must not end when the splash
            // screen or a message box closes; it ends with the main window or through ExitSidexisProcess.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            DispatcherUnhandledException += OnDispatcherUnhandledException;
        }

        /// <summary>
        /// Runs the application; returns when it has shut down, with the exit code as the process's.
        /// </summary>
        public static void Main(string[] args)
        {
            _logger = LoggerService.GetInstance().GetLogger(typeof(App));
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            // Debug mode, log and data encryption and the message broker's certificate first, then the certificate the
            // data service clients present, before the configurations register those clients.
            CommonSecuritySettingsConfigurator.Configure(new[] { "OwsDefaultFileAppender" });
            ClientConfiguration.Initialize(WellKnownCertificates.SidexisClient, WellKnownCertificates.SidexisPinnedCertificates);

            SystemInfoLogger.LogStartupInformationAsync(_logger);
            _logger.Info($"Command line: '{string.Join(" ", args ?? new string[0])}', REST role: {RestRoleProvider.Role}.");

            // A SIDIIN server left over by a former run would hold the pipe the new one needs.
            SidiinStopper.StopSidiinProcessesAsync(_logger);
            SystemPowerManagement.PreventSystemStandbyMode();
            SplashscreenHelper.ShowSplashscreen();

            var app = new App();
            var exitCode = app.Run();
            _logger.Info($"Application exited with code {exitCode}.");
            Environment.ExitCode = exitCode;
        }

        /// <summary>
        /// Ends the process with <paramref name="exitCode"/>: the splash screen closes, the modules and the container
        /// are shut down (within the exit watchdog's time), then the process exits. Callable from any thread; only
        /// the first call takes effect.
        /// </summary>
        public static void ExitSidexisProcess(ProcessExitCode exitCode)
        {
            if (Interlocked.Exchange(ref _exitStarted, 1) != 0)
            {
                return;
            }

            var logger = _logger ?? LoggerService.GetInstance().GetLogger(typeof(App));
            logger.Info($"Exiting the process with code {exitCode}.");
            SplashscreenHelper.CloseSplashScreen();
            ApplicationExitWatchdog.Start(logger);

            try
            {
                (Current as App)?.ShutdownBootstrapper();
            }
            catch (Exception exception)
            {
                logger.Error("Shutdown before exiting the process failed.", exception);
            }

            Environment.Exit((int)exitCode);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            try
            {
                if (!VerifyClientVersion())
                {
                    return;
                }

                new StartupSoftwareUpdateChecker(LoggerService.GetInstance()).AcquireNonBlockingSilentUpdateCheck();

                var configurations = SidexisBootstrapperConfigurationFactory.GetConfiguration().ToList();
                // Last, so the container holds every registration when the application subscribes to the module
                // events, and before the modules are initialized, so no event is missed.
                configurations.Add(new AppConfiguration(this));

                _bootstrapper = new SidexisBootstrapper(configurations, ModuleFilter.CreateAndConfigureBySection(), ModuleExecutionContext.Client)
                {
                    Role = ModuleRole
                };
                _bootstrapper.Run();
            }
            catch (Exception exception)
            {
                _logger.Error("The application could not start.", exception);
                ExitSidexisProcess(ProcessExitCode.SidexisInitError);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (Interlocked.Exchange(ref _exitStarted, 1) == 0)
            {
                // A shutdown that hangs (e.g. a module waiting for a server) must not keep the process alive.
                ApplicationExitWatchdog.Start(_logger);
                try
                {
                    ShutdownBootstrapper();
                }
                catch (Exception exception)
                {
                    _logger.Error("Shutdown failed.", exception);
                }
            }

            base.OnExit(e);
        }

        /// <summary>
        /// Checks the client's version against the server's; when they do not fit, the result is shown and the
        /// process ends (false).
        /// </summary>
        private static bool VerifyClientVersion()
        {
            ICheckEnvironmentResult result = new VerifyVersionResult(VersionCompatibilityVerifier.VerifyVersionCompatibility(), _logger);
            if (result.CanContinueInitialization)
            {
                return true;
            }

            result.Display();
            result.TerminateSidexis();
            return false;
        }

        /// <summary>
        /// Called when every configuration has filled the container, before the modules are initialized.
        /// </summary>
        private void OnContainerConfigured(IOwsContainer container)
        {
            _container = container;
            var eventAggregator = container.Resolve<IOwsEventAggregator>();
            eventAggregator.GetEvent<CoreModulesInitializedEvent>().Subscribe(OnCoreModulesInitialized, OwsThreadOption.UIThread, true);
            eventAggregator.GetEvent<ExtensionModulesInitializedEvent>().Subscribe(OnExtensionModulesInitialized, OwsThreadOption.UIThread, true);
        }

        private void OnCoreModulesInitialized(ModulesInitializedEventArgs args)
        {
            if (args.Errors.Any())
            {
                HandleModuleErrors("core", args);
                return;
            }

            _logger.Info("Core modules initialized.");
        }

        private void OnExtensionModulesInitialized(ModulesInitializedEventArgs args)
        {
            if (args.Errors.Any())
            {
                HandleModuleErrors("extension", args);
                return;
            }

            _logger.Info("Extension modules initialized.");
            SplashscreenHelper.CloseSplashScreen();

            if (MainWindow != null)
            {
                _appCloseManager = _container.Resolve<AppCloseManager>();
                _appCloseManager.HookUpCloseHandler();
                var handle = new System.Windows.Interop.WindowInteropHelper(MainWindow).Handle;
                _container.RegisterSingletonInstance<VelnoLin.Presentation.Shell.Contracts.IShellProperties>(new Sidexis3GShellProperties(handle.ToString()));
            }
            else
            {
                _logger.Warn("No main window after the module initialization; the close button keeps its default behavior.");
            }

            // The start is finished: the licence check asks for the registration number where one is required (a
            // refusal closes the application), and the product registration hint shows when it is due.
            var eventAggregator = _container.Resolve<IOwsEventAggregator>();
            eventAggregator.GetEvent<LicenseEvents.CheckLicenseEvent>().Publish("Startup");
            eventAggregator.GetEvent<RegistrationEvents.CheckRegistrationEvent>().Publish("Startup");

            // The modules register their commands while they initialize, so the command line runs only now.
            _container.Resolve<ICommandLineHandler>().ExecuteAsync();
            _container.Resolve<AvailableDiskSpaceWatchdog>();
            var videoCardCheck = new VideoCardManager(
                _container.Resolve<ILoggerService>(),
                _container.Resolve<VelnoLin.Business.Model.Contracts.Configuration.IOwsCategorizedConfiguration>(),
                _container.Resolve<IOwsEventAggregator>()).HandleGraphicCapabilitiesCheckAsync();
            videoCardCheck.ContinueWith(t => _logger.Error("The graphics card check failed.", t.Exception), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        private void HandleModuleErrors(string phase, ModulesInitializedEventArgs args)
        {
            foreach (var error in args.Errors)
            {
                _logger.Error($"Initialization of the {phase} modules failed.", error);
            }

            SplashscreenHelper.CloseSplashScreen();
            ExitSidexisProcess(ProcessExitCode.SidexisInitError);
        }

        private void ShutdownBootstrapper()
        {
            _appCloseManager?.Dispose();
            _appCloseManager = null;

            ISupportShutdown[] components;
            lock (_shutdownComponents)
            {
                components = _shutdownComponents.ToArray();
                _shutdownComponents.Clear();
            }

            // All components stop starting new work before any is waited for.
            foreach (var component in components)
            {
                InvokeShutdownStep(component, c => c.BeginStopNotificationAndEvents());
            }

            foreach (var component in components)
            {
                InvokeShutdownStep(component, c => c.EndStopNotificationAndEvents());
            }

            var bootstrapper = _bootstrapper;
            _bootstrapper = null;
            bootstrapper?.Shutdown();
        }

        private static void InvokeShutdownStep(ISupportShutdown component, Action<ISupportShutdown> step)
        {
            try
            {
                step(component);
            }
            catch (Exception exception)
            {
                _logger.Error($"Shutdown of {component.GetType().FullName} failed.", exception);
            }
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            _logger.Error("Unhandled exception on the UI thread.", e.Exception);
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception exception)
            {
                _logger.Error("Unhandled exception caught.", exception);
            }
            else
            {
                _logger.Error($"Unhandled exception caught. {e.ExceptionObject}");
            }
        }

        /// <summary>
        /// Hands the configured container to the application before the modules are initialized.
        /// </summary>
        private sealed class AppConfiguration : OwsBootstrapperConfigurationBase
        {
            private readonly App _app;

            public AppConfiguration(App app)
            {
                _app = app;
            }

            public override void ConfigureContainer(IOwsContainer container)
            {
                // Before the configurations initialize their components, so the components that support shutdown are known.
                container.OnInstanceCreated(info =>
                {
                    if (info.Instance is ISupportShutdown component)
                    {
                        lock (_app._shutdownComponents)
                        {
                            if (!_app._shutdownComponents.Contains(component))
                            {
                                _app._shutdownComponents.Add(component);
                            }
                        }
                    }
                });
            }

            public override void InitializeComponents(IOwsContainer container)
            {
                _app.OnContainerConfigured(container);
            }
        }
    }
}
