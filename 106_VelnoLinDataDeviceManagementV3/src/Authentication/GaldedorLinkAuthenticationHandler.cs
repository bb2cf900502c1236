// Stands in for the "GaldedorLink" authentication scheme that the device service's controller demands
// ([Authorize(AuthenticationSchemes = "GaldedorLink")]); no part holds the scheme's handler. A plain sign-in: a request
// that reached the server over TLS is authenticated, under the subject of the client certificate it presented (else
// under the scheme's name); any other request is challenged (401) or forbidden (403).
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

namespace VelnoLin.Data.DeviceManagement.V3.Authentication
{
    public class GaldedorLinkAuthenticationHandler : IAuthenticationHandler
    {
        public const string SchemeName = "GaldedorLink";

        private AuthenticationScheme _scheme;
        private HttpContext _context;

        public Task InitializeAsync(AuthenticationScheme scheme, HttpContext context)
        {
            _scheme = scheme;
            _context = context;
            return Task.CompletedTask;
        }

        public Task<AuthenticateResult> AuthenticateAsync()
        {
            if (!_context.Request.IsHttps)
            {
                return Task.FromResult(AuthenticateResult.NoResult());
            }

            var clientCertificate = _context.Features.Get<ITlsConnectionFeature>()?.ClientCertificate;
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, clientCertificate?.Subject ?? _scheme.Name) }, _scheme.Name);
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), _scheme.Name)));
        }

        public Task ChallengeAsync(AuthenticationProperties properties)
        {
            _context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return Task.CompletedTask;
        }

        public Task ForbidAsync(AuthenticationProperties properties)
        {
            _context.Response.StatusCode = StatusCodes.Status403Forbidden;
            return Task.CompletedTask;
        }
    }
}
