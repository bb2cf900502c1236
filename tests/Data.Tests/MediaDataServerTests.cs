using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.DeviceManagement.Registration;
using VelnoLin.Business.MediaManagement.MediaModels;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.MediaManagement.Client;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.WebApi;
using XRayDeviceStandIn;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The media data clients (073) against the server's start: the session, frame, workspace, descriptor and viewset
    /// services' controllers (074) answer from the server's database and key-value store.
    /// </summary>
    public partial class ServerStartTests
    {
        [Fact]
        public void ServerStart_MediaSessions_FindsTheSessionSavedForItsPatient()
        {
            var configuration = _server.CreateClientConfiguration();
            var sessions = new MediaSessionDataServiceClient(configuration, new NullLoggerService());
            var patientGuid = Guid.NewGuid();
            var mediumGuid = Guid.NewGuid();
            var frame = new MediaFrameDto { Guid = Guid.NewGuid(), MediaBaseGuid = mediumGuid };
            var workspace = new MediaWorkspaceDto { Guid = Guid.NewGuid(), WorkspaceType = "Gallery", MediaFrameDtos = new List<MediaFrameDto> { frame } };
            // The session carries one workspace with one frame, so the frame and workspace
            // services below have rows to find and delete.
            var saved = sessions.Save(new MediaSessionDto
            {
                Guid = Guid.NewGuid(), PatientGuid = patientGuid, Title = "Implant planning", CreationTimeStamp = DateTime.Now, LastModified = DateTime.Now,
                RecentListDate = DateTime.Now, MediaWorkspaceDtos = new List<MediaWorkspaceDto> { workspace }
            });

            // Paging starts at 0 and takes up to 10. The new patient Guid limits the result to
            // this one session.
            var found = Assert.Single(sessions.GetAllByPatientGuid(patientGuid, 0, 10, false));
            Assert.Equal("Implant planning", found.Title);
            Assert.Equal(workspace.Guid, Assert.Single(found.MediaWorkspaceDtos).Guid);
            Assert.Equal(saved.Guid, sessions.GetByKey(saved.Key).Guid);
            Assert.Equal(saved.Key, sessions.GetByGuid(saved.Guid).Key);
            // Reading 0 to int.MaxValue covers every session, because the server's database is
            // shared with other tests.
            Assert.Contains(sessions.GetAll(0, int.MaxValue), session => session.Key == saved.Key);

            var frames = new MediaFrameDataServiceClient(configuration, new NullLoggerService());
            // The frame is deleted first, then the workspace, then the session. Each check shows
            // the item above still loads without the one removed.
            frames.Delete(Assert.Single(frames.GetMediaFramesByMediaBaseGuid(mediumGuid)).Key);
            Assert.Empty(frames.GetMediaFramesByMediaBaseGuid(mediumGuid));
            new MediaWorkspaceDataServiceClient(configuration, new NullLoggerService()).Delete(found.MediaWorkspaceDtos[0].Key);
            Assert.Empty(sessions.GetByKey(saved.Key).MediaWorkspaceDtos);
            sessions.Delete(saved.Key);
            Assert.Empty(sessions.GetAllByPatientGuid(patientGuid, 0, 10, true));
        }

        [Fact]
        public async Task ServerStart_MediaDescriptors_FindsAStoredDescriptorByItsLogicalName()
        {
            var configuration = _server.CreateClientConfiguration();
            var logicalName = "Descriptor-" + Guid.NewGuid().ToString("N");
            // Saved through a raw POST rather than the descriptor client. The relative path
            // resolves against the configuration's BaseAddress.
            var response = await configuration.HttpClient.PostAsync("MediaBaseDescriptorDataService/Save",
                new StringContent(JsonConvert.SerializeObject(new MediaBaseDescriptorDto { LogicalName = logicalName, IsXRay = true }), Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var descriptors = new MediaBaseDescriptorDataServiceClient(configuration, new NullLoggerService());

            Assert.True(descriptors.GetByLogicalName(logicalName).IsXRay);
            Assert.Single(descriptors.GetAll(), descriptor => descriptor.LogicalName == logicalName);
            // An unknown logical name yields null rather than an exception.
            Assert.Null(descriptors.GetByLogicalName(logicalName + "-none"));
        }

        [Fact]
        public void ServerStart_XRayStandIn_StoresTheDescriptorOfItsMedia_TheIntraoralExposuresOne()
        {
            // A new database holds no descriptor of the media; the stand-in's module (as the start's configurations join
            // it) stores it, so the exposure shortcut's GetByLogicalName and the device's default media find it. The
            // descriptor client saves through 108's plain HttpClient, which needs the trusted certificate and the server's name.
            using (_server.TrustCertificate())
            {
                var descriptors = new MediaBaseDescriptorDataServiceClient(_server.CreateNamedClientConfiguration(), new NullLoggerService());
                // Checked first, so finding the descriptor later proves the module stored it.
                Assert.Null(descriptors.GetByLogicalName("XRay2D.Intraoral"));
                var container = new OwsContainer();
                container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
                // With this client registered, what the module stores goes to the test server,
                // where the lookup below finds it.
                container.RegisterSingletonInstance<IMediaBaseDescriptorDataService>(descriptors);
                new DescriptorManagerBootstrapperConfiguration().ConfigureContainer(container);
                new MediaModelsBootstrapperConfiguration().ConfigureContainer(container);
                new DeviceManagementBootstrapperConfiguration().ConfigureContainer(container);

                // Initialization runs after all three configurations, so the services the module
                // resolves are already registered.
                new XRayDeviceStandInModule().OnInitialization(container);

                // Single fails if the start registers no X-ray device model or more than one.
                var device = container.Resolve<IDeviceManager>().ExistingDeviceModels.Single(model => model.IsXRayDevice);
                Assert.Equal("XRay2D.Intraoral", device.GetDefaultMedia().LogicalName);
                var stored = descriptors.GetByLogicalName("XRay2D.Intraoral");
                Assert.True(stored.IsXRay);
                Assert.Equal(MediaCategory.RasterImage, stored.Category);
            }
        }

        [Fact]
        public void ServerStart_Viewsets_ReadsTheSavedTemplateConfiguration()
        {
            var viewsets = new ViewsetDataServiceClient(_server.CreateClientConfiguration(), new NullLoggerService());

            // An empty Templates list must still round-trip the two scalar settings.
            viewsets.SaveTemplateConfiguration(new ViewsetTemplateConfiguration { Templates = new List<ViewsetTemplateDto>(), ExposureCountdownInSeconds = 7, ShowGuidanceImage = true });

            var read = viewsets.GetTemplateConfiguration();
            Assert.Equal(7, read.ExposureCountdownInSeconds);
            Assert.True(read.ShowGuidanceImage);
        }
    }
}
