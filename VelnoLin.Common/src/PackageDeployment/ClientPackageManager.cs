using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Newtonsoft.Json;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Common.PackageDeployment
{
    /// <summary>
    /// Fetches the server's packages from its package service ("v3/package" of the app services) into the deployment
    /// folder: each package is extracted into a folder of its name there, and the versions deployed are recorded in
    /// <see cref="DeployedPackagesFileName"/>, so a package whose version the server still lists is not fetched again.
    /// Not reaching the server, or a package that fails, is logged and leaves the deployed packages as they are.
    /// </summary>
    public class ClientPackageManager : IClientPackageManager
    {
        /// <summary>The record of the deployed packages and their versions, in the deployment folder.</summary>
        public const string DeployedPackagesFileName = "DeployedPackages.xml";

        private const string PackageServicePath = "v3/package";

        private static readonly XmlSerializer RecordSerializer = new XmlSerializer(typeof(List<PackageInfoInternal>));

        private readonly ILogger _logger;
        private readonly Func<HttpClient> _createHttpClient;
        private readonly string _deploymentPath;

        /// <param name="loggerService">The logger service.</param>
        /// <param name="createHttpClient">Creates a client whose base address is the app services' root (ending in '/');
        /// called on each check, which disposes it.</param>
        /// <param name="deploymentPath">The deployment folder.</param>
        public ClientPackageManager(ILoggerService loggerService, Func<HttpClient> createHttpClient, string deploymentPath)
        {
            _logger = (loggerService ?? throw new ArgumentNullException(nameof(loggerService))).GetLogger(typeof(ClientPackageManager));
            _createHttpClient = createHttpClient ?? throw new ArgumentNullException(nameof(createHttpClient));
            _deploymentPath = deploymentPath ?? throw new ArgumentNullException(nameof(deploymentPath));
        }

        public void CheckServerForPackageUpdates()
        {
            try
            {
                // Run off the caller's thread: the start calls this on the UI thread, whose context the awaits must not need.
                Task.Run(CheckServerForPackageUpdatesAsync).GetAwaiter().GetResult();
            }
            catch (Exception exception)
            {
                _logger.Error("The server's packages could not be checked; the deployed packages stay as they are.", exception);
            }
        }

        /// <summary>The deployment folder; created if it is not there, so it can be searched right away.</summary>
        public string GetDeploymentPath()
        {
            Directory.CreateDirectory(_deploymentPath);
            return _deploymentPath;
        }

        private async Task CheckServerForPackageUpdatesAsync()
        {
            using (var httpClient = _createHttpClient())
            {
                PackageInfoInternal[] serverPackages;
                using (var request = new HttpRequestMessage(HttpMethod.Get, PackageServicePath))
                {
                    request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    using (var response = await httpClient.SendAsync(request).ConfigureAwait(false))
                    {
                        response.EnsureSuccessStatusCode();
                        var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        serverPackages = JsonConvert.DeserializeObject<PackageInfoInternal[]>(json) ?? new PackageInfoInternal[0];
                    }
                }

                var deploymentPath = GetDeploymentPath();
                var deployed = LoadRecord(deploymentPath);
                foreach (var package in serverPackages.Where(p => !string.IsNullOrWhiteSpace(p.PackageName)))
                {
                    var current = deployed.FirstOrDefault(d => string.Equals(d.PackageName, package.PackageName, StringComparison.OrdinalIgnoreCase));
                    if (current != null && current.Version == package.Version)
                    {
                        continue;
                    }

                    try
                    {
                        await DeployAsync(httpClient, deploymentPath, package).ConfigureAwait(false);
                    }
                    catch (Exception exception)
                    {
                        _logger.Error($"The package '{package.PackageName}' (version {package.Version}) could not be deployed.", exception);
                        continue;
                    }

                    if (current != null)
                    {
                        deployed.Remove(current);
                    }

                    deployed.Add(package);
                    // Recorded after each package, so what is deployed stays recorded if a later one breaks off the check.
                    SaveRecord(deploymentPath, deployed);
                    _logger.Info($"Deployed the package '{package.PackageName}', version {package.Version}.");
                }
            }
        }

        private static async Task DeployAsync(HttpClient httpClient, string deploymentPath, PackageInfoInternal package)
        {
            byte[] content;
            using (var response = await httpClient.GetAsync(PackageServicePath + "/" + Uri.EscapeDataString(package.PackageName)).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            }

            var packageFolder = GetPackageFolder(deploymentPath, package.PackageName);
            // Extracted beside the package's folder first, so a broken download leaves the deployed version in place.
            var extractFolder = packageFolder + ".new";
            if (Directory.Exists(extractFolder))
            {
                Directory.Delete(extractFolder, true);
            }

            using (var archive = new ZipArchive(new MemoryStream(content), ZipArchiveMode.Read))
            {
                archive.ExtractToDirectory(extractFolder);
            }

            if (Directory.Exists(packageFolder))
            {
                Directory.Delete(packageFolder, true);
            }

            Directory.Move(extractFolder, packageFolder);
        }

        /// <summary>The package's folder in the deployment folder; the name comes from the server, so it may not lead out of it.</summary>
        private static string GetPackageFolder(string deploymentPath, string packageName)
        {
            if (packageName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                || packageName.IndexOfAny(new[] { '/', '\\', ':' }) >= 0
                || packageName.Trim('.').Length == 0)
            {
                throw new InvalidDataException($"'{packageName}' is no valid package name.");
            }

            return Path.Combine(deploymentPath, packageName);
        }

        private List<PackageInfoInternal> LoadRecord(string deploymentPath)
        {
            var path = Path.Combine(deploymentPath, DeployedPackagesFileName);
            if (!File.Exists(path))
            {
                return new List<PackageInfoInternal>();
            }

            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return (List<PackageInfoInternal>)RecordSerializer.Deserialize(stream);
                }
            }
            catch (InvalidOperationException exception)
            {
                // An unreadable record only costs fetching every package again.
                _logger.Warn("The record of the deployed packages could not be read; every package is fetched again.", exception);
                return new List<PackageInfoInternal>();
            }
        }

        private static void SaveRecord(string deploymentPath, List<PackageInfoInternal> deployed)
        {
            using (var stream = File.Create(Path.Combine(deploymentPath, DeployedPackagesFileName)))
            {
                RecordSerializer.Serialize(stream, deployed);
            }
        }
    }
}
