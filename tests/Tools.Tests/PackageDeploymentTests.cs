using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;
using System.Web.Http.Dispatcher;
using Newtonsoft.Json.Linq;
using VelnoLin.Common.PackageDeployment;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Tools;
using Evvovik.Api.AppServices.V3.PackageDeployment;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// The package deployment: the app services' package controller (024) over the server package manager, hosted
    /// in-process by the Web API HttpServer on http://localhost/, and the client package manager fetching from it.
    /// </summary>
    public class PackageDeploymentTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so runs never see each other's packages. Dispose
        /// deletes it.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "packages-" + Guid.NewGuid().ToString("N"));
        private readonly PackageServer _server;
        private readonly ClientPackageManager _client;

        public PackageDeploymentTests()
        {
            // Only the share is created here, so the client manager has to create the deployment
            // folder itself.
            Directory.CreateDirectory(Path.Combine(_root, "share"));
            // The factory returns a new Share on every call, all over the same folder.
            _server = new PackageServer(new ServerPackageManager(() => new Share(Path.Combine(_root, "share"))));
            _client = new ClientPackageManager(LoggerService.GetInstance(), _server.CreateClient, Path.Combine(_root, "deployment"));
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_root, true);
        }

        [Fact]
        public async Task Client_DeploysAnUploadedPackage_AndFetchesItOnlyOnceWhileUnchanged()
        {
            // The package's assembly gives the description and version (a copy of Json.NET stands in for a module).
            var module = File.ReadAllBytes(typeof(JObject).Assembly.Location);
            // The nested readme checks that subfolder paths inside the zip are kept on deployment.
            var uploaded = await Upload("Viewer", ("ViewerModule.dll", module), ("Docs/readme.txt", Encoding.UTF8.GetBytes("hello")));
            Assert.Equal(HttpStatusCode.NoContent, uploaded.StatusCode);

            var listed = JArray.Parse(await (await _server.CreateClient().GetAsync("v3/package")).Content.ReadAsStringAsync());
            var info = Assert.Single(listed);
            Assert.Equal("Viewer", (string)info["PackageName"]);
            Assert.Equal("Json.NET", (string)info["ProductDescription"]);
            Assert.Equal("13.0.3.27908", (string)info["Version"]);

            _client.CheckServerForPackageUpdates();

            var packageFolder = Path.Combine(_client.GetDeploymentPath(), "Viewer");
            Assert.Equal(module, File.ReadAllBytes(Path.Combine(packageFolder, "ViewerModule.dll")));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(packageFolder, "Docs", "readme.txt")));
            // The first check downloads the package exactly once.
            Assert.Equal(1, _server.Requests("v3/package/Viewer"));

            // The listing count is taken after the first check, so the second check is measured on
            // its own.
            var listings = _server.Requests("v3/package");
            _client.CheckServerForPackageUpdates();

            Assert.Equal(listings + 1, _server.Requests("v3/package"));
            // The version is unchanged, so the second check lists again but does not download
            // again.
            Assert.Equal(1, _server.Requests("v3/package/Viewer"));
        }

        [Fact]
        public async Task Client_ReplacesAPackageWhoseContentChanged()
        {
            // Without an assembly the content's hash is the version, so any change is a new version.
            await Upload("Settings", ("old.txt", new byte[] { 1 }));
            _client.CheckServerForPackageUpdates();
            // The second upload replaces the first content as a whole.
            await Upload("Settings", ("new.txt", new byte[] { 2 }));

            _client.CheckServerForPackageUpdates();

            var packageFolder = Path.Combine(_client.GetDeploymentPath(), "Settings");
            // Only new.txt remains: the old deployed files are removed, not merged.
            Assert.Equal(new[] { "new.txt" }, Directory.GetFiles(packageFolder).Select(Path.GetFileName));
            Assert.Equal(2, _server.Requests("v3/package/Settings"));
        }

        [Fact]
        public async Task Client_KeepsTheDeployedPackages_WhenTheServerCannotBeReached()
        {
            await Upload("Viewer", ("a.txt", new byte[] { 1 }));
            _client.CheckServerForPackageUpdates();
            // Nothing is expected to listen on port 1 of the loopback address, so every request
            // fails. The same deployment path is reused.
            var unreachable = new ClientPackageManager(LoggerService.GetInstance(),
                () => new HttpClient { BaseAddress = new Uri("http://127.0.0.1:1/") }, _client.GetDeploymentPath());

            unreachable.CheckServerForPackageUpdates();

            // Failing to reach the server must leave the deployed files in place.
            Assert.True(File.Exists(Path.Combine(_client.GetDeploymentPath(), "Viewer", "a.txt")));
        }

        [Fact]
        public async Task Server_DeletesAPackage_AndRefusesNamesOutsideItsFolder()
        {
            // A second manager over the same share sees the HTTP delete, because the state lives
            // in the folder.
            var manager = new ServerPackageManager(() => new Share(Path.Combine(_root, "share")));
            manager.SaveOrUpdatePackage("Viewer", Zip(("a.txt", new byte[] { 1 })));

            var deleted = await _server.CreateClient().DeleteAsync("v3/package/Viewer");
            // Deleting an unknown package does not throw.
            manager.TryDelete("Unknown");

            Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
            Assert.Empty(manager.Packages);
            // ".." would point outside the share folder and is rejected.
            Assert.Throws<ArgumentException>(() => manager.SaveOrUpdatePackage("..", Zip(("a.txt", new byte[] { 1 }))));
            // Bytes that are not a zip archive give InvalidDataException.
            Assert.Throws<InvalidDataException>(() => manager.SaveOrUpdatePackage("Broken", new byte[] { 1, 2, 3 }));
        }

        private Task<HttpResponseMessage> Upload(string packageName, params (string Name, byte[] Content)[] files)
        {
            return _server.CreateClient().PutAsync("v3/package/" + packageName, new ByteArrayContent(Zip(files)));
        }

        private static byte[] Zip(params (string Name, byte[] Content)[] files)
        {
            using (var stream = new MemoryStream())
            {
                // The stream is left open so it can be read after the archive is disposed.
                // Disposing the archive writes the rest of the zip, so ToArray must come after it.
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (var file in files)
                    {
                        using (var entry = archive.CreateEntry(file.Name).Open())
                        {
                            entry.Write(file.Content, 0, file.Content.Length);
                        }
                    }
                }

                return stream.ToArray();
            }
        }

        private sealed class Share : IMediaShare
        {
            public Share(string path) => UncPath = path;

            public string UncPath { get; }

            public string GetAcquisitionTempDirectory() => Path.Combine(UncPath, "Temp");
        }

        /// <summary>The package controller in-process; counts the requests by path.</summary>
        private sealed class PackageServer : DelegatingHandler
        {
            /// <summary>
            /// Counts only GET requests, keyed by path without the leading slash, e.g.
            /// "v3/package/Viewer".
            /// </summary>
            private readonly Dictionary<string, int> _requests = new Dictionary<string, int>();

            public PackageServer(IServerPackageManager manager)
            {
                var configuration = new HttpConfiguration();
                // Only the package controller is offered, so controller discovery does not scan
                // the loaded assemblies.
                configuration.Services.Replace(typeof(IHttpControllerTypeResolver), new ControllerTypeResolver());
                // Every resolution builds a new controller over the same manager.
                configuration.DependencyResolver = new ControllerResolver(() => new V3PackageController(manager));
                // Error details are always included, so a failing call shows the server's
                // exception in the response.
                configuration.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always;
                configuration.MapHttpAttributeRoutes();
                // Attribute routes are built on initialization, so this must follow
                // MapHttpAttributeRoutes.
                configuration.EnsureInitialized();
                InnerHandler = new HttpServer(configuration);
            }

            /// <summary>
            /// The client does not dispose this handler, so many clients can share the server until
            /// Dispose.
            /// </summary>
            public HttpClient CreateClient() => new HttpClient(this, false) { BaseAddress = new Uri("http://localhost/") };

            public int Requests(string path)
            {
                lock (_requests)
                {
                    return _requests.TryGetValue(path, out var count) ? count : 0;
                }
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (request.Method == HttpMethod.Get)
                {
                    lock (_requests)
                    {
                        var path = request.RequestUri.AbsolutePath.TrimStart('/');
                        // Requests takes the same lock again. Monitor locks are reentrant on one
                        // thread, so this does not deadlock.
                        _requests[path] = Requests(path) + 1;
                    }
                }

                return base.SendAsync(request, cancellationToken);
            }
        }

        private sealed class ControllerTypeResolver : IHttpControllerTypeResolver
        {
            public ICollection<Type> GetControllerTypes(IAssembliesResolver assembliesResolver) => new[] { typeof(V3PackageController) };
        }

        private sealed class ControllerResolver : IDependencyResolver
        {
            private readonly Func<object> _createController;

            public ControllerResolver(Func<object> createController) => _createController = createController;

            /// <summary>
            /// Null for any other type lets Web API fall back to its default services.
            /// </summary>
            public object GetService(Type serviceType) => serviceType == typeof(V3PackageController) ? _createController() : null;

            public IEnumerable<object> GetServices(Type serviceType) => Enumerable.Empty<object>();

            /// <summary>
            /// A single scope: the same resolver, with nothing per request to dispose.
            /// </summary>
            public IDependencyScope BeginScope() => this;

            public void Dispose()
            {
            }
        }
    }
}
