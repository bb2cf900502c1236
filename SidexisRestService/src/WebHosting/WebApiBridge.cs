using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;

namespace SidexisRestService.WebHosting
{
    /// <summary>
    /// Hands the requests of the app services' addresses from ASP.NET Core on to the Web API server of the app services'
    /// controllers, and writes its responses back.
    /// </summary>
    public class WebApiBridge
    {
        private readonly HttpMessageInvoker _invoker;

        public WebApiBridge(HttpServer server)
        {
            // disposeHandler is false, so disposing the invoker leaves the HttpServer running. The
            // caller owns the server.
            _invoker = new HttpMessageInvoker(server ?? throw new ArgumentNullException(nameof(server)), false);
        }

        public async Task InvokeAsync(HttpContext context)
        {
            using (var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), context.Request.GetEncodedUrl()))
            {
                // The request body is passed on as a stream and not buffered first.
                request.Content = new StreamContent(context.Request.Body);
                // Error details go to callers on this machine only (the configuration's LocalOnly policy).
                var remoteAddress = context.Connection.RemoteIpAddress;
                // This is evaluated only when Web API asks whether the request is local. An
                // unknown remote address counts as not local.
                request.Properties[HttpPropertyKeys.IsLocalKey] = new Lazy<bool>(() => remoteAddress != null && System.Net.IPAddress.IsLoopback(remoteAddress));
                foreach (var header in context.Request.Headers)
                {
                    // Content headers such as Content-Type are refused by the request's header
                    // collection. Those go onto the content's headers instead.
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value.ToArray()))
                    {
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value.ToArray());
                    }
                }

                using (var response = await _invoker.SendAsync(request, context.RequestAborted).ConfigureAwait(false))
                {
                    // The status and headers are set before the body is copied, because they
                    // cannot be changed once the body has started.
                    context.Response.StatusCode = (int)response.StatusCode;
                    // Transfer-Encoding is left out because Kestrel chooses the response's framing
                    // itself.
                    foreach (var header in response.Headers.Where(h => !string.Equals(h.Key, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase)))
                    {
                        context.Response.Headers[header.Key] = header.Value.ToArray();
                    }

                    if (response.Content != null)
                    {
                        foreach (var header in response.Content.Headers)
                        {
                            context.Response.Headers[header.Key] = header.Value.ToArray();
                        }

                        await response.Content.CopyToAsync(context.Response.Body).ConfigureAwait(false);
                    }
                }
            }
        }
    }
}
