using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools;

namespace VelnoLin.Business.Model.Configuration
{
    /// <summary>
    /// Keeps configurations as files: global ones (for all stations) in "Configuration\Global" on the secure media
    /// share, where provisioning writes them (RegistrationInfo.xml); station-specific ones under the program data
    /// folder in "Stations\&lt;station name&gt;", the station being this machine. A typed
    /// configuration is kept under its <see cref="IVersionableConfiguration.TypeIdentifier"/>, as XML whose root
    /// element is that identifier, so every class with the same identifier (the versions of one configuration)
    /// reads it; members the stored data lacks keep their constructor defaults. Loading a typed configuration that
    /// was never stored gives a new instance (its defaults). A type marked <see cref="RequiresSignatureAttribute"/>
    /// is only loaded with a valid detached signature (CMS, file "&lt;entry&gt;.p7s") of a signer whose chain
    /// carries the required issuer; else the load gives null. A loaded configuration is kept and handed to every
    /// caller until its entry changes.
    /// </summary>
    public class OwsCategorizedConfiguration : IOwsCategorizedConfiguration
    {
        // The secure media share's folder of the configurations (a mandatory folder of the share, see provisioning).
        private const string ShareFolderName = "Configuration";
        private const string GlobalFolderName = "Global";
        private const string StationsFolderName = "Stations";
        // As provisioning names the entries it writes into Configuration\Global (RegistrationInfo.xml, the licence key).
        private const string EntryExtension = ".xml";
        private const string SignatureExtension = ".p7s";

        private static readonly ConcurrentDictionary<Type, string> TypeIdentifiers = new ConcurrentDictionary<Type, string>();

        private readonly ICachingHelper<IVersionableConfiguration> _cachingHelper;
        private readonly ILogger _logger;
        private readonly CategorizedConfigurationSerializer _serializer = new CategorizedConfigurationSerializer();
        private readonly object _fileLock = new object();
        private readonly Lazy<string> _globalFolder;
        private readonly string _stationFolder;

        public OwsCategorizedConfiguration(ICachingHelper<IVersionableConfiguration> cachingHelper, ILoggerService loggerService)
            : this(cachingHelper, loggerService, () => new SecureMediaShare(), DefaultRootFolder, Environment.MachineName)
        {
        }

        /// <summary>
        /// The secure media share is asked for its path when a global entry is first used (a station-specific one does
        /// not need it).
        /// </summary>
        internal OwsCategorizedConfiguration(
            ICachingHelper<IVersionableConfiguration> cachingHelper,
            ILoggerService loggerService,
            Func<ISecureMediaShare> secureMediaShare,
            string rootFolder,
            string stationName)
            : this(cachingHelper, loggerService, () => Path.Combine(secureMediaShare().UncPath, ShareFolderName, GlobalFolderName), rootFolder, stationName)
        {
        }

        /// <summary>
        /// Both categories in one folder, the global entries in its "Global".
        /// </summary>
        internal OwsCategorizedConfiguration(
            ICachingHelper<IVersionableConfiguration> cachingHelper,
            ILoggerService loggerService,
            string rootFolder,
            string stationName)
            : this(cachingHelper, loggerService, () => Path.Combine(rootFolder, GlobalFolderName), rootFolder, stationName)
        {
        }

        private OwsCategorizedConfiguration(
            ICachingHelper<IVersionableConfiguration> cachingHelper,
            ILoggerService loggerService,
            Func<string> globalFolder,
            string rootFolder,
            string stationName)
        {
            _cachingHelper = cachingHelper ?? throw new ArgumentNullException(nameof(cachingHelper));
            _logger = loggerService?.GetLogger(typeof(OwsCategorizedConfiguration));
            // A failed read of the share's path is not kept: it is read again on the next use.
            _globalFolder = new Lazy<string>(globalFolder, LazyThreadSafetyMode.PublicationOnly);
            _stationFolder = Path.Combine(rootFolder, StationsFolderName, ToFileName(stationName));
        }

        /// <summary>
        /// The machine-wide program data folder of the station-specific configurations.
        /// </summary>
        public static string DefaultRootFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvovik", "Sidexis4", "Configuration");

        public T LoadGlobalConfigurationFor<T>() where T : class, IVersionableConfiguration
        {
            return Load<T>(_globalFolder.Value);
        }

        public T LoadStationSpecificConfigurationFor<T>() where T : class, IVersionableConfiguration
        {
            return Load<T>(_stationFolder);
        }

        public void StoreGlobalConfigurationFor<T>(T configuration) where T : class, IVersionableConfiguration
        {
            Store(_globalFolder.Value, configuration);
        }

        public void StoreStationSpecificConfigurationFor<T>(T configuration) where T : class, IVersionableConfiguration
        {
            Store(_stationFolder, configuration);
        }

        public void StoreGlobalConfigurationFor(Stream data, string key)
        {
            StoreData(_globalFolder.Value, key, ReadAll(data));
        }

        public void StoreStationSpecificConfigurationFor(Stream data, string key)
        {
            StoreData(_stationFolder, key, ReadAll(data));
        }

        public Stream TryLoadGlobalConfigurationFor(string key)
        {
            return TryLoadData(_globalFolder.Value, key);
        }

        public Stream TryLoadStationSpecificConfigurationFor(string key)
        {
            return TryLoadData(_stationFolder, key);
        }

        public Task<T> LoadGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration
        {
            return Task.Run(() => LoadGlobalConfigurationFor<T>(), cancellationToken);
        }

        public Task<T> LoadStationSpecificConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration
        {
            return Task.Run(() => LoadStationSpecificConfigurationFor<T>(), cancellationToken);
        }

        public Task<bool> ExistsGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration
        {
            return Task.Run(() => File.Exists(GetEntryPath(_globalFolder.Value, GetTypeIdentifier<T>())), cancellationToken);
        }

        public Task StoreGlobalConfigurationForAsync<T>(T configuration, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration
        {
            return Task.Run(() => StoreGlobalConfigurationFor(configuration), cancellationToken);
        }

        public Task StoreStationSpecificConfigurationAsync<T>(T configuration, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration
        {
            return Task.Run(() => StoreStationSpecificConfigurationFor(configuration), cancellationToken);
        }

        private T Load<T>(string folder) where T : class, IVersionableConfiguration
        {
            var typeIdentifier = GetTypeIdentifier<T>();
            var path = GetEntryPath(folder, typeIdentifier);
            var signatureRequirement = (RequiresSignatureAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(RequiresSignatureAttribute), true);

            byte[] data;
            string cacheKey;
            lock (_fileLock)
            {
                var file = new FileInfo(path);
                if (!file.Exists)
                {
                    // Nothing stored yet: the configuration's defaults.
                    return Activator.CreateInstance<T>();
                }

                // The key names the file's state, so a change by another process is read again. A configuration
                // that requires a signature is checked on every load and never taken from the cache.
                cacheKey = $"{path}|{file.LastWriteTimeUtc.Ticks}|{file.Length}";
                if (signatureRequirement == null)
                {
                    var cached = _cachingHelper.GetCacheItem<T>(cacheKey);
                    if (cached.ContainsData && cached.ResultValue != null)
                    {
                        return cached.ResultValue;
                    }
                }

                data = File.ReadAllBytes(path);
            }

            if (signatureRequirement != null && !IsSignatureAccepted(signatureRequirement, data, path))
            {
                return null;
            }

            T configuration;
            try
            {
                configuration = (T)_serializer.Deserialize(data, typeof(T), typeIdentifier);
            }
            catch (InvalidOperationException exception)
            {
                throw new OwsConfigurationErrorsException($"The stored configuration '{path}' cannot be read as {typeof(T).FullName}.", exception);
            }

            if (signatureRequirement == null)
            {
                _cachingHelper.ClearAllCacheItemsStartingWith(path + "|");
                _cachingHelper.SetCacheItem(cacheKey, configuration);
            }

            return configuration;
        }

        private void Store<T>(string folder, T configuration) where T : class, IVersionableConfiguration
        {
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            var typeIdentifier = configuration.TypeIdentifier;
            StoreData(folder, typeIdentifier, _serializer.Serialize(configuration, typeIdentifier));
        }

        private void StoreData(string folder, string key, byte[] data)
        {
            var path = GetEntryPath(folder, key);
            lock (_fileLock)
            {
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(path, data);
                _cachingHelper.ClearAllCacheItemsStartingWith(path + "|");
            }

            _logger?.Debug($"Stored configuration '{key}' in '{folder}'.");
        }

        private Stream TryLoadData(string folder, string key)
        {
            var path = GetEntryPath(folder, key);
            lock (_fileLock)
            {
                return File.Exists(path) ? new MemoryStream(File.ReadAllBytes(path), false) : null;
            }
        }

        private bool IsSignatureAccepted(RequiresSignatureAttribute requirement, byte[] data, string path)
        {
            var signaturePath = path + SignatureExtension;
            if (!File.Exists(signaturePath))
            {
                _logger?.Error($"The configuration '{path}' requires a signature of '{requirement.Issuer}' and has none; it is not loaded.");
                return false;
            }

            try
            {
                var signedCms = new SignedCms(new ContentInfo(data), true);
                signedCms.Decode(File.ReadAllBytes(signaturePath));
                signedCms.CheckSignature(true);

                if (signedCms.SignerInfos.Cast<SignerInfo>().Any(signer =>
                        CertificateValidator.IsCertificateValid(signer.Certificate, new[] { requirement.Issuer })))
                {
                    return true;
                }

                _logger?.Error($"The configuration '{path}' is not signed by a certificate of '{requirement.Issuer}'; it is not loaded.");
            }
            catch (CryptographicException exception)
            {
                _logger?.Error($"The signature of the configuration '{path}' is not valid; it is not loaded.", exception);
            }

            return false;
        }

        private static string GetTypeIdentifier<T>() where T : class, IVersionableConfiguration
        {
            return TypeIdentifiers.GetOrAdd(typeof(T), type => Activator.CreateInstance<T>().TypeIdentifier);
        }

        private static string GetEntryPath(string folder, string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("A configuration key is required.", nameof(key));

            return Path.Combine(folder, ToFileName(key) + EntryExtension);
        }

        /// <summary>
        /// The key as a file name: ASCII letters and digits, '-', '_' and '.' stay, every other character becomes
        /// '%' and the four hexadecimal digits of its UTF-16 code, so distinct keys give distinct names.
        /// </summary>
        private static string ToFileName(string key)
        {
            var builder = new StringBuilder(key.Length);
            foreach (var character in key)
            {
                if ((character < 128 && char.IsLetterOrDigit(character)) || character == '-' || character == '_' || character == '.')
                {
                    builder.Append(character);
                }
                else
                {
                    builder.Append('%').Append(((int)character).ToString("X4"));
                }
            }

            return builder.ToString();
        }

        private static byte[] ReadAll(Stream data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            using (var copy = new MemoryStream())
            {
                data.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}
