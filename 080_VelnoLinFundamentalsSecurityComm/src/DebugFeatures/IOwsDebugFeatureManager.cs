using System.Collections.Generic;

namespace VelnoLin.Fundamentals.Security.Common.DebugFeatures;

/// <summary>
/// Facilitates development-specific safeguard measures.
/// </summary>
public interface IOwsDebugFeatureManager
{
    /// <summary>
    /// Declares names of development certificates and list of certificates to be verified.
    /// </summary>
    /// <param name="debugCertificateName">The name of the certificate that will be considered for debug features.</param>
    /// <param name="pinnedCertificateNames">The certificates to further check against.</param>
    void Initialize(string debugCertificateName, IEnumerable<string> pinnedCertificateNames);
        
    /// <summary>
    /// Documents contextual information about whether debug mode is activated and its debug features.
    /// </summary>
    string GetDebugFeaturesInformation();

    /// <summary>
    /// Asserts whether debug mode is activated and evidence has been validated.
    /// </summary>
    bool IsDebugEnabled();

    /// <summary>
    /// Asserts whether debug mode is active and a specific debug feature has been validated.
    /// </summary>
    /// <param name="featureName">The name of the requested debug feature.</param>
    /// <returns>Evidence the named feature is enabled.</returns>
    bool IsFeatureEnabled(string featureName);
}
