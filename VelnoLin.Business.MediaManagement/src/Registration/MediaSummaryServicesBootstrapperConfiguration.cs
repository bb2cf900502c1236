using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.MediaManagement.Registration
{
    /// <summary>
    /// Registers the media summary services of the business layer: the summary gateway (over the media
    /// and patient data services the data layer registers), the container builder, the workspace
    /// selection strategies, the filter locator (over the filter factories the filter modules register)
    /// and the feature info (over the application's feature info provider).
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business)]
    public class MediaSummaryServicesBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config.RegisterType<MediaSummaryGateway>().SetRole<IMediaSummaryGateway>().Singleton();
                config.RegisterType<MediaSummaryContainerBuilder>().SetRole<IMediaSummaryContainerBuilder>().Singleton();
                config.RegisterType<OpenThenCatalogMediaWorkspaceSelectionStrategy>().SetRole<IOpenThenCatalogMediaWorkspaceSelectionStrategy>().Singleton();
                config.RegisterType<CatalogMediaWorkspaceSelectionStrategy>().SetRole<ICatalogMediaWorkspaceSelectionStrategy>().Singleton();
                config.RegisterType<MediaWorkspaceSelectionStrategies>().SetRole<IMediaWorkspaceSelectionStrategies>().Singleton();
                config.RegisterType<OrderHintBasedMediaWorkspaceSorter>().SetRole<IOrderHintBasedMediaWorkspaceSorterRegistrar>().SetRole<Contracts.MediaSession.IOrderHintBasedMediaWorkspaceSorter>().Singleton();
                config.Register<IFilterLocator>(() => new FilterLocator(container)).Singleton();
                config.RegisterType<OwsFeatureInfo>().SetRole<IOwsFeatureInfo>().Singleton();
            });
        }
    }
}
