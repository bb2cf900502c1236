using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace VelnoLin.Fundamentals.Cryptography.CertificateStore
{
    /// <summary>
    /// Private key access with a check that the key is really there and usable.
    /// </summary>
    public static class CertificateExtensions
    {
        /// <summary>
        /// Throws a <see cref="CryptographicException"/> if the certificate's private key is
        /// missing or cannot be opened by this process.
        /// </summary>
        public static void AssertAccessiblePrivateKey(this X509Certificate2 certificate)
        {
            var key = certificate.GetPrivateKeyWithAccessibilityCheck();
            key.Dispose();
        }

        private const string EcPublicKeyOid = "1.2.840.10045.2.1";

        /// <summary>
        /// Gets the certificate's private key (ECDSA or RSA); throws a
        /// <see cref="CryptographicException"/> if it is missing or cannot be opened.
        /// </summary>
        public static AsymmetricAlgorithm GetPrivateKeyWithAccessibilityCheck(this X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }

            if (!certificate.HasPrivateKey)
            {
                throw new CryptographicException($"The certificate '{certificate.Subject}' has no private key.");
            }

            try
            {
                // The key kind is read from the public key's algorithm, so only the matching
                // accessor is asked for the private key.
                AsymmetricAlgorithm key = certificate.PublicKey.Oid.Value == EcPublicKeyOid
                    ? (AsymmetricAlgorithm)certificate.GetECDsaPrivateKey()
                    : certificate.GetRSAPrivateKey();

                if (key == null)
                {
                    throw new CryptographicException($"The private key of the certificate '{certificate.Subject}' is of an unsupported kind.");
                }

                return key;
            }
            catch (CryptographicException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CryptographicException($"The private key of the certificate '{certificate.Subject}' is not accessible.", e);
            }
        }
    }
}
