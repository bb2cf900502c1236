using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SidexisLinkSidexisClient.Client
{
    /// <summary>
    /// Sends GET requests to the app services below a base path and reads JSON answers; a status
    /// other than success throws an <see cref="ApiException"/>.
    /// </summary>
    public class ApiClient
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        public ApiClient(string basePath)
        {
            BasePath = (basePath ?? throw new ArgumentNullException(nameof(basePath))).TrimEnd('/');
        }

        public string BasePath { get; }

        /// <summary>
        /// The URI of a path below the base path with the query parameters that have a value.
        /// </summary>
        public string BuildUri(string path, IEnumerable<KeyValuePair<string, string>> queryParameters = null)
        {
            var uri = BasePath + path;
            var query = (queryParameters ?? Enumerable.Empty<KeyValuePair<string, string>>())
                .Where(parameter => parameter.Value != null)
                .Select(parameter => Uri.EscapeDataString(parameter.Key) + "=" + Uri.EscapeDataString(parameter.Value))
                .ToList();
            return query.Count == 0 ? uri : uri + "?" + string.Join("&", query);
        }

        public async Task<T> GetAsync<T>(string uri)
        {
            using (var response = await HttpClient.GetAsync(uri).ConfigureAwait(false))
            {
                var content = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    throw new ApiException((int)response.StatusCode, $"Error calling {uri}: {response.ReasonPhrase}", content);
                }

                return JsonConvert.DeserializeObject<T>(content);
            }
        }

        public async Task<HttpResponseMessage> GetRawAsync(string uri)
        {
            return await HttpClient.GetAsync(uri).ConfigureAwait(false);
        }
    }
}
