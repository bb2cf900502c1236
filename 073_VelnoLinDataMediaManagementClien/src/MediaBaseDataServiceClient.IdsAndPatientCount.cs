/*
 * Sends two requests to the remote service named by ServiceName through the shared HttpClient and
 * Serializer. GetIds posts a serialized query and reads back a list of ids, while
 * GetCountByPatientId sends a GET with the patient id in the query string and reads back one
 * number. Each request and response is disposed once its result has been read.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Client;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.WebApi;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using Microsoft.AspNetCore.WebUtilities;

namespace VelnoLin.Data.MediaManagement.Client
{
    public partial class MediaBaseDataServiceClient : DataServiceClientBase<MediaBaseDto>, IMediaBaseDataService
    {
        public async Task<IEnumerable<int>> GetIds(QueryList predicate, CancellationToken cancellationToken)
        {
            // Prepare query and build request.
            var uri = $"{ServiceName}/GetIds";
            using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
            {
                // The predicate travels in the request body, which is why this call uses POST
                // rather than a query string.
                request.Content = Serializer.SerializeToStreamContent(predicate);

                // Get data.
                using (var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
                {
                    return await response.GetContentResultAsync<IEnumerable<int>>(Serializer).ConfigureAwait(false);
                }
            }
        }

        public async Task<int> GetCountByPatientId(int patientId, CancellationToken cancellationToken)
        {
            var uri = $"{ServiceName}/Count";

            // Construct the final URL
            var finalUrl = QueryHelpers.AddQueryString(uri, "patientId", patientId.ToString());

            // Create the request message with the query string
            using (var request = new HttpRequestMessage(HttpMethod.Get, finalUrl))
            {
                // Get data.
                using (var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
                {
                    // The response content is fully buffered (ResponseContentRead), so it can be
                    // deserialized before the response is disposed.
                    return await response.GetContentResultAsync<int>(Serializer).ConfigureAwait(false);
                }
            }
        }
    }
}
