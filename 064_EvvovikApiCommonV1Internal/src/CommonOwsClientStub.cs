/*
 * Plugs the common V1 API into a dependency container for two kinds of host. The client stub first
 * registers the shared services and creates its logger. It then finds IGenericClientStub types in
 * *Module.dll files under a Modules folder, filters them by the module filter, adds their folders
 * as probing paths, and resolves them. After module load it runs three phases over every stub in
 * turn: register, wire, activate. Failures are collected in a shared list that makes a failed stub
 * skip its later phases. The server stub finds IServerMigrationStub types and hands a synchronous
 * and an asynchronous migration pass to the migration worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using VelnoLin.Common;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Runtime;
using Evvovik.Api.Common.V1.Acquisition;
using Evvovik.Api.Common.V1.CoreServices;
using Evvovik.Api.Common.V1.Device;
using Evvovik.Api.Common.V1.DomainModel;
using Evvovik.Api.Common.V1.Internal.Acquisition;
using Evvovik.Api.Common.V1.Internal.ContainerWrapping;
using Evvovik.Api.Common.V1.Internal.CoreServices;
using Evvovik.Api.Common.V1.Internal.DomainModel;
using Evvovik.Api.Common.V1.Internal.Media;
using Evvovik.Api.Common.V1.Internal.MediaUi;
using Evvovik.Api.Common.V1.Internal.Metadata;
using Evvovik.Api.Common.V1.Internal.RemoteControl;
using Evvovik.Api.Common.V1.Internal.Runtime;
using Evvovik.Api.Common.V1.Internal.Settings;
using Evvovik.Api.Common.V1.Internal.Shell;
using Evvovik.Api.Common.V1.Media;
using Evvovik.Api.Common.V1.Metadata;
using Evvovik.Api.Common.V1.Runtime;
using Evvovik.Api.Common.V1.Settings;
using Evvovik.Api.Common.V1.Shell;
using InitializationStage = Evvovik.Api.Common.V2.Internal.InitializationStage;

namespace Evvovik.Api.Common.V1.Internal
{
    /// <summary>
    /// Not for direct use, got no interface.
    /// </summary>
    [OwsFacadeContext(ModuleExecutionContext.LocalClient, ModuleExecutionContext.RemoteClient)]
    internal class CommonOwsClientFacadeStubV1 : OwsFacadeStub
    {
        #region Fields and Properties

        /// <summary>
        /// Receives each distinct folder that holds a discovered module assembly, before any module
        /// type is resolved.
        /// </summary>
        private readonly IProbingRegistrar _probingRegistrar;
        /// <summary>
        /// Null until RegisterComponents runs. InitializeFacadeConsumers checks it to enforce that
        /// call order, so it cannot be readonly.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Shared by all three client phases and never cleared. Any entry whose type name matches a
        /// stub makes its later wire and activate phases skip that stub.
        /// </summary>
        private readonly IList<FacadeConsumerInitializationError> _initializationErrors;

        /// <summary>
        /// List&lt;T&gt; implements IReadOnlyList&lt;T&gt;, so this cast gives back the same list,
        /// not a copy. Readers see errors added later as well.
        /// </summary>
        public IReadOnlyList<FacadeConsumerInitializationError> InitializationErrors => _initializationErrors as IReadOnlyList<FacadeConsumerInitializationError>;

        #endregion

        #region Construction and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonOwsClientFacadeStubV1"/> class.
        /// </summary>
        public CommonOwsClientFacadeStubV1(IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
            // Created here and never replaced, so the list already exists when any phase adds to
            // it.
            _initializationErrors = new List<FacadeConsumerInitializationError>();
        }

        /// <summary>
        /// Resolves ILoggerService first, so that service must already be in the container. A
        /// failure here leaves _logger null, and InitializeFacadeConsumers will then refuse to run.
        /// </summary>
        public override void RegisterComponents(IOwsContainer container)
        {
            // Setting the logger is what marks registration as done for the check in
            // InitializeFacadeConsumers.
            _logger = container.Resolve<ILoggerService>().GetLogger(GetType());

            _logger.Debug("Register Components");

            #region Common Services

            // RegisterSingletonInstance entries give one shared instance per container. The plain
            // Register entries use whatever lifetime Register applies by default.
            container.RegisterSingletonInstance<IRuntimeRegistrar, RuntimeRegistrar>();
            container.Register<ILoggerFactory, LoggerFactory>();
            container.Register<IViewService, Shell.ViewService>();
            container.Register<IWidgetRegistrar, WidgetRegistrar>();
            container.RegisterSingletonInstance<WidgetConfigurationPool>();
            container.Register<ISettingsGateway, SettingsGateway>();
            container.RegisterSingletonInstance<IMediaDescriptorRegistrar, MediaDescriptorRegistrar>();
            container.RegisterSingletonInstance<IMediaDescriptorService, MediaDescriptorService>();
            container.RegisterSingletonInstance<ISettingsRegistrar, SettingsRegistrar>();
            container.RegisterSingletonInstance<IApplicationEvents, Shell.ApplicationEvents>();
            container.RegisterSingletonInstance<IUserGateway, UserGateway>();
            container.RegisterSingletonInstance<Api.Common.V1.RemoteControl.IRemoteController, RemoteControl.RemoteController>();
            container.RegisterSingletonInstance<Api.Common.V1.RemoteControl.ILegacyRemoteEventSource, LegacyRemoteEventSource>();
            container.RegisterSingletonInstance<IRasterImageImporter, RasterImageImporter>();
            container.RegisterSingletonInstance<IApplicationState, ApplicationState>();
            container.RegisterSingletonInstance<IUserInputController, UserInputController>();
            container.Register<ISystemSettingsService, SystemSettingsService>();
            container.Register<ISystemSettings, SystemSettings>();
            container.Register<ISiteInfo, SiteInfo>();
            container.Register<IDentalInfo, DentalInfo>();
            container.Register<IHipaaInfo, HipaaInfo>();
            container.Register<ILanguageInfo, LanguageInfo>();
            container.RegisterSingletonInstance<ILockManager, LockManager>();
            container.Register<MediaInfoFactory>();
            container.Register<MediaFrameFactory>();

            // Register device model for DI of implementers.
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<Device.WrappingDeviceModelDiArgs>());

            // The fluent form lets one call set the role and the lifetime: DeviceRegistrar is
            // served as IDeviceRegistrar and is a singleton.
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<Device.DeviceRegistrar>().SetRole<IDeviceRegistrar>().Singleton());

            // This is an instance built up front. Each call of its factory makes a new
            // ServiceRegistrar bound to this same container.
            container.RegisterSingletonInstance<IRuntimeServiceRegistrar>(new RuntimeServiceRegistrar(() => new ServiceRegistrar(container)));

            // Scoped, unlike the singleton and default registrations around it.
            container.Fluent(cfg => cfg.RegisterType<NotificationClientAdapter>().SetRole<INotificationClient>().Scoped());

            // One concrete type serves two roles, INamespaceLocator and INamespaceDefiner, with no
            // explicit lifetime.
            container.Fluent(containerConfiguration => containerConfiguration.RegisterType<NamespaceRepositoryAdapter>().SetRole<INamespaceLocator>().SetRole<INamespaceDefiner>());

            // The result is thrown away. Resolving here builds the legacy remote event source
            // singleton during registration, instead of on first demand.
            container.Resolve<Api.Common.V1.RemoteControl.ILegacyRemoteEventSource>();

            #endregion
        }

        /// <summary>
        /// Called only in the owner of the container only.
        /// </summary>
        public override void InitializeFacadeConsumers(IOwsContainer container)
        {
            // Enforces the order RegisterComponents then InitializeFacadeConsumers, because every
            // step below logs through _logger.
            if (_logger == null)
            {
                throw new InvalidOperationException("RegisterComponents must be called first.");
            }

            _logger.Debug("InitializeFacadeConsumers");

            // Supplies the ModuleFilter used to accept or reject each module assembly by file
            // name.
            var executionContext = container.Resolve<IExecutionContext>();

            #region Find module loaded type definitions

            // Searches the Modules folder beside this assembly for *Module.dll types that
            // implement IGenericClientStub. The path is built by joining strings with a backslash,
            // so an assembly in C:\App gives C:\App\Modules. The file-name filter runs before
            // LoadReflectedType, so only accepted types are loaded.
            var moduleTypes = TypeFinderHelper.FindReflectedTypes(new DirectoryInfo(Path.GetDirectoryName(GetType().Assembly.Location) + "\\Modules"), true, "*Module.dll", typeof(IGenericClientStub), AssemblyMatchMode.CompleteFileName)
                                              .Where(loadedTypeDefinition => ShallApiBeLoaded(loadedTypeDefinition.Assembly.FileName, executionContext.ModuleFilter))
                                              .Select(loadedTypeDefinition => loadedTypeDefinition.LoadReflectedType())
                                              .ToList();

            #endregion

            #region Register probing paths

            _logger.Debug("Add probing paths");

            // Distinct makes each folder get added once, even when several stub types come from
            // the same folder.
            var paths = moduleTypes.Select(type => Path.GetDirectoryName(type.Assembly.Location)).Distinct().ToList();
            foreach (var path in paths)
            {
                _probingRegistrar.AddProbingPath(path);
            }

            #endregion

            #region register the client stub!

            _logger.Debug("Register the extension modules");

            // Resolved now, outside the deferred callback. An exception from a stub constructor
            // therefore escapes this method and is not recorded in _initializationErrors.
            var clientStubs = moduleTypes.Select(type => (IGenericClientStub)container.Resolve(type)).ToList();

            // Defers the three phases until after module load, with int.MaxValue as the stage
            // argument. The loops run one after another: every stub registers before any is wired,
            // and all are wired before any is activated. A stub's wiring can therefore resolve
            // services that another stub registered.
            container.Resolve<IModuleInitializationService>().RegisterForStage(GetType(), "Evvovik.Api.Common.V1", int.MaxValue, true,
                onAfterModuleLoad: owsContainer =>
                {
                    foreach (var clientStub in clientStubs)
                    {
                        // Registrations go into the captured outer container.
                        TryRegisterComponent(container, clientStub);
                    }

                    // One locator is shared by the wiring and activation phases of all stubs.
                    var serviceLocator = new ServiceLocator(container);
                    foreach (var clientStub in clientStubs)
                    {
                        TryWireComponent(clientStub, serviceLocator);
                    }

                    foreach (var clientStub in clientStubs)
                    {
                        TryActivateComponent(clientStub, serviceLocator);
                    }

                    // Logs one summary after all phases. For example, with two failures the
                    // message holds two lines of the form "\tType Name [Assembly: full name]". The
                    // Aggregate starts from an empty string, so each line is preceded by a
                    // newline.
                    if (_initializationErrors?.Any() == true)
                    {
                        var errorMessages = _initializationErrors?.Select(ie => $"\tType {ie.Type?.Name ?? "n/a"} [Assembly: {ie.AssemblyFullName}]");
                        _logger.Warn(string.Format("The following modules couldn't be initialized:{0}{1}{2}",
                            Environment.NewLine,
                            errorMessages?.Aggregate(string.Empty, (current, next) => current + Environment.NewLine + next) ?? "n/a",
                            Environment.NewLine));
                    }
                },
                onAfterCompositionRootStub: null);

            #endregion
        }

        /// <summary>
        /// Does no work and ignores taskScheduler. It returns a task that finishes once the empty
        /// delegate has run.
        /// </summary>
        public override Task InitializeFacadeConsumersAsync(IOwsContainer container, TaskScheduler taskScheduler) => Task.Run(() => { });

        /// <summary>
        /// Last phase. A stub is skipped if any earlier error has the same simple type name, from
        /// registration or wiring. The match is by Name only, so stubs with equal names in
        /// different namespaces share their error state.
        /// </summary>
        private void TryActivateComponent(IGenericClientStub genericClientStub, ServiceLocator serviceLocator)
        {
            var genericClientStubType = genericClientStub.GetType();

            try
            {
                // skip this api module since registration of implementations failed
                if (_initializationErrors?.Any(error => error.Type?.Name == genericClientStubType.Name) == true)
                {
                    _logger.Warn($"skipping {genericClientStub.GetType().Name}.ActivateComponents, since either module registration or wiring failed");
                    return;
                }

                _logger.Debug($"calling {genericClientStub.GetType().Name}.ActivateComponents");
                genericClientStub.ActivateComponents(serviceLocator);
                _logger.Debug($"finished {genericClientStub.GetType().Name}.ActivateComponents");
            }
            catch (Exception ex)
            {
                // Records the failure and does not rethrow, so the loop goes on to activate the
                // remaining stubs.
                _logger.Error($"Error during {genericClientStubType.Name}.ActivateComponents", ex);
                _initializationErrors?.Add(new FacadeConsumerInitializationError()
                {
                    Type = genericClientStubType,
                    AssemblyFullName = genericClientStubType.Assembly.FullName,
                    Exception = ex,
                    InitializationStage = InitializationStage.ActivateComponents
                });
            }
        }

        /// <summary>
        /// Middle phase. At this point only registration errors and earlier wiring errors can
        /// match, so a failed registration stops the wiring of that stub.
        /// </summary>
        private void TryWireComponent(IGenericClientStub genericClientStub, ServiceLocator serviceLocator)
        {
            var genericClientStubType = genericClientStub.GetType();

            try
            {
                // skip this api module since registration of implementations failed
                if (_initializationErrors?.Any(error => error.Type?.Name == genericClientStubType.Name) == true)
                {
                    _logger.Warn($"skipping {genericClientStub.GetType().Name}.WireComponents, since module registration failed");
                    return;
                }

                _logger.Debug($"calling {genericClientStub.GetType().Name}.WireComponents");
                genericClientStub.WireComponents(serviceLocator);
                _logger.Debug($"finished {genericClientStub.GetType().Name}.WireComponents");
            }
            catch (Exception ex)
            {
                // The error is stored with the WireComponents stage, which also makes the
                // activation phase skip this stub.
                _logger.Error($"Error during {genericClientStubType.Name}.WireComponents", ex);
                _initializationErrors?.Add(new FacadeConsumerInitializationError()
                {
                    Type = genericClientStubType,
                    AssemblyFullName = genericClientStubType.Assembly.FullName,
                    Exception = ex,
                    InitializationStage = InitializationStage.WireComponents
                });
            }
        }

        /// <summary>
        /// First phase, with no skip check. Each stub gets a fresh ServiceRegistrar. Apply runs
        /// only after the stub's RegisterComponents returns without throwing, and an exception from
        /// Apply is also recorded as a registration error.
        /// </summary>
        private void TryRegisterComponent(IOwsContainer container, IGenericClientStub genericClientStub)
        {
            var genericClientStubType = genericClientStub.GetType();

            try
            {
                _logger.Debug($"calling {genericClientStubType.Name}.RegisterComponents");

                var serviceRegistrar = new ServiceRegistrar(container);
                genericClientStub.RegisterComponents(serviceRegistrar);
                serviceRegistrar.Apply();

                _logger.Debug($"finished {genericClientStubType.Name}.RegisterComponents");
            }
            catch (Exception ex)
            {
                _logger.Error($"Error during {genericClientStubType.Name}.RegisterComponents", ex);
                _initializationErrors?.Add(new FacadeConsumerInitializationError()
                {
                    Type = genericClientStubType,
                    AssemblyFullName = genericClientStubType.Assembly.FullName,
                    Exception = ex,
                    InitializationStage = InitializationStage.Registration
                });
            }
        }

        /// <summary>
        /// Compares the assembly file name without its extension against the configured names. For
        /// example, ...\Modules\Foo.BarModule.dll becomes Foo.BarModule. Whitelist accepts it only
        /// if it is listed, Blacklist only if it is not, and None accepts everything. An unknown
        /// mode throws while the query above is run by ToList.
        /// </summary>
        private static bool ShallApiBeLoaded(string assemblyFileName, ModuleFilter moduleFilter)
        {
            var config = moduleFilter.GetConfiguration();

            switch (config.ModuleFilterMode)
            {
                case ModuleFilterMode.None:
                    return true;
                case ModuleFilterMode.Whitelist:
                    return config.ModuleNames.Contains(Path.GetFileNameWithoutExtension(assemblyFileName));
                case ModuleFilterMode.Blacklist:
                    return !config.ModuleNames.Contains(Path.GetFileNameWithoutExtension(assemblyFileName));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion
    }

    /// <summary>
    /// Not for direct use, got no interface.
    /// </summary>
    [OwsFacadeContext(ModuleExecutionContext.MigrationLocal)]
    internal class CommonOwsServerFacadeStubV1 : OwsFacadeStub
    {
        #region Fields and Properties

        /// <summary>
        /// Receives each folder of a discovered migration stub assembly.
        /// </summary>
        private readonly IProbingRegistrar _probingRegistrar;

        #endregion

        #region Construction and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonOwsServerFacadeStubV1"/> class.
        /// </summary>
        public CommonOwsServerFacadeStubV1(IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
        }

        /// <summary>
        /// Registers only the services that the migration passes below resolve: logger factory,
        /// settings gateway, namespace adapter and domain model query service.
        /// </summary>
        public override void RegisterComponents(IOwsContainer container)
        {
            container.Register<Api.Common.V1.CoreServices.ILoggerFactory, Api.Common.V1.Internal.CoreServices.LoggerFactory>();
            container.Register<Api.Common.V1.Settings.ISettingsGateway, Api.Common.V1.Internal.Settings.SettingsGateway>();

            container.Fluent(c =>
                   c
                       .RegisterType<Api.Common.V1.Internal.Metadata.NamespaceRepositoryAdapter>()
                       .SetRole<INamespaceLocator>()
                       .SetRole<INamespaceDefiner>()
               );

            container.Fluent(c =>
                   c.RegisterType<Api.Common.V1.Internal.ServerMigration.DomainModelQueryService>()
                       .SetRole<Api.Common.V1.ServerMigration.IDomainModelQueryService>()
               );
        }

        /// <summary>
        /// Called only in the owner of the container only.
        /// </summary>
        public override void InitializeFacadeConsumers(IOwsContainer container)
        {
            #region Find module loaded type definitions

            // Unlike the client stub, this searches the folder of this assembly itself, not a
            // Modules subfolder, and applies no module filter.
            var moduleTypes = TypeFinderHelper.FindReflectedTypes(new DirectoryInfo(Path.GetDirectoryName(GetType().Assembly.Location)), true, "*Module.dll", typeof(IServerMigrationStub), AssemblyMatchMode.CompleteFileName)
                                              .Select(loadedTypeDefinition => loadedTypeDefinition.LoadReflectedType())
                                              .ToList();

            #endregion

            #region Register probing paths

            var paths = moduleTypes.Select(type => Path.GetDirectoryName(type.Assembly.Location)).Distinct().ToList();
            foreach (var path in paths)
            {
                _probingRegistrar.AddProbingPath(path);
            }

            #endregion

            // Resolved before the migration is registered, so a constructor failure here escapes
            // this method.
            var serverMigrationStubs = moduleTypes.Select(type => (IServerMigrationStub)container.Resolve(type)).ToList();

            // Resolves its own local logger, because this class has no logger field.
            var logger = container.Resolve<ILoggerService>().GetLogger(GetType());

            // The worker receives two delegates: a synchronous pass and then an asynchronous pass.
            // Both go through the stubs in the order they were discovered.
            container.Resolve<Evvovik.Sidexis.Business.Common.Contracts.Server.IServerMigrationWorker>().RegisterMigration(
                () =>
                {

                    foreach (var loadedMigrationStub in serverMigrationStubs)
                    {
                        logger.Info("Starting synchronous server migration step:" + loadedMigrationStub.GetType().FullName);
                        try
                        {
                            // Services are resolved again for each stub, and the logger is named
                            // after the stub's short type name. An exception is logged and the
                            // loop moves on, so one failing stub does not stop the others.
                            loadedMigrationStub.MigrateMetadataSync(
                                container.Resolve<ILoggerFactory>().GetLogger(loadedMigrationStub.GetType().Name),
                                container.Resolve<Api.Common.V1.ServerMigration.IDomainModelQueryService>(),
                                container.Resolve<INamespaceDefiner>(),
                                container.Resolve<INamespaceLocator>(),
                                container.Resolve<ISettingsGateway>(),
                                VelnoLin.Services.Core.ServiceGroupDescriptor.AppServicesBaseUrl);
                            logger.Info("Finished synchronous server migration step:" + loadedMigrationStub.GetType().FullName);
                        }
                        catch (Exception ex)
                        {
                            logger.Error($"Synchronous server migration step for stub {loadedMigrationStub.GetType().FullName} ended with errors.", ex);
                        }
                    }
                },
                () =>
                {
                    foreach (var loadedMigration in serverMigrationStubs)
                    {
                        logger.Info("Starting async server migration step:" + loadedMigration.GetType().FullName);
                        try
                        {
                            // Gets the same arguments as the synchronous pass, but calls
                            // MigrateMetadataAsync. The call is not awaited here.
                            loadedMigration.MigrateMetadataAsync(
                                container.Resolve<ILoggerFactory>().GetLogger(loadedMigration.GetType().Name),
                                container.Resolve<Api.Common.V1.ServerMigration.IDomainModelQueryService>(),
                                container.Resolve<INamespaceDefiner>(),
                                container.Resolve<INamespaceLocator>(),
                                container.Resolve<ISettingsGateway>(),
                                VelnoLin.Services.Core.ServiceGroupDescriptor.AppServicesBaseUrl);
                            logger.Info("Finished async server migration step:" + loadedMigration.GetType().FullName);
                        }
                        catch (Exception ex)
                        {
                            logger.Error($"Synchronous server migration step for stub {loadedMigration.GetType().FullName} ended with errors.", ex);
                        }
                    }
                });
        }

        /// <summary>
        /// Does no work and ignores taskScheduler. It returns a task that finishes once the empty
        /// delegate has run.
        /// </summary>
        public override Task InitializeFacadeConsumersAsync(IOwsContainer container, TaskScheduler taskScheduler) => Task.Run(() => { });

        #endregion
    }

    /// <summary>
    /// One recorded failure. It holds the stub type, its assembly name, the exception and the phase
    /// that failed. The client phases match entries by Type.Name to decide whether to skip a stub.
    /// </summary>
    internal class FacadeConsumerInitializationError
    {
        public Type Type { get; set; }

        public string AssemblyFullName { get; set; }

        public Exception Exception { get; set; }

        public InitializationStage InitializationStage { get; set; }
    }

    /// <summary>
    /// Thin adapter given to the stubs' wire and activate phases. It exposes only Resolve from the
    /// container, not registration.
    /// </summary>
    internal class ServiceLocator : IServiceLocator
    {
        #region Fields and Properties

        private readonly IOwsContainer _container;

        #endregion

        #region Construction and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceLocator"/> class.
        /// </summary>
        public ServiceLocator(IOwsContainer container)
        {
            _container = container;
        }

        #endregion

        #region Methods

        public T Resolve<T>() => _container.Resolve<T>();

        #endregion
    }
}
