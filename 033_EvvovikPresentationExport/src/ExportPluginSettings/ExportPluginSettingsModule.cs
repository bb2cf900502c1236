using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Export.Resources.Properties;
using Evvovik.ExportModule.ExportOverview;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.EMailExport;
using Evvovik.Presentation.Export.EMailExport.Contracts;
using Evvovik.Presentation.Export.RasterImageExport;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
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
            // One plug-in configuration for the settings page and the overview, so a saved change
            // rebuilds the overview's list. The overview is the output step's context and the
            // export model the plug-ins go back to.
            container.RegisterSingletonInstance<ExportPluginConfigurationProvider>();
            container.Fluent(config =>
            {
                config.RegisterType<ExportOverviewViewModel>().SetRole<IOutputOverviewWorkflowStepContext>().SetRole<IExportModel>().Singleton();
                config.RegisterType<ExportProfilesConfigModel>().SetRole<ExportProfilesConfigModel>().SetRole<IExportProfilesConfigModel>().Singleton();
            });
            container.RegisterSingletonInstance<IRasterImageExportConfigModel, RasterImageExportConfigModel>();
            container.RegisterSingletonInstance<IEMailExportConfigModel, EMailExportConfigModel>();
            container.RegisterSingletonInstance<IRasterImageExportModel, RasterImageExportModel>();
            container.RegisterSingletonInstance<IEMailExportModel, EMailExportModel>();
            RegisterEMailExportViews(container);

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

            // The plug-ins of this assembly are announced while the modules initialize; the factory
            // builds them when the overview or the settings page first asks for them.
            var pluginsFactory = container.Resolve<IExportPluginsFactory>();
            pluginsFactory.RegisterExportPlugin<EMailExportPlugin>("EMailExportPlugin");
            pluginsFactory.RegisterExportPlugin<RasterImageExportPlugin>("RasterImageExportPlugin");
        }

        /// <summary>
        /// The e-mail export's views, built by the layout manager for its model.
        /// </summary>
        private static void RegisterEMailExportViews(IOwsContainer container)
        {
            container.Register<IEMailExportViewModel, EMailExportViewModel>();
            container.Register<IEMailExportView, EMailExportView>();
            container.Register<IEMailExportOptionsViewModel, EMailExportOptionsViewModel>();
            container.Register<IEMailExportOptionsView, EMailExportOptionsView>();
        }

        public override void OnStartUp(IOwsContainer container)
        {
            // Resolving the controller at startup is what registers the plug-in category, since
            // its constructor adds it.
            container.Resolve<ExportPluginSettingsController>();
            // The 2D image export's page adds itself in its constructor; the e-mail export's and the
            // profiles' pages are kept by their models.
            container.Resolve<RasterImageExportConfigViewModel>();
            AddEMailExportPage((EMailExportConfigModel)container.Resolve<IEMailExportConfigModel>());
            AddExportProfilesPage(container.Resolve<ExportProfilesConfigModel>());
        }

        private void AddEMailExportPage(EMailExportConfigModel model)
        {
            var viewModel = new EMailExportConfigViewModel { Model = model };
            model.Content = new Content(() => new EMailExportConfigView { ViewModel = viewModel },
                settings => model.SaveConfiguration(),
                settings => model.LoadConfiguration());
            _outputSection.AddCategory("EMailExportCategory", Resources.EMailExportHeading, 40, model.Content);
        }

        private void AddExportProfilesPage(ExportProfilesConfigModel model)
        {
            var viewModel = new ExportProfilesConfigViewModel(model);
            // The page shows the stored profiles; a reset reads them again.
            model.Content = new Content(() => new ExportProfilesConfigView { ViewModel = viewModel },
                null,
                settings => model.LoadConfiguration());
            _outputSection.AddCategory("ExportProfilesCategory", Resources.SettingsProfilesTitle, 60, model.Content);
        }
    }
}
