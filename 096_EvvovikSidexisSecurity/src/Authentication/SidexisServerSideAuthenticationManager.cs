/*
 * Authenticates clients on the server by identity key, issues opaque access tokens that map to
 * identities in memory, and issues refresh tokens that are tied to the client and server
 * certificates. AuthenticateClientAsync runs these steps in order: it checks the client
 * certificates for revocation, decodes the identity key against the pinned roots, checks that the
 * key is not revoked and is bound to the client certificate, and checks the key's validity window.
 * It then builds the claims and registers a new access token. RefreshAuthenticationAsync decodes a
 * refresh token, rebuilds the identity, issues a new token pair and drops the old access token.
 * All shared state lives in the locked _authentications map, and the token-handling methods purge
 * expired entries through CleanUp before doing anything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Fundamentals.Security.Common;
using VelnoLin.Fundamentals.Security.Common.Authentication;
using VelnoLin.Fundamentals.Security.Common.Claims;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;
using VelnoLin.Fundamentals.Security.Common.IdentityKey;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.Logging;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using System.Threading.Tasks;
using VelnoLin.Tools;
using Microsoft.IdentityModel.Tokens;
using AuthenticationException = VelnoLin.Fundamentals.Security.Common.OwsAuthenticationException;

namespace Evvovik.Sidexis.Security.Authentication
{
    public class SidexisServerSideAuthenticationManager : IOwsAuthenticationManager, IDisposable
    {
        /// <summary>
        /// One hour. The result's Expires field reports this as 3600 seconds, and RegisterIdentity
        /// uses the same span for the entry's ExpirationWatch.
        /// </summary>
        static readonly TimeSpan ACCESS_TOKEN_EXPIRATION = TimeSpan.FromHours(1);

        /// <summary>
        /// Maps each access token to its identity. Every read and write locks on this dictionary
        /// itself, and entries leave only through CleanUp or the DeRegisterIdentity overloads.
        /// </summary>
        private readonly Dictionary<string, AuthenticationEntry> _authentications = new Dictionary<string, AuthenticationEntry>();
        private readonly ILogger _logger;
        private readonly IRevocationManager _revocationManager;

        /// <summary>
        /// The two root certificates that serve as trust anchors when decoding identity keys.
        /// </summary>
        private readonly X509Certificate2[] _pinnedCertificates;
        private readonly X509Certificate2 _serverCertificate;
        /// <summary>
        /// This is false when the DisableCertificateChecks debug feature is on. In that case
        /// certificate revocation, identity-key revocation and certificate binding are all skipped,
        /// and the flag is also passed to both decoders.
        /// </summary>
        private readonly bool _validateCertificates;

        public SidexisServerSideAuthenticationManager(
            IOwsCertificateStore certificateStore,
            IOwsDebugFeatureManager debugFeatureManager,
            IRevocationManager revocationManager)
        {
            _pinnedCertificates = new[]
        {
            certificateStore.GetCertificate("Sidexis[Root]"),
            certificateStore.GetCertificate("Sidexis[Root2]")
        };
            _revocationManager = revocationManager;
            _validateCertificates = !debugFeatureManager.IsFeatureEnabled("DisableCertificateChecks");
            _logger = LoggerService.GetInstance().GetLogger(GetType());
            _serverCertificate = certificateStore.GetCertificate("Sidexis[Server]");
        }

        public void Dispose()
        {
            //nix
        }

        /// <summary>
        /// Only client authentication is implemented, so user authentication always throws.
        /// </summary>
        public Task<OwsAuthenticationResult> AuthenticateUserAsync(OwsUserAuthenticationRequest userAuthenticationRequest)
        {
            throw new NotSupportedException();
        }

        public Task<OwsAuthenticationResult> AuthenticateClientAsync(OwsClientAuthenticationRequest clientAuthenticationRequest)
        {
            CleanUp();
            AssertUnrevokedCertificates(clientAuthenticationRequest.ClientCertificateValidationChain?.Cast<X509Certificate2>().Append(clientAuthenticationRequest.ClientCertificate).ToArray());
            IdentityKey identityKey;
            string incommingSerial;

            // Any decode failure becomes InvalidCredentials. The underlying message goes only to
            // the debug log.
            try
            {
                (identityKey, incommingSerial) = IdentityKeyEncoder.Decode(clientAuthenticationRequest.IdentityKey, _pinnedCertificates, _validateCertificates);
            }
            catch (Exception ex)
            {
                _logger.Debug("Failed to decode identity key. Message: " + ex.Message);
                throw new AuthenticationException(AuthenticationFailureReason.InvalidCredentials, "Invalid identity key");
            }

            if (_validateCertificates)
            {
                bool isRevoked;
                try
                {
                    // Revocation is checked with both the key's own serial and the serial returned
                    // by the decoder.
                    isRevoked = _revocationManager.IsIdentityKeyRevoked(identityKey.Serial, incommingSerial);
                }
                catch (Exception ex)
                {
                    _logger.Debug("Failed to check identity key revocation for identity key '" + identityKey.Serial + "'. Reason: " + ex.Message);
                    // If the revocation lookup itself fails, the request is rejected with
                    // ServerError rather than treated as unrevoked.
                    throw new AuthenticationException(AuthenticationFailureReason.ServerError, "Failed to check identity key revocation.");
                }
                if (isRevoked)
                    throw new AuthenticationException(AuthenticationFailureReason.ServerError, "Revoked identity key " + identityKey.Serial);

                bool matching;
                try
                {
                    matching = identityKey.IsBoundTo(
                        clientAuthenticationRequest.ClientCertificate,
                        clientAuthenticationRequest.ClientCertificateValidationChain.Cast<X509Certificate2>().ToArray());
                }
                catch (Exception ex)
                {
                    _logger.Debug("Failed to validate certificate. Message: " + ex.Message);
                    throw new AuthenticationException(AuthenticationFailureReason.ServerError, "Invalid certificate");
                }

                if (!matching)
                {
                    _logger.Debug("Client certificate does not match the identity key bound certificate.");
                    throw new AuthenticationException(AuthenticationFailureReason.ServerError, "Invalid certificate information");
                }
            }
            // A null ValidFrom or ValidTo leaves that side of the window open. Both bounds are
            // compared against UtcNow, and this check runs even when certificate checks are
            // disabled.
            if ((identityKey.ValidFrom != null && identityKey.ValidFrom > DateTime.UtcNow) ||
                (identityKey.ValidTo != null && identityKey.ValidTo < DateTime.UtcNow))
                throw new AuthenticationException(AuthenticationFailureReason.InvalidCredentials,
                    "Identity key validity period not started or already expired");

            var claims = identityKey.Claims.Select(claim => claim.GetClaim());
            // Adds the request's unique instance identifier as a claim with issuer LOCAL AUTHORITY
            // before the identity is built.
            claims = claims.SetExclusiveClaim("LOCAL AUTHORITY", "unique_instance_id", clientAuthenticationRequest.UniqueInstanceIdentifier);
            var authenticatedIdentity = CreateClientIdentity(claims, "IdentityKey");

            var accessToken = CreateIdentityReferenceToken();
            // The identity type "client" encoded here is the only type RefreshAuthenticationAsync
            // accepts. The token is bound to both the client certificate and the server
            // certificate.
            var refreshToken = RefreshTokenEncoder.Encode("client", "IdentityKey", authenticatedIdentity.Claims, clientAuthenticationRequest.ClientCertificate, _serverCertificate);
            // The access token becomes resolvable by TryGetIdentityAsync only after this call.
            RegisterIdentity(accessToken, authenticatedIdentity);
            return Task.FromResult(new OwsAuthenticationResult { AccessToken = accessToken, RefreshToken = refreshToken, Expires = (int)ACCESS_TOKEN_EXPIRATION.TotalSeconds });
        }

        public Task<OwsAuthenticationResult> RefreshAuthenticationAsync(OwsRefreshAuthenticationRequest refreshAuthenticationRequest)
        {
            CleanUp();
            // Only the leaf certificate is checked here. No validation chain is involved on
            // refresh.
            AssertUnrevokedCertificates(refreshAuthenticationRequest.ClientCertificate);
            string identityType, authenticationType;
            Claim[] claims;
            try
            {
                RefreshTokenEncoder.Decode(refreshAuthenticationRequest.RefreshToken, refreshAuthenticationRequest.ClientCertificate, _serverCertificate, _validateCertificates, out identityType, out authenticationType, out claims);
            }
            catch (SecurityTokenExpiredException ex)
            {
                _logger.Debug(ex.Message);
                throw new AuthenticationException(AuthenticationFailureReason.InvalidToken, "Expired refresh token", ex);
            }
            catch (Exception ex)
            {
                _logger.Debug(ex.Message);
                throw new AuthenticationException(AuthenticationFailureReason.InvalidToken, "Invalid refresh token", ex);
            }
            IOwsIdentity authenticatedIdentity;
            if (identityType == "client")
                authenticatedIdentity = CreateClientIdentity(claims, authenticationType);
            else
                throw new AuthenticationException(AuthenticationFailureReason.InvalidToken, "Invalid identity type");

            var accessToken = CreateIdentityReferenceToken();
            var refreshToken = RefreshTokenEncoder.Encode(identityType, authenticationType, authenticatedIdentity.Claims, refreshAuthenticationRequest.ClientCertificate, _serverCertificate);
            RegisterIdentity(accessToken, authenticatedIdentity);
            // The old access token is removed only after the new one is registered. An unknown
            // token is a no-op, while a null token makes Dictionary.Remove throw
            // ArgumentNullException.
            DeRegisterIdentity(refreshAuthenticationRequest.AccessToken);
            return Task.FromResult(new OwsAuthenticationResult { AccessToken = accessToken, RefreshToken = refreshToken, Expires = (int)ACCESS_TOKEN_EXPIRATION.TotalSeconds });
        }

        public Task RevokeAuthenticationAsync(IOwsIdentity identity)
        {
            CleanUp();
            // The map entry is removed first, so the token stops resolving before the identity
            // itself is told it is revoked.
            DeRegisterIdentity(identity);
            identity.RevokeAuthentication();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns null for an unknown token or one that CleanUp has just purged as expired. A null
        /// token makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public Task<IOwsIdentity> TryGetIdentityAsync(string accessToken)
        {
            CleanUp();

            lock (_authentications)
            {
                if (_authentications.TryGetValue(accessToken, out var entry))
                {
                    return Task.FromResult(entry.Identity);
                }
                else
                {
                    return Task.FromResult<IOwsIdentity>(null);
                }
            }
        }

        public IOwsPrincipal CreatePrincipal(params IOwsIdentity[] identities)
        {
            return OwsSecurityContext.CreatePrincipal(identities, new[] { "perm" });
        }

        private string CreateIdentityReferenceToken()
        {
            // The buffer holds 16 GUID bytes followed by 30 random bytes, 46 bytes in all.
            var bytes = new byte[16 + 4 + 26];
            string token;
            using (var sha256 = SHA256.Create())
            {
                var guid = Guid.NewGuid();

                Array.Copy(guid.ToByteArray(), bytes, 16);

                using (var rng = new RNGCryptoServiceProvider())
                {
                    // Fills the buffer from offset 16 to the end (46 - 16 = 30 bytes), leaving the
                    // GUID bytes in place.
                    rng.GetBytes(bytes, 16, bytes.Length - 16);
                }

                // SHA-256 turns the 46 input bytes into 32 bytes, which Base64 encodes as 44
                // characters ending in one '='.
                token = Convert.ToBase64String(sha256.ComputeHash(bytes));
            }
            return token;
        }

        /// <summary>
        /// Claims are cloned before role resolution so that the new identity holds its own Claim
        /// instances rather than the caller's.
        /// </summary>
        internal IOwsClientIdentity CreateClientIdentity(IEnumerable<Claim> claims, string authenticationType)
        {
            //resolve roles to permissions
            claims = claims.Select(claim => claim.Clone()).ResolveRoleClaims(GetRolesPermissionsMapping());

            return OwsSecurityContext.CreateClientIdentity(claims.ToArray(), authenticationType);
        }

        private IDictionary<string, IEnumerable<string>> GetRolesPermissionsMapping()
        {
            // The mapping is read from the embedded resource again on every call, which means on
            // every authentication and refresh.
            return JsonResourceReader.GetContentFromEmbeddedResource<IDictionary<string, IEnumerable<string>>>(@"Authentication\RolesPermissionsMapping.json");
        }

        private void RegisterIdentity(string accessToken, IOwsIdentity identity)
        {
            lock (_authentications)
            {
                // The indexer overwrites an existing key where Add would throw on a duplicate.
                _authentications[accessToken] = new AuthenticationEntry
                {
                    Expiration = ExpirationWatch.StartNew(ACCESS_TOKEN_EXPIRATION),
                    Identity = identity
                };
            }
        }

        private void DeRegisterIdentity(string referenceToken)
        {
            lock (_authentications)
            {
                _authentications.Remove(referenceToken);
            }
        }

        private void DeRegisterIdentity(IOwsIdentity identity)
        {
            lock (_authentications)
            {
                // This is a linear scan that compares identities by reference. When nothing
                // matches, FirstOrDefault returns a default pair whose Key is null, so the check
                // below skips removal. Only the first matching token is removed.
                var match = _authentications.FirstOrDefault(kvp => kvp.Value.Identity == identity);
                string token = match.Key;

                if (!string.IsNullOrEmpty(token))
                    _authentications.Remove(token);
            }
        }

        private void CleanUp()
        {
            lock (_authentications)
            {
                // Expired entries are collected into an array first, because removing entries from
                // a Dictionary while enumerating it throws.
                var keys = _authentications.Where(kvp =>
                    {
                        return kvp.Value.Expiration.IsExpired;
                    }).ToArray();
                for (var i = 0; i < keys.Length; i++)
                {
                    var key = keys[i];
                    _authentications.Remove(key.Key);
                }
            }
        }

        private void AssertUnrevokedCertificates(params X509Certificate2[] certificates)
        {
            // Does nothing when checks are disabled, so even a missing certificate passes.
            if (!_validateCertificates) return;
            // Null entries are dropped. A list that is null, or empty after filtering, is rejected
            // as a missing certificate.
            certificates = certificates?.Where(certificate => certificate != null).ToArray();
            if (certificates == null || certificates.Length == 0)
                throw new AuthenticationException(AuthenticationFailureReason.ServerError,
                    "Missing client certificate or validation chain.");

            bool isRevoked;
            try
            {
                // The thumbprints of all remaining certificates go to the revocation manager in a
                // single call. A revoked entry anywhere in the chain fails the whole request.
                isRevoked = _revocationManager.IsCertificateRevoked(certificates.Select(certificate => certificate.Thumbprint).ToArray());
            }
            catch (Exception ex)
            {
                _logger.Debug("Failed to check certificate revocation. Reason: " + ex.Message);
                throw new AuthenticationException(AuthenticationFailureReason.ServerError,
                    "Failed to check certificate revocation.");
            }
            if (isRevoked)
                throw new AuthenticationException(AuthenticationFailureReason.ServerError,
                    "Revoked certificate in the certificate chain.");
        }

        /// <summary>
        /// Pairs an identity with the watch that tells CleanUp when its access token has expired.
        /// </summary>
        private sealed class AuthenticationEntry
        {
            public ExpirationWatch Expiration { get; set; }

            public IOwsIdentity Identity { get; set; }
        }
    }
}
