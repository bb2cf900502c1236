using System.Net.Http;

namespace VelnoLin.Tools.Extensions.Communication
{
    /// <summary>
    /// Tells the web API hosts the address their clients reach them under, so that the URLs they
    /// hand out (media lists, downloads) point back to the same host.
    /// </summary>
    public interface IWebApiAddressResolver
    {
        /// <summary>
        /// The base address (scheme, host, port and host path, without a trailing slash) of the
        /// host that received <paramref name="request"/>.
        /// </summary>
        string GetBaseAddress(HttpRequestMessage request);
    }
}
