using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.MediaManagement.Viewset;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.MediaManagement.Media
{
    /// <summary>
    /// Registers the station's one media manager (as <see cref="IMediaManager"/> and
    /// <see cref="IMediaManagerInternal"/>), the viewset repository, query and template services, the image repository (with its cache control), the workspace
    /// catalog, the memory check and the patient reassignment log of imports and the model-to-summary helper. The services they read through that the modules or other
    /// configurations register (media factory, patient manager, order and viewset data services,
    /// metadata namespaces, summary gateway and container builder) are resolved when first used, so the
    /// services can be built at the start.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.Service, RestRole.PreviewImageGen)]
    public class MediaManagerBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<MediaManager>(() => new MediaManager(
                        container.Resolve<IMediaBaseDataService>(),
                        () => container.Resolve<IMediaFactory>(),
                        () => container.Resolve<IPatientManager>(),
                        () => container.Resolve<IOrderDataService>(),
                        () => container.Resolve<IViewsetQueryService>(),
                        container.Resolve<ILoggerService>()))
                    .SetRole<IMediaManager>()
                    .SetRole<IMediaManagerInternal>()
                    .Singleton();
                config
                    .Register<IViewsetQueryService>(() => new ViewsetQueryService(
                        container.Resolve<IMediaBaseDataService>(),
                        () => container.Resolve<IOrderDataService>(),
                        () => container.Resolve<IViewsetDataService>(),
                        () => container.Resolve<IMediaManager>()))
                    .Singleton();
                config
                    .Register<IViewsetTemplateService>(() => new ViewsetTemplateService(() => container.Resolve<IViewsetDataService>()))
                    .Singleton();
                config
                    .Register<IViewsetRepository>(() => new ViewsetRepository(
                        () => container.Resolve<INamespaceLocator>(),
                        () => container.Resolve<IViewsetQueryService>(),
                        () => container.Resolve<IMediaSummaryGateway>(),
                        () => container.Resolve<IMediaSummaryContainerBuilder>()))
                    .Singleton();
                config
                    .Register<IMediaWorkspaceManager>(() => new MediaWorkspaceManager(container.Resolve<ILoggerService>()))
                    .Singleton();
                config
                    .Register<IImageRepository>(() => new ImageRepository(() => container.Resolve<IMediaBaseDescriptorManager>()))
                    .Singleton();
                config
                    .Register<IMediaWorkflowMemoryChecker>(() => new MediaWorkflowMemoryChecker())
                    .Singleton();
                config
                    .Register<IMediaToPatientAssignmentLogger>(() => new MediaToPatientAssignmentLogger(container.Resolve<ILoggerService>()))
                    .Singleton();
                // The cache control of the one image repository drops the icons it keeps.
                config
                    .Register<IImageRepoCacheController>(() => (ImageRepository)container.Resolve<IImageRepository>())
                    .Singleton();
                config
                    .Register<IMediaBaseModelToSummaryHelper>(() => new MediaBaseModelToSummaryHelper(
                        () => container.Resolve<IMediaSummaryGateway>(),
                        () => container.Resolve<IMediaSummaryContainerBuilder>()))
                    .Singleton();
            });
        }
    }
}
