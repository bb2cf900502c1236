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
                AsymmetricAlgorithm key = certificate.GetECDsaPrivateKey();
                if (key == null)
                {
                    key = certificate.GetRSAPrivateKey();
                }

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
