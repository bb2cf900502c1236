/*
 * Bundles the inputs for client authentication: raw identity key bytes, an instance identifier, an
 * X.509 client certificate and a second certificate collection.
 */
using System.Security.Cryptography.X509Certificates;

namespace VelnoLin.Fundamentals.Security.Common.Authentication
{
    public class OwsClientAuthenticationRequest
    {
        public byte[] IdentityKey { get; set; }
        public string UniqueInstanceIdentifier { get; set; }
        public X509Certificate2 ClientCertificate { get; set; }
        public X509Certificate2Collection ClientCertificateValidationChain { get; set; }
    }
}
