using System.Threading.Tasks;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Marked for Server and MigrationLocal. The configuration below runs as Server, so this stub
    /// is driven.
    /// </summary>
    [OwsFacadeContext(ModuleExecutionContext.Server, ModuleExecutionContext.MigrationLocal)]
    public class ServerFacadeStub : OwsFacadeStub
    {
        private readonly PhaseLog _log;

        public ServerFacadeStub(PhaseLog log)
        {
            _log = log;
        }

        public override void RegisterComponents(IOwsContainer container)
        {
            _log.Entries.Add("Server.Register");
            container.Register<IGreeter, Greeter>();
        }

        public override Task RegisterComponentsAsync(IOwsContainer container)
        {
            _log.Entries.Add("Server.RegisterAsync");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Resolves the greeter registered in RegisterComponents, so consumers must run after
        /// registration.
        /// </summary>
        public override void InitializeFacadeConsumers(IOwsContainer container) => _log.Entries.Add("Server.Consumers " + container.Resolve<IGreeter>().Greet());

        public override Task InitializeFacadeConsumersAsync(IOwsContainer container, TaskScheduler taskScheduler)
        {
            _log.Entries.Add("Server.ConsumersAsync");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Marked for ClientApplication only, so any "Client." entry in the log would fail the
    /// assertion.
    /// </summary>
    [OwsFacadeContext(ModuleExecutionContext.ClientApplication)]
    public class ClientFacadeStub : OwsFacadeStub
    {
        private readonly PhaseLog _log;

        public ClientFacadeStub(PhaseLog log)
        {
            _log = log;
        }

        public override void RegisterComponents(IOwsContainer container) => _log.Entries.Add("Client.Register");

        public override void InitializeFacadeConsumers(IOwsContainer container) => _log.Entries.Add("Client.Consumers");
    }

    public class FacadeStubTests
    {
        [Fact]
        public async Task ApiConfiguration_DrivesOnlyTheStubsOfItsExecutionContext_InStepOrder()
        {
            var container = new OwsContainer();
            var log = new PhaseLog();
            // Both stubs take PhaseLog in their constructor, so it is registered before the
            // configuration builds them.
            container.RegisterSingletonInstance(log);
            var configuration = new BootstrapperApiConfiguration(ModuleExecutionContext.Server, new[] { typeof(ServerFacadeStub).Assembly });

            configuration.ConfigureContainer(container);
            configuration.InitializeModules(container);
            await configuration.InitializeModulesAsync(container, TaskScheduler.Default);

            // The sync steps finish before the async ones. "hello" is what Greeter.Greet returns.
            Assert.Equal(new[] { "Server.Register", "Server.Consumers hello", "Server.RegisterAsync", "Server.ConsumersAsync" }, log.Entries);
        }
    }
}
