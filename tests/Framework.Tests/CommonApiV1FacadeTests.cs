using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Evvovik.Business.DirectDentalHost.Contracts.XGEvents;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Runtime;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The common API V1's client facade (064) as the API configuration drives it in a local client: it registers the
    /// V1 services and its stage, which the V2 facade's stage (022) follows.
    /// </summary>
    public class CommonApiV1FacadeTests
    {
        [Fact]
        public void ClientFacadeV1_RegistersTheV1ApiAndItsStage_BeforeTheV2Stage()
        {
            using (var container = new OwsContainer())
            {
                // What the start registers before the configurations (UnityBootstrapperAdapter.ConfigureContainer).
                var events = new OwsEventAggregator();
                var stages = new ModuleInitializationService();
                container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                container.RegisterSingletonInstance<IExecutionContext>(new OwsExecutionContext(ModuleExecutionContext.LocalClient, null));
                container.RegisterSingletonInstance<IOwsEventAggregator>(events);
                container.RegisterSingletonInstance<IProbingRegistrar>(ExternalAssemblyResolver.Instance);
                container.RegisterSingletonInstance<IModuleInitializationService>(stages);
                // The V2 stage, registered first, as 022's client facade registers it.
                stages.RegisterForStage(GetType(), "Evvovik.Api.Common.V2", int.MaxValue, true, new[] { "Evvovik.Api.Common.V1" });
                var ran = new List<string>();
                stages.ModuleInitializationReady += (sender, e) => ran.Add(e.ModuleName);
                var configuration = new BootstrapperApiConfiguration(ModuleExecutionContext.LocalClient, new[] { Assembly.Load("Evvovik.Api.Common.V1.Internal") });

                configuration.ConfigureContainer(container);
                configuration.InitializeModules(container);
                stages.Initialize(container);

                Assert.Equal(new[] { "Evvovik.Api.Common.V1", "Evvovik.Api.Common.V2" }, ran);
                // An add-on's callback on the V1 legacy remote source, which the facade created on registering.
                var received = new ManualResetEventSlim();
                Evvovik.Api.Common.V2.RemoteControl.RemoteControlWindowMessage message = null;
                container.Resolve<Evvovik.Api.Common.V1.RemoteControl.ILegacyRemoteEventSource>().RegisterForChange(m => { message = m; received.Set(); });
                events.GetEvent<RemoteControlWindowEvent>().Publish(new RemoteControlWindowMessage(0x8001, 2, 3));
                Assert.True(received.Wait(5000));
                Assert.Equal(0x8001u, message.Msg);
            }
        }
    }
}
