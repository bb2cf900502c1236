/*
 * Authenticates ASP.NET Core requests from a Bearer token in the Authorization header, passing the
 * token to an injected manager that resolves it to an identity and builds the principal. The
 * handler returns no result when there is no usable token or no identity, and turns any exception
 * from the manager into a failed result.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Security.Common;
using VelnoLin.Fundamentals.Security.Common.Authentication;

namespace VelnoLin.Fundamentals.Security.AspNetCore.Authentication
{
    /// <summary>
    /// OWS Authentication Handler
    /// </summary>
    public class OwsAuthenticationHandler : AuthenticationHandler<OwsAuthenticationOptions>
    {
        private readonly IOwsAuthenticationManager _authenticationManager;
        private readonly IOptionsMonitor<OwsAuthenticationOptions> _options;

        /// <summary>
        /// OWS Authentication Handler constructor
        /// </summary>
        /// <param name="clock"></param>
        /// <param name="logger"></param>
        /// <param name="encoder"></param>
        /// <param name="options"></param>
        /// <param name="authenticationManager"></param>
        public OwsAuthenticationHandler(IOptionsMonitor<OwsAuthenticationOptions> options, IOwsAuthenticationManager authenticationManager, ILoggerFactory logger,
            UrlEncoder encoder, ISystemClock clock)
            : base(options, logger, encoder, clock)
        {
            _authenticationManager = authenticationManager;
            _options = options;
        }

        /// <summary>
        /// HandleAuthenticateAsync
        /// </summary>
        /// <returns></returns>
        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var token = GetIdentityReferenceToken(Request, "Bearer");
            // Returning no result rather than a failure leaves the decision to other schemes or to
            // anonymous access.
            if (token == null)
                return AuthenticateResult.NoResult();

            try
            {
                var identity = await _authenticationManager.TryGetIdentityAsync(token).ConfigureAwait(false);
                if (identity == null)
                    return AuthenticateResult.NoResult();

                // CreatePrincipal's result is cast to ClaimsPrincipal, so any other type throws
                // here and the catch below reports it as a failure; the identity's
                // AuthenticationType becomes the ticket's scheme name.
                return AuthenticateResult.Success(new AuthenticationTicket((System.Security.Claims.ClaimsPrincipal)_authenticationManager.CreatePrincipal(identity), identity.AuthenticationType));
            }
            catch (Exception e)
            {
                // Failures from the manager lookup, principal creation or the cast all end here.
                return AuthenticateResult.Fail(e);
            }
        }

        private static string GetIdentityReferenceToken(Microsoft.AspNetCore.Http.HttpRequest request, string scheme = "Bearer")
        {
            string result;
            // Only the first Authorization value is read.
            var authorization = request.Headers["Authorization"].FirstOrDefault();
            if (string.IsNullOrEmpty(authorization))
                return null;
            // The prefix is matched case-insensitively: "bearer  abc " yields Substring(7) = " abc
            // ", trimmed to "abc", while "Bearer " alone yields an empty string, not null.
            if (authorization.StartsWith(scheme + " ", StringComparison.OrdinalIgnoreCase))
                result = authorization.Substring(scheme.Length + 1).Trim();
            else
                result = null;
            return result;
        }
    }
}
