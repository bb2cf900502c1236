/*
 * Fills the dependency-injection container with shared services, then finds, loads and starts
 * extension modules. RegisterComponents must run first, because it creates the logger and the
 * registrations that InitializeFacadeConsumers later resolves. InitializeFacadeConsumers scans two
 * folders for module assemblies, filters them and resolves one client stub per type. It then
 * queues a stage whose callback takes every stub through three phases in order: register, wire and
 * activate. Failures go into one shared error list, which makes later phases skip the failing
 * stub, and StartComponents runs at the end whatever failed.
 */
namespace Evvovik.Api.Common.V2.Internal
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Threading;
    using System.Threading.Tasks;
    using VelnoLin.Common;
    using VelnoLin.Common.PackageDeployment;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions.Container;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.Modularity;
    using VelnoLin.Tools.Extensions.Modularity.Contracts;
    using VelnoLin.Tools.Extensions.Runtime;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Fundamentals.UI.Controls;
    using Evvovik.Api.Common.V2.Acquisition;
    using Evvovik.Api.Common.V2.Export;
    using Evvovik.Api.Common.V2.Settings;
    using Evvovik.Api.Common.V2.Shell;
    using Evvovik.Api.Common.V2.CoreServices;
    using Evvovik.Api.Common.V2.Metadata;
    using Evvovik.Api.Common.V2.DomainModel;
    using Evvovik.Api.Common.V2.Device;
    using Evvovik.Api.Common.V2.Finding;
    using Evvovik.Api.Common.V2.Internal.Widgets;
    using Evvovik.Api.Common.V2.RemoteControl;
    using Evvovik.Api.Common.V2.MediaFrame;
    using Evvovik.Api.Common.V2.MediaFrame.Splines;
    using Evvovik.Api.Common.V2.Internal.MediaFrame;
    using Evvovik.Api.Common.V2.Internal.MediaFrame.Splines;
    using Evvovik.Api.Common.V2.Media;
    using Evvovik.Api.Common.V2.MediaSession;
    using Evvovik.Api.Common.V2.Printing;
    using Evvovik.Api.Common.V2.Runtime;
    using Evvovik.Api.Common.V2.UiControls;
    using Evvovik.Api.Common.V2.Internal.Metadata;
    using Evvovik.Api.Common.V2.Internal.CoreServices;
    using Evvovik.Api.Common.V2.Internal.DomainModel;
    using Evvovik.Api.Common.V2.Internal.Device;
    using Evvovik.Api.Common.V2.Internal.Export;
    using Evvovik.Api.Common.V2.Internal.Finding;
    using Evvovik.Api.Common.V2.Internal.Media;
    using Evvovik.Api.Common.V2.Internal.MediaSession;
    using Evvovik.Api.Common.V2.Internal.MediaWorkspace;
    using Evvovik.Api.Common.V2.Internal.Printing;
    using Evvovik.Api.Common.V2.Internal.Rendering;
    using Evvovik.Api.Common.V2.Internal.Runtime;
    using Evvovik.Api.Common.V2.Internal.Shell;
    using Evvovik.Api.Common.V2.Internal.Settings;
    using Evvovik.Api.Common.V2.Internal.Acquisition;
    using Evvovik.Api.Common.V2.Internal.ViewFilter;
    using Evvovik.Api.Common.V2.ViewFilter;
    using Evvovik.Api.Common.V2.MediaWorkspace;
    using Evvovik.Api.Common.V2.Rendering;
    using Evvovik.Api.Common.V2.Internal.RemoteControl;
    using Evvovik.Api.Common.V2.Widgets;
    using Evvovik.Api.Common.V2.Internal.ToolsArea;
    using Evvovik.Api.Common.V2.ToolsArea;
    using MediaFrameHelper = Evvovik.Api.Common.V2.Internal.MediaFrame.MediaFrameHelper;
    using ILogger = VelnoLin.Fundamentals.Logging.Contracts.ILogger;

    [OwsFacadeContext(
        ModuleExecutionContext.WpfApplication,
        ModuleExecutionContext.WpfPlayer
        )]
    internal class CommonOwsClientFacadeStubV2 : OwsFacadeStub
    {
        /// <summary>
        /// Assigned in RegisterComponents rather than the constructor, because the logger service
        /// is first resolved from the container there; InitializeFacadeConsumers treats a null
        /// value as a wrong call order.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// One list serves all three phases: an entry reports a failure and, matched by type name,
        /// also makes TryWireComponent and TryActivateComponent skip that stub.
        /// </summary>
        private readonly List<FacadeConsumerInitializationError> _initializationErrors;
        private readonly IProbingRegistrar _probingRegistrar;

        /// <summary>
        /// Returns the live list typed as read-only, not a copy, so callers also see errors that
        /// are added after they read it.
        /// </summary>
        public IReadOnlyList<FacadeConsumerInitializationError> InitializationErrors => _initializationErrors;

        /// <summary>
        /// Only the probing registrar comes through the constructor; everything else is resolved
        /// from the container passed to the overrides.
        /// </summary>
        public CommonOwsClientFacadeStubV2(
            IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
            _initializationErrors = new List<FacadeConsumerInitializationError>();
        }

        /// <summary>
        /// This is the place where you register your types for dependency injection.
        /// </summary>
        public override void RegisterComponents(IOwsContainer container)
        {
            // Must stay the first step: every later logging call, and the order check in
            // InitializeFacadeConsumers, depend on _logger being set here.
            _logger = container.Resolve<ILoggerService>().GetLogger(GetType());
            _logger.Debug("Register Components");

            #region V2

            #region Tools

            container.RegisterSingletonInstance<IRuntimeRegistrar, RuntimeRegistrar>();
            container.Register<ILoggerFactory, LoggerFactory>();
            container.Register<IViewService, ViewService>();
            #endregion

            container.Register<IWidgetRegistrar, WidgetRegistrar>();
            // Registered by its own class with no interface, so consumers must ask for the
            // concrete type.
            container.RegisterSingletonInstance<WidgetConfigurationPool>();
            container.Register<ISettingsGateway, SettingsGateway>();
            container.RegisterSingletonInstance<IMediaDescriptorRegistrar, MediaDescriptorRegistrar>();
            container.RegisterSingletonInstance<IMediaDescriptorService, MediaDescriptorService>();
            container.RegisterSingletonInstance<ISettingsRegistrar, SettingsRegistrar>();
            container.RegisterSingletonInstance<IToolsAreaRegistrar, ToolsAreaRegistrar>();
            container.RegisterSingletonInstance<ISystemToolsSections, SystemToolsSections>();

            container.RegisterSingletonInstance<IApplicationEvents, ApplicationEvents>();
            container.RegisterSingletonInstance<IUserGateway, UserGateway>();
            container.RegisterSingletonInstance<IRemoteController, RemoteController>();
            container.RegisterSingletonInstance<ILegacyRemoteEventSource, LegacyRemoteEventSource>();
            container.RegisterSingletonInstance<IRasterImageImporter, RasterImageImporter>();
            container.RegisterSingletonInstance<IApplicationState, ApplicationState>();
            container.RegisterSingletonInstance<IUserInputController, UserInputController>();
            container.RegisterSingletonInstance<IWorkspaceRegistrar, WorkspaceRegistrar>();
            // StartComponents configures it by class: the same singleton.
            container.RegisterSingletonInstance<WorkspaceRegistrar>();
            
            // One registration with two roles, so WorkspaceFactory resolves both through
            // IWorkspaceFactory and by its class.
            container.Fluent(c =>
                c.RegisterType<WorkspaceFactory>().SetRole<IWorkspaceFactory>().SetRole<WorkspaceFactory>());
            container.Register<ISystemSettingsService, SystemSettingsService>();
            container.Register<ISystemSettings, SystemSettings>();
            container.Register<ISiteInfo, SiteInfo>();
            container.Register<IDentalInfo, DentalInfo>();
            container.Register<IHipaaInfo, HipaaInfo>();
            container.Register<ILanguageInfo, LanguageInfo>();
            // Concrete classes registered with no role are resolvable only by their own type.
            container.Register<LoadedMediaFrameFactory>();
            container.Register<PrototypeWorkspaceModel>();
            container.Register<WrappingWorkspaceModel>();
            container.RegisterSingletonInstance<ILockManager, LockManager>();
            container.Register<MediaContainerFactory>();
            container.Register<MediaFrameSnapshotConverter>();

            container.Register<IMediaSessionGateway, MediaSessionGateway>();
            container.Register<IMediaFrameRenderer, MediaFrameRenderer>();
            container.Register<MediaFrameHelper>();
            container.Register<IFindingGateway, FindingGateway>();
            container.Register<IMediaFrameForFindingFactory, MediaFrameForFindingFactory>();
            container.Register<ISplineAdapter, SplineAdapter>();
            container.Register<IPrinterGateway, PrinterGateway>();
            container.Register<IControlFactory, ControlFactory>();
            container.RegisterSingletonInstance<IViewFilterRegistrar, ViewFilterRegistrar>();

            // This is the same class bound to IViewFilterRegistrar above, now registered by its
            // class so StartComponents can resolve it directly and call RegisterFiltersInOws.
            container.RegisterSingletonInstance<Evvovik.Api.Common.V2.Internal.ViewFilter.ViewFilterRegistrar>();
            #endregion
            #region V1

            container.Fluent(c => c.RegisterType<WrappingDeviceModelDiArgs>());
            // The fluent API combines the interface role and a singleton lifetime in one
            // registration.
            container.Fluent(c => c.RegisterType<DeviceRegistrar>().SetRole<IDeviceRegistrar>().Singleton());

            // The registrar receives a factory rather than a ServiceRegistrar: each call of the
            // lambda builds a new ServiceRegistrar over this same container, which the closure
            // captures.
            container.RegisterSingletonInstance<IRuntimeServiceRegistrar>(
                new Evvovik.Api.Common.V2.Internal.ContainerWrapping.RuntimeServiceRegistrar(() => new Evvovik.Api.Common.V2.Internal.ContainerWrapping.ServiceRegistrar(container)));



            // Scoped, unlike the singletons around it, so each container scope gets its own
            // NotificationClientAdapter.
            container.Fluent(c => c.RegisterType<NotificationClientAdapter>()
                .SetRole<INotificationClient>()
                .Scoped());

            // One adapter class fills both the locator role and the definer role.
            container.Fluent(c => c.RegisterType<NamespaceRepositoryAdapter>()
                .SetRole<INamespaceLocator>()
                .SetRole<INamespaceDefiner>());

            // Registered under its class as well as its interface so StartComponents can resolve
            // it by class and call RegisterExportPlugins.
            container.Fluent(c => c.RegisterType<ExportRegistrar>()
                .SetRole<ExportRegistrar>()
                .SetRole<IExportRegistrar>()
                .Singleton());
            #endregion

            #region Legacy remote

            // make sure that the legacy remote event source is created
            container.Resolve<ILegacyRemoteEventSource>();

            #endregion

            // Register Accordion control
            WrapAccordionControl();
        }

        private static void MergeStylesWithAppResources()
        {
            // Application.Current resources belong to the UI thread, so a caller on a background
            // thread is stopped with an exception before it touches them.
            if (Thread.CurrentThread.IsBackground)
            {
                throw new InvalidOperationException($"The module {typeof(CommonOwsClientFacadeStubV2)} tries to merge its resource dictionary on a background thread but this is only allowed in a ui thread.");
            }

            // WPF searches merged dictionaries from last to first, so appending these styles lets
            // their keys take precedence over same-named keys in dictionaries merged earlier.
            Application.Current.Resources.MergedDictionaries.Add(
                new ResourceDictionary {Source = new Uri(@"pack://application:,,,/Evvovik.Api.Common.V2.Internal;component/Resources/Styles.xaml")});
        }

        private static void WrapAccordionControl()
        {
            // Replaces the factory that builds an accordion's inner control. The resource lookups
            // sit inside the lambda, so they run each time an accordion is created, not now. A
            // missing key makes the indexer return null and leaves the property null, so resources
            // holding these keys must be loaded before the first accordion is built.
            AccordionControl.InnerControlFactory = () => new Accordion
            {
                ItemContainerStyle = (Style) Application.Current.Resources["Sidexis_ToolBarAccordionItemContainerStyle"],
                ItemHeaderTemplate = (DataTemplate)Application.Current.Resources["CommonApiV2_ToolbarHeaderTemplate"]
            };
        }

        /// <summary>
        /// This method is called AFTER RegisterComponets. OWS allows us to resolve consumers of our component
        /// and we fully support our module to play the component consumer role. As such we should register
        /// any contributions that we might want to make.
        /// </summary>
        public override void InitializeFacadeConsumers(IOwsContainer container)
        {
            // _logger is set only by RegisterComponents, so a null value means that call has not
            // happened yet.
            if(_logger == null) throw new InvalidOperationException("RegisterComponents must be called first.");
            _logger.Debug("InitializeFacadeConsumers");
            // The execution context supplies the module filter that is applied to every candidate
            // assembly below.
            var context = container.Resolve<IExecutionContext>();
            var clientPackageManager = container.Resolve<IClientPackageManager>();

            // Candidates come from this assembly's own folder and then from the package deployment
            // path. LoadReflectedType is called only for candidates whose assembly file name
            // passes ShallApiBeLoaded. ToList runs the scan once, so the later loops reuse the
            // result instead of scanning again.
            var results = FindClientStubTypes(new DirectoryInfo(Path.GetDirectoryName(GetType().Assembly.Location))).Concat(
                    FindClientStubTypes(new DirectoryInfo(clientPackageManager.GetDeploymentPath())))
                .Where(loadedTypeDefinition =>
                    ShallApiBeLoaded(loadedTypeDefinition.Assembly.FileName, context.ModuleFilter)).
                Select(loadedTypeDefinition => loadedTypeDefinition.LoadReflectedType()).ToList();

            _logger.Debug("Add probing paths");
            // Each distinct folder that holds a loaded stub assembly is added once as a probing
            // path, before any stub is resolved below.
            foreach (var directoryName in results.Select(type => Path.GetDirectoryName(type.Assembly.Location)).Distinct().ToList())
            {
                _probingRegistrar.AddProbingPath(directoryName);
            }

            _logger.Debug("Register the extension modules");
            // Stubs are resolved from the container here, so their constructors run now; their
            // three phases run only later, inside the stage callback.
            var clientStubs = results.Select(type => (IGenericClientStub)container.Resolve(type)).ToList();

            // The stage is only registered here, and the module initialization service decides
            // when the final callback runs. The arguments include an array naming the V1 stage and
            // MergeStylesWithAppResources as a callback, and the last lambda performs the module
            // phases.
            container.Resolve<IModuleInitializationService>().RegisterForStage(GetType(),
                "Evvovik.Api.Common.V2",
                int.MaxValue,
                true,
                new[]
                {
                    "Evvovik.Api.Common.V1"
                },
                MergeStylesWithAppResources,
                null, 
                null, 
                c =>
                {
                    //phase I: register only
                    foreach (var clientStub in clientStubs)
                    {
                        // Every stub registers before any stub is wired, so wiring can resolve
                        // services registered by any stub, whatever its place in the list.
                        TryRegisterComponent(container, clientStub);
                    }

                    //phase II: wire the consumers
                    var serviceLocator = new ServiceLocator(container);
                    // One ServiceLocator over the container is shared by the wire and activate
                    // phases of every stub, and all stubs are wired before any is activated.
                    foreach (var clientStub in clientStubs)
                    {
                        TryWireComponent(clientStub, serviceLocator);
                    }

                    //phase III: activate the consumers
                    foreach (var clientStub in clientStubs)
                    {
                        // Stubs with recorded errors are skipped inside TryActivateComponent. For
                        // example, if stub B threw in RegisterComponents, its entry makes the wire
                        // and activate steps for B log a warning and return, while stubs A and C
                        // go on.
                        TryActivateComponent(clientStub, serviceLocator);
                    }

                    // Runs after all three phases, so one warning lists the failures from every
                    // phase.
                    if (_initializationErrors?.Any() == true)
                    {
                        // Aggregate starts from an empty string and puts a newline before each
                        // entry. Errors on types A and B give a newline, a tab with "Type A
                        // [Assembly: …]", then another newline and the B line. An error without a
                        // Type prints "n/a".
                        var failedModulesStringRepresentation = _initializationErrors
                            ?.Select(ie => $"\tType {ie.Type?.Name ?? "n/a"} [Assembly: {ie.AssemblyFullName}]")
                            ?.Aggregate(string.Empty, (current, next) => current + Environment.NewLine + next)
                            ?? "n/a";

                        _logger.Warn($"The following modules couldn't be initialized:{Environment.NewLine}{failedModulesStringRepresentation}{Environment.NewLine}");
                    }

                    // Runs even when some stubs failed, after every remaining stub has been
                    // activated.
                    StartComponents(container);
                }, null);
        }

        public override Task InitializeFacadeConsumersAsync(IOwsContainer container, TaskScheduler taskScheduler)
        {
            // Completes at once without doing any work; all consumer setup happens in the
            // synchronous override and its stage callback.
            return Task.Run(() => {});
        }

        private void TryActivateComponent(IGenericClientStub genericClientStub, ServiceLocator serviceLocator)
        {
            var genericClientStubType = genericClientStub.GetType();
            try
            {
                // The match compares type names, not Type identity, so any recorded error for a
                // type with this name blocks activation, whether it came from registration or from
                // wiring.
                if (_initializationErrors?.Any(error => error.Type?.Name == genericClientStubType.Name) == true)
                {
                    _logger.Warn($"skipping {genericClientStub.GetType().Name}.ActivateComponents, since either module registration or wiring failed");
                    return;
                }

                _logger.Debug($"calling {genericClientStub.GetType().Name}.ActivateComponents");
                // An exception here is caught below and recorded with stage ActivateComponents; it
                // stops only this stub.
                genericClientStub.ActivateComponents(serviceLocator);
                _logger.Debug($"finished {genericClientStub.GetType().Name}.ActivateComponents");
            }
            catch (Exception e)
            {
                _logger.Error($"Error during {genericClientStubType.Name}.ActivateComponents", e);
                _initializationErrors?.Add(new FacadeConsumerInitializationError
                {
                    Type = genericClientStubType,
                    AssemblyFullName = genericClientStubType.Assembly.FullName,
                    Exception = e,
                    InitializationStage = InitializationStage.ActivateComponents
                });
            }
        }

        private void TryWireComponent(IGenericClientStub genericClientStub, ServiceLocator serviceLocator)
        {
            var genericClientStubType = genericClientStub.GetType();
            try
            {
                // Skips the stub if an error for a type with this name is already recorded.
                if (_initializationErrors?.Any(error => error.Type?.Name == genericClientStubType.Name) == true)
                {
                    _logger.Warn($"skipping {genericClientStub.GetType().Name}.WireComponents, since module registration failed");
                    return;
                }

                _logger.Debug($"calling {genericClientStub.GetType().Name}.WireComponents");
                // A throw here is recorded with stage WireComponents, which then makes
                // TryActivateComponent skip this stub.
                genericClientStub.WireComponents(serviceLocator);
                _logger.Debug($"finished {genericClientStub.GetType().Name}.WireComponents");
            }
            catch (Exception e)
            {
                _logger.Error($"Error during {genericClientStubType.Name}.WireComponents", e);
                _initializationErrors?.Add(new FacadeConsumerInitializationError
                {
                    Type = genericClientStubType,
                    AssemblyFullName = genericClientStubType.Assembly.FullName,
                    Exception = e,
                    InitializationStage = InitializationStage.WireComponents
                });
            }
        }

        private void TryRegisterComponent(IOwsContainer container, IGenericClientStub genericClientStub)
        {
            var genericClientStubType = genericClientStub.GetType();

            try
            {
                _logger.Debug($"calling {genericClientStubType.Name}.RegisterComponents");

                // A fresh ServiceRegistrar per stub wraps the shared container and is handed to
                // the stub. Apply runs only if the stub's RegisterComponents returns without
                // throwing.
                var serviceRegistratr = new Evvovik.Api.Common.V2.Internal.ContainerWrapping.ServiceRegistrar(container);

                genericClientStub.RegisterComponents(serviceRegistratr);
                serviceRegistratr.Apply();

                _logger.Debug($"finished {genericClientStubType.Name}.RegisterComponents");
            }
            catch (Exception e)
            {
                _logger.Error($"Error during {genericClientStubType.Name}.RegisterComponents", e);
                // An exception from the stub or from Apply is recorded at stage Registration,
                // which makes the wire and activate phases skip this stub.
                _initializationErrors?.Add(new FacadeConsumerInitializationError
                {
                    Type = genericClientStubType,
                    AssemblyFullName = genericClientStubType.Assembly.FullName,
                    Exception = e,
                    InitializationStage = InitializationStage.Registration
                });
            }
        }

        /// <summary>
        ///     Finds all client Plugin types that implement <see cref="IGenericClientStub" />
        /// </summary>
        /// <param name="searchDir">The directory to look for client Plugin types.</param>
        static IEnumerable<LoadedTypeDefinition> FindClientStubTypes(DirectoryInfo searchDir)
        {
            // Looks for assemblies whose file names end in Module.dll and returns the types
            // matching IGenericClientStub, matching assemblies by name only.
            return TypeFinderHelper.FindReflectedTypes(searchDir, true, "*Module.dll", typeof(IGenericClientStub),
                AssemblyMatchMode.AssemblyNameOnly);
        }

        /// <summary>
        ///     Determines whether the given module assembly may be loaded according to the
        ///     <see cref="ModuleFilter" />.
        /// </summary>
        private static bool ShallApiBeLoaded(string assemblyFileName, ModuleFilter moduleFilter)
        {
            // Only the file name without folder or extension is compared: for
            // Modules/FooModule.dll the name checked is FooModule.
            var config = moduleFilter.GetConfiguration();

            // Off loads every module, OptIn loads only listed names, and OptOut loads every name
            // not listed. Any other mode throws ArgumentOutOfRangeException, which is not caught
            // in the query, so it aborts the whole scan in InitializeFacadeConsumers.
            switch (config.ModuleFilterMode)
            {
                case ModuleFilterMode.Off:
                    return true;
                case ModuleFilterMode.OptIn:
                    return
                        config.ModuleNames.Contains(Path.GetFileNameWithoutExtension(assemblyFileName));
                case ModuleFilterMode.OptOut:
                    return
                        !config.ModuleNames.Contains(Path.GetFileNameWithoutExtension(assemblyFileName));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static void StartComponents(IOwsContainer container)
        {
            // The calls run in this order: export plugins, then view filters, then workspace
            // configuration. Each registrar is resolved by its class, which is why those classes
            // are also registered under their own type in RegisterComponents.
            container.Resolve<ExportRegistrar>().RegisterExportPlugins();
            container.Resolve<ViewFilterRegistrar>().RegisterFiltersInOws();
            container.Resolve<WorkspaceRegistrar>().Configure();
        }
    }
}
