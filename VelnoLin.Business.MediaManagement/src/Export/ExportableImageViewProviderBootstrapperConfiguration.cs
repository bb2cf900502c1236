using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.MediaManagement.Export
{
    /// <summary>
    /// Registers the station's one <see cref="IExportableImageViewProvider"/> (the export plug-ins and their
    /// views take it); the media session manager is resolved when the views are first asked for.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class ExportableImageViewProviderBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<IExportableImageViewProvider>(() => new ExportableImageViewProvider(() => container.Resolve<IMediaSessionManager>()))
                    .Singleton();
            });
        }
    }
}
