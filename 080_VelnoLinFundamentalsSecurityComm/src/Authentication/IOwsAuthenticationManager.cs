using System.Threading.Tasks;

namespace VelnoLin.Fundamentals.Security.Common.Authentication;

/// <summary>
/// Interface for manipulating identities and authenticating servers and users.
/// </summary>
public interface IOwsAuthenticationManager
{
    /// <summary>
    /// Authenticates a user for use of consuming a service.
    /// </summary>
    /// <param name="userAuthenticationRequest">Authentication details.</param>
    /// <returns>Authentication result information from the auth manager.</returns>
    Task<OwsAuthenticationResult> AuthenticateUserAsync(OwsUserAuthenticationRequest userAuthenticationRequest);
        
    /// <summary> 
    /// Authenticates a client service.
    /// </summary>
    /// <param name="clientAuthenticationRequest">Authentication details.</param>
    /// <returns>Authentication result information from the auth manager.</returns>
    Task<OwsAuthenticationResult> AuthenticateClientAsync(OwsClientAuthenticationRequest clientAuthenticationRequest);

    /// <summary>
    /// Refreshes the authentication result provided.
    /// </summary>
    /// <param name="refreshAuthenticationRequest">Refresh type authentication request</param>
    /// <returns>the refreshed auth result</returns>
    Task<OwsAuthenticationResult> RefreshAuthenticationAsync(OwsRefreshAuthenticationRequest refreshAuthenticationRequest);

    /// <summary>
    /// Revokes the provided identity making it unusable for asserting permissions.
    /// </summary>
    Task RevokeAuthenticationAsync(IOwsIdentity identity);

    /// <summary>
    /// Tries to get an identity from the auth manager, if it exists.
    /// </summary>
    Task<IOwsIdentity> TryGetIdentityAsync(string accessToken);
    
    /// <summary>
    /// Creates a principal based on one or more identities.
    /// </summary>
    IOwsPrincipal CreatePrincipal(params IOwsIdentity[] identity);
}
