namespace VelnoLin.Fundamentals.Security.Common.IdentityKey;

/// <summary>The type of an identity key.</summary>
public enum IdentityKeyType
{
    /// <summary>
    /// An identity key for use during development.
    /// <remarks>
    /// A verifier is encouraged by convention to ignore development certificates in production scenarios.
    /// </remarks>
    /// </summary>
    Development,

    /// <summary>
    /// An identity key for a production scenario.
    /// </summary>
    Production
}
