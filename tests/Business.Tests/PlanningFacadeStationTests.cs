using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Evvovik.Api.Planning.V5.Configuration;
using Evvovik.Api.Planning.V5.Internal.Framework;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Runtime;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The planning API V5's facade (118) in the desktop start, its add-ons' host: the station's registrations as 114's
    /// configuration factory makes them for its role, in an application domain of the program's folder, where the client
    /// application's API configuration finds the facade. The add-on's workspace (its view factory), the shell registrar
    /// behind the extension host and the start's essential configuration need WPF.
    /// </summary>
    public class PlanningFacadeStationTests
    {
        private static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "114_Sidexis3G", "bin", "Debug"));

        [WpfFact]
        public void AnAddOnsPhaseAndWorkspace_ConfiguredOnTheExtensionHost_GiveTheStationsWorkflowManagerThePlanAndTreatStep()
        {
            var setup = new AppDomainSetup { ApplicationBase = ProgramFolder, ConfigurationFile = Path.Combine(ProgramFolder, "Sidexis3G.exe.config") };
            // Not unloaded: Mono's unloading of a domain is not reliable; the domain ends with the test process.
            var domain = AppDomain.CreateDomain("Sidexis3G planning API", null, setup);
            var station = (PlanningStation)domain.CreateInstanceFromAndUnwrap(typeof(PlanningStation).Assembly.Location, typeof(PlanningStation).FullName);

            Assert.Equal("Implant planning", station.ConfigureAndInitializeAnAddOn());
        }

        /// <summary>
        /// Runs in the program's application domain: returns the title of the plan-and-treat step the workflow manager finds.
        /// </summary>
        public class PlanningStation : MarshalByRefObject
        {
            public string ConfigureAndInitializeAnAddOn()
            {
                var configurations = (IEnumerable<IOwsBootstrapperConfiguration>)Assembly.Load("Sidexis3G")
                    .GetType("Sidexis3G.BootstrapperConfigurations.SidexisBootstrapperConfigurationFactory", true).GetMethod("GetConfiguration").Invoke(null, null);
                using (var container = new OwsContainer())
                {
                    // What the bootstrapper adapter registers before the configurations.
                    container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                    container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
                    container.RegisterSingletonInstance<IUIDispatcherContext>(new UIDispatcherContext());
                    container.RegisterSingletonInstance<IProbingRegistrar>(ExternalAssemblyResolver.Instance);
                    // The data clients take the installation's client certificate, which App sets before the start; stand-ins
                    // serve the data services that the facade's services are built with.
                    foreach (var configuration in configurations.Where(c => !(c.GetType().Namespace.StartsWith("VelnoLin.Data.") && c.GetType().Namespace.EndsWith(".Client.Registration"))))
                        configuration.ConfigureContainer(container);
                    container.RegisterSingletonInstance(ProxyFake<IMediaBaseDataService>.Create());
                    container.RegisterSingletonInstance(ProxyFake<IMediaBaseDescriptorDataService>.Create());
                    container.RegisterSingletonInstance(ProxyFake<IPatientDataService>.Create());

                    // An add-on's Configure(host), then the facade's stage, which initializes the host.
                    var host = container.Resolve<IOwsExtensionHost>();
                    host.ConfigureWorkspaces(registrar => registrar.Configure(
                        new PhaseConfiguration("Implant planning", "pack://application:,,,/Probe;component/Phase.png"),
                        new WorkspaceConfiguration("ProbePlanningWorkspace", "Planning", "pack://application:,,,/Probe;component/Workspace.png", context => null)));
                    ((OwsExtensionHost)host).Initialize();

                    return container.Resolve<IWorkflowManager>().TryRetrieveWorkflowStep<IPlanAndTreatWorkflowStep>()?.Title;
                }
            }
        }
    }
}
