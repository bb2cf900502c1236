using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using VelnoLin.Common.Registration;
using VelnoLin.Data.ChunkManagement.Client;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.ChunkManagement.WebApi;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.MediaManagement.Client;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Client;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.UserManagement.Client;
using VelnoLin.Data.Services.Client.Registration;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Json;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The chunk client against the chunk service controller (018) hosted in-process, and the data clients'
    /// bootstrapper configurations as the program's start runs them.
    /// </summary>
    [Collection("ProcessConfiguration")]
    public class DataClientRegistrationTests
    {
        /// <summary>App.config: OwsCertificateStore:Test[DataClient] = test-data-client.pfx (password "test").</summary>
        private const string ClientCertificateName = "Test[DataClient]";

        private static readonly object InitializeLock = new object();
        private static bool _clientConfigurationInitialized;

        private static TestServer CreateChunkServer(FakeChunkRepository repository)
        {
            return DataServiceClientControllerTests.CreateServer(services =>
            {
                services.AddSingleton<IChunkRepository>(repository);
                services.AddSingleton<IVirtualStorageLocationProvider>(new FakeLocationProvider());
            }, typeof(ChunkServiceController).Assembly);
        }

        private static ChunkServiceClient CreateChunkClient(TestServer server)
        {
            var configuration = new ClientConfiguration { HttpClient = server.CreateClient(), Serializer = new JsonSerializer() };
            return new ChunkServiceClient(configuration, new NullLoggerService());
        }

        [Fact]
        public async Task ChunkClient_SavesChecksAndLoadsAChunk_ThroughTheController()
        {
            var repository = new FakeChunkRepository();
            using (var server = CreateChunkServer(repository))
            {
                var client = CreateChunkClient(server);
                var bytes = Encoding.UTF8.GetBytes("chunk content");

                var virtualPath = await client.GetVirtualPathAsync(new DtoBase { Key = 7 }, CancellationToken.None);
                Assert.Equal("media/7", virtualPath);

                using (var data = new MemoryStream(bytes))
                {
                    client.Save(virtualPath + "/original.bin", data);
                    // The caller's stream stays open for the caller to dispose.
                    Assert.True(data.CanRead);
                }

                // The service normalizes forward slashes, so the repository holds the backslash path.
                Assert.Equal(bytes, repository.Chunks[@"media\7\original.bin"]);
                Assert.True(await client.ExistsAsync(virtualPath + "/original.bin", CancellationToken.None));
                Assert.False(client.Exists(virtualPath + "/preview.bin"));
                // The start's disk space watchdog asks this, blocking, on a timer thread.
                Assert.Equal(1000UL, client.GetAvailableSpaceInPData());

                using (var loaded = await client.LoadAsync(virtualPath + "/original.bin", CancellationToken.None))
                using (var copy = new MemoryStream())
                {
                    await loaded.CopyToAsync(copy);
                    Assert.Equal(bytes, copy.ToArray());
                }
            }
        }

        [Fact]
        public async Task ChunkClient_RaisesNotFound_ForAMissingChunk_AndRejectsPathsOutsideTheStorage()
        {
            var repository = new FakeChunkRepository();
            using (var server = CreateChunkServer(repository))
            {
                var client = CreateChunkClient(server);

                var notFound = await Assert.ThrowsAsync<WebApiException>(() => client.LoadAsync("media/missing.bin", CancellationToken.None));
                Assert.Equal(404, notFound.StatusCode);
                Assert.Null(client.TryLoad("media/missing.bin"));

                using (var data = new MemoryStream(new byte[] { 1 }))
                {
                    var rejected = Assert.Throws<WebApiException>(() => client.Save("../outside.bin", data));
                    Assert.Equal(500, rejected.StatusCode);
                }

                Assert.Empty(repository.Chunks);
            }
        }

        [Fact]
        public void DataClientConfigurations_RegisterTheClientsTheStartResolves_AtTheConfiguredDataServicesAddress()
        {
            EnsureClientConfigurationInitialized();
            var assemblies = new[]
            {
                typeof(ChunkServiceClient).Assembly,
                typeof(MediaBaseDataServiceClient).Assembly,
                typeof(PatientCompactDataServiceClient).Assembly,
                typeof(UserDataServiceClient).Assembly
            };
            var factory = new BootstrapperConfigurationFactory(assemblies);

            // The service process hosts the data services itself, so it gets none of the clients.
            Assert.Empty(factory.GetMappings(new ClientRoleRequirement(RestRole.Service), new ShellLayerRequirement()));

            using (var container = new OwsContainer())
            {
                container.RegisterSingletonInstance<ILoggerService>(new NullLoggerService());
                foreach (var configuration in factory.GetMappings(new ClientRoleRequirement(RestRole.Client), new ShellLayerRequirement()))
                {
                    configuration.ConfigureContainer(container);
                }

                Assert.IsType<MediaBaseDataServiceClient>(container.Resolve<IMediaBaseDataService>());
                Assert.IsType<MediaStorageDataServiceClient>(container.Resolve<IMediaStorageDataService>());
                Assert.IsType<MediaSummaryDataServiceClient>(container.Resolve<IMediaSummaryDataService>());
                Assert.IsType<PatientCompactDataServiceClient>(container.Resolve<IPatientCompactDataService>());
                Assert.IsType<UserDataServiceClient>(container.Resolve<IUserDataService>());
                Assert.IsType<RoleDataServiceClient>(container.Resolve<IRoleDataService>());
                var chunkService = container.Resolve<IChunkService>();
                Assert.Same(chunkService, container.Resolve<IChunkService>());

                // App.config: <serviceConsumer OwsServer="localhost" DataServicesPort="42917" />; the data services port is a TLS port.
                var clientConfiguration = new ClientConfiguration();
                DataServiceClientContainerExtensions.ConfigureDataServiceClient(clientConfiguration);
                Assert.Equal(new Uri("https://localhost:42917/"), clientConfiguration.HttpClient.BaseAddress);
            }
        }

        [Fact]
        public void ClientConfiguration_ServerCertificateAcceptedOnce_IsRefusedOnceItHasExpired()
        {
            EnsureClientConfigurationInitialized();
            var issuer = OwsCertificateStore.GetInstance().GetCertificate(ClientCertificateName);
            var builder = new Mono.Security.X509.X509CertificateBuilder(3)
            {
                SerialNumber = new byte[] { 1 },
                IssuerName = issuer.Subject,
                SubjectName = "CN=localhost",
                NotBefore = DateTime.UtcNow.AddMinutes(-1),
                NotAfter = DateTime.UtcNow.AddSeconds(2),
                SubjectPublicKey = issuer.PublicKey.Key
            };
            var serverCertificate = new X509Certificate2(builder.Sign(issuer.PrivateKey));
            var configuration = new ClientConfiguration();
            configuration.ConfigureHttpClient(_ => { });
            var handler = (HttpClientHandler)((DelegatingHandler)typeof(HttpMessageInvoker)
                .GetField("_handler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(configuration.HttpClient)).InnerHandler;

            Assert.True(handler.ServerCertificateCustomValidationCallback(null, serverCertificate, null, SslPolicyErrors.None));
            Thread.Sleep(3000);
            Assert.False(handler.ServerCertificateCustomValidationCallback(null, serverCertificate, null, SslPolicyErrors.None));
        }

        /// <summary>
        /// The program's start initializes the debug features and the clients' certificate once per process; so does
        /// the first test here, with a certificate file it makes, which also stands as the pinned root that test server
        /// certificates are issued under.
        /// </summary>
        private static void EnsureClientConfigurationInitialized()
        {
            lock (InitializeLock)
            {
                if (_clientConfigurationInitialized)
                {
                    return;
                }

                try
                {
                    // Without a debug certificate the process runs in release mode: server certificates are checked.
                    OwsDebugFeatureManager.GetInstance().Initialize("Test[NoDebugCertificate]", new string[0]);
                }
                catch (InvalidOperationException)
                {
                    // Initialized already in this process.
                }

                CreateCertificateFile("test-data-client.pfx", "Test Data Client");
                ClientConfiguration.Initialize(ClientCertificateName, new[] { ClientCertificateName });
                _clientConfigurationInitialized = true;
            }
        }

        private static void CreateCertificateFile(string fileName, string commonName)
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            var keyFile = Path.Combine(directory, fileName + ".key");
            var certificateFile = Path.Combine(directory, fileName + ".crt");
            var pfxFile = Path.Combine(directory, fileName);

            RunOpenSsl($"req -x509 -newkey rsa:2048 -nodes -keyout \"{keyFile}\" -out \"{certificateFile}\" -days 2 -subj \"/CN={commonName}\"");
            RunOpenSsl($"pkcs12 -export -inkey \"{keyFile}\" -in \"{certificateFile}\" -out \"{pfxFile}\" -passout pass:test -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
        }

        private static void RunOpenSsl(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, error);
            }
        }

        private sealed class FakeChunkRepository : IChunkRepository
        {
            public Dictionary<string, byte[]> Chunks { get; } = new Dictionary<string, byte[]>();

            public bool Exists(string virtualPath) => Chunks.ContainsKey(virtualPath);

            public Stream LoadChunk(string virtualPath) => new MemoryStream(Chunks[virtualPath], false);

            public async Task SaveChunkAsync(string virtualPath, Stream data, CancellationToken cancellationToken = default)
            {
                using (var copy = new MemoryStream())
                {
                    await data.CopyToAsync(copy, 4096, cancellationToken);
                    Chunks[virtualPath] = copy.ToArray();
                }
            }

            public void DeleteChunk(string virtualPath) => Chunks.Remove(virtualPath);

            public long GetSizeInBytes(string virtualPath) => Chunks[virtualPath].LongLength;

            public ulong FreeSpaceForChunks() => 1000;
        }

        private sealed class FakeLocationProvider : IVirtualStorageLocationProvider
        {
            public string GetMediaVirtualStorageLocation(DtoBase dto) => "media/" + dto.Key;
        }
    }
}
