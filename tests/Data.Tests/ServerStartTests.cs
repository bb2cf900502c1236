using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Evvovik.Sidexis.Services.Common.Contracts.RawDataEraser;
using SidexisLinkSidexisClient.Api;
using SidexisRestService.WebHosting;
using VelnoLin.Data.ChunkManagement.Client;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Environment.Client;
using VelnoLin.Data.PatientManagement.Client;
using VelnoLin.Data.UserManagement.Client;
using VelnoLin.Services.MaintenanceService.Client;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Json;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The server's start (SidexisRestService.exe, its build output copied to a temporary folder and pointed at free
    /// ports of 127.0.0.1, with a server certificate installed for it) runs as its own process; the program's own
    /// clients call it: the version check in plain HTTP, the user, environment and chunk clients over TLS on the data
    /// services' port, and the raw data eraser's WCF host that the server-role module registered. The tests of this
    /// class share one start of the server (<see cref="ServerFixture"/>); each stores under names of its own.
    /// </summary>
    public partial class ServerStartTests : IClassFixture<ServerStartTests.ServerFixture>
    {
        private static readonly string ServerFolder = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "SidexisRestService", "bin", "Debug"));

        private readonly RunningServer _server;

        public ServerStartTests(ServerFixture fixture)
        {
            _server = fixture.Server;
        }

        [Fact]
        public async Task ServerStart_AnswersTheProgramsClients_WithWhatTheyWereSent()
        {
            // The version check of the clients' start (114), before any certificate is set up: plain HTTP.
            var version = new MaintenanceManagerLight(new Uri($"http://127.0.0.1:{_server.DataPort}/"))
                .GetServerVersionWithRetryTimeout(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(10));
            Assert.Equal("4.4.1.2", version);

            var logger = new NullLoggerService();
            // A user stored through the user controller's Save (108's CRUD calls, addressed by the DTO's name, in
            // ServerStorageEndToEndTests), then found by the user client's name search.
            var configuration = _server.CreateClientConfiguration();
            var lastName = "Lovelace-" + Guid.NewGuid().ToString("N");
            var user = new UserDto { Guid = Guid.NewGuid(), FirstName = "Ada", LastName = lastName, IsActive = true, IsVisible = true };
            var response = await configuration.HttpClient.PostAsync("UserDataService/Save",
                new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var users = new UserDataServiceClient(configuration, logger);
            var found = await users.GetUsersByNameAsync("Ada", lastName);
            Assert.Equal(user.Guid, Assert.Single(found).Guid);
            Assert.Empty(await users.GetUsersByNameAsync("Grace", lastName));

            var environment = new EnvironmentInformationServiceClient(_server.CreateClientConfiguration(), logger);
            // The identifier the server keeps in its data folder.
            var serverId = await environment.GetServerIdAsync();
            Assert.Equal(File.ReadAllText(Path.Combine(_server.Folder, "Data", "ServerId")).Trim(), serverId.ToString("D"));

            var chunks = new ChunkServiceClient(_server.CreateClientConfiguration(), logger);
            var path = "ServerStartTests\\" + Guid.NewGuid().ToString("N") + ".bin";
            var content = Encoding.UTF8.GetBytes("chunk " + lastName);
            await chunks.SaveAsync(path, new MemoryStream(content), CancellationToken.None);
            using (var loaded = await chunks.LoadAsync(path, CancellationToken.None))
            using (var copy = new MemoryStream())
            {
                await loaded.CopyToAsync(copy);
                Assert.Equal(content, copy.ToArray());
            }

            // A patient saved by the patient storage client, listed by the SIDEXIS link's client of the app services (V4).
            var patientGuid = Guid.NewGuid();
            var patientStorage = new PatientStorageServiceClient(_server.CreateClientConfiguration(), logger);
            var savedPatient = await patientStorage.SavePatientAsync(
                new PatientCompactDto { Guid = patientGuid, FirstName = "Ada", LastName = lastName, CardId = "C-1", EntryDate = DateTime.Today }, CancellationToken.None);
            Assert.Equal(patientGuid, savedPatient.ResultValue.Guid);
            var patients = await new PatientServiceApiV4(_server.AppServicesBaseUrl).PatientList(new PatientListParams { PageSize = "10", PageIndex = "0", LastName = lastName.Substring(0, 20) });
            Assert.Equal(1, patients.OverallCount);
            Assert.Equal(patientGuid, Assert.Single(patients.Patients).Id);

            // The server-role module 143 hosts the raw data eraser; its WCF host answers on 127.0.0.1.
            var backup = Path.Combine(_server.Folder, "Backup-" + Guid.NewGuid().ToString("N"));
            var factory = new ChannelFactory<IRawDataEraserService>(new BasicHttpBinding(), $"http://127.0.0.1:{_server.ServiceHostPort}/VelnoLin/rawDataEraser");
            try
            {
                Assert.Equal(Path.GetFullPath(backup), factory.CreateChannel().CreateBackupDirectory(backup));
                Assert.True(Directory.Exists(backup));
            }
            finally
            {
                factory.Abort();
            }
        }

        /// <summary>
        /// The server started once for the tests of this class, its log at debug level (the planning facade's test reads
        /// it), its notification services at the test message broker.
        /// </summary>
        public sealed class ServerFixture : IAsyncLifetime
        {
            internal RunningServer Server { get; private set; }

            public async Task InitializeAsync()
            {
                Server = await RunningServer.StartAsync(folder =>
                {
                    var configFile = Path.Combine(folder, "SidexisRestService.exe.config");
                    File.WriteAllText(configFile, File.ReadAllText(configFile).Replace("<level value=\"INFO\" />", "<level value=\"DEBUG\" />"));
                    UseTestMessageBroker(configFile);
                    // Only this server's log is read (the log folder is not built, but a run in the build folder leaves one).
                    if (Directory.Exists(Path.Combine(folder, "Logs")))
                        Directory.Delete(Path.Combine(folder, "Logs"), true);
                });
            }

            public Task DisposeAsync()
            {
                Server?.Dispose();
                return Task.CompletedTask;
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal sealed class RunningServer : IDisposable
        {
            private Process _process;
            private System.Security.Cryptography.X509Certificates.X509Certificate2 _certificate;

            public string Folder { get; private set; }
            public int DataPort { get; private set; }
            public int ServiceHostPort { get; private set; }
            public string AppServicesBaseUrl { get; private set; }

            /// <param name="prepareFolder">Changes the prepared server folder before the server starts.</param>
            public static async Task<RunningServer> StartAsync(Action<string> prepareFolder = null)
            {
                var server = new RunningServer { Folder = Path.Combine(Path.GetTempPath(), "SidexisRestService-" + Guid.NewGuid().ToString("N")) };
                try
                {
                    server.Prepare();
                    prepareFolder?.Invoke(server.Folder);
                    await server.StartProcessAsync();
                    return server;
                }
                catch
                {
                    server.Dispose();
                    throw;
                }
            }

            public ClientConfiguration CreateClientConfiguration()
            {
                var handler = new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => certificate?.Thumbprint == _certificate.Thumbprint
                };
                return new ClientConfiguration
                {
                    HttpClient = new HttpClient(handler) { BaseAddress = new Uri($"https://127.0.0.1:{DataPort}/") },
                    Serializer = new JsonSerializer()
                };
            }

            /// <summary>
            /// A client configuration that addresses the server by its name ("localhost", as ServiceConsumer.config gives
            /// it): 108's CRUD calls send with a plain HttpClient, whose TLS checks the certificate against that name
            /// (Mono's does not match an IP address) and accepts it only while <see cref="TrustCertificate"/> holds.
            /// </summary>
            public ClientConfiguration CreateNamedClientConfiguration()
            {
                var configuration = CreateClientConfiguration();
                configuration.HttpClient.BaseAddress = new Uri($"https://localhost:{DataPort}/");
                return configuration;
            }

            /// <summary>
            /// Trusts the server's certificate in the user's root store until disposed, as installation trusts the
            /// server's root on a station.
            /// </summary>
            public IDisposable TrustCertificate()
            {
                var certificate = new Mono.Security.X509.X509Certificate(_certificate.RawData);
                var roots = Mono.Security.X509.X509StoreManager.NewCurrentUser.TrustedRoot;
                roots.Import(certificate);
                return new VelnoLin.Tools.DisposableHandle(() => roots.Remove(certificate));
            }

            private void Prepare()
            {
                foreach (var file in Directory.GetFiles(ServerFolder, "*", SearchOption.AllDirectories)
                             .Where(f => !f.Substring(ServerFolder.Length).TrimStart(Path.DirectorySeparatorChar).StartsWith("Data")))
                {
                    var target = Path.Combine(Folder, file.Substring(ServerFolder.Length).TrimStart(Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }

                // Every service group on a free port of this machine (installation writes these files).
                var groupsFile = Path.Combine(Folder, "ServiceConfiguration.config");
                var groups = Regex.Replace(File.ReadAllText(groupsFile), "//localhost:\\d+/", m => $"//127.0.0.1:{FreePort()}/");
                File.WriteAllText(groupsFile, groups);
                DataPort = int.Parse(Regex.Match(groups, "name=\"DataServices\" baseUrl=\"https://127.0.0.1:(\\d+)/").Groups[1].Value);
                AppServicesBaseUrl = Regex.Match(groups, "name=\"AppServices\" baseUrl=\"([^\"]+)\"").Groups[1].Value;
                ServiceHostPort = FreePort();

                // The server certificate installed for this server (the certificate store reads it from the file).
                var pkcs12 = ServerCertificate.CreatePkcs12ForThisMachine("server");
                File.WriteAllBytes(Path.Combine(Folder, "server.pfx"), pkcs12);
                _certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(pkcs12, "server");

                var configFile = Path.Combine(Folder, "SidexisRestService.exe.config");
                var config = XDocument.Load(configFile);
                var appSettings = config.Root.Element("appSettings");
                appSettings.Elements("add").Single(e => (string)e.Attribute("key") == "OwsServiceBaseAddress")
                    .SetAttributeValue("value", $"http://127.0.0.1:{ServiceHostPort}/VelnoLin/");
                appSettings.Add(new XElement("add", new XAttribute("key", "OwsCertificateStore:Sidexis[Server]"), new XAttribute("value", "server.pfx")));
                appSettings.Add(new XElement("add", new XAttribute("key", "OwsCertificateStore:Sidexis[Server]:Password"), new XAttribute("value", "server")));
                // No message broker runs for the test: the notification services get a port where none answers.
                config.Root.Element("notificationConfiguration").Element("Port").SetAttributeValue("value", FreePort());
                config.Save(configFile);
            }

            private async Task StartProcessAsync()
            {
                var exe = Path.Combine(Folder, "SidexisRestService.exe");
                var onMono = Type.GetType("Mono.Runtime") != null;
                _process = Process.Start(new ProcessStartInfo(onMono ? "mono" : exe, onMono ? $"\"{exe}\"" : "")
                {
                    WorkingDirectory = Folder,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                });
                var error = _process.StandardError.ReadToEndAsync();
                var started = Task.Run(() =>
                {
                    string line;
                    while ((line = _process.StandardOutput.ReadLine()) != null)
                    {
                        if (line.StartsWith("Server started"))
                        {
                            return true;
                        }
                    }

                    return false;
                });
                if (await Task.WhenAny(started, Task.Delay(TimeSpan.FromSeconds(120))) != started || !started.Result)
                {
                    throw new InvalidOperationException("The server did not start: " + (error.IsCompleted ? error.Result : "(still running)"));
                }
            }

            /// <summary>Stops the server's process and starts it again in the same folder, on the same ports.</summary>
            public async Task RestartAsync()
            {
                Stop();
                await StartProcessAsync();
            }

            private void Stop()
            {
                if (_process != null && !_process.HasExited)
                {
                    _process.Kill();
                    _process.WaitForExit(10000);
                }

                _process?.Dispose();
            }

            public void Dispose()
            {
                Stop();
                try
                {
                    Directory.Delete(Folder, true);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
