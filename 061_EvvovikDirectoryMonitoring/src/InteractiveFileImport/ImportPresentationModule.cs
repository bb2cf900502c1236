/*
 * Registers the interactive import's views, view models and models with the container. The import
 * model is registered after initialization. At startup the module resolves the import
 * configuration and the import model, starts the monitors of the stored folder configuration, and
 * creates the configuration controller.
 */
using System;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.DirectoryMonitoring.Configuration;
using Evvovik.DirectoryMonitoring.Monitoring;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    /// <summary>
    /// Declares a dependency on the Business.Import module.
    /// </summary>
    [OwsModule(ModuleName = "DirectoryMonitoring.NestedImport", IsLegacy = false, LoadOrder = 100000, DependsOn = new[] {"Business.Import"})]
    public class ImportPresentationModule : OwsModuleBase
    {
        private Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.DirectoryMonitoringModule;component/InteractiveFileImport/Resources/ModuleResourceDictionary.xaml");

        public override Uri ModuleResourceDictionaryUri => _moduleResourceUri;

        public override void OnInitialization(IOwsContainer container)
        {
            container.Register<IImportView, ImportView>();
            container.Register<IImportViewModel, ImportViewModel>();
            container.Register<ISelectFilesView, SelectFilesView>();
            container.Register<ISelectFilesViewModel, SelectFilesViewModel>();
            // Single shared model behind the file selection views.
            container.RegisterSingletonInstance<ISelectFilesModel, SelectFilesModel>();
            // One registrar of the monitored folders: the settings page re-registers what the start registered.
            container.RegisterSingletonInstance<DirectoryMonitorDeviceRegistrar>();
            container.RegisterSingletonInstance<DirectoryMonitoringConfigurationModel>();
        }

        public override void OnPostInitialization(IOwsContainer container)
        {
            // Registered here, then resolved in OnStartUp as a singleton.
            container.RegisterSingletonInstance<IImportModel, ImportModel>();
        }

	    public override void OnStartUp(IOwsContainer container)
	    {
            // Resolved for its side effect of creating the instances now; the import model's
            // constructor captures the current workspace as its initial one.
            container.Resolve<ImportConfiguration>();
            container.Resolve<IImportModel>();
            // The monitors of the stored configuration start watching, and the settings page of the
            // monitored folders is added (its constructor adds it).
            container.Resolve<DirectoryMonitoringConfigurationModel>().RegisterDirectoryMonitoringDevices();
            container.Resolve<DirectoryMonitoringConfigurationController>();
        }
    }
}
