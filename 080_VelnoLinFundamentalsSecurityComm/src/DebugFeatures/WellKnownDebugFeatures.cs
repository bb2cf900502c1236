namespace VelnoLin.Fundamentals.Security.Common.DebugFeatures;

/// <summary> This class enumerates commonly consumed debug features. </summary>
public static class WellKnownDebugFeatures
{
    /// <summary>
    /// Safeguard for allowing development certificates to be trusted.
    /// When active unsafe, untrusted, or unverified certificates become party to remote authentications.
    /// </summary>
    public const string DisableCertificateChecks = "DisableCertificateChecks";

    /// <summary>
    /// Prefer development certificates
    /// </summary>
    public const string PreferDevelopmentCertificates = "PreferDevelopmentCertificates";

    /// <summary>
    /// Remove certificate encryption on logging content
    /// </summary>
    public const string DisableLogEncryption = "DisableLogEncryption";
}
