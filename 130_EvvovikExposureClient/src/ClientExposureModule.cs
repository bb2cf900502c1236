/*
 * Registers the exposure client's services, view models and views in the container during
 * pre-initialization, and during start-up resolves three adapters that register the template and
 * shortcut editors, the configuration settings and the exposure shortcuts. Registration has to
 * finish before OnStartUp resolves the adapters. Most of the work happens in the
 * pre-initialization phase, initialization itself does nothing, and post-initialization only
 * defers to the shared helper. ExposureModel is registered as a singleton under its own type and
 * against four workflow step context interfaces, so each of those step contexts is served by that
 * one model type.
 */
using Evvovik.SidexisXGStub.RenbeDex;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Exposure.Client.ViewModels;
using Evvovik.Exposure.Client.Viewsets;
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using Evvovik.Exposure.Client.Viewsets.Editor.Views;
using Evvovik.Exposure.Client.Viewsets.ViewModels;
using Evvovik.Exposure.Common;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using System;

namespace Evvovik.Exposure.Client
{
    /// <summary>
    /// Loads after the ToolsArea and Evvovik.MediaDisplay modules, which this module depends on.
    /// </summary>
    [OwsModule(
        ModuleName = "Evvovik.Exposure.Client",
        DependsOn = new[] { "ToolsArea", "Evvovik.MediaDisplay" },
        IsLegacy = false,
        LoadOrder = 4)]
    public class ClientExposureModule : OwsModuleBase
    {
        // Pack URI of the XAML resource dictionary inside the module's own assembly.
        public override Uri ModuleResourceDictionaryUri => new Uri("pack://application:,,,/Evvovik.Exposure.ClientModule;component/Resources/ModuleResourceDictionary.xaml");

        public override void OnPreInitialization(IOwsContainer container)
        {
            // Shared registrations run first, before this module's own ones.
            CommonModuleHelper.OnPreInitialize(container);

            container.RegisterSingletonInstance<ITemplateEditorInformant, TemplateEditorInformant>();
            container.RegisterSingletonInstance<IDeviceSelectionWorkflowStepContext, ExposureModel>();
            container.RegisterSingletonInstance<IIndicationWorkflowStepContext, ExposureModel>();
            container.RegisterSingletonInstance<IFmxContinueOrRetakeDeviceSelectionWorkflowStepContext, ExposureModel>();
            container.RegisterSingletonInstance<IFmxContinueOrRetakeAcquisitionWorkflowStepContext, ExposureModel>();
            container.RegisterSingletonInstance<ExposureModel>();
            container.RegisterSingletonInstance<ViewsetEditorAdapter>();
            container.RegisterSingletonInstance<SettingsAdapter>();
            // One record of the running legacy plugin, which every program view reads.
            container.RegisterSingletonInstance<RenbeDexPluginHandling>();
            // The command adapter is a singleton, while the order processor it receives is
            // registered with plain Register below.
            container.RegisterSingletonInstance<ExposureCommandAdapter, ExposureCommandAdapter>();
            container.Register<IOrderProcessor, OrderProcessor>();
            // View models and views use plain Register, unlike the singletons above.
            container.Register<ExposureViewModel>();
            container.Register<IndicationViewModel>();
            container.Register<ProgramViewModel>();
            container.Register<ViewsetExposureViewModel>();
            container.Register<ShortcutDefinitionViewModel>();
            container.Register<ShortcutDefinitionView>();
            container.Register<EditorViewModel>();
            container.Register<EditorView>();
            container.Register<IViewboxRenderStrategy, ClientViewboxRenderStrategy>();
        }

        // Intentionally empty: every registration is done in OnPreInitialization.
        public override void OnInitialization(IOwsContainer container)
        {
        }

        public override void OnPostInitialization(IOwsContainer container)
        {
            CommonModuleHelper.OnPostInitialize(container);
        }

        public override void OnStartUp(IOwsContainer container)
        {
            // Editors are registered first, then configuration settings, then the keyboard
            // shortcuts for the exposure commands.
            var viewsetEditor = container.Resolve<ViewsetEditorAdapter>();
            viewsetEditor.RegisterTemplateEditor();
            viewsetEditor.RegisterShortcutEditor();
            var settingsAdapter = container.Resolve<SettingsAdapter>();
            settingsAdapter.RegisterConfigurationSettings();
            var exposureCommandAdapter = container.Resolve<ExposureCommandAdapter>();
            exposureCommandAdapter.RegisterShortcuts();
        }
    }
}
