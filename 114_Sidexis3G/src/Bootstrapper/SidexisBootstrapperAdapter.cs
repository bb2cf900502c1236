/*
 * Runs application startup in three stages (core modules, extension modules, then API extension
 * modules), where each stage starts from the readiness event of the stage before it.
 * CreateModuleCatalog sorts modules into these stages by LoadOrder. InitializeModules initializes
 * the core modules on a background task. It then publishes CoreModulesRegisteredEvent and
 * initializes the non-API configurations on the captured UI scheduler. One shared module
 * initialization service is reused, with its InitializationReady and InitializationError handlers
 * swapped as each stage finishes. Progress and stage results go out through the progress sequence
 * and the event aggregator, and Shutdown disposes the notification managers.
 */
namespace Sidexis3G.Bootstrapper
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Unity;
    using Unity.Lifetime;
    using VelnoLin;
    using VelnoLin.Business.Model.Contracts.Events;
    using VelnoLin.Business.Model.Events;
    using VelnoLin.Common.Registration.BootstrapperConfigurations;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Services.Notifications.Contract;
    using VelnoLin.Services.ReadWriteLockService.Contracts;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.Extensions.Events;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Tools.Extensions.Modularity;
    using VelnoLin.Tools.Extensions.Modularity.Contracts;
    using VelnoLin.Tools.Extensions.Modularity.ModuleLogging;
    using VelnoLin.Tools.Extensions.Progress.Contracts;
    using VelnoLin.Tools.Extensions.Threading.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.Events;
    using Evvovik.Sidexis.Presentation.Common.Contracts.ProgressMessages;

    #endregion

    /// <summary>
    ///     Defines an UnityBootstrapperAdaper for Sidexis3G.
    /// </summary>
    public class SidexisBootstrapperAdapter : UnityBootstrapperAdapter
    {
        #region Fields

        /// <summary>
        /// Captured when InitializeModules runs; continuations and API configuration work are
        /// queued on it so they run in that synchronization context rather than on the thread pool.
        /// </summary>
        private TaskScheduler _scheduler;

        /// <summary>
        /// Obtained in the constructor for this adapter's runtime type.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        ///     The extension modules.
        /// </summary>
        private List<OwsModuleInfo> _extensionModules;

        /// <summary>
        ///     The api extension modules.
        /// </summary>
        private List<OwsModuleInfo> _apiExtensionModules;

        /// <summary>
        /// Gets the start message in InitializeModules, progress 30 once core modules are ready,
        /// and the end call once API extensions are ready.
        /// </summary>
        private IProgressSequence _progressPublisher;

        /// <summary>
        /// Resolved in InitializeModules before any stage handler can run; every handler publishes
        /// stage results through it.
        /// </summary>
        private IOwsEventAggregator _eventAggregator;

        /// <summary>
        /// Resolved in InitializeNotificationManagersAsync, then disposed and set to null in
        /// Shutdown.
        /// </summary>
        private INotificationSendingManager _notificationSendingManager;

        private INotificationReceivingManager _notificationReceivingManager;

        private INotificationManager _notificationManager;

        #endregion

        #region Construction and Destruction

        /// <summary>
        ///     Initializes a new instance of the <see cref="SidexisBootstrapperAdapter" /> class.
        /// </summary>
        /// <param name="loggerService">The logger service.</param>
        /// <param name="bootsTrapper">The boots trapper.</param>
        /// <param name="moduleFilter">The module filter.</param>
        public SidexisBootstrapperAdapter(ILoggerService loggerService, OwsBootstrapper bootsTrapper, ModuleFilter moduleFilter)
            : base(loggerService, bootsTrapper, moduleFilter)
        {
            // Filled by CreateModuleCatalog with modules whose LoadOrder is 101 to 100000.
            _extensionModules = new List<OwsModuleInfo>();
            // Filled by CreateModuleCatalog with modules whose LoadOrder is above 100000.
            _apiExtensionModules = new List<OwsModuleInfo>();
            // GetType() returns the runtime type, so a derived adapter logs under its own type.
            _logger = _loggerService?.GetLogger(GetType());
        }
        #endregion

        #region Methods

        /// <summary>
        ///     Registers the <see cref="IModuleInitializationService" />.
        /// </summary>
        protected override void RegisterModuleInitializationService()
        {
            // A container-controlled instance makes every later Resolve return this same object,
            // so handlers attached in one stage are detached from the same service in the next.
            Container.RegisterInstance<IModuleInitializationService>(new ModuleBackgroundInitializationService(),
                new ContainerControlledLifetimeManager());
        }

        /// <summary>
        ///     Initialize modules (fast).
        /// </summary>
        protected override void InitializeModules()
        {
            _logger.Debug("-> UnityBootstrapperAdapter.InitializeModules");

            // Starts the core-module timing; InitializationSvc_CoreModulesInitializationReady
            // records its end time.
            Performance.AddActionStartTime("Sidexis3G.CoreModulesStartup", DateTime.UtcNow);

            // The result is discarded; the call only makes the container construct the controller
            // at this point.
            Container.Resolve<IProgressMessagesController>();

            //Eventaggregator must be registered before VelnoLinConfiguration is called
            //because within the initialization procress a request to the api is needed which publishs a custom event
            //if it isnt registered properly, a lambda expression is triggered that would block the configuration process
            //as it would wait for a configured event aggregator
            _eventAggregator = Container.Resolve<IOwsEventAggregator>();

            // Must be called on a thread that has a synchronization context;
            // FromCurrentSynchronizationContext throws InvalidOperationException when there is
            // none.
            _scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            _progressPublisher = Container.Resolve<IProgressSequence>();
            _progressPublisher.PublishStart(Properties.Resources.InitializeExtensionModules);

            Container.RegisterType<ModuleLoggerInitializer>();
            // The override registration comes before the Resolve below, so the resolved service is
            // the background implementation.
            RegisterModuleInitializationService();

            var initializationSvc = Container.Resolve<IModuleInitializationService>();
            // The handlers are attached before the background task starts, so an event raised
            // during core initialization has a subscriber.
            initializationSvc.InitializationError += InitializationSvc_CoreModulesInitializationError;
            initializationSvc.InitializationReady += InitializationSvc_CoreModulesInitializationReady;
            // Not awaited: it runs synchronously up to its first await, then InitializeModules
            // carries on while notification setup finishes.
            InitializeNotificationManagersAsync();

            _logger.Debug("-> UnityBootstrapperAdapter.base.InitializeModules");

            // Core module initialization runs on the thread pool; the module loggers are
            // initialized before InitializeModulesInternal.
            var modulesInitTask = Task.Run(() =>
            {
                var moduleLoggerInitializer = Container.Resolve<ModuleLoggerInitializer>();
                moduleLoggerInitializer.Initialize();

                InitializeModulesInternal();
            });

            // A fault in the core task is reported by HandleError as an
            // ExtensionModulesInitializedEvent that carries the exception.
            modulesInitTask.ContinueWith(HandleError,
                TaskContinuationOptions.OnlyOnFaulted);

            //When core modules are registered initialize the modules of all non-API configurations.
            modulesInitTask.ContinueWith(t =>
            {
                // Subscribers can clear CanContinueInitialization to stop here; the non-API
                // configurations are then never initialized.
                var args = new CoreModulesRegisteredEventArgs();
                _eventAggregator.GetEvent<CoreModulesRegisteredEvent>().Publish(args);
                if (!args.CanContinueInitialization)
                {
                    return;
                }

                // API configurations are skipped here; InitializeApiExtensions handles them after
                // the extension modules are ready. This continuation runs on _scheduler only after
                // success, and its own fault is chained to HandleError.
                _owsBootstrapper.Configurations.Where(c => !(c is BootstrapperApiConfiguration))
                    .ForEach(c => c.InitializeModules(OwsContainer));
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _scheduler).ContinueWith(HandleError, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        ///     Create the module catalog.
        /// </summary>
        /// <returns>The module catalog.</returns>
        protected override IModuleCatalog CreateModuleCatalog()
        {
            var moduleCatalog = base.CreateModuleCatalog();

            // load all extension module infos
            foreach (var moduleInfo in moduleCatalog.Modules)
            {
                // Modules that are not OwsModuleInfo are returned with their initialization mode
                // unchanged.
                var owsModuleInfo = moduleInfo as OwsModuleInfo;

                if (owsModuleInfo != null)
                {
                    // For example, LoadOrder 50 is a core module loaded when available, 5000 goes
                    // to _extensionModules, and 200000 goes to _apiExtensionModules.
                    if (owsModuleInfo.LoadOrder <= 100)
                    {
                        moduleInfo.InitializationMode = InitializationMode.WhenAvailable;
                    }
                    else if (owsModuleInfo.LoadOrder <= 100000)
                    {
                        // OnDemand keeps the module out of core initialization; it is loaded by
                        // name only in the extension stage.
                        moduleInfo.InitializationMode = InitializationMode.OnDemand;
                        _extensionModules.Add(owsModuleInfo);
                    }
                    else
                    {
                        // Also OnDemand; loaded by name in InitializeApiExtensions.
                        moduleInfo.InitializationMode = InitializationMode.OnDemand;
                        _apiExtensionModules.Add(owsModuleInfo);
                    }

                    _logger.Debug($"module catalog item: {owsModuleInfo}");
                }
            }

            return moduleCatalog;
        }
        /// <summary>
        ///     Initializes the shell.
        /// </summary>
        protected override void InitializeShell()
        {
            base.InitializeShell();
            // Runs after the base shell initialization has completed.
            SubscribeForApplicationClose();
        }

        private async void InitializeNotificationManagersAsync()
        {
            // Prepare notification manager (only client see communication)
            _notificationManager = Container.Resolve<INotificationManager>();
            _notificationSendingManager = Container.Resolve<INotificationSendingManager>();
            _notificationReceivingManager = Container.Resolve<INotificationReceivingManager>();
            _notificationManager.ConnectionStateChanged += _notificationManager_ConnectionStateChanged;

            // The lock manager gets the receiving manager's ClientId before the sending manager
            // and the connection are initialized.
            Container.Resolve<ILockManager>().Initialize(_notificationReceivingManager.ClientId);

            _notificationSendingManager.Initialize();
            try
            {
                // ConfigureAwait(false) lets the rest of this method, including the receiving
                // manager's initialization, continue off the calling context.
                await _notificationManager.InitializeAsync(CancellationToken.None).ConfigureAwait(false);
            }
            catch (InvalidOperationException e)
            {
                // An InvalidOperationException is logged and swallowed, so the receiving manager
                // is still initialized; any other exception is logged and rethrown, which skips
                // that step.
                _logger.Error(e);
            }
            catch (Exception e)
            {
                _logger.Error(e);
                throw;
            }

            await _notificationReceivingManager.InitializeAsync(CancellationToken.None).ConfigureAwait(false);
        }

        private void HandleError(Task t)
        {
            // Faults from any continuation that uses this method are reported as an
            // extension-module failure event.
            if (t.Exception != null)
            {
                _eventAggregator.GetEvent<ExtensionModulesInitializedEvent>()
                    .Publish(new ModulesInitializedEventArgs(t.Exception));
            }
        }

        private void InitializationSvc_CoreModulesInitializationError(object sender, InitializationErrorEventArgs args)
        {
            _eventAggregator.GetEvent<CoreModulesInitializedEvent>()
                .Publish(new ModulesInitializedEventArgs(args.Error));
        }

        private void InitializationSvc_CoreModulesInitializationReady(object sender, EventArgs arg)
        {
            // Core modules finished: progress moves to 30.
            _progressPublisher.PublishProgress(30f);

            _logger.Debug("Initialization of core modules ready.");

            Performance.SetActionEndTime("Sidexis3G.CoreModulesStartup", DateTime.UtcNow);

            _logger.Debug("Start initialization of extension modules");

            Performance.AddActionStartTime("Sidexis3G.ExtensionsModulesStartup", DateTime.UtcNow);

            // Signals core success before the service is rewired for the next stage.
            _eventAggregator.GetEvent<CoreModulesInitializedEvent>().Publish(new ModulesInitializedEventArgs());

            var initializationSvc = Container.Resolve<IModuleInitializationService>();
            // The core handlers are swapped for the extension ones so that the next
            // InitializationReady starts the API stage instead of repeating this one;
            // registrations left from the core stage are cleared before extension modules load.
            initializationSvc.InitializationError -= InitializationSvc_CoreModulesInitializationError;
            initializationSvc.InitializationReady -= InitializationSvc_CoreModulesInitializationReady;
            initializationSvc.InitializationError += InitializationSvc_ExtensionModulesInitializationError;
            initializationSvc.InitializationReady += InitializationSvc_ExtensionModulesInitializationReady;
            initializationSvc.ClearRegistrations();

            using (Performance.Measure("Initialization of extension modules took "))
            {
                var moduleManager = Container.Resolve<IModuleManager>();

                foreach (var moduleInfo in _extensionModules)
                {
                    // Loads each extension module by name, in catalog order.
                    moduleManager.LoadModule(moduleInfo.ModuleName);
                }
            }

            var uiDispatchContext = Container.Resolve<IUIDispatcherContext>();
            // Initialize is dispatched to the UI context; when it raises InitializationReady,
            // InitializationSvc_ExtensionModulesInitializationReady runs.
            uiDispatchContext.BeginInvoke(() =>
            {
                var hostContainer = Container.Resolve<IOwsContainer>();
                initializationSvc.Initialize(hostContainer);
            });
        }

        private void InitializationSvc_ExtensionModulesInitializationError(object sender,
            InitializationErrorEventArgs args)
        {
            _eventAggregator.GetEvent<ExtensionModulesInitializedEvent>()
                .Publish(new ModulesInitializedEventArgs(args.Error));
        }

        private void InitializationSvc_ExtensionModulesInitializationReady(object sender, EventArgs args)
        {
            _logger.Debug("Initialization of extension modules is ready.");

            Performance.SetActionEndTime("Sidexis3G.ExtensionsModulesStartup", DateTime.UtcNow);

            _logger.Debug("Start initialization of API extensions.");

            Performance.AddActionStartTime("Sidexis3G.ApiExtensionsStartup", DateTime.UtcNow);

            var initializationSvc = Container.Resolve<IModuleInitializationService>();
            // Only the ready handler is replaced; the extension error handler stays attached and
            // reports API-stage errors as well.
            initializationSvc.InitializationReady -= InitializationSvc_ExtensionModulesInitializationReady;
            initializationSvc.InitializationReady += InitializationSvc_ApiExtensionsInitializationReady;

            InitializeApiExtensions(initializationSvc);
        }

        private void InitializeApiExtensions(IModuleInitializationService initializationSvc)
        {
            using (Performance.Measure("Initialization of the API extensions took: "))
            {
                // Clears what the extension stage registered before the API modules are loaded.
                initializationSvc.ClearRegistrations();

                var moduleManager = Container.Resolve<IModuleManager>();
                foreach (var module in _apiExtensionModules)
                {
                    moduleManager.LoadModule(module.ModuleName);
                }

                var tasks = new List<Task>();
                // Each API configuration is initialized twice over: the synchronous
                // InitializeModules as one task on _scheduler, and each configuration's
                // InitializeModulesAsync as further tasks; WhenAll joins them all.
                var task = Task.Factory.StartNew(() =>
                {
                    _owsBootstrapper.Configurations.Where(c => c is BootstrapperApiConfiguration)
                        .ForEach(c => c.InitializeModules(OwsContainer));
                }, CancellationToken.None, TaskCreationOptions.None, _scheduler);
                tasks.Add(task);

                _owsBootstrapper.Configurations.Where(c => c is BootstrapperApiConfiguration)
                    .ForEach(c => tasks.Add(c.InitializeModulesAsync(OwsContainer, _scheduler)));

                var all = Task.WhenAll(tasks);
                // On success the service initializes the host container, and its
                // InitializationReady then calls
                // InitializationSvc_ApiExtensionsInitializationReady.
                all.ContinueWith(t =>
                {
                    var hostContainer = Container.Resolve<IOwsContainer>();
                    initializationSvc.Initialize(hostContainer);
                }, TaskContinuationOptions.OnlyOnRanToCompletion);

                all.ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        // Logs the aggregated exception from the tasks and publishes it as an
                        // extension-module failure.
                        _logger.Error(t.Exception.ToString());
                        _eventAggregator.GetEvent<ExtensionModulesInitializedEvent>()
                            .Publish(new ModulesInitializedEventArgs(t.Exception));
                    }
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        private void InitializationSvc_ApiExtensionsInitializationReady(object sender, EventArgs args)
        {
            _logger.Debug("Initialization of API extensions is ready.");
            Performance.SetActionEndTime("Sidexis3G.ApiExtensionsStartup", DateTime.UtcNow);
            // Ends the progress sequence, then publishes extension success with no error.
            _progressPublisher.PublishEnd();
            _eventAggregator.GetEvent<ExtensionModulesInitializedEvent>().Publish(new ModulesInitializedEventArgs());
        }

        private async void _notificationManager_ConnectionStateChanged(object sender,
            ConnectionStateChangedEventArgs e)
        {
            // Converts the notification event arguments and republishes them through the event
            // aggregator.
            await _eventAggregator.GetEvent<ConnectionStateChangedEvent>()
                .PublishAsync(EventConversions.Convert(e), CancellationToken.None);
        }

        private void SubscribeForApplicationClose()
        {
        }

        /// <summary>
        ///     Shutdown the solution.
        /// </summary>
        public override void Shutdown()
        {
            // The module initialization service is shut down before the notification managers are
            // released; each manager is disposed and nulled once, so a second Shutdown skips them.
            var moduleInitializationService = Container.Resolve<IModuleInitializationService>();
            moduleInitializationService.Shutdown();

            if (_notificationReceivingManager != null)
            {
                _notificationReceivingManager?.Dispose();
                _notificationReceivingManager = null;
            }

            if (_notificationSendingManager != null)
            {
                _notificationSendingManager?.Dispose();
                _notificationSendingManager = null;
            }

            if (_notificationManager != null)
            {
                _notificationManager?.Dispose();
                _notificationManager = null;
            }

            // Base shutdown runs last, after this adapter's own resources are released.
            base.Shutdown();
        }
        #endregion
    }
}
