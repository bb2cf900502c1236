using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace VelnoLin.Fundamentals.Cryptography.CertificateStore
{
    /// <summary>
    /// Gives certificates by their configured name.
    /// </summary>
    public interface IOwsCertificateStore
    {
        X509Certificate2 GetCertificate(string name);

        /// <summary>
        /// The same lookup by configured name, with the chain type given by the caller.
        /// </summary>
        X509Certificate2 GetCertificate(string name, CertificateChainType chainType);

        X509Certificate2 TryGetCertificate(string name);

        X509Certificate2[] GetAllStoreCertificates(string name);

        X509Certificate2[] GetCertificates(IEnumerable<string> names);
    }
}
