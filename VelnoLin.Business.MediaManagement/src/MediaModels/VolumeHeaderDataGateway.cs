using System;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaModels
{
    /// <summary>
    /// Reads a stored volume's header from the metadata its volume model keeps with it, without loading its voxels.
    /// </summary>
    public class VolumeHeaderDataGateway : IVolumeHeaderDataGateway
    {
        private readonly INamespaceRepository _namespaceRepository;

        public VolumeHeaderDataGateway(INamespaceRepository namespaceRepository)
        {
            _namespaceRepository = namespaceRepository ?? throw new ArgumentNullException(nameof(namespaceRepository));
        }

        public VolumeHeader? TryLoadVolumeHeader(Guid volumeGuid)
        {
            return MediaModelMetadata.TryLoadVolumeHeader(_namespaceRepository, volumeGuid);
        }
    }

    /// <summary>
    /// Registers the volume header gateway of the stations and the server, where the planning API's facade (118) reads
    /// the volumes' headers for its add-ons.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.Service)]
    public class VolumeHeaderDataGatewayBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config =>
            {
                config
                    .Register<IVolumeHeaderDataGateway>(() => new VolumeHeaderDataGateway(container.Resolve<INamespaceRepository>()))
                    .Singleton();
            });
        }
    }
}
