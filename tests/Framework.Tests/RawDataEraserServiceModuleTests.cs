using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.Api.RawDataEraser.V3;
using Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser;
using Evvovik.Sidexis.Business.Common.RawDataEraser;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;
using RawDataEraserModule = Evvovik.RawDataEraser.ServiceImplementation.Module;

namespace Framework.Tests
{
    public class RawDataEraserServiceModuleTests
    {
        [Fact]
        public void RawDataEraserModule_LoadsOnlyOnTheServer_AndRegistersTheSchedulerFacadesAndServiceHost()
        {
            using (var client = new OwsContainer())
            {
                // Loaded in the "Client" context the module is left out, so nothing loads and the
                // client container gets no logger.
                var loadedOnClient = new OwsModuleLoader(new ModuleInitializationService())
                    .LoadModules(client, new[] { typeof(RawDataEraserModule).Assembly }, new ModuleFilter(), "Client");
                Assert.Empty(loadedOnClient);
            }

            // Disposing this container at the end also closes the opened service host, as the
            // reconnect test in ServiceRegistrationTests shows for hosts.
            using (var server = new OwsContainer())
            {
                // The logger is registered before LoadModules, so it is already resolvable while
                // the module initializes.
                server.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());

                var loaded = new OwsModuleLoader(new ModuleInitializationService())
                    .LoadModules(server, new[] { typeof(RawDataEraserModule).Assembly }, new ModuleFilter(), "Server");

                Assert.Equal(new[] { "Evvovik.RawDataEraser.ServiceImplementation" }, loaded.Select(m => m.ModuleName));
                // One scheduler for the whole server.
                var scheduler = server.Resolve<IRawDataEraserScheduler>();
                Assert.IsType<RawDataEraserScheduler>(scheduler);
                Assert.Same(scheduler, server.Resolve<IRawDataEraserScheduler>());
                // The plug-ins' container facade reaches the same container.
                Assert.Same(scheduler, server.Resolve<IOwsContainerFacade>().Resolve<IRawDataEraserScheduler>());
                Assert.NotNull(server.Resolve<ILoggerFacade>());
                // The service is hosted under its name.
                Assert.Equal(CommunicationState.Opened, server.Resolve<ServiceHost>("rawDataEraser").State);
            }
        }
    }
}
