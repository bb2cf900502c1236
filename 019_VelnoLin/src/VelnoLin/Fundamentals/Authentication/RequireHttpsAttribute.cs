/*
 * Rejects any request whose URI scheme is not HTTPS with a 403 response that carries a reason
 * phrase from the string table. HTTPS requests pass through untouched. It never sets a principal
 * and adds no challenge.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Filters;
using System.Web.Http.Results;
using Resources;

namespace VelnoLin.Fundamentals.Authentication
{
    public class RequireHttpsAttribute : Attribute, IAuthenticationFilter, IFilter
    {
        /// <summary>
        /// Allows more than one instance on the same program element.
        /// </summary>
        public bool AllowMultiple => true;

        public Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            // The comparison uses ordinal string inequality against the framework's HTTPS scheme
            // constant.
            if (context.Request.RequestUri.Scheme != System.Uri.UriSchemeHttps)
            {
                HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    ReasonPhrase = StringTable.GetHttpsRequiredReason()
                };
                // Puts the same 403 response both on the action context and into the error result.
                context.ActionContext.Response = response;
                context.ErrorResult = new ResponseMessageResult(response);
            }

            return Task.FromResult<object>(null);
        }

        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            return Task.FromResult<object>(null);
        }
    }
}
