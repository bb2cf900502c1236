/*
 * Calls two remote media-service operations over HTTP POST, each addressed by the service name
 * followed by the operation name. Both send through the shared HttpClient, wait until the whole
 * response body is read, and turn it into a typed result with the shared Serializer; only the
 * order-id lookup sends a body.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Client;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <summary>
    /// Media DataService client.
    /// </summary>
    public partial class MediaBaseDataServiceClient : DataServiceClientBase<MediaBaseDto>, IMediaBaseDataService
    {
        /// <inheritdoc />
        public async Task<IList<MediaBaseDto>> TryGetAvailable(CancellationToken cancellationToken = default)
        {
            // The request carries no content; the route alone selects the operation.
            var request = new HttpRequestMessage(HttpMethod.Post, $"{ServiceName}/TryGetAvailable");

            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            return await response.GetContentResultAsync<IList<MediaBaseDto>>(Serializer).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<int?> TryGetOrderIdByGuid(System.Guid mediumGuid, CancellationToken cancellationToken = default)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, $"{ServiceName}/TryGetOrderIdByGuid");
            // The Guid is written with the same Serializer that later reads the reply.
            request.Content = Serializer.SerializeToStreamContent(mediumGuid);

            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            // The reply is read as a nullable int.
            return await response.GetContentResultAsync<int?>(Serializer).ConfigureAwait(false);
        }
    }
}
