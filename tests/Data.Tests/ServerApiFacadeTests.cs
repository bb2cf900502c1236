using System;
using System.Linq;
using Evvovik.Api.Common.V2.Metadata;
using Evvovik.Api.Common.V2.ServerMigration;
using Evvovik.Api.Common.V2.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Server;
using Evvovik.Sidexis.Business.Common.Server;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Runtime;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The API facade of the server context (022's CommonOwsServerFacadeStubV2), as the server's start finds it beside
    /// the program (this test's folder holds the server's assemblies): with the Service role's configurations, its
    /// settings gateway keeps what an add-on stores in the server's categorized configuration, and its consumers'
    /// initialization hands the add-ons' metadata migration to the server's migration worker, which runs it; the
    /// namespace definer, locator and domain model queries a migration is handed work over the server's services.
    /// </summary>
    [Collection("ProcessConfiguration")]
    public class ServerApiFacadeTests
    {
        [Fact]
        public void ServerFacade_GivesAddOnsTheServersSettingsAndMetadata_AndRegistersTheirMigration()
        {
            var configurations = new BootstrapperConfigurationFactory()
                .GetMappings(new ClientRoleRequirement(RestRole.Service), new PresentationAndRenderingLayerRequirement()).ToList();
            var api = new BootstrapperApiConfiguration(ModuleExecutionContext.Server);
            using (var container = new OwsContainer())
            {
                // What the product bootstrapper registers before the configurations run.
                container.RegisterSingletonInstance<ILoggerService>(new NullLoggerService());
                container.RegisterSingletonInstance<IProbingRegistrar>(ExternalAssemblyResolver.Instance);
                container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
                foreach (var configuration in configurations)
                {
                    configuration.ConfigureContainer(container);
                }

                api.ConfigureContainer(container);
                api.InitializeModules(container);

                var key = "ServerApiFacadeTests." + Guid.NewGuid().ToString("N");
                var settings = container.Resolve<ISettingsGateway>();
                settings.Save(key, "stored by an add-on", SettingsScope.Global);
                Assert.Equal("stored by an add-on", container.Resolve<ISettingsGateway>().TryLoad<string>(key, SettingsScope.Global));
                Assert.IsType<ServerMigrationWorker>(container.Resolve<IServerMigrationWorker>());

                // What an add-on's server migration is handed: a namespace it defines is known to the server's locator.
                container.Resolve<INamespaceDefiner>().DefineNamespaceFor(key);
                Assert.True(container.Resolve<INamespaceLocator>().NamespaceIsDefinedFor(key));
                Assert.NotNull(container.Resolve<IDomainModelQueryService>());
            }
        }
    }
}
