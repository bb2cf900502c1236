namespace VelnoLin.Fundamentals.Cryptography.CertificateStore
{
    /// <summary>
    /// How a certificate chain is checked against the pinned certificates.
    /// </summary>
    public enum CertificateChainType
    {
        /// <summary>
        /// A pinned certificate must appear anywhere in the chain.
        /// </summary>
        Default,

        /// <summary>
        /// The root of the chain must itself be one of the pinned certificates.
        /// </summary>
        EmbeddedRootCert
    }
}
