using System;
using System.IO;
using System.Xml.Serialization;
using Evvovik.OptionsManager.Contracts;
using SidexisLinkServer.Configuration;
using SIDEXISNG.BootstrapperConfiguration;
using VelnoLin.Common.Registration;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// The options manager process (103) as SidexisLink's server (116) reads it: its options manager, made by the
    /// process's own container configurations, in an application domain that runs with the process's configuration
    /// files (SIDEXISNG.exe.config, ServiceConsumer.config, ServiceConfiguration.config). The container's options manager
    /// is made with the arguments the class factory gives the one COM creates.
    /// </summary>
    // Beside SidexisLink's command test, which takes 103's options manager from the same domain: not at the same time.
    [Collection("SidexisLink")]
    public class OptionsManagerTests
    {
        /// <summary>
        /// The one application domain of 103's process (its configuration files) in this test run. Not unloaded: under
        /// Mono, a domain that builds the container again after another such domain was unloaded aborts the process.
        /// </summary>
        internal static readonly Lazy<AppDomain> Domain = new Lazy<AppDomain>(() => AppDomain.CreateDomain("OptionsManager", null, new AppDomainSetup
        {
            ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
            ConfigurationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OptionsManager", "SIDEXISNG.exe.config")
        }));

        [Fact]
        public void OptionsManager_GivesSidexisLinkTheVersionProgramPathAndSecuredAppServicesAddress()
        {
            var domain = Domain.Value;
            var process = (OptionsManagerProcess)domain.CreateInstanceAndUnwrap(typeof(OptionsManagerProcess).Assembly.FullName, typeof(OptionsManagerProcess).FullName);
            var options = process.ReadSidexisLinkOptions();

            var info = (SIDEXISINFO)new XmlSerializer(typeof(SIDEXISINFO)).Deserialize(new StringReader(options[0]));
            Assert.Equal("SIDEXIS 4", info.appname);
            Assert.Equal(4.4m, info.prettyversion);
            Assert.Equal(4.41m, info.version);

            // The program's folder (the base directory), which the server looks for RsaProvider.exe in.
            Assert.Equal(NormalizedFolder(AppDomain.CurrentDomain.BaseDirectory), options[1]);

            // Transport, host, port and root from ServiceConsumer.config.
            Assert.Equal("https://localhost:42929/evvovik/gbe/817bb19c-95cb-40f3-9501-b7baa1d35cc5", options[2]);

            // An option the manager does not know gives the caller's default.
            Assert.Equal("fallback", options[3]);
        }

        private static string NormalizedFolder(string folder)
        {
            var full = Path.GetFullPath(folder).Trim();
            return full.EndsWith("\\", StringComparison.Ordinal) ? full : full + "\\";
        }

        /// <summary>
        /// Runs in the options manager's application domain: the container the process's bootstrapper builds (the
        /// adapter's logger service and event aggregator, then the process's configurations for the role its
        /// ServiceConsumer.config names), and the options manager it makes for a COM client.
        /// </summary>
        public sealed class OptionsManagerProcess : MarshalByRefObject
        {
            public string[] ReadSidexisLinkOptions()
            {
                Assert.Equal(OwsRestRole.OwsRestRoles.Service, RestRoleProvider.Role);

                using (var container = new OwsContainer())
                {
                    var optionsManager = CreateOptionsManager(container);
                    Assert.IsType<SIDEXISNG.OptionsManager>(optionsManager);
                    return new[]
                    {
                        optionsManager.GetOption("SidexisInfo", string.Empty),
                        optionsManager.GetOption("Sidexis4Path", string.Empty),
                        optionsManager.GetOption("SidexisSecuredAppServiceRootUrl", string.Empty),
                        optionsManager.GetOption("NoSuchFile.ini/Section/Key", "fallback")
                    };
                }
            }

            /// <summary>
            /// Builds the process's container in <paramref name="container"/> and resolves its options manager.
            /// </summary>
            internal static IOptionsManager CreateOptionsManager(OwsContainer container)
            {
                container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
                foreach (var configuration in BootstrapperOptionsManagerConfigurationFactory.GetConfiguration(RestRole.Service))
                {
                    configuration.ConfigureContainer(container);
                }

                // As the process's start: the COM server is published before COM asks its class factory for
                // objects (its Run, which registers the factory with ole32, runs on Windows only).
                SIDEXISNG.OutProcComServer.Instance = container.Resolve<SIDEXISNG.OutProcComServer>();
                return container.Resolve<IOptionsManager>();
            }
        }
    }
}
