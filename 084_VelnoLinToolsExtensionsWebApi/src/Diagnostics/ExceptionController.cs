/*
 * Turns an unhandled exception, as recorded by the exception-handling middleware, into an RFC 7807
 * problem-details response with status 500. Exception type, message and stack trace are exposed
 * only when the hosting environment reports Development; otherwise just a generic title and the
 * original request path are returned.
 */
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace VelnoLin.Tools.Extensions.WebApi.Diagnostics
{
    /// <summary>
    /// A controller to handle errors to serve more dependable responses than the default .NET API.
    /// </summary>
    [ApiController]
    public class ExceptionController : ControllerBase
    {
        /// <summary>
        /// An error handler for web requests.
        /// </summary>
        /// <response code="500">Server Error</response>
        [Route("/error")]
        [ApiExplorerSettings(IgnoreApi = true)]
        public ActionResult Error()
        {
            // Null when /error is requested directly rather than re-executed by the middleware;
            // the body then carries no path or exception details.
            var context = HttpContext.Features.Get<IExceptionHandlerPathFeature>();
            var error = context?.Error;
            var environment = HttpContext.RequestServices?.GetService(typeof(IHostingEnvironment)) as IHostingEnvironment;
            // A missing environment service counts as non-development, keeping details hidden.
            var includeDetails = environment != null && environment.IsDevelopment();

            var response = new ProblemDetails
            {
                Status = StatusCodes.Status500InternalServerError,
                Instance = context?.Path,
                Type = includeDetails ? error?.GetType().Name : null,
                Title = includeDetails ? error?.Message : "An unexpected error occurred.",
                Detail = includeDetails ? error?.StackTrace : null
            };

            return new ObjectResult(response)
            {
                StatusCode = response.Status,
                ContentTypes =
                {
                    "application/problem+json" // RFC 7807 standard
                }
            };
        }
    }
}
