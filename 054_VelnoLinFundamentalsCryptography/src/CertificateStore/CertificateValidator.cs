using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace VelnoLin.Fundamentals.Cryptography.CertificateStore
{
    /// <summary>
    /// Checks certificates against the certificates pinned by the application: a certificate is
    /// valid when it is within its validity period and its chain, built with the pinned
    /// certificates, leads to a pinned certificate.
    /// </summary>
    public static class CertificateValidator
    {
        /// <summary>
        /// Object identifier arcs of the standard X.509 and PKIX extensions; any other extension
        /// is a custom validation constraint.
        /// </summary>
        private static readonly string[] StandardExtensionArcs = { "2.5.29.", "1.3.6.1.5.5.7.1." };

        public static bool IsCertificateValid(X509Certificate2 certificate, X509Certificate2[] pinnedCertificates)
        {
            var result = IsCertificateValid(certificate, pinnedCertificates, CertificateChainType.Default, out var chain);
            chain?.Dispose();
            return result;
        }

        public static bool IsCertificateValid(X509Certificate2 certificate, X509Certificate2[] pinnedCertificates, out X509Chain chain)
        {
            return IsCertificateValid(certificate, pinnedCertificates, CertificateChainType.Default, out chain);
        }

        public static bool IsCertificateValid(X509Certificate2 certificate, IEnumerable<string> pinnedCertificateNames)
        {
            return IsCertificateValid(certificate, pinnedCertificateNames, CertificateChainType.Default);
        }

        public static bool IsCertificateValid(X509Certificate2 certificate, IEnumerable<string> pinnedCertificateNames, CertificateChainType chainType)
        {
            var pinnedCertificates = OwsCertificateStore.GetInstance().GetCertificates(pinnedCertificateNames);
            try
            {
                var result = IsCertificateValid(certificate, pinnedCertificates, chainType, out var chain);
                chain?.Dispose();
                return result;
            }
            finally
            {
                foreach (var pinnedCertificate in pinnedCertificates)
                {
                    pinnedCertificate.Dispose();
                }
            }
        }

        /// <summary>
        /// A certificate fit for encrypting keys: valid against the pinned certificates, with an
        /// RSA public key and, where key usages are given, allowed to encipher keys or data.
        /// </summary>
        public static bool IsEncryptionCertificateValid(X509Certificate2 certificate, IEnumerable<string> pinnedCertificateNames)
        {
            if (certificate == null || !IsCertificateValid(certificate, pinnedCertificateNames))
            {
                return false;
            }

            var keyUsage = certificate.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault();
            if (keyUsage != null &&
                (keyUsage.KeyUsages & (X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DataEncipherment)) == 0)
            {
                return false;
            }

            using (var rsa = certificate.GetRSAPublicKey())
            {
                return rsa != null;
            }
        }

        /// <summary>
        /// True when the certificate carries an extension outside the standard X.509 ones.
        /// </summary>
        public static bool HasCustomValidationConstraints(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return false;
            }

            return certificate.Extensions
                .Cast<X509Extension>()
                .Any(extension => extension.Oid?.Value != null &&
                                  !StandardExtensionArcs.Any(arc => extension.Oid.Value.StartsWith(arc, StringComparison.Ordinal)));
        }

        private static bool IsCertificateValid(X509Certificate2 certificate, X509Certificate2[] pinnedCertificates, CertificateChainType chainType, out X509Chain chain)
        {
            chain = null;
            if (certificate == null || pinnedCertificates == null || pinnedCertificates.Length == 0)
            {
                return false;
            }

            var now = DateTime.Now;
            if (now < certificate.NotBefore || now > certificate.NotAfter)
            {
                return false;
            }

            chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            // Pinned roots need not be trusted by the machine; trust comes from pinning.
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            chain.ChainPolicy.ExtraStore.AddRange(pinnedCertificates);

            if (!chain.Build(certificate))
            {
                return false;
            }

            var pinnedThumbprints = new HashSet<string>(
                pinnedCertificates.Select(pinned => pinned.Thumbprint),
                StringComparer.OrdinalIgnoreCase);

            var elements = chain.ChainElements.Cast<X509ChainElement>().ToList();
            if (elements.Count == 0)
            {
                return false;
            }

            if (chainType == CertificateChainType.EmbeddedRootCert)
            {
                return pinnedThumbprints.Contains(elements[elements.Count - 1].Certificate.Thumbprint);
            }

            return elements.Any(element => pinnedThumbprints.Contains(element.Certificate.Thumbprint));
        }
    }
}
