using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using System;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace VelnoLin.Fundamentals.Security.Common.IdentityKey
{
    /// <summary>
    /// <see cref="IdentityKey"/> extension methods.
    /// </summary>
    public static class IdentityKeyExtensions
    {
        /// <summary>
        /// Verifies that the certificate is valid and that the identity key is bound to it or to a certificate of its chain.
        /// </summary>
        /// <param name="identityKey">The identity key to validate.</param>
        /// <param name="certificate">The certificate to compare against the <paramref name="identityKey"/> certificate delegations.</param>
        /// <param name="pinnedCertificates">Certificates that have been pinned in the application.</param>
        /// <returns>True if the identity key is bound to the certificate chain, false otherwise.</returns>
        /// <exception cref="AuthenticationException">The certificate is not valid.</exception>
        public static bool IsBoundTo(this IdentityKey identityKey, X509Certificate2 certificate, X509Certificate2[] pinnedCertificates)
        {
            // The chain is built even when the certificate is invalid, and the finally block
            // disposes of it on every path, including the throw.
            var validCertificate = CertificateValidator.IsCertificateValid(certificate, pinnedCertificates, out var chain);

            try
            {
                if (!validCertificate)
                    throw new AuthenticationException("Invalid certificate");

                // A bound certificate of "*" accepts any certificate that passed validation.
                if (identityKey.BoundCertificate == "*")
                    return true;

                var enumerator = chain.ChainElements.GetEnumerator();
                bool isDelegate = false;
                while (enumerator.MoveNext())
                {
                    // This is an exact comparison, so thumbprints must match in case. A key bound
                    // to an issuer anywhere in the chain is accepted.
                    if (string.Equals(enumerator.Current.Certificate.Thumbprint, identityKey.BoundCertificate, StringComparison.InvariantCulture))
                    {
                        isDelegate = true;
                        break;
                    }
                }

                return isDelegate;
            }
            finally
            {
                chain?.Dispose();
            }
        }
    }
}
