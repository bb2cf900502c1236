/*
 * Runs two lookups against the media base data service from a QueryList predicate: one asks
 * whether a matching medium exists, the other fetches matching Guids. Each serializes the
 * predicate into the body of a POST to a route under ServiceName, sends it through the shared
 * HttpClient, and decodes the reply with the same Serializer.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Client;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <inheritdoc cref="IMediaBaseDataService" />
    public partial class MediaBaseDataServiceClient : DataServiceClientBase<MediaBaseDto>, IMediaBaseDataService
    {
        /// <inheritdoc />
        public async Task<bool> DoesMediumExist(QueryList predicate, CancellationToken cancellationToken)
        {
            using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, ServiceName + "/DoesMediumExist");
            // The predicate travels as serialized body content, which is why the request is a
            // POST.
            request.Content = Serializer.SerializeToStreamContent(predicate);

            using HttpResponseMessage response = await this.HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            // With ResponseContentRead, SendAsync finishes only after the whole body is buffered,
            // so decoding the boolean reads from memory.
            return await response.GetContentResultAsync<bool>(Serializer).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<Guid>> GetGuids(QueryList predicate, CancellationToken cancellationToken)
        {
            using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, ServiceName + "/GetGuids");
            request.Content = Serializer.SerializeToStreamContent(predicate);

            using HttpResponseMessage response = await this.HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            // The awaited read completes inside the using scope, so the response is disposed only
            // after the Guid collection has been decoded.
            return await response.GetContentResultAsync<IEnumerable<Guid>>(Serializer).ConfigureAwait(false);
        }
    }
}
