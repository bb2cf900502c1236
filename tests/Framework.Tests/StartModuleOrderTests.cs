using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;
using Xunit.Abstractions;

namespace Framework.Tests
{
    /// <summary>
    /// The client modules of the parts in the build are in the program's folder (part 114's build output), and the
    /// start's module catalog (its App.config filter, role "Client") and ordering take them without a dependency
    /// that is neither found nor loaded.
    /// </summary>
    public class StartModuleOrderTests
    {
        private static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "114_Sidexis3G", "bin", "Debug"));

        /// <summary>The client modules that load from the start.</summary>
        private static readonly string[] Loading =
        {
            "Business.Sidexis3GApp", "Presentation.Sidexis3GApp", "Business.HomeScreen", "Presentation.HomeScreen",
            "Business.MediaManagement", "Presentation.MediaManagement", "Business.MediaCompare", "Presentation.MediaCompare",
            "Business.MediaWorkspaceNavigation", "Presentation.MediaWorkspaceNavigation", "Business.SiteManagement",
            "Business.Export", "Business.ExportPluginSettings", "Evvovik.Filters", "Business.Imaging3D", "Presentation.Imaging3D",
            "Business.Reporting", "Presentation.Reporting", "Business.MediaDisplay", "CadCamEditorModule", "ToolsArea",
            "TransferFunctionEditorModule", "Evvovik.SystemHealth.ClientModule", "VolumeAdjustment", "Evvovik.MediaDisplay",
            "SettingsExplorer", "Business.MediaRelocation.Client", "Evvovik.Exposure.Client", "Evvovik.PatientManagement",
            "Presentation.SiteManagement", "Evvovik.SiteManagement", "GrayScaleEditorModule", "Evvovik.Diagnosis", "ImportModule",
            "Business.Import", "DirectoryMonitoring.NestedImport", "UiActionCapturing", "Evvovik.RawDataEraser.Client"
        };

        /// <summary>The client modules in the folder that the App.config filter leaves out: copies of other versions.</summary>
        private static readonly string[] Waiting = { "MediaManagement" };

        private readonly ITestOutputHelper _output;

        public StartModuleOrderTests(ITestOutputHelper output)
        {
            _output = output;
        }

        [Fact]
        public void ClientStart_OrdersEveryClientModuleOfTheProgramFolder_AfterTheModulesItDependsOn()
        {
            var inFolder = OwsModuleCatalog.FromDirectory(ProgramFolder);
            var modules = OwsModuleCatalog.Filter(inFolder, StartModulesTests.ClientModuleFilter(), "Client");

            // The start's ordering over the catalog's modules, each as a stage of its name, load order and
            // dependencies (creating the module classes needs WPF); a dependency neither found nor loaded throws.
            var service = new ModuleInitializationService();
            foreach (var module in modules)
            {
                service.RegisterForStage(module.ModuleType, module.ModuleName, (int)module.LoadOrder, module.IsLegacy, module.DependsOn.ToArray());
            }

            var ordered = new List<string>();
            service.ModuleInitializationReady += (sender, args) => ordered.Add(args.ModuleName);
            service.Initialize(new OwsContainer());

            _output.WriteLine("Modules in start order: " + string.Join(", ", ordered));
            _output.WriteLine("Left out by the filter: " + string.Join(", ", inFolder.Select(m => m.ModuleName).Except(modules.Select(m => m.ModuleName))));
            var missing = Loading.Except(ordered).Concat(Waiting.Except(inFolder.Select(m => m.ModuleName))).ToList();
            Assert.True(missing.Count == 0, "Missing: " + string.Join(", ", missing) + "; found: " + string.Join(", ", ordered));
            Assert.All(modules, m => Assert.All(m.DependsOn, d => Assert.True(ordered.IndexOf(d) < ordered.IndexOf(m.ModuleName), m.ModuleName + " before " + d)));
        }
    }
}
