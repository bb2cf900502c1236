using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.MediaManagement.ImportExport
{
    /// <summary>
    /// Registers the importer/exporter locator over the importers and exporters the modules register in
    /// the container.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business)]
    public class ImporterExporterLocatorBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.Register<IImporterExporterLocator>(() => new ImporterExporterLocator(container)).Singleton();
            });
        }
    }
}
