/*
 * Registers server-side services in the container and wires server metadata migration. At consumer
 * initialization it finds every type implementing IServerMigrationStub in "*Module.dll" files
 * around this assembly, loads them, adds their folders as probing paths, and resolves one instance
 * of each from the container. It then hands the migration worker two delegates over that same stub
 * list: one runs each stub's synchronous migration and the other its async migration. Both pass in
 * services registered by RegisterComponents and the app services base URL. A failing stub is
 * logged and the loop moves on to the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Common;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Runtime;
using System.IO;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Shell;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Api.Common.V2.CoreServices;
using Evvovik.Api.Common.V2.Internal.CoreServices;
using Evvovik.Api.Common.V2.Internal.Metadata;
using Evvovik.Api.Common.V2.Internal.ServerMigration;
using Evvovik.Api.Common.V2.Internal.Settings;
using Evvovik.Api.Common.V2.Internal.Shell;
using Evvovik.Api.Common.V2.Internal.ViewFilter;
using Evvovik.Api.Common.V2.Internal.Widgets;
using Evvovik.Api.Common.V2.Metadata;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.ServerMigration;
using Evvovik.Api.Common.V2.Settings;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.ViewFilter;
using Evvovik.Api.Common.V2.Widgets;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Server;
using Evvovik.Sidexis.Presentation.Common.Contracts;


namespace Evvovik.Api.Common.V2.Internal
{
    [OwsFacadeContext(ModuleExecutionContext.Server)]
    class CommonOwsServerFacadeStubV2 : OwsFacadeStub
    {
        /// <summary>
        /// Receives the folders of the discovered stub assemblies, so the stub types and their
        /// dependencies can be loaded when they are resolved.
        /// </summary>
        private readonly IProbingRegistrar _probingRegistrar;

        public CommonOwsServerFacadeStubV2(IProbingRegistrar probingRegistrar)
        {
            _probingRegistrar = probingRegistrar;
        }

        /// <summary>
        /// NamespaceRepositoryAdapter is registered once with two roles, so INamespaceLocator and
        /// INamespaceDefiner are both served by that single registration; the migration delegates
        /// below resolve all four services registered here.
        /// </summary>
        public override void RegisterComponents(IOwsContainer container)
        {
            //CoreServices
            container.Register<ILoggerFactory, LoggerFactory>();

            //Settings
            container.Register<ISettingsGateway, SettingsGateway>();

            //Metadata
            container.Fluent(c => c.RegisterType<NamespaceRepositoryAdapter>()
                .SetRole<INamespaceLocator>()
                .SetRole<INamespaceDefiner>());


            //Server Migrations 
            container.Fluent(c => c.RegisterType<DomainModelQueryService>()
                .SetRole<IDomainModelQueryService>());
        }


        public override void InitializeFacadeConsumers(IOwsContainer container)
        {
            var serverMigrationStubTypeDefinition = typeof (IServerMigrationStub);

            // Searches the folder holding this assembly for files matching "*Module.dll" and
            // collects types reflecting IServerMigrationStub, then loads each one; ToList
            // materializes the result so the search and load run once, although the list is
            // enumerated twice below.
            var serverMigrationStubsType = TypeFinderHelper.FindReflectedTypes(new DirectoryInfo(Path.GetDirectoryName(GetType().Assembly.Location)),
                                                        true,
                                                        "*Module.dll",
                                                        serverMigrationStubTypeDefinition
                                                        )
                                                  .Select(loadedTypeDefinition => loadedTypeDefinition.LoadReflectedType())
                                                  .ToList();


            // Each distinct folder is registered once before any stub is resolved; e.g. three
            // stubs from two module folders add two probing paths.
            foreach (var path in serverMigrationStubsType
                .Select(type => Path.GetDirectoryName(type.Assembly.Location))
                .Distinct()
                .ToList())
            {
                _probingRegistrar.AddProbingPath(path);
            }

            // Each stub is resolved once here, and the same instances are used by both the
            // synchronous and the async delegate, in discovery order.
            List<IServerMigrationStub> serverMigrationStubs = serverMigrationStubsType
                .Select(type => (IServerMigrationStub)container.Resolve(type))
                .ToList();

            var logger = container.Resolve<ILoggerService>().GetLogger(GetType());

            // The first delegate runs the synchronous step of every stub and the second runs the
            // async step.
            container.Resolve<IServerMigrationWorker>().RegisterMigration(() =>
            {
                //Synchronous migration

                foreach (IServerMigrationStub serverMigrationStub in serverMigrationStubs)
                {
                    logger.Info("Starting synchronous server migration step:" + serverMigrationStub.GetType().FullName);

                    try
                    {
                        // Each stub gets a logger named after its short type name, while this
                        // facade's own messages use the full type name; the services are resolved
                        // from the container again for every stub.
                        serverMigrationStub.MigrateMetadataSync(container.Resolve<ILoggerFactory>().GetLogger(serverMigrationStub.GetType().Name),
                                                                        container.Resolve<IDomainModelQueryService>(),
                                                                        container.Resolve<INamespaceDefiner>(),
                                                                        container.Resolve<INamespaceLocator>(),
                                                                        container.Resolve<ISettingsGateway>(),
                                                                        ServiceGroupDescriptor.AppServicesBaseUrl);

                        logger.Info("Finished synchronous server migration step:" + serverMigrationStub.GetType().FullName);
                    }
                    catch (Exception e)
                    {
                        // Catching here keeps one faulty stub from stopping the synchronous steps
                        // of the stubs after it.
                        logger.Error($"Synchronous server migration step for stub {serverMigrationStub.GetType().FullName} ended with errors.", e);
                    }
                }
            }, () =>
            {
                //Async migration
                foreach (IServerMigrationStub serverMigrationStub in serverMigrationStubs)
                {
                    logger.Info("Starting async server migration step:" + serverMigrationStub.GetType().FullName);

                    try
                    {
                        // Takes the same arguments as the synchronous step, with the services
                        // resolved again for each stub.
                        serverMigrationStub.MigrateMetadataAsync(container.Resolve<ILoggerFactory>().GetLogger(serverMigrationStub.GetType().Name),
                                                             container.Resolve<IDomainModelQueryService>(),
                                                             container.Resolve<INamespaceDefiner>(),
                                                             container.Resolve<INamespaceLocator>(),
                                                             container.Resolve<ISettingsGateway>(),
                                                             ServiceGroupDescriptor.AppServicesBaseUrl);

                        logger.Info("Finished async server migration step:" + serverMigrationStub.GetType().FullName);
                    }
                    catch (Exception e)
                    {
                        // As in the synchronous loop, an error is logged and the loop continues
                        // with the next stub.
                        logger.Error($"Async server migration step for stub {serverMigrationStub.GetType().FullName} ended with errors.", e);
                    }
                }
            });
        }

        /// <summary>
        /// Returns a task that finishes without doing anything, because all of the migration wiring
        /// happens in InitializeFacadeConsumers.
        /// </summary>
        public override Task InitializeFacadeConsumersAsync(IOwsContainer container, TaskScheduler taskScheduler)
        {
            return Task.Run(() => { });
        }
    }
}
