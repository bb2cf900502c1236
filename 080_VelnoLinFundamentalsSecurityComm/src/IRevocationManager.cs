namespace VelnoLin.Fundamentals.Security.Common
{
    /// <summary>
    /// IRevocationManager is an identity revocation mechanism based on 
    ///   certificates used to authenticate a client or server to its peers.
    /// </summary>
    public interface IRevocationManager
    {
        /// <summary>
        /// Read a revocation resource to determine if any of the given
        ///   thumbprints exist as entries in a list of revoked thumbprints.
        /// A revocation resource may be a cryptographically signed file located
        ///   in a remote http domain (i.e. https://revocations.example/ows/revocations.json).
        /// A revocation resource may also be a local resource (i.e. a file stored on
        ///   disk, or memory-persistent state of a running process).
        /// A revocation resource may also be any other number of mechanisms allowing
        ///   indeterminate latency to read a list of revoked digital signatures.
        /// </summary>
        bool IsCertificateRevoked(params string[] thumbprints);
        
        /// <summary>
        /// Checks one identity key by its serial together with its issuer's thumbprint, so equal
        /// serials from different issuers stay separate. Like certificate checks, the answer may
        /// come from a remote or local list read with indeterminate latency, so avoid calling it
        /// inside tight loops or locks.
        /// </summary>
        bool IsIdentityKeyRevoked(string serial, string issuerThumbprint);
    }
}
