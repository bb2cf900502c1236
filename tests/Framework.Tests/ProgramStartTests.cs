using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The program's start as App.OnStartup runs it up to the bootstrapper's Run, in an application domain of part
    /// 114's own folder and configuration file (Sidexis3G.exe.config): the client's target version for the version
    /// check, the server address the check asks, and the bootstrapper with the start's configurations, the module
    /// filter and the modules of the folder. The window itself is WPF and does not run under Mono.
    /// </summary>
    public class ProgramStartTests
    {
        private static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "114_Sidexis3G", "bin", "Debug"));

        [Fact]
        public void Start_ConfiguresTheBootstrapperFromTheProgramsOwnConfigurationAndFolder()
        {
            var setup = new AppDomainSetup { ApplicationBase = ProgramFolder, ConfigurationFile = Path.Combine(ProgramFolder, "Sidexis3G.exe.config") };
            // Not unloaded: Mono's unloading of a domain is not reliable; the domain ends with the test process.
            var domain = AppDomain.CreateDomain("Sidexis3G start", null, setup);
            var start = (ProgramStart)domain.CreateInstanceFromAndUnwrap(typeof(ProgramStart).Assembly.Location, typeof(ProgramStart).FullName);
            start.RunUpToTheBootstrapper();

            Assert.Equal("4.4.1.2", start.TargetVersion);
            // The version check asks the server where the data clients reach it: the data services' TLS port.
            Assert.Equal("https://localhost:42928/", start.VersionCheckAddress);
            Assert.Equal(start.DataServicesAddress, start.VersionCheckAddress);
            Assert.Subset(start.Configurations.ToHashSet(), new[] { "SerializationBootstrapperConfiguration", "ShellBootstrapperConfiguration",
                "ShellWindowBootstrapperConfiguration", "BootstrapperStandaloneEssentialConfiguration", "BootstrapperRegionAdapterMappingConfiguration" }.ToHashSet());
            Assert.Equal("Client", start.Role);
            Assert.Subset(start.Modules.ToHashSet(), new[] { "Business.Sidexis3GApp", "Presentation.Sidexis3GApp", "Business.HomeScreen", "Presentation.HomeScreen" }.ToHashSet());
        }
    }

    /// <summary>
    /// Runs in the program's application domain; reaches the program's classes by name, as they load from its folder.
    /// </summary>
    public class ProgramStart : MarshalByRefObject
    {
        public string TargetVersion { get; private set; }

        public string VersionCheckAddress { get; private set; }

        public string DataServicesAddress { get; private set; }

        public string[] Configurations { get; private set; }

        public string Role { get; private set; }

        public string[] Modules { get; private set; }

        public void RunUpToTheBootstrapper()
        {
            // App.VerifyClientVersion: the client's target version and the server's maintenance service.
            var settings = Create("VelnoLin.Business.Provisioning.Configuration", "VelnoLin.Business.Provisioning.Configuration.Provider.TargetVersionSettingsProvider");
            var targetVersion = settings.GetType().GetMethod("GetSettings").Invoke(settings, null);
            TargetVersion = (string)targetVersion.GetType().GetProperty("Version").GetValue(targetVersion);
            var maintenance = Type("VelnoLin.Services.MaintenanceService.Client", "VelnoLin.Services.MaintenanceService.Client.MaintenanceManagerLightFactory")
                .GetMethod("CreateMaintenanceManagerLight").Invoke(null, null);
            VersionCheckAddress = maintenance.GetType().GetField("_baseAddress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(maintenance).ToString();
            DataServicesAddress = (string)Type("VelnoLin.Common.Registration.Extensions", "VelnoLin.Common.Registration.Extensions.DataServicesContainerExtensions")
                .GetMethod("GetBaseUrl").Invoke(null, null);

            // App.OnStartup: the configurations, the module filter of the configuration file, the bootstrapper.
            var configurations = (IEnumerable)Type("Sidexis3G", "Sidexis3G.BootstrapperConfigurations.SidexisBootstrapperConfigurationFactory")
                .GetMethod("GetConfiguration").Invoke(null, null);
            var filterType = Type("VelnoLin.Tools.Extensions.Modularity", "VelnoLin.Tools.Extensions.Modularity.ModuleFilter");
            var filter = filterType.GetMethod("CreateAndConfigureBySection").Invoke(null, null);
            var bootstrapperType = Type("Sidexis3G", "Sidexis3G.Bootstrapper.SidexisBootstrapper");
            var configurationList = configurations.Cast<object>().ToList();
            var listType = typeof(System.Collections.Generic.List<>).MakeGenericType(Type("VelnoLin.Tools.Extensions.Container", "VelnoLin.Tools.Extensions.Container.Contracts.IOwsBootstrapperConfiguration"));
            var list = (IList)Activator.CreateInstance(listType);
            configurationList.ForEach(c => list.Add(c));
            var executionContext = Enum.Parse(Type("VelnoLin.Tools.Extensions.Modularity", "VelnoLin.Tools.Extensions.Modularity.ModuleExecutionContext"), "Client");
            var bootstrapper = bootstrapperType.GetConstructors().Single(c => c.GetParameters().Length == 3).Invoke(new[] { list, filter, executionContext });
            bootstrapperType.GetProperty("Role").SetValue(bootstrapper, "Client");

            Configurations = configurationList.Select(c => c.GetType().Name).ToArray();
            Role = (string)bootstrapperType.GetProperty("Role").GetValue(bootstrapper);

            // The bootstrapper adapter's module catalog: the modules of the folder, less those the filter and role leave out.
            var catalog = Type("VelnoLin.Tools.Extensions.Modularity", "VelnoLin.Tools.Extensions.Modularity.OwsModuleCatalog");
            var found = catalog.GetMethod("FromDirectory").Invoke(null, new object[] { AppDomain.CurrentDomain.BaseDirectory, null });
            var modules = (IEnumerable)catalog.GetMethod("Filter").Invoke(null, new[] { found, bootstrapperType.GetProperty("ModuleFilter").GetValue(bootstrapper), Role });
            Modules = modules.Cast<object>().Select(m => (string)m.GetType().GetProperty("ModuleName").GetValue(m)).ToArray();
        }

        private static object Create(string assembly, string type)
        {
            return Activator.CreateInstance(Type(assembly, type));
        }

        private static Type Type(string assembly, string type)
        {
            return Assembly.Load(assembly).GetType(type, true);
        }
    }
}
