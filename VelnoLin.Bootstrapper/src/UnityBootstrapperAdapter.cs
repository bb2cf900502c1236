using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Unity;
using Unity.Lifetime;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Runtime;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// The start-up sequence of an <see cref="OwsBootstrapper"/> over a Unity container:
    /// container and framework services, the configurations' ConfigureContainer, region adapter mappings,
    /// InitializeComponents, the shell, then the modules (<see cref="InitializeModules"/>).
    /// </summary>
    public class UnityBootstrapperAdapter
    {
        protected readonly ILoggerService _loggerService;
        protected readonly OwsBootstrapper _owsBootstrapper;
        private readonly ILogger _logger;

        public UnityBootstrapperAdapter(ILoggerService loggerService, OwsBootstrapper bootsTrapper, ModuleFilter moduleFilter)
        {
            _loggerService = loggerService;
            _owsBootstrapper = bootsTrapper ?? throw new ArgumentNullException(nameof(bootsTrapper));
            ModuleFilter = moduleFilter ?? new ModuleFilter();
            _logger = loggerService?.GetLogger(typeof(UnityBootstrapperAdapter));
        }

        public ModuleFilter ModuleFilter { get; }

        public IUnityContainer Container { get; private set; }

        public IOwsContainer OwsContainer { get; private set; }

        public IModuleCatalog ModuleCatalog { get; private set; }

        /// <summary>
        /// The shell window made by <see cref="CreateShell"/>; null without one.
        /// </summary>
        public DependencyObject Shell { get; private set; }

        public virtual void Run()
        {
            Container = CreateContainer();
            OwsContainer = new OwsContainer(Container);

            ModuleCatalog = CreateModuleCatalog();
            Container.RegisterInstance(ModuleCatalog);

            ConfigureContainer();
            foreach (var configuration in _owsBootstrapper.Configurations)
            {
                configuration.ConfigureContainer(OwsContainer);
            }

            var mappings = new OwsRegionAdapterMappings();
            Container.RegisterInstance<IOwsRegionAdapterMappings>(mappings);
            foreach (var configuration in _owsBootstrapper.Configurations)
            {
                configuration.ConfigureRegionAdapterMappings(OwsContainer, mappings);
            }

            foreach (var configuration in _owsBootstrapper.Configurations)
            {
                configuration.InitializeComponents(OwsContainer);
            }

            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }

            InitializeModules();
        }

        /// <summary>
        /// Shuts the modules down and disposes the container.
        /// </summary>
        public virtual void Shutdown()
        {
            if (Container == null)
            {
                return;
            }

            if (Container.IsRegistered<IModuleInitializationService>())
            {
                Container.Resolve<IModuleInitializationService>().Shutdown();
            }

            OwsContainer.Dispose();
            Container = null;
        }

        protected virtual IUnityContainer CreateContainer()
        {
            return new UnityContainer();
        }

        /// <summary>
        /// Registers the framework services every application uses. Runs before the configurations, so they can
        /// replace any of them.
        /// </summary>
        protected virtual void ConfigureContainer()
        {
            if (_loggerService != null)
            {
                Container.RegisterInstance(_loggerService);
            }

            Container.RegisterInstance<IExecutionContext>(new OwsExecutionContext(_owsBootstrapper.ExecutionContext, ModuleFilter));

            // Created here, on the starting (UI) thread, so UI-thread subscriptions are delivered there.
            Container.RegisterInstance<IOwsEventAggregator>(new OwsEventAggregator());
            Container.RegisterInstance<IUIDispatcherContext>(new UIDispatcherContext());
            // The API facades add their extensions' folders and assemblies to the process-wide resolver.
            Container.RegisterInstance<IProbingRegistrar>(ExternalAssemblyResolver.Instance);
            Container.RegisterType<IProgressSequence, ProgressSequence>(new TransientLifetimeManager());
            Container.RegisterType<INotifyPropertyChangedListener, NotifyPropertyChangedListener>(new TransientLifetimeManager());
            Container.RegisterType<INotifyPropertyChangedTalkThroughListener, NotifyPropertyChangedTalkThroughListener>(new TransientLifetimeManager());
            Container.RegisterType<INotifyPropertyChangedListenerFactory, NotifyPropertyChangedListenerFactory>(new TransientLifetimeManager());
            RegisterModuleInitializationService();
            Container.RegisterFactory<IModuleManager>(c => new ModuleManager(c.Resolve<IModuleCatalog>(), c.Resolve<IModuleInitializationService>()),
                new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Registers the <see cref="IModuleInitializationService"/>.
        /// </summary>
        protected virtual void RegisterModuleInitializationService()
        {
            Container.RegisterInstance<IModuleInitializationService>(new ModuleInitializationService(_loggerService) { ResourceDictionaryLoader = ModuleResourceDictionaryMerger.Merge },
                new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// The modules of the bootstrapper's module folder, less the ones the module filter or the role leave out.
        /// </summary>
        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            var path = _owsBootstrapper.ModuleCatalogPath;
            if (string.Equals(path, OwsBootstrapper.Disabled, StringComparison.OrdinalIgnoreCase))
            {
                return new ModuleCatalog();
            }

            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var directory = string.IsNullOrEmpty(path) ? baseDirectory : Path.Combine(baseDirectory, path);
            var nameFilter = string.Equals(_owsBootstrapper.ModuleNameFilter, OwsBootstrapper.Disabled, StringComparison.OrdinalIgnoreCase)
                ? null
                : _owsBootstrapper.ModuleNameFilter;
            var modules = OwsModuleCatalog.Filter(OwsModuleCatalog.FromDirectory(directory, nameFilter), ModuleFilter, _owsBootstrapper.Role);
            foreach (var module in modules)
            {
                _logger?.Debug($"Module found: {module}");
            }

            return new ModuleCatalog(modules);
        }

        /// <summary>
        /// Creates the shell window through the <see cref="IShellFactory"/> the configurations registered (the shell
        /// layer's); none without one.
        /// </summary>
        protected virtual DependencyObject CreateShell()
        {
            return Container.IsRegistered<IShellFactory>() ? (DependencyObject)Container.Resolve<IShellFactory>().CreateShell() : null;
        }

        /// <summary>
        /// Makes the shell the application's main window and shows it.
        /// </summary>
        protected virtual void InitializeShell()
        {
            if (Shell is Window window && Application.Current != null)
            {
                Application.Current.MainWindow = window;
                window.Show();
            }
        }

        /// <summary>
        /// Runs the start-up modules, then the configurations' module initialization.
        /// </summary>
        protected virtual void InitializeModules()
        {
            InitializeModulesInternal();
            foreach (var configuration in _owsBootstrapper.Configurations)
            {
                configuration.InitializeModules(OwsContainer);
            }

            var onUiThread = System.Threading.SynchronizationContext.Current != null;
            var scheduler = onUiThread ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
            var all = Task.WhenAll(_owsBootstrapper.Configurations.Select(c => c.InitializeModulesAsync(OwsContainer, scheduler)).ToArray());
            if (!onUiThread)
            {
                // Without a UI thread (console and service processes) Run returns only when everything is initialized.
                all.GetAwaiter().GetResult();
                return;
            }

            // On the UI thread, waiting would block the work scheduled on it; failures are logged.
            all.ContinueWith(t => _logger?.Error("Asynchronous module initialization failed.", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Registers the start-up modules of the catalog and runs their phases.
        /// </summary>
        protected void InitializeModulesInternal()
        {
            Container.Resolve<IModuleManager>().Run();
            Container.Resolve<IModuleInitializationService>().Initialize(OwsContainer);
        }
    }
}
