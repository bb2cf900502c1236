using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Client.Registration;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Data.MediaManagement.Client.Registration
{
    /// <summary>
    /// In the processes that reach the data services over HTTP (every role but the service and device processes,
    /// which host them), the media data services are the data services' ones, reached through this assembly's clients.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data, RestRole.Client, RestRole.Host, RestRole.RestClient, RestRole.PreviewImageGen, RestRole.ImageTransfer)]
    public class MediaClientBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterDataServiceClient<IMediaBaseDataService, MediaBaseDataServiceClient>();
            container.RegisterDataServiceClient<IMediaBaseDescriptorDataService, MediaBaseDescriptorDataServiceClient>();
            container.RegisterDataServiceClient<IMediaStorageDataService, MediaStorageDataServiceClient>();
            container.RegisterDataServiceClient<IMediaSummaryDataService, MediaSummaryDataServiceClient>();
            container.RegisterDataServiceClient<IMediaSessionDataService, MediaSessionDataServiceClient>();
            container.RegisterDataServiceClient<IMediaFrameDataService, MediaFrameDataServiceClient>();
            container.RegisterDataServiceClient<IMediaWorkspaceDataService, MediaWorkspaceDataServiceClient>();
            container.RegisterDataServiceClient<IViewsetDataService, ViewsetDataServiceClient>();
            container.Register<IMediaQueryDataService, MediaQueryDataService>();
        }
    }
}
