/*
 * Authenticates Web API requests from the Authorization header. If the scheme matches the
 * string-table scheme and the decoded credentials pass the local check, it puts a claims principal
 * on the context; otherwise it sets an unauthorized error result. In the challenge step it wraps
 * the pipeline's result in ResultWithChallenge with the realm text built in the constructor, so a
 * 401 response gets a WWW-Authenticate header. The only state is that challenge string, fixed at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.Results;
using Resources;

namespace VelnoLin.Fundamentals.Authentication
{
    [Obsolete("This is just a dummy IAuthenticationFilter implementation not intended to be used in productive environments")]
    public class BasicAuthenticator : Attribute, IAuthenticationFilter, IFilter
    {
        private readonly string _challenge;

        /// <summary>
        /// Allows at most one instance of this filter on a single program element.
        /// </summary>
        public bool AllowMultiple => false;

        public BasicAuthenticator(string realm)
        {
            // If realm is null, string concatenation treats it as empty and leaves just the
            // prefix.
            _challenge = StringTable.GetRealmPrefix() + realm;
        }

        public Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            HttpRequestMessage request = context.Request;
            // plausibility check of username and password in artificial dummy implementation
            bool AuthorizationIsValid()
            {
                // Base64-decodes the header parameter, turns it into text with the encoding named
                // by the string table and splits it on every ':'. For example, "a:b:c" gives
                // credentials[1] = "b".
                string[] credentials = Encoding.GetEncoding(StringTable.GetEncodingName()).GetString(Convert.FromBase64String(request.Headers.Authorization.Parameter)).Split(':');
                string username = credentials[0].Trim();
                string password = credentials[1].Trim();
                // Compares the two trimmed values ordinally and case-sensitively, so " x " and "x"
                // pass.
                return username.Equals(password);
            }

            // The order matters: the local check reads the header, so the null check and the
            // case-insensitive scheme check must short-circuit first.
            if (request.Headers.Authorization != null 
                && request.Headers.Authorization.Scheme.Equals(StringTable.GetSchemeName(), StringComparison.OrdinalIgnoreCase)
                && AuthorizationIsValid())
            {
                // Builds one claim whose type and value come from the string table.
                var claims = new List<Claim>() {new Claim(StringTable.GetClaimTypeName(), StringTable.GetClaimValueText())};
                ClaimsIdentity claimsIdentity = new ClaimsIdentity(claims, StringTable.GetAuthenticationType());
                ClaimsPrincipal claimsPrincipal = new ClaimsPrincipal(new[] {claimsIdentity});
                context.Principal = claimsPrincipal;
            }
            else
            {
                // The challenge list is empty here because ChallengeAsync adds the realm header
                // later.
                context.ErrorResult = new UnauthorizedResult(new AuthenticationHeaderValue[0], context.Request);
            }

            return Task.FromResult(0);
        }

        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            // Wraps whatever result is set at this point, so the header is added only if the final
            // response is 401.
            context.Result = new ResultWithChallenge(context.Result, _challenge);
            return Task.FromResult(0);
        }
        
    }
}
