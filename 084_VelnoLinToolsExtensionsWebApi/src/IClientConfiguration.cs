using VelnoLin.Tools.Extensions.WebApi.Serialization;
using System.Net.Http;

namespace VelnoLin.Tools.Extensions.WebApi
{
    /// <summary>
    /// Has a persistable Http client configuration, and can reconfigure itself.
    /// </summary>
    public interface IClientConfiguration
    {
        /// <summary>
        /// Configures the local <see cref="HttpClient"/> with a given configuration.
        /// </summary>
        void ConfigureHttpClient(System.Action<HttpClient> httpClientConfiguration);

        /// <summary>
        /// The http client configured by this type.
        /// </summary>
        HttpClient HttpClient { get; }

        /// <summary>
        /// The request content serializer.
        /// </summary>
        ISerializer Serializer { get; set; }
    }
}
