using NHibernate;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.MediaManagement.Registration
{
    /// <summary>
    /// In the service process, which hosts the data services: the media data services over the server's database,
    /// the chunk storage and the key-value store (the storage classes registered for the same role).
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class MediaDataServicesBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                // Registered as singletons, so one instance serves all callers and holds the
                // session factory resolved when it was created.
                config.Register<IMediaBaseDataService>(() => new MediaBaseDataService(container.Resolve<ISessionFactory>())).Singleton();
                config.Register<IMediaBaseDescriptorDataService>(() => new MediaBaseDescriptorDataService(container.Resolve<ISessionFactory>())).Singleton();
                config.Register<IMediaSessionDataService>(() => new MediaSessionDataService(container.Resolve<ISessionFactory>())).Singleton();
                config.Register<IMediaFrameDataService>(() => new MediaFrameDataService(container.Resolve<ISessionFactory>())).Singleton();
                config.Register<IMediaWorkspaceDataService>(() => new MediaWorkspaceDataService(container.Resolve<ISessionFactory>())).Singleton();
                // The same services for controllers on the data services' base (011), which take the records' CRUD calls.
                config.Register<IDataServiceBase<MediaFrameDto>>(() => (MediaFrameDataService)container.Resolve<IMediaFrameDataService>()).Singleton();
                // The cast to the concrete type fails if another implementation is registered for
                // IMediaWorkspaceDataService. Resolving through that interface keeps one instance
                // behind both interfaces.
                config.Register<IDataServiceBase<MediaWorkspaceDto>>(() => (MediaWorkspaceDataService)container.Resolve<IMediaWorkspaceDataService>()).Singleton();
                config.Register<IMediaSummaryDataService>(() => new MediaSummaryDataService()).Singleton();
                config.Register<IViewsetDataService>(() => new ViewsetDataService(container.Resolve<IKeyValueStore>())).Singleton();
                // Takes the media base service from the container, so it shares the singleton
                // above. The chunk repository and the location provider come from registrations of
                // the same role.
                config.Register<IMediaStorageDataService>(() => new MediaStorageDataService(
                    container.Resolve<IMediaBaseDataService>(),
                    container.Resolve<IChunkRepository>(),
                    container.Resolve<IVirtualStorageLocationProvider>(),
                    container.Resolve<ISessionFactory>())).Singleton();
            });
        }
    }
}
