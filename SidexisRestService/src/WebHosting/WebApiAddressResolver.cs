using System;
using System.Net.Http;
using System.Web.Http;
using VelnoLin.Tools.Extensions.Communication;

namespace SidexisRestService.WebHosting
{
    /// <summary>
    /// The address a Web API request reached the server under: its scheme, host and port, and the virtual path root of
    /// the Web API server that received it.
    /// </summary>
    public class WebApiAddressResolver : IWebApiAddressResolver
    {
        public string GetBaseAddress(HttpRequestMessage request)
        {
            if (request?.RequestUri == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var root = request.GetRequestContext()?.VirtualPathRoot ?? request.GetConfiguration()?.VirtualPathRoot ?? "/";
            return request.RequestUri.GetLeftPart(UriPartial.Authority) + root.TrimEnd('/');
        }
    }
}
