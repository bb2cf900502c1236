using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace VelnoLin.Fundamentals.Cryptography.CertificateStore
{
    /// <summary>
    /// Finds certificates by name. A name is looked up first in the application settings
    /// ("OwsCertificateStore:NAME" gives a certificate file, "OwsCertificateStore:NAME:Password"
    /// its password), then in the personal stores of the current user and the local machine by
    /// friendly name or subject common name.
    /// </summary>
    public sealed class OwsCertificateStore : IOwsCertificateStore
    {
        private const string SettingPrefix = "OwsCertificateStore:";
        private const string DevelopmentMarker = "Development";

        private static readonly OwsCertificateStore _instance = new OwsCertificateStore();

        private OwsCertificateStore()
        {
        }

        /// <summary>
        /// When set, a development certificate wins over others of the same name.
        /// </summary>
        public static bool PreferDevelopmentCertificates { get; set; }

        public static OwsCertificateStore GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Gets the certificate of the given name; throws if there is none.
        /// </summary>
        public X509Certificate2 GetCertificate(string name)
        {
            return GetCertificate(name, CertificateChainType.Default);
        }

        /// <summary>
        /// Gets the certificate of the given name; throws if there is none. With
        /// <see cref="CertificateChainType.EmbeddedRootCert"/> a certificate file may carry its
        /// chain, of which the one of the given name (or the first with a private key) is taken.
        /// </summary>
        public X509Certificate2 GetCertificate(string name, CertificateChainType chainType)
        {
            var certificate = TryGetCertificate(name);
            if (certificate == null)
            {
                throw new CryptographicException($"The certificate '{name}' could not be found.");
            }

            return certificate;
        }

        /// <summary>
        /// Gets the certificate of the given name, or null if there is none.
        /// </summary>
        public X509Certificate2 TryGetCertificate(string name)
        {
            var certificates = GetAllStoreCertificates(name);
            if (certificates.Length == 0)
            {
                return null;
            }

            var chosen = Order(certificates).First();
            foreach (var other in certificates.Where(certificate => !ReferenceEquals(certificate, chosen)))
            {
                other.Dispose();
            }

            return chosen;
        }

        /// <summary>
        /// Gets every certificate stored under the given name (an empty array if none).
        /// </summary>
        public X509Certificate2[] GetAllStoreCertificates(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return new X509Certificate2[0];
            }

            var fromFile = LoadFromConfiguredFile(name);
            if (fromFile.Length > 0)
            {
                return fromFile;
            }

            return LoadFromStore(name, StoreLocation.CurrentUser)
                .Concat(LoadFromStore(name, StoreLocation.LocalMachine))
                .ToArray();
        }

        /// <summary>
        /// Gets one certificate for each name that is found; names without one are skipped.
        /// </summary>
        public X509Certificate2[] GetCertificates(IEnumerable<string> names)
        {
            if (names == null)
            {
                return new X509Certificate2[0];
            }

            return names.Select(TryGetCertificate).Where(certificate => certificate != null).ToArray();
        }

        private static IEnumerable<X509Certificate2> Order(IEnumerable<X509Certificate2> certificates)
        {
            return certificates
                .OrderByDescending(certificate => PreferDevelopmentCertificates && IsDevelopment(certificate))
                .ThenByDescending(certificate => certificate.NotBefore);
        }

        private static bool IsDevelopment(X509Certificate2 certificate)
        {
            return (certificate.FriendlyName ?? string.Empty).IndexOf(DevelopmentMarker, StringComparison.OrdinalIgnoreCase) >= 0 ||
                   (certificate.Subject ?? string.Empty).IndexOf(DevelopmentMarker, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static X509Certificate2[] LoadFromConfiguredFile(string name)
        {
            var path = ConfigurationManager.AppSettings[SettingPrefix + name];
            if (string.IsNullOrWhiteSpace(path))
            {
                return new X509Certificate2[0];
            }

            path = Environment.ExpandEnvironmentVariables(path);
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            }

            if (!File.Exists(path))
            {
                return new X509Certificate2[0];
            }

            var password = ConfigurationManager.AppSettings[SettingPrefix + name + ":Password"];
            var collection = new X509Certificate2Collection();
            collection.Import(path, password, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

            // A file may hold a whole chain; the certificate with a private key is the one meant,
            // otherwise every certificate of the file counts.
            var withKey = collection.Cast<X509Certificate2>().Where(certificate => certificate.HasPrivateKey).ToArray();
            return withKey.Length > 0 ? withKey : collection.Cast<X509Certificate2>().ToArray();
        }

        private static IEnumerable<X509Certificate2> LoadFromStore(string name, StoreLocation location)
        {
            try
            {
                using (var store = new X509Store(StoreName.My, location))
                {
                    store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                    return store.Certificates
                        .Cast<X509Certificate2>()
                        .Where(certificate =>
                            string.Equals(certificate.FriendlyName, name, StringComparison.OrdinalIgnoreCase) ||
                            string.Equals(certificate.GetNameInfo(X509NameType.SimpleName, false), name, StringComparison.OrdinalIgnoreCase))
                        .ToList();
                }
            }
            catch (CryptographicException)
            {
                // A store that does not exist holds no certificates.
                return new X509Certificate2[0];
            }
        }
    }
}
