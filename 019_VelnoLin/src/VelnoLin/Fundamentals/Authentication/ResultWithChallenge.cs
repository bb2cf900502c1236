/*
 * Wraps another action result and runs it first. Only when the resulting response is 401 does it
 * add a WWW-Authenticate header, using the string-table authentication type as the scheme and the
 * constructor's realm text as the parameter. Any other status passes through unchanged.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Resources;

namespace VelnoLin.Fundamentals.Authentication
{
    public class ResultWithChallenge : IHttpActionResult
    {
        private readonly IHttpActionResult next;
        private readonly string realm;

        public ResultWithChallenge(IHttpActionResult next, string realm)
        {
            this.next = next;
            this.realm = realm;
        }

        public async Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await next.ExecuteAsync(cancellationToken);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Adds to any WWW-Authenticate values the response already holds.
                response.Headers.WwwAuthenticate.Add(new AuthenticationHeaderValue(StringTable.GetAuthenticationType(), realm));
            }

            return response;
        }
    }
}
