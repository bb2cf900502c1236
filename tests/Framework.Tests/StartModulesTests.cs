using System;
using System.Configuration;
using System.IO;
using System.Linq;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The program's start finds its modules in its own folder (part 114's build output) with the module filter of
    /// its configuration and the client role, as the bootstrapper's module catalog does.
    /// </summary>
    public class StartModulesTests
    {
        private static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "114_Sidexis3G", "bin", "Debug"));

        [Fact]
        public void ClientStart_FindsTheModulePartsInTheProgramFolder_WithUniqueNamesAndEveryDependencyFound()
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(ProgramFolder, "Sidexis3G.exe.config") };
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            var filter = new ModuleFilter();
            filter.ConfigureBySection((ModuleFilterSection)configuration.GetSection(ModuleFilter.SectionName));

            var modules = OwsModuleCatalog.Filter(OwsModuleCatalog.FromDirectory(ProgramFolder), filter, "Client");
            var names = modules.Select(m => m.ModuleName).ToList();

            Assert.Equal(names.Count, names.Distinct().Count());
            Assert.Subset(names.ToHashSet(), new[] { "Business.MediaManagement", "Business.HomeScreen", "Business.SiteManagement",
                "Business.Export", "Business.ExportPluginSettings", "Evvovik.Filters", "Presentation.MediaWorkspaceNavigation",
                "Presentation.HomeScreen", "Business.MediaCompare", "Presentation.Reporting", "CadCamEditorModule" }.ToHashSet());
            Assert.DoesNotContain("Evvovik.QrEraseMarker", names);
            Assert.DoesNotContain("Business.MediaWorkspaceNavigation", names);
            Assert.All(modules, m => Assert.All(m.DependsOn, d => Assert.Contains(d, names)));
        }
    }
}
