namespace VelnoLin.Fundamentals.Security.Common;

/// <summary>
/// Represents an authenticated client used to assert permission for API requests, usually through an X509 certificate.
/// </summary>
public interface IOwsClientIdentity : IOwsIdentity
{
    /// <summary>
    /// The step id associated with the instance of an application accessing user inventory data.
    /// </summary>
    string UniqueInstanceIdentifier { get; }
}
