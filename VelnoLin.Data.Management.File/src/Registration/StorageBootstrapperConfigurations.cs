using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.Management.File.Registration
{
    /// <summary>
    /// Registers the media share that MediaShare.config in the program folder names. Installation writes the media
    /// share into that file on the server and on client stations alike.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Client, RestRole.Host, RestRole.Service)]
    public class MediaShareBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            // The file is read when the share's path is first needed.
            container.Fluent(config =>
            {
                config
                    .Register<IMediaShare>(() => new MediaShare())
                    .Singleton();
            });
        }
    }

    /// <summary>
    /// Registers the secure media share that MediaShare.config names (installation writes it on the server and on
    /// network clients); the stations keep their global configurations there.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Client, RestRole.Host, RestRole.Service)]
    public class SecureMediaShareBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<ISecureMediaShare>(() => new SecureMediaShare())
                    .Singleton();
            });
        }
    }

    /// <summary>
    /// Registers the chunk storage of the server's chunk service (and of the app services that store their files
    /// through it): the files of the registered media share.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Host, RestRole.Service)]
    public class ChunkRepositoryBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            // The media share is resolved on first resolve, when the media share configuration has registered it.
            container.Fluent(config =>
            {
                config
                    .Register<IChunkRepository>(() => new FileChunkRepository(container.Resolve<IMediaShare>()))
                    .Singleton();
            });
        }
    }

    /// <summary>
    /// In the service process: the chunk service over the server's own chunk storage, for the server's services that
    /// store chunks (the clients reach the same storage through the chunk controller).
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Service)]
    public class LocalChunkServiceBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<VelnoLin.Data.ChunkManagement.Contracts.IChunkService>(() =>
                        new LocalChunkService(container.Resolve<IChunkRepository>(), container.Resolve<IVirtualStorageLocationProvider>()))
                    .Singleton();
            });
        }
    }

    /// <summary>
    /// Registers where the chunk service places the files of a record on the media share (its VirtualPath request).
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Host, RestRole.Service)]
    public class VirtualStorageLocationProviderBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<IVirtualStorageLocationProvider>(() => new VirtualStorageLocationProvider())
                    .Singleton();
            });
        }
    }

    /// <summary>
    /// Registers the key-value store kept on the registered media share (app services, planning API, raw data eraser).
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Client, RestRole.Host, RestRole.Service)]
    public class KeyValueStoreBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<IKeyValueStore>(() => new FileKeyValueStore(container.Resolve<IMediaShare>()))
                    .Singleton();
            });
        }
    }
}
