using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Principal;

namespace VelnoLin.Fundamentals.Security.Common;

/// <summary>
/// Represents an authenticated client or user verifying the authority to assert OWS services.
/// </summary>
public interface IOwsIdentity : IIdentity
{
    /// <summary>
    /// A string or token describing the source of the identity.
    /// </summary>
    string ReferenceToken { get; }

    /// <summary>
    /// Identity id.
    /// </summary>
    string Id { get; }

    /// <summary>
    /// Subject of the identity, kept apart from Id. Nothing here requires the two to match, so
    /// callers comparing identities should pick one and use it consistently.
    /// </summary>
    string Subject { get; }

    /// <summary>
    /// Claims provided by the token associated with this identity.
    /// </summary>
    IEnumerable<Claim> Claims { get; }

    /// <summary>
    /// Revokes the current client token, if it exists.
    /// </summary>
    void RevokeAuthentication();
}
