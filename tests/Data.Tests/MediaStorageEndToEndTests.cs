using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using NHibernate;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.MediaManagement.Client;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.MediaManagement.WebApi;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Json;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The media clients (073) against the media controllers (074) over the server's media services on SQLite and a
    /// media share in a temporary folder: a medium stored with its files is listed for its patient.
    /// </summary>
    public class MediaStorageEndToEndTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance keeps the database and media share apart from other
        /// tests.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "media-e2e-" + Guid.NewGuid().ToString("N"));
        private readonly ISessionFactory _factory;

        public MediaStorageEndToEndTests()
        {
            _factory = SessionFactoryBuilder.Build(new DatabaseSettings { DataFolder = _folder });
        }

        public void Dispose()
        {
            _factory.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task MediumStoredByTheClient_IsListedForItsPatient_WithItsFilesInTheChunkStorage()
        {
            var pdata = Directory.CreateDirectory(Path.Combine(_folder, "PDATA")).FullName;
            File.WriteAllText(Path.Combine(_folder, "MediaShare.config"), $"<RepositoryRoot uncPath=\"{pdata}\" />");
            var chunks = new FileChunkRepository(MediaShare.FromConfiguration(MediaShareConfiguration.Load(Path.Combine(_folder, "MediaShare.config"))));
            var media = new MediaBaseDataService(_factory);
            var storage = new MediaStorageDataService(media, chunks, new VirtualStorageLocationProvider(), _factory);

            // The server gets the same media and storage services that the test later reads
            // through directly. The controllers come from the assembly of
            // MediaStorageDataServiceController.
            using (var server = DataServiceClientControllerTests.CreateServer(services =>
            {
                // The server and the clients must use the same serializer for request and response
                // bodies to round-trip.
                services.AddSingleton<ISerializer>(new JsonSerializer());
                services.AddSingleton<IMediaBaseDataService>(media);
                services.AddSingleton<IMediaStorageDataService>(storage);
            }, typeof(MediaStorageDataServiceController).Assembly))
            {
                var configuration = new ClientConfiguration { HttpClient = server.CreateClient(), Serializer = new JsonSerializer() };
                var storageClient = new MediaStorageDataServiceClient(configuration, new NullLoggerService());
                var mediaClient = new MediaBaseDataServiceClient(configuration, new NullLoggerService());
                var medium = new MediaBaseDto { PatientKey = 5, Name = "pan", Descriptor = new MediaBaseDescriptorDto { LogicalName = "XRay2D.Pan" } };

                // No preview stream or extension is given, so the listed medium has no preview
                // path. The info is disposed once the save completes.
                using (var info = new MediaStorageInfoFactory().Create(medium, new MemoryStream(Encoding.UTF8.GetBytes("image")), ".dcm", null, null))
                    await storageClient.SaveAsync(info, CancellationToken.None);

                // The listing goes through the client and the controller, not through the service
                // itself.
                var listed = mediaClient.SearchMediaBaseDtos(new QueryList().AddQueryEntry(nameof(MediaBaseDto.PatientKey), 5), 10, 0).Single();
                Assert.Equal("XRay2D.Pan", listed.Descriptor.LogicalName);
                // The chunk repository is read directly, which shows the bytes sent by the client
                // landed on the share.
                Assert.Equal("image", new StreamReader(chunks.LoadChunk(listed.FilePath)).ReadToEnd());
                Assert.Null(listed.PreviewFilePath);
            }
        }
    }
}
