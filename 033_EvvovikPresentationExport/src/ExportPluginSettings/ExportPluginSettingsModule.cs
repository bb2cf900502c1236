using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Export.Resources.Properties;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using System;

namespace Evvovik.Presentation.Export.ExportPluginSettings
{
    /// <summary>
    /// The large LoadOrder value is what orders this module relative to other modules.
    /// </summary>
    [OwsModule(ModuleName = "Business.ExportPluginSettings", LoadOrder = 100000)]
    public class ExportPluginSettingsModule : OwsModuleBase
    {
        private ISection _outputSection;

        public override void OnPreInitialization(IOwsContainer container)
        {
            var settingsManager = container.Resolve<ISettingsManager>();
            // Creates the shared "UiWorkspaceSelect_Output" section. Other pages add categories to
            // it by that key, so the section is created in pre-initialization, ahead of them.
            _outputSection = settingsManager.CreateSection("UiWorkspaceSelect_Output", Resources.SettingsSectionTitle, Resources.SettingsSectionLongTitle,
                new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconSettings.png"), 10);
            // The settings manager is resolved only to create the section and is released right
            // away.
            container.Teardown(settingsManager);
        }

        public override void OnInitialization(IOwsContainer container)
        {
            // The controller gets the section created above, and the container supplies the other
            // two dependencies.
            container.RegisterSingletonInstance<ExportPluginSettingsController>(
                new OwsInjectionConstructor(_outputSection, typeof(IExportPluginsFactory), typeof(ExportPluginConfigurationProvider)));
        }

        public override void OnStartUp(IOwsContainer container)
        {
            // Resolving the controller at startup is what registers the plug-in category, since
            // its constructor adds it.
            container.Resolve<ExportPluginSettingsController>();
        }
    }
}
