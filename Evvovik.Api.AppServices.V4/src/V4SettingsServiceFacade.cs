using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Api.AppServices.V4
{
    /// <summary>
    /// Version 4 of the settings service: a global setting of the program's configuration store, as the document it
    /// was stored as (e.g. "LegacyInterfacesConfiguration", which the SIDEXIS link server reads).
    /// </summary>
    [RoutePrefix("v4/settings")]
    public class V4SettingsServiceFacade : ApiController
    {
        private readonly IOwsCategorizedConfiguration _configuration;

        public V4SettingsServiceFacade(IOwsCategorizedConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// The stored document of the setting <paramref name="name"/>; 404 when none is stored.
        /// </summary>
        [HttpGet]
        [Route("{name}")]
        public HttpResponseMessage Get(string name)
        {
            var stream = _configuration.TryLoadGlobalConfigurationFor(name);
            if (stream == null)
            {
                return Request.CreateErrorResponse(HttpStatusCode.NotFound, $"No setting '{name}' is stored.");
            }

            var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(stream) };
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/xml");
            return response;
        }
    }
}
