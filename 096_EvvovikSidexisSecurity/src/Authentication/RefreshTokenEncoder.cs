/*
 * Turns a caller's claims into a refresh token, a JWT signed with the server certificate's ECDSA
 * key, and turns such a token back into claims. Encode adds identity type, authentication type and
 * an optional client certificate thumbprint under the local issuer name, then signs the token with
 * a three-day expiry. Decode first checks the signature and lifetime, then optionally the
 * thumbprint, then separates out the added claims. Both directions must use the same server
 * certificate.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.IdentityModel.Tokens;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Security.Common.Claims;

namespace Evvovik.Sidexis.Security.Authentication
{
    abstract class RefreshTokenEncoder
    {
        /// <summary>
        /// Claim types for the values Encode adds and Decode reads back and removes.
        /// </summary>
        internal const string CLIENT_CERTIFICATE_THUMBPRINT_CLAIM = "ccthumb";
        internal const string CLIENT_IDENTITY_TYPE_CLAIM = "citype";
        internal const string AUTHENTICATION_TYPE_CLAIM = "authtype";
        /// <summary>
        /// Added to the current UTC time, so a token issued at noon expires at noon three days
        /// later.
        /// </summary>
        private static readonly TimeSpan REFRESH_TOKEN_EXPIRATION = TimeSpan.FromDays(3d);

        internal static string Encode(string identityType, string authenticationType, IEnumerable<Claim> claims, X509Certificate2 clientCertificate, X509Certificate2 serverCertificate)
        {
            // Without a client certificate no thumbprint is written, so a later Decode with
            // validateClientCertificate set rejects the token.
            if (clientCertificate != null)
            {
                claims = claims.SetExclusiveClaim(AuthenticationConstants.CLAIM_ISSUER_NAME, CLIENT_CERTIFICATE_THUMBPRINT_CLAIM, clientCertificate.Thumbprint);
            }
            
            claims = claims.SetExclusiveClaim(AuthenticationConstants.CLAIM_ISSUER_NAME, CLIENT_IDENTITY_TYPE_CLAIM, identityType);
            claims = claims.SetExclusiveClaim(AuthenticationConstants.CLAIM_ISSUER_NAME, AUTHENTICATION_TYPE_CLAIM, authenticationType);

            return EncodeJwtToken(claims, DateTime.UtcNow.Add(REFRESH_TOKEN_EXPIRATION), serverCertificate);
        }

        internal static void Decode(string refreshToken, X509Certificate2 clientCertificate, X509Certificate2 serverCertificate, bool validateClientCertificate, out string identityType, out string authenticationType, out Claim[] claims)
        {
            // Validation runs before any claim is read, so a bad signature or an expired token
            // throws here.
            var refreshTokenClaims = DecodeJwtToken(refreshToken, serverCertificate);

            if (validateClientCertificate)
            {
                // The thumbprint recorded at encode time must equal the presented certificate's
                // thumbprint exactly, or the token is rejected.
                string refreshTokenClientCertificateThumbprint = refreshTokenClaims.TryGetClaimValue(AuthenticationConstants.CLAIM_ISSUER_NAME, CLIENT_CERTIFICATE_THUMBPRINT_CLAIM);

                if (refreshTokenClientCertificateThumbprint == null)
                {
                    throw new SecurityTokenValidationException("Client certificate token missing in the refresh token.");
                }

                if (clientCertificate.Thumbprint != refreshTokenClientCertificateThumbprint)
                {
                    throw new SecurityTokenValidationException("Client certificate does not match this of the refresh token.");
                }
            }

            // The added claims are removed so they are not returned as ordinary claims; their
            // values come back through the separate out parameters.
            claims = refreshTokenClaims.Strip(AuthenticationConstants.CLAIM_ISSUER_NAME, new[] { CLIENT_CERTIFICATE_THUMBPRINT_CLAIM, CLIENT_IDENTITY_TYPE_CLAIM, AUTHENTICATION_TYPE_CLAIM }).ToArray();
            // A token missing either type claim fails here, even after passing signature and
            // lifetime checks.
            identityType = refreshTokenClaims.TryGetClaimValue(AuthenticationConstants.CLAIM_ISSUER_NAME, CLIENT_IDENTITY_TYPE_CLAIM) ?? throw new SecurityTokenValidationException("Identity type missed.");
            authenticationType = refreshTokenClaims.TryGetClaimValue(AuthenticationConstants.CLAIM_ISSUER_NAME, AUTHENTICATION_TYPE_CLAIM) ?? throw new SecurityTokenValidationException("Authentication type missed.");
        }

        private static string EncodeJwtToken(IEnumerable<Claim> claims, DateTime? expires, X509Certificate2 serverCertificate)
        {
            var key = new ECDsaSecurityKey((ECDsa)serverCertificate.GetPrivateKeyWithAccessibilityCheck());

            const string algorithm = SecurityAlgorithms.EcdsaSha256;

            var tokenHandler = new JwtSecurityTokenHandler();

            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(claims),
                Expires = expires,
                SigningCredentials = new SigningCredentials(key, algorithm)
            };

            var token = tokenHandler.CreateToken(tokenDescriptor);

            return tokenHandler.WriteToken(token);
        }

        private static Claim[] DecodeJwtToken(string token, X509Certificate2 serverCertificate)
        {
            var handler = new JwtSecurityTokenHandler();
            // Tokens signed by Encode with a different server certificate fail verification
            // against this key.
            var key = new ECDsaSecurityKey((ECDsa)serverCertificate.GetPrivateKeyWithAccessibilityCheck());

            // Issuer and audience are not checked, so acceptance rests on the signature and the
            // exp claim.
            var validationParameters = new TokenValidationParameters
            {
                ValidateIssuerSigningKey = true,
                IssuerSigningKey = key,
                ValidateLifetime = true,
                ValidateIssuer = false,
                ValidateAudience = false
            };

            // Claims come from the validated principal, so they can include claims the handler
            // writes itself, such as exp.
            return handler.ValidateToken(token, validationParameters, out var validatedToken).Claims.ToArray();
        }
    }
}
