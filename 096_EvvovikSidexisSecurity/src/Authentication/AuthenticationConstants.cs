/*
 * Defines the issuer name that tags the claims the refresh token code adds, reads back and strips,
 * so every such claim is matched consistently.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;
using VelnoLin.Fundamentals.Security.Common.Claims;

namespace Evvovik.Sidexis.Security.Authentication
{
    class AuthenticationConstants
    {
        internal const string CLAIM_ISSUER_NAME = "LOCAL AUTHORITY";
    }
}
