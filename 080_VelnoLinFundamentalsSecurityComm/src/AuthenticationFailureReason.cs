namespace VelnoLin.Fundamentals.Security.Common;

/// <summary>
/// Reasons why an authentication attempt may have failed.
/// </summary>
public enum AuthenticationFailureReason
{
    /// <summary>
    /// Unknown reason for authentication failure.
    /// </summary>
    Unknown,

    /// <summary>
    /// The provided credentials are invalid or revoked or otherwise malformed.
    /// </summary>
    InvalidGrant,

    /// <summary>
    /// The token associated is no longer valid.
    /// </summary>
    InvalidToken,

    /// <summary>
    /// A network error occurred while attempting to reach the authentication server.
    /// </summary>
    NetworkError,

    /// <summary>
    /// There was an unknown failure
    /// </summary>
    Other,

    /// <summary>
    /// The provided credentials (e.g. an identity key) are invalid or not valid at this time.
    /// </summary>
    InvalidCredentials,

    /// <summary>
    /// The server could not complete the authentication (e.g. a revocation check failed or a certificate is revoked).
    /// </summary>
    ServerError
}
