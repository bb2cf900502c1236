/*
 * Registers the planning API's services in the OWS container, then runs a chain of task
 * continuations. The chain finds API v5 client modules, adds their folders as probing paths,
 * probes, configures each module against its own extension host and hands host initialization to a
 * module initialization stage. Each step reads the Result of the step before it and runs only if
 * that step ran to completion, so the order is fixed: discover, configure probing paths, probe,
 * configure and register settings, initialize. A user-input lock that shows a load dialog is taken
 * while probing and released on success or on failure.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.LegacyInterfaces;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Common;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Runtime;
using Evvovik.Api.Planning.Progress;
using Evvovik.Api.Planning.V5.Configuration;
using Evvovik.Api.Planning.V5.Internal.Export;
using Evvovik.Api.Planning.V5.Internal.Export.Custom;
using Evvovik.Api.Planning.V5.Internal.MediaManagement;
using Evvovik.Api.Planning.V5.Internal.Metadata;
using Evvovik.Api.Planning.V5.Internal.Other;
using Evvovik.Api.Planning.V5.Internal.Settings;
using Evvovik.Api.Planning.V5.Internal.WorkspaceAndPhaseManagement;
using Evvovik.Api.Planning.V5.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V5.Runtime.Media;
using Evvovik.Api.Planning.V5.Runtime.Other;
using Evvovik.Api.Planning.V5.Runtime.QueryService;
using Evvovik.Api.Planning.V5.Runtime.Settings;
using Evvovik.Api.Planning.V5.Runtime.Workspace;
using Evvovik.Api.Planning.V5.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Startup;


namespace Evvovik.Api.Planning.V5.Internal.Framework
{
    [OwsFacadeContext(ModuleExecutionContext.ClientApplication, ModuleExecutionContext.Server)]
    internal class PlanningFacadeStub : OwsFacadeStub
    {
        /// <summary>
        /// Receives the extension folders as probing paths before any extension module type is
        /// resolved from the container.
        /// </summary>
        private readonly IProbingRegistrar _probingRegistrar;
        private readonly ILogger _logger;
        /// <summary>
        /// Invoked only inside the probe step, and only when at least one extension host was built.
        /// </summary>
        private readonly Func<VelnoLin.Shell.Contracts.UserInput.IUserInputController> _userInputController;
        /// <summary>
        /// Invoked during discovery only when the Norvalin legacy interface is enabled, because the
        /// &amp;&amp; short-circuits.
        /// </summary>
        private readonly Func<ISidexisStartupConfigurationProvider> _configurationProvider;
        /// <summary>
        /// Checked for the Norvalin legacy interface during discovery; the settings registration
        /// resolves its own instance from the container instead.
        /// </summary>
        private readonly ILegacyInterfaceSecurityManager _legacyInterfaceSecurityManager;

        /// <summary>
        /// The shell's input lock (used with extensions installed and the planning API switched on) and the startup
        /// configuration are resolved when first used, so the stub also starts where no shell is registered (the server).
        /// </summary>
        public PlanningFacadeStub(IProbingRegistrar probingRegistrar, ILoggerService loggerService,
            Func<VelnoLin.Shell.Contracts.UserInput.IUserInputController> userInputController,
            Func<ISidexisStartupConfigurationProvider> configurationProvider,
            ILegacyInterfaceSecurityManager legacyInterfaceSecurityManager)
        {
            _probingRegistrar = probingRegistrar;
            _logger = loggerService.GetLogger(GetType());
            _userInputController = userInputController;
            _configurationProvider = configurationProvider;
            _legacyInterfaceSecurityManager = legacyInterfaceSecurityManager;
        }

        /// <summary>
        /// Lifetimes differ. OwsExtensionHost is per request, so each Resolve in
        /// ConfigureProbingPathesAsync yields a separate host. Registrars and several caches are
        /// singletons, the workspace, settings and export wrappers are scoped, and entries with no
        /// lifetime call get the container's default.
        /// </summary>
        public override void RegisterComponents(IOwsContainer container)
        {
            container.Fluent(configuration => configuration.RegisterType<OwsExtensionHost>().SetRole<IOwsExtensionHost>().SetRole<OwsExtensionHost>().PerRequest());
            container.Fluent(configuration => configuration.RegisterType<WorkspaceAndPhaseRegistrar>().SetRole<WorkspaceAndPhaseRegistrar>().SetRole<IWorkspaceAndPhaseRegistrar>().Singleton());
            container.Fluent(configuration => configuration.RegisterType<MediaRegistrar>().SetRole<MediaRegistrar>().SetRole<IMediaRegistrar>().Singleton());
            container.Fluent(configuration => configuration.RegisterType<ShellRegistrar>().SetRole<IShellRegistrar>().Singleton());
            container.Fluent(configuration => configuration.RegisterType<ExportRegistrar>().SetRole<IExportRegistrar>().Singleton());
            container.Fluent(configuration => configuration.RegisterType<SettingsRegistrar>().SetRole<ISettingsRegistrar>().Singleton());
            container.Fluent(configuration => configuration.RegisterType<RuntimeRegistrar>().SetRole<IRuntimeRegistrar>().Singleton());
            container.Fluent(configuration => configuration.RegisterType<WrappingWorkspaceModel>().SetRole<WrappingWorkspaceModel>().SetRole<IWorkspaceHostStub>().Scoped());
            container.Fluent(configuration => configuration.RegisterType<PhaseBarLayoutHelper>().SetRole<IPhaseBarLayoutHelper>().Scoped());
            container.Fluent(configuration => configuration.RegisterType<SettingsService>().SetRole<ISettingsService>().SetRole<ISettingsGateway>().Scoped());
            container.Fluent(configuration => configuration.RegisterType<PrototypeWorkspaceModel>().SetRole<PrototypeWorkspaceModel>().SetRole<VelnoLin.Business.MediaManagement.Contracts.MediaSession.IWorkspaceScope>().Singleton());
            container.Fluent(configuration => configuration.RegisterType<WrappingExportPlugin>().Scoped());
            container.Fluent(configuration => configuration.RegisterType<PlanAndTreatWorkflowStep>().SetRole<PlanAndTreatWorkflowStep>().Singleton());
            container.Fluent(configuration => configuration.RegisterType<StorageService>().SetRole<IStorageService>());
            container.Fluent(configuration => configuration.RegisterType<QueryService>().SetRole<IQueryService>());
            container.Fluent(configuration => configuration.RegisterType<QueryServiceWithLegacyData>().SetRole<IQueryServiceWithLegacyData>());
            container.Fluent(configuration => configuration.RegisterType<NavigationController>().SetRole<INavigationController>());
            container.Fluent(configuration => configuration.RegisterType<MediaFactory>().SetRole<IMediaFactory>());
            container.Fluent(configuration => configuration.RegisterType<MediaAttacher>().SetRole<IMediaAttacher>());
            container.Fluent(configuration => configuration.RegisterType<UserInputController>().SetRole<Evvovik.Api.Planning.V5.Runtime.Other.IUserInputController>());
            container.Fluent(configuration => configuration.RegisterType<VolumeInfoSyncService>().SetRole<IVolumeInfoSyncService>());
            container.Fluent(configuration => configuration.RegisterType<VolumeHeaderDataCache>().Singleton());
            container.Fluent(configuration => configuration.RegisterType<LockController>().Singleton());
            container.Fluent(configuration => configuration.RegisterType<MediaFetcher>().Singleton());
            container.Fluent(configuration => configuration.RegisterType<SystemSettings>().SetRole<ISystemSettings>());
            // These factories resolve ISiteManager and IHipaaConfigurationGateway from the
            // captured container when the factory is invoked, not while this method registers it.
            container.Fluent(configuration => configuration.Register(() => new LanguageInfo()));
            container.Fluent(configuration => configuration.Register(() => new SiteInfo(container.Resolve<ISiteManager>())));
            container.Fluent(configuration => configuration.Register(() => new DentalInfo(container.Resolve<ISiteManager>())));
            container.Fluent(configuration => configuration.Register(() => new HipaaInfo(container.Resolve<IHipaaConfigurationGateway>())));
            container.Fluent(configuration => configuration.RegisterType<ExportContext>().SetRole<IExportContext>());
            container.Fluent(configuration => configuration.RegisterType<WorkspaceContext>().SetRole<IWorkspaceContext>());
            container.Fluent(configuration => configuration.RegisterType<MediaContext>().SetRole<IMediaContext>());
        }

        /// <summary>
        /// Nothing is registered asynchronously; all registration happens in RegisterComponents.
        /// </summary>
        public override Task RegisterComponentsAsync(IOwsContainer container) => Task.CompletedTask;

        /// <summary>
        /// Consumers are set up only through the asynchronous overload below.
        /// </summary>
        public override void InitializeFacadeConsumers(IOwsContainer container)
        {
        }

        /// <summary>
        /// The returned task finishes when all chained steps have finished; it faults or is
        /// canceled if any step does.
        /// </summary>
        public override Task InitializeFacadeConsumersAsync(IOwsContainer container, TaskScheduler taskScheduler)
            => RegisterExtensions(container, taskScheduler);

        /// <summary>
        /// Reads the app setting whose key equals this method's name. A missing or empty value
        /// gives false, while "true" or "False" parse to their value. Anything else, for example
        /// "yes", throws InvalidCastException. RegisterExtensions reads it before building any
        /// task, so an invalid value throws there first and never reaches the probe step's second
        /// read.
        /// </summary>
        private bool HostLoadNorvalinViewInPrimaryUiThread()
        {
            string key = nameof(HostLoadNorvalinViewInPrimaryUiThread);
            string value = ConfigurationManager.AppSettings[key];
            if (string.IsNullOrEmpty(value))
                return false;
            if (bool.TryParse(value.ToLower(), out bool isSet))
                return isSet;

            throw new InvalidCastException("The value " + value + " of key " + key + " is not a boolean.");
        }

        /// <summary>
        /// Every step is chained with OnlyOnRanToCompletion, so a failure in one step cancels the
        /// later steps rather than faulting them. That is why the probe lock is released in three
        /// places: by ProbeAsync when Probe throws, by the OnlyOnFaulted handler when the configure
        /// step throws, and by InitializeAsync on success.
        /// </summary>
        private Task RegisterExtensions(IOwsContainer container, TaskScheduler uiScheduler)
        {
            _logger.Debug("Register planning extensions.");
            if (HostLoadNorvalinViewInPrimaryUiThread())
                _logger.Debug("Show Norvalin load dialog in primary thread.");
            else
                _logger.Debug("Show Norvalin load dialog on second UI thread.");

            // Resolved once here and passed to both the probing-path step and the probe step,
            // which therefore share one registrar.
            var registrar = container.Resolve<RuntimeRegistrar>();
            var discoverApiV5ExtensionAssembliesTask = DiscoverApiV5ExtensionsAsync();
            var configureProbingPathesTask = ConfigureProbingPathesAsync(discoverApiV5ExtensionAssembliesTask, container, registrar, uiScheduler);

            Task<IDisposable> executeProbeTask = ProbeAsync(configureProbingPathesTask, registrar);
            var configureAndRegisterStartupSettingsTask =
                ConfigureAndRegisterStartupSettingsAsync(executeProbeTask, configureProbingPathesTask, container, uiScheduler);

            var initializeTask = InitializeAsync(configureAndRegisterStartupSettingsTask, executeProbeTask, configureProbingPathesTask, container);
            // Runs only if the configure step faults. The probe step has then already completed,
            // so reading its Result neither blocks nor rethrows, and the lock it returned is
            // disposed on the UI scheduler.
            configureAndRegisterStartupSettingsTask.ContinueWith(currentTask =>
                {
                    var disposable = executeProbeTask.Result;
                    disposable?.Dispose();
                },
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
            // Listing every step means a fault in the probe step still surfaces through the
            // returned task, even though the steps after it are only canceled.
            return Task.WhenAll(configureProbingPathesTask, executeProbeTask, configureAndRegisterStartupSettingsTask, initializeTask);
        }

        //This task must only do work, that does *not need* the UI thread.
        private Task<DiscoverApiV5ExtensionsResult> DiscoverApiV5ExtensionsAsync()
        {
            return Task.Factory.StartNew(() =>
            {
                // Searches for *Module.dll files starting from the folder above this assembly's
                // folder, keeps types matched against IApiClientModule and loads each one.
                var discoverResult = TypeFinderHelper.FindReflectedTypes(new DirectoryInfo(Path.GetDirectoryName(GetType().Assembly.Location) + @"\..\"),
                    true, "*Module.dll", typeof(IApiClientModule)).Select(typeDefinition => typeDefinition.LoadReflectedType());
                List<Type> apiExtensions = discoverResult.ToList();

                // Installation is decided before the enable check, so an installed but disabled
                // extension still reports true while its type list is emptied. Example: one module
                // is found, Norvalin is enabled and InitializePlanningApiV5 is false. The result
                // then carries zero types but IsApiExtensionInstalled is true, so no host is built
                // or probed, yet the startup settings category is still registered.
                bool isApiExtensionInstalled = apiExtensions.Count > 0;
                if (isApiExtensionInstalled)
                {
                    // Start and end times are recorded only when at least one module was found,
                    // and they bracket the enable check and the configuration load.
                    VelnoLin.Tools.Extensions.Performance.AddActionStartTime("Evvovik.Api.Planing.V5.Extension", DateTime.UtcNow);
                }

                bool isPlanningApiEnabled = _legacyInterfaceSecurityManager.IsEnabled(LegacyInterfaces.Norvalin)
                                            && _configurationProvider().LoadConfiguration().InitializePlanningApiV5;
                if (!isPlanningApiEnabled)
                {
                    apiExtensions.Clear();
                }

                if (isApiExtensionInstalled)
                {
                    VelnoLin.Tools.Extensions.Performance.SetActionEndTime("Evvovik.Api.Planing.V5.Extension", DateTime.UtcNow);
                }

                return new DiscoverApiV5ExtensionsResult(apiExtensions, isApiExtensionInstalled);
            });
        }

        private Task<ConfigureProbingPathesResult> ConfigureProbingPathesAsync(Task<DiscoverApiV5ExtensionsResult> executeDiscoverExtensionModules, IOwsContainer container, RuntimeRegistrar runtimeRegistrar, TaskScheduler uiScheduler)
        {
            // Runs on the UI scheduler. Distinct folders are added before any module is resolved,
            // so two modules in one folder add that folder once.
            return executeDiscoverExtensionModules.ContinueWith(currentTask =>
            {
                List<Type> apiExtensions = executeDiscoverExtensionModules.Result.ApiExtensions;
                List<OwsHostContainer> hostContainerList = new List<OwsHostContainer>();
                foreach (var moduleFolderPath in apiExtensions.Select(module => Path.GetDirectoryName(module.Assembly.Location)).Distinct().ToList())
                {
                    _probingRegistrar.AddProbingPath(moduleFolderPath);
                }

                foreach (var module in apiExtensions)
                {
                    // Each module is resolved by its concrete type and paired with a fresh host,
                    // since OwsExtensionHost is registered per request.
                    var apiClientModule = (IApiClientModule)container.Resolve(module);
                    var extensionHost = container.Resolve<OwsExtensionHost>();
                    hostContainerList.Add(new OwsHostContainer(extensionHost, apiClientModule));

                    _logger.Debug("configure probing path for " + apiClientModule.GetType().Name);
                    // Each module adds its probing configuration to the shared runtime registrar,
                    // which the next step probes.
                    apiClientModule.ConfigureProbingPaths(runtimeRegistrar);
                }

                return new ConfigureProbingPathesResult(hostContainerList, executeDiscoverExtensionModules.Result.IsApiExtensionInstalled);
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, uiScheduler);
        }

        private Task<IDisposable> ProbeAsync(
            Task<ConfigureProbingPathesResult> executeConfigureProbingPaths, RuntimeRegistrar runtimeRegistrar)
        {
            // Continues on the scheduler that was current when RegisterExtensions built the chain,
            // not on the UI scheduler.
            return executeConfigureProbingPaths.ContinueWith(currentTask =>
            {
                // Here installation means at least one host was built. This differs from the
                // IsApiExtensionInstalled flag, which stays true for a disabled extension, so a
                // disabled extension shows no load dialog.
                bool isApiExtensionInstalled = executeConfigureProbingPaths.Result.HostContainerList.Count > 0;
                IDisposable controlLock = null;

                _logger.Debug("Probe");
                if (isApiExtensionInstalled)
                {
                    // When the app setting is false, true is passed here so the dialog is shown on
                    // a second UI thread. The lock stays held until InitializeAsync or the fault
                    // handler disposes it. The (WPF-bound) controller is made in the view factory, so this step
                    // names no WPF type and also runs where WPF is missing (the server's start under Mono).
                    controlLock = _userInputController().Lock(o => new LoadNorvalinProgressController(_logger).ShowLoadNorvalinProgress("Lade Norvalin Suite", !HostLoadNorvalinViewInPrimaryUiThread()), true, false);
                }

                // If probing throws, the lock is released here and the exception is rethrown,
                // faulting this task. The later steps are then canceled and the fault handler in
                // RegisterExtensions does not run, so on that path this is the only release.
                try
                {
                    runtimeRegistrar.Probe();
                }
                catch
                {
                    controlLock?.Dispose();
                    throw;
                }
                // Null when no host exists; both consumers dispose it with ?. for that case.
                return controlLock;
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Current);
        }

        private Task ConfigureAndRegisterStartupSettingsAsync(Task executeProbeTask,
            Task<ConfigureProbingPathesResult> executeConfigureProbingPaths, IOwsContainer container,
            TaskScheduler uiScheduler)
        {
            // Runs on the UI scheduler once probing has succeeded, configuring the modules in
            // discovery order, each against its own host.
            return executeProbeTask.ContinueWith(currentTask =>
            {
                foreach (var hostContainer in executeConfigureProbingPaths.Result.HostContainerList)
                {
                    _logger.Debug("Configure for " + hostContainer.ClientModule.GetType().Name);
                    hostContainer.ClientModule.Configure(hostContainer.Host);
                }

                // Uses the discovery flag, so the settings category is added even when the
                // extension is installed but the planning API is off.
                if (executeConfigureProbingPaths.Result.IsApiExtensionInstalled)
                {
                    RegisterSidexisStartupSettings(container);
                }
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, uiScheduler);
        }

        private Task InitializeAsync(Task executeConfigureTask, Task<IDisposable> executeProbeTask,
            Task<ConfigureProbingPathesResult> executeConfigureProbingPaths, IOwsContainer container)
        {
            // The lock is released before the stage is registered. The hosts are not initialized
            // in this continuation: each host in list order is initialized inside the
            // onModuleInitialize callback handed to the module initialization service.
            return executeConfigureTask.ContinueWith(currentTask =>
            {
                var hosts = executeConfigureProbingPaths.Result.HostContainerList;
                var disposable = executeProbeTask.Result;
                disposable?.Dispose();

                container.Resolve<IModuleInitializationService>().RegisterForStage(GetType(),
                    "Planning.Api.V5", int.MaxValue, true, onModuleInitialize: owsContainer => hosts.ForEach(h => h.Host.Initialize())
                );
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Current);
        }

        /// <summary>
        /// Checks the Norvalin legacy interface again with an instance from the container, so the
        /// category is skipped when that interface is off even though an extension is installed.
        /// </summary>
        private void RegisterSidexisStartupSettings(IOwsContainer container)
        {
            if (!container.Resolve<ILegacyInterfaceSecurityManager>().IsEnabled(LegacyInterfaces.Norvalin))
            {
                return;
            }

            var settingsManager = container.Resolve<ISettingsManager>();
            // The view, view model and model are built by hand; only the model takes a dependency,
            // the container's startup configuration provider.
            var settingsView = new SidexisStartupSettingsView(
                new SidexisStartupSettingsViewModel(
                    new SidexisStartupSettingsModel(
                        container.Resolve<ISidexisStartupConfigurationProvider>())));

            // Adds the category to the UiWorkspaceSelect_General section with a localized display
            // name and the view built above.
            settingsManager.GetSection("UiWorkspaceSelect_General").AddCategory("SidexisStartupSettings", Properties.Resources.SidexisStartupSettingsCategoryDisplayName,
                9, settingsView, null, null, false);
        }
    }
}
