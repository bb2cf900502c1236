using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using VelnoLin.Tools;

namespace VelnoLin.Common.PackageDeployment
{
    /// <summary>
    /// Keeps the deployment packages as files in the media share's "PackageDeployment" folder: each package as
    /// "&lt;name&gt;.zip" with its description beside it in "&lt;name&gt;.xml". An upload carries only the name and the
    /// zip, so the description and version are read from the package's assembly (the one named like the package, else
    /// the first one in the zip); a package without an assembly gets its content's hash as version, so a changed
    /// content still reads as a new version to the clients.
    /// </summary>
    public class ServerPackageManager : IServerPackageManager
    {
        /// <summary>The folder of the media share the packages are kept in.</summary>
        public const string FolderName = "PackageDeployment";

        private const string PackageExtension = ".zip";
        private const string InfoExtension = ".xml";

        private static readonly XmlSerializer InfoSerializer = new XmlSerializer(typeof(PackageInfoInternal));

        private readonly Func<IMediaShare> _mediaShare;
        private readonly object _sync = new object();

        /// <summary>
        /// The share is asked for its path on each access, so the manager can be built before the share is known.
        /// </summary>
        public ServerPackageManager(Func<IMediaShare> mediaShare)
        {
            _mediaShare = mediaShare ?? throw new ArgumentNullException(nameof(mediaShare));
        }

        public IEnumerable<PackageInfoInternal> Packages
        {
            get
            {
                lock (_sync)
                {
                    var folder = PackageFolder;
                    if (!Directory.Exists(folder))
                    {
                        return new PackageInfoInternal[0];
                    }

                    return Directory.GetFiles(folder, "*" + PackageExtension)
                        .Select(path => LoadInfo(Path.GetFileNameWithoutExtension(path)))
                        .OrderBy(info => info.PackageName, StringComparer.OrdinalIgnoreCase)
                        .ToList();
                }
            }
        }

        /// <exception cref="FileNotFoundException">No package of that name is stored.</exception>
        public ServerPackage LoadPackage(string packageName)
        {
            var path = GetPackagePath(packageName);
            lock (_sync)
            {
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException($"The package '{packageName}' is not stored.", path);
                }

                return new ServerPackage
                {
                    FileName = Path.GetFileName(path),
                    PackageContent = File.ReadAllBytes(path)
                };
            }
        }

        /// <exception cref="InvalidDataException"><paramref name="content"/> is no zip file.</exception>
        public void SaveOrUpdatePackage(string packageName, byte[] content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            var path = GetPackagePath(packageName);
            // Read before anything is written, so a content that is no zip leaves the stored package as it was.
            var info = ReadInfo(packageName, content);
            lock (_sync)
            {
                Directory.CreateDirectory(PackageFolder);
                File.WriteAllBytes(path, content);
                using (var stream = File.Create(GetInfoPath(packageName)))
                {
                    InfoSerializer.Serialize(stream, info);
                }
            }
        }

        public void TryDelete(string packageName)
        {
            var path = GetPackagePath(packageName);
            lock (_sync)
            {
                File.Delete(path);
                File.Delete(GetInfoPath(packageName));
            }
        }

        private string PackageFolder => Path.Combine(_mediaShare().UncPath, FolderName);

        /// <summary>
        /// The stored description; read from the zip when there is none beside it (a package put into the folder by
        /// hand).
        /// </summary>
        private PackageInfoInternal LoadInfo(string packageName)
        {
            var infoPath = GetInfoPath(packageName);
            if (File.Exists(infoPath))
            {
                using (var stream = File.OpenRead(infoPath))
                {
                    var info = (PackageInfoInternal)InfoSerializer.Deserialize(stream);
                    info.PackageName = packageName;
                    return info;
                }
            }

            return ReadInfo(packageName, File.ReadAllBytes(GetPackagePath(packageName)));
        }

        private static PackageInfoInternal ReadInfo(string packageName, byte[] content)
        {
            var info = new PackageInfoInternal { PackageName = packageName, ProductDescription = string.Empty };
            using (var archive = new ZipArchive(new MemoryStream(content), ZipArchiveMode.Read))
            {
                var assemblies = archive.Entries.Where(entry => IsAssembly(entry.Name)).ToList();
                var assembly = assemblies.FirstOrDefault(entry =>
                                   string.Equals(Path.GetFileNameWithoutExtension(entry.Name), packageName, StringComparison.OrdinalIgnoreCase))
                               ?? assemblies.FirstOrDefault();
                if (assembly != null)
                {
                    var versionInfo = ReadVersionInfo(assembly);
                    info.ProductDescription = FirstNonEmpty(versionInfo.ProductName, versionInfo.FileDescription) ?? string.Empty;
                    info.Version = FirstNonEmpty(versionInfo.FileVersion, versionInfo.ProductVersion);
                }
            }

            if (string.IsNullOrEmpty(info.Version))
            {
                using (var sha = SHA256.Create())
                {
                    info.Version = BitConverter.ToString(sha.ComputeHash(content)).Replace("-", string.Empty);
                }
            }

            return info;
        }

        /// <summary>The version resource is read from a file, so the entry is copied to a temporary one.</summary>
        private static FileVersionInfo ReadVersionInfo(ZipArchiveEntry entry)
        {
            var temporaryFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(entry.Name));
            try
            {
                entry.ExtractToFile(temporaryFile);
                return FileVersionInfo.GetVersionInfo(temporaryFile);
            }
            finally
            {
                File.Delete(temporaryFile);
            }
        }

        private static bool IsAssembly(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            return string.Equals(extension, ".dll", StringComparison.OrdinalIgnoreCase)
                   || string.Equals(extension, ".exe", StringComparison.OrdinalIgnoreCase);
        }

        private static string FirstNonEmpty(params string[] values)
        {
            return values.FirstOrDefault(value => !string.IsNullOrWhiteSpace(value))?.Trim();
        }

        private string GetInfoPath(string packageName)
        {
            return Path.Combine(PackageFolder, packageName + InfoExtension);
        }

        /// <summary>The package's zip file; the name is a file name, so it may not lead out of the folder.</summary>
        private string GetPackagePath(string packageName)
        {
            if (string.IsNullOrWhiteSpace(packageName)
                || packageName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                || packageName.IndexOfAny(new[] { '/', '\\', ':' }) >= 0
                || packageName.Trim('.').Length == 0)
            {
                throw new ArgumentException($"'{packageName}' is no valid package name.", nameof(packageName));
            }

            return Path.Combine(PackageFolder, packageName + PackageExtension);
        }
    }
}
