using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Serialization;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Common.Registration;
using VelnoLin.Data.ChunkManagement.Client;
using VelnoLin.Data.ChunkManagement.WebApi;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.Management.File;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Diagnostics;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Json;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The server's storage services: the media shares read from MediaShare.config, the chunk repository on the media
    /// share behind the chunk service controller (018), and the key-value store on the media share.
    /// </summary>
    [Collection("ProcessConfiguration")]
    public class StorageServicesTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance; Dispose removes it with everything written below it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N"));
        private readonly string _pdata;

        public StorageServicesTests()
        {
            // PDATA is the share root that CreateMediaShare configures; chunk and key-value files
            // land below it.
            _pdata = Path.Combine(_folder, "PDATA");
            Directory.CreateDirectory(_pdata);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Writes the file under the name MediaShareConfiguration expects and returns its full
        /// path.
        /// </summary>
        private string WriteMediaShareConfig(string content)
        {
            var path = Path.Combine(_folder, MediaShareConfiguration.FileName);
            File.WriteAllText(path, content);
            return path;
        }

        private IMediaShare CreateMediaShare()
        {
            // An empty secUncPath configures the media share only, which is all these tests use.
            var path = WriteMediaShareConfig($"<RepositoryRoot uncPath=\"{_pdata}\" secUncPath=\"\" />");
            return MediaShare.FromConfiguration(MediaShareConfiguration.Load(path));
        }

        [Fact]
        public void MediaShares_AreTheShares_MediaShareConfigNames()
        {
            // As the server's provisioning writes it (RepositoryRoot/@uncPath and @secUncPath).
            var path = WriteMediaShareConfig(@"<RepositoryRoot uncPath=""\\server01\PDATA"" secUncPath=""\\server01\SPDATA"" />");
            var configuration = MediaShareConfiguration.Load(path);

            var mediaShare = MediaShare.FromConfiguration(configuration);
            Assert.Equal(@"\\server01\PDATA", mediaShare.UncPath);
            // The acquisition temp directory is the Temp folder directly under the share root.
            Assert.Equal(Path.Combine(@"\\server01\PDATA", "Temp"), mediaShare.GetAcquisitionTempDirectory());
            Assert.Equal(@"\\server01\SPDATA", SecureMediaShare.FromConfiguration(configuration).UncPath);
        }

        [Fact]
        public void SecureMediaShare_IsAnError_WhereTheFileNamesNone_AndAMissingFileIsReportedOnUse()
        {
            // A client station's file gives the media share only.
            var configuration = MediaShareConfiguration.Load(WriteMediaShareConfig(@"<RepositoryRoot uncPath=""\\server01\PDATA"" secUncPath="""" />"));
            // Load accepts an empty secUncPath. The error comes only when the secure share's
            // UncPath is read, and its message names the attribute.
            var error = Assert.Throws<InvalidOperationException>(() => SecureMediaShare.FromConfiguration(configuration).UncPath);
            Assert.Contains("secUncPath", error.Message);

            // A missing file fails at Load already, not at first use.
            Assert.Throws<FileNotFoundException>(() => MediaShareConfiguration.Load(Path.Combine(_folder, "missing", MediaShareConfiguration.FileName)));
        }

        [Fact]
        public async Task Chunks_AreStoredLoadedAndDeleted_OnTheMediaShare_ThroughTheChunkServiceController()
        {
            var mediaShare = CreateMediaShare();
            // Only the assembly of FileChunkRepository is scanned for configurations.
            var factory = new BootstrapperConfigurationFactory(new[] { typeof(FileChunkRepository).Assembly });

            // A client station reaches the chunks through the chunk service; the server keeps them.
            var clientConfigurations = factory.GetMappings(new ClientRoleRequirement(RestRole.Client), new ShellLayerRequirement()).Select(c => c.GetType().Name).ToList();
            // The client role must not get the file repository; it reaches chunks over HTTP
            // instead.
            Assert.DoesNotContain("ChunkRepositoryBootstrapperConfiguration", clientConfigurations);

            using (var container = new OwsContainer())
            {
                foreach (var configuration in factory.GetMappings(new ClientRoleRequirement(RestRole.Service), new ShellLayerRequirement()))
                {
                    configuration.ConfigureContainer(container);
                }

                // The share of the test folder stands in for the one of the program folder's MediaShare.config.
                container.RegisterSingletonInstance<IMediaShare>(mediaShare);
                // Resolved only after the test share is registered, so the repository works on the
                // test folder.
                var repository = container.Resolve<IChunkRepository>();
                Assert.IsType<FileChunkRepository>(repository);

                using (var server = CreateChunkServer(repository))
                {
                    // The HttpClient of the TestServer calls the controller in memory, without any
                    // network.
                    var client = new ChunkServiceClient(new ClientConfiguration { HttpClient = server.CreateClient(), Serializer = new JsonSerializer() }, new NullLoggerService());
                    // Virtual paths are relative to the media share; the client's backslashes stand for the share's separator.
                    const string VirtualPath = @"P_7\media\original.bin";
                    // The same chunk as the virtual path above, with each backslash taken as a
                    // folder of the share.
                    var file = Path.Combine(_pdata, "P_7", "media", "original.bin");

                    using (var data = new MemoryStream(Encoding.UTF8.GetBytes("first")))
                    {
                        client.Save(VirtualPath, data);
                    }

                    Assert.Equal("first", File.ReadAllText(file));

                    // Saving again replaces the chunk, and leaves no other file behind.
                    using (var data = new MemoryStream(Encoding.UTF8.GetBytes("second content")))
                    {
                        await client.SaveAsync(VirtualPath, data, CancellationToken.None);
                    }

                    // The folder holds exactly the chunk, so the replacement left no temporary
                    // file behind.
                    Assert.Equal(new[] { file }, Directory.GetFiles(Path.GetDirectoryName(file)));
                    Assert.True(client.Exists(VirtualPath));
                    // "second content" is 14 bytes in UTF-8, so the size reflects the replacement
                    // and not "first" (5 bytes).
                    Assert.Equal(14L, client.GetSize(VirtualPath));
                    Assert.True(client.GetAvailableSpaceInPData() > 0);

                    using (var loaded = await client.LoadAsync(VirtualPath, CancellationToken.None))
                    using (var reader = new StreamReader(loaded))
                    {
                        Assert.Equal("second content", reader.ReadToEnd());
                    }

                    client.Delete(VirtualPath);
                    Assert.False(File.Exists(file));
                    Assert.False(client.Exists(VirtualPath));
                }
            }
        }

        [Fact]
        public void ChunkRepository_RejectsPathsOutsideTheMediaShare()
        {
            var repository = new FileChunkRepository(CreateMediaShare());

            // Two ".." steps climb from P_7 to above the share root, and the path is refused.
            Assert.Throws<ArgumentException>(() => repository.Exists(@"P_7\..\..\outside.bin"));
            // Rooted paths are refused too, even when they name a file.
            Assert.Throws<ArgumentException>(() => repository.DeleteChunk(@"C:\outside.bin"));
            // A path inside the share that does not exist gives FileNotFoundException, not
            // ArgumentException.
            Assert.Throws<FileNotFoundException>(() => repository.GetSizeInBytes(@"P_7\missing.bin"));
        }

        [Fact]
        public void KeyValueStore_KeepsEntries_UnderTheAnchorsFolderOfTheMediaShare()
        {
            var store = new FileKeyValueStore(CreateMediaShare());
            // A fixed anchor, so the expected folder path below can be written out.
            var anchor = new Guid("6f1d7c1e-3a52-4d0b-9a4e-2f8b6c9d0e13");

            store.Save(anchor, "DeviceRegistration", "V3Devices", new StoredDevices { Devices = new List<string> { "sensor-1", "sensor-2" } });

            // Layout: Metadata.KeyValueStore, then the anchor's first four characters ("6f1d"),
            // then the anchor, then the category, then the key.
            var file = Path.Combine(_pdata, "Metadata.KeyValueStore", "6f1d", "6f1d7c1e-3a52-4d0b-9a4e-2f8b6c9d0e13", "DeviceRegistration", "V3Devices");
            Assert.True(File.Exists(file));
            // An entry is read back into any class of the same shape.
            Assert.Equal(new[] { "sensor-1", "sensor-2" }, store.TryLoad<SameShapeDevices>(anchor, "DeviceRegistration", "V3Devices").Devices);

            // A key may hold sub-folders (the app services' metadata path).
            using (var data = new MemoryStream(new byte[] { 1, 2, 3 }))
            {
                // The slash in the key becomes a sub-folder under the category.
                store.Save(anchor, "Evvovik.Api.Planning", "plans/implant.bin", data);
            }

            using (var loaded = store.TryLoad(anchor, "Evvovik.Api.Planning", "plans/implant.bin"))
            using (var copy = new MemoryStream())
            {
                loaded.CopyTo(copy);
                Assert.Equal(new byte[] { 1, 2, 3 }, copy.ToArray());
            }

            store.Delete(anchor, "Evvovik.Api.Planning", "plans/implant.bin");
            // TryLoad answers null for a deleted entry and for an anchor that has nothing stored,
            // rather than throwing.
            Assert.Null(store.TryLoad(anchor, "Evvovik.Api.Planning", "plans/implant.bin"));
            Assert.Null(store.TryLoad<SameShapeDevices>(Guid.NewGuid(), "DeviceRegistration", "V3Devices"));
            // ".." is refused as a category, and a key that climbs out of its category is refused
            // too.
            Assert.Throws<ArgumentException>(() => store.TryLoad(anchor, "..", "V3Devices"));
            Assert.Throws<ArgumentException>(() => store.TryLoad(anchor, "DeviceRegistration", "../../outside"));
        }

        /// <summary>
        /// Hosts the chunk controller's assembly in memory, with the given repository, and answers
        /// errors as problem details.
        /// </summary>
        private static TestServer CreateChunkServer(IChunkRepository repository)
        {
            var builder = new WebHostBuilder()
                .ConfigureServices(services =>
                {
                    services.AddSingleton<ILoggerService>(new NullLoggerService());
                    services.AddSingleton(repository);
                    services.AddSingleton<IVirtualStorageLocationProvider>(new VirtualStorageLocationProvider());
                    services.AddMvc().SetCompatibilityVersion(CompatibilityVersion.Version_2_2)
                        .AddApplicationPart(typeof(ChunkServiceController).Assembly)
                        // The VirtualPath request's record keeps its type where the client names it (records only).
                        .AddJsonOptions(options =>
                        {
                            // Objects carry $type, so the controller gets the concrete record; the
                            // binder below limits which types may be named.
                            options.SerializerSettings.TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Objects;
                            options.SerializerSettings.SerializationBinder = new RecordTypesBinder();
                        })
                        .AddExceptionHandlerWithProblemDetails();
                })
                .Configure(app =>
                {
                    app.UseExceptionHandlerWithProblemDetails();
                    app.UseMvc();
                });
            return new TestServer(builder);
        }

        /// <summary>
        /// StoredDevices and SameShapeDevices share one shape. Storing as one and loading as the
        /// other shows that entries keep no type.
        /// </summary>
        public class StoredDevices
        {
            public List<string> Devices { get; set; } = new List<string>();
        }

        public class SameShapeDevices
        {
            public List<string> Devices { get; set; } = new List<string>();
        }

        private sealed class RecordTypesBinder : DefaultSerializationBinder
        {
            /// <summary>
            /// Any type that does not derive from DtoBase is refused, so a $type in a request can
            /// only name records.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!typeof(DtoBase).IsAssignableFrom(type))
                    throw new Newtonsoft.Json.JsonSerializationException($"'{typeName}' is no record type.");

                return type;
            }
        }

        [Fact]
        public async Task VirtualPath_OfAMedium_IsItsGuidInItsPatientsFolder_ThroughTheChunkServiceController()
        {
            using (var server = CreateChunkServer(new FileChunkRepository(CreateMediaShare())))
            {
                // This serializer writes $type, so the server learns that the record is a
                // MediaBaseDto.
                var typedJson = Newtonsoft.Json.JsonSerializer.Create(new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Objects });
                var client = new ChunkServiceClient(new ClientConfiguration { HttpClient = server.CreateClient(), Serializer = new JsonSerializer(typedJson) }, new NullLoggerService());
                // PatientKey 7 gives the folder P_7, and the Guid gives the name: P_7\9c0e5b7a-….
                var medium = new MediaBaseDto { Key = 31, Guid = new Guid("9c0e5b7a-41d2-4f3e-8a6b-2d1c0f9e8b7a"), PatientKey = 7 };

                var virtualPath = client.GetVirtualPath(medium);
                Assert.Equal(@"P_7\9c0e5b7a-41d2-4f3e-8a6b-2d1c0f9e8b7a", virtualPath);

                // Callers append each file's extension; the files land in the patient's folder of the media share.
                using (var data = new MemoryStream(new byte[] { 1, 2 }))
                {
                    client.Save(virtualPath + ".preview.png", data);
                }

                Assert.True(File.Exists(Path.Combine(_pdata, "P_7", "9c0e5b7a-41d2-4f3e-8a6b-2d1c0f9e8b7a.preview.png")));

                // A medium without patient is placed by its name only; other records by their type and key.
                medium.PatientKey = null;
                Assert.Equal("9c0e5b7a-41d2-4f3e-8a6b-2d1c0f9e8b7a", await client.GetVirtualPathAsync(medium, CancellationToken.None));
                // Example: MediaBaseDescriptorDto with Key 4 gives MediaBaseDescriptor\4.
                Assert.Equal(@"MediaBaseDescriptor\4", client.GetVirtualPath(new MediaBaseDescriptorDto { Key = 4, LogicalName = "Intraoral" }));

                // Without the type the server has a bare record, which has no place.
                var untypedClient = new ChunkServiceClient(new ClientConfiguration { HttpClient = server.CreateClient(), Serializer = new JsonSerializer() }, new NullLoggerService());
                // This serializer writes no $type, so the server answers 500.
                var error = Assert.Throws<WebApiException>(() => untypedClient.GetVirtualPath(medium));
                Assert.Equal(500, error.StatusCode);
            }
        }
    }
}
