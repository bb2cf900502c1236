using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Services.Client.Registration;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.ChunkManagement.Client.Registration
{
    /// <summary>
    /// In the processes that reach the data services over HTTP (every role but the service and device processes,
    /// which host them), the chunk service is the data services' one, reached through <see cref="ChunkServiceClient"/>.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Client, RestRole.Host, RestRole.RestClient, RestRole.PreviewImageGen, RestRole.ImageTransfer)]
    public class ChunkClientBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterDataServiceClient<IChunkService, ChunkServiceClient>();
        }
    }
}
