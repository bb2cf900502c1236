/*
 * Marks media for deletion on a remote service with body-less PUT requests, either for one medium
 * or for all media of one patient. Both methods build a route from ServiceName and a query
 * parameter, send it on the shared HttpClient, and pass the response to
 * ThrowOnErrorStatusCodeAsync with the shared Serializer.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Client;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using Microsoft.AspNetCore.WebUtilities;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <inheritdoc />
    public partial class MediaBaseDataServiceClient : DataServiceClientBase<MediaBaseDto>, IMediaBaseDataService
    {
        public async Task AddDeletionTagByMediaIdAsync(int mediumId, CancellationToken cancellationToken)
        {
            // For mediumId 42, AddQueryString yields "{ServiceName}/AddDeletionTag?mediumId=42".
            var route = QueryHelpers.AddQueryString($"{ServiceName}/AddDeletionTag", "mediumId", mediumId.ToString());

            // ResponseHeadersRead completes once headers arrive, so the body stays unbuffered; the
            // using blocks dispose the response and release its connection.
            using (var request = new HttpRequestMessage(HttpMethod.Put, route))
            using (var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
            {
                // The status check is awaited inside the using block, so it runs while the
                // response is still undisposed.
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
            }
        }

        public async Task AddDeletionTagByPatientIdAsync(int patientId, CancellationToken cancellationToken)
        {
            // Same PUT shape as the per-medium call, but the query key is patientId and the route
            // is AddDeletionTagForPatientMedia.
            var route = QueryHelpers.AddQueryString($"{ServiceName}/AddDeletionTagForPatientMedia", "patientId", patientId.ToString());

            using (var request = new HttpRequestMessage(HttpMethod.Put, route))
            using (var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
            {
                await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
            }
        }
    }
}
