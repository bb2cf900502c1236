/*
 * Accepts a request only when the Authorization header uses the string-table scheme and its
 * decoded user-name and payload pair goes through DecryptionHelper to plain text that contains the
 * user name. On success it sets a claims principal with one claim. Each rejection branch sets an
 * unauthorized error result and also a response on the action context, whose status and reason
 * phrase tell the cases apart. The challenge step wraps the final result in ResultWithChallenge,
 * so 401 responses carry the realm built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Net;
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
using VelnoLin.Fundamentals.Cryptography;
using VelnoLin.Fundamentals.Cryptography.Types;
using Resources;

namespace VelnoLin.Fundamentals.Authentication
{
    public class SidexisLinkAuthenticator : Attribute, IAuthenticationFilter, IFilter
    {
        public SidexisLinkAuthenticator(string realm)
        {
            // If realm is null, the concatenation yields just the prefix.
            _challenge = StringTable.GetRealmPrefix() + realm;
        }

        private readonly string _challenge;

        /// <summary>
        /// Allows at most one instance of this filter on a single program element.
        /// </summary>
        public bool AllowMultiple => false;

        public Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            HttpRequestMessage request = context.Request;
            
            // The null check must short-circuit before the header's scheme is read. The scheme
            // comparison ignores case.
            if (request.Headers.Authorization != null &&
                request.Headers.Authorization.Scheme.Equals(StringTable.GetSchemeName(), StringComparison.OrdinalIgnoreCase))
            {
                // Base64-decodes the parameter, turns it into text with the string-table encoding
                // and splits it on ':'. This runs before the try block, so exceptions raised here
                // are not handled by the catch clauses below.
                string[] credentials = Encoding.GetEncoding(StringTable.GetEncodingName()).GetString(Convert.FromBase64String(request.Headers.Authorization.Parameter)).Split(':');
                string userName = credentials[0].Trim();
                string payload = credentials[1].Trim();

                try
                {
                    // After trimming, an empty user name or payload is rejected before any
                    // decryption. It gets the decryption-failed reason phrase, not the
                    // missing-credentials one.
                    if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(payload))
                    {
                        // Passes the user name and the payload to DecryptionHelper.
                        string plainText = DecryptionHelper.Decrypt(userName, payload);
                        // Uses an ordinal, case-sensitive substring test. For example, user name
                        // "abc" passes if the plain text contains "abc" anywhere.
                        if (plainText.Contains(userName))
                        {
                            // Builds the same single claim, identity and principal as
                            // BasicAuthenticator.
                            var claims = new List<Claim>() {new Claim(StringTable.GetClaimTypeName(), StringTable.GetClaimValueText())};
                            ClaimsIdentity claimsIdentity = new ClaimsIdentity(claims, StringTable.GetAuthenticationType());
                            ClaimsPrincipal claimsPrincipal = new ClaimsPrincipal(new[] {claimsIdentity});
                            context.Principal = claimsPrincipal;
                        }
                        else
                        {
                            // Sets the framework's 401 error result and puts a 401 response with
                            // the invalid-credentials reason phrase on the action context.
                            context.ErrorResult = new UnauthorizedResult(new AuthenticationHeaderValue[0], context.Request);
                            context.ActionContext.Response = new HttpResponseMessage( HttpStatusCode.Unauthorized)
                            {
                                ReasonPhrase = StringTable.GetInvalidCredentialsReason()
                            };
                        }
                    }
                    else
                    {
                        // Gives the same reason phrase as both decryption exception cases below.
                        context.ErrorResult = new UnauthorizedResult(new AuthenticationHeaderValue[0], context.Request);
                        context.ActionContext.Response = new HttpResponseMessage( HttpStatusCode.Unauthorized)
                        {
                            ReasonPhrase = StringTable.GetDecryptionFailedReason()
                        };
                    }
                }
                catch (DecryptionParameterException)
                {
                    // A DecryptionParameterException is answered with a 401 and the
                    // decryption-failed reason phrase.
                    context.ErrorResult = new UnauthorizedResult(new AuthenticationHeaderValue[0], context.Request);
                    context.ActionContext.Response = new HttpResponseMessage( HttpStatusCode.Unauthorized)
                    {
                        ReasonPhrase = StringTable.GetDecryptionFailedReason()
                    };
                }
                catch (DecryptionProcessException)
                {
                    // A DecryptionProcessException gets the same 401 response as a parameter
                    // error.
                    context.ErrorResult = new UnauthorizedResult(new AuthenticationHeaderValue[0], context.Request);
                    context.ActionContext.Response = new HttpResponseMessage( HttpStatusCode.Unauthorized)
                    {
                        ReasonPhrase = StringTable.GetDecryptionFailedReason()
                    };
                }
                catch (Exception)
                {
                    // Any other exception from this block still sets an unauthorized error result,
                    // but the response on the action context is 500 with the server-error phrase.
                    // This catch must stay last so the specific catches run first.
                    context.ErrorResult = new UnauthorizedResult(new AuthenticationHeaderValue[0], context.Request);
                    context.ActionContext.Response = new HttpResponseMessage( HttpStatusCode.InternalServerError)
                    {
                        ReasonPhrase = StringTable.GetServerErrorReason()
                    };
                }
                
            }
            else
            {
                // Handles a missing Authorization header or a different scheme, using the
                // missing-credentials phrase.
                context.ErrorResult = new UnauthorizedResult(new AuthenticationHeaderValue[0], context.Request);
                context.ActionContext.Response = new HttpResponseMessage( HttpStatusCode.Unauthorized)
                {
                    ReasonPhrase = StringTable.GetMissingCredentialsReason()
                };
            }

            // Returns a completed task, because the work is synchronous.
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
