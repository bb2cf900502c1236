/*
 * Runs media searches against a remote data service over HTTP and returns the matches as lists of
 * MediaBaseDto. Both methods serialize the request body with the shared Serializer and post it
 * through the shared HttpClient. Each buffers the full response and deserializes it with the same
 * Serializer. Only SearchAsync checks its arguments and adds paging to the URL.
 */
namespace VelnoLin.Data.MediaManagement.Client
{
    using VelnoLin.Data.Dto;
    using VelnoLin.Data.MediaManagement.Contracts;
    using VelnoLin.Data.Services.Client;
    using VelnoLin.Data.Services.Contracts.Base;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Tools.Assertions;
    using VelnoLin.Tools.Extensions.Query;
    using VelnoLin.Tools.Extensions.WebApi;
    using VelnoLin.Tools.Extensions.WebApi.Serialization;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.WebUtilities;
    
    public partial class MediaBaseDataServiceClient : DataServiceClientBase<MediaBaseDto>, IMediaBaseDataService, IDataServiceBase<MediaBaseDto>
    {
        public async Task<IList<MediaBaseDto>> SearchAsync(
            QueryList queryList,
            int pageIndex,
            int pageSize,
            CancellationToken cancellationToken = default)
        {
            Assertion.NotNull(queryList, nameof (queryList));
            // The conditions require non-negative values, so zero passes for both pageIndex and
            // pageSize.
            ArgumentAssert.InRange(pageIndex >= 0, pageIndex, nameof (pageIndex), "Invalid page index");
            ArgumentAssert.InRange(pageSize >= 0, pageSize, nameof (pageSize), "Invalid page size");
            Dictionary<string, string> values = new Dictionary<string, string>()
            {
                {
                    "pageSize",
                    pageSize.ToString()
                },
                {
                    "pageIndex",
                    pageIndex.ToString()
                }
            };
            // AddQueryString encodes the values and appends them after "?"; for example,
            // ServiceName "media" with pageIndex 2 and pageSize 20 gives
            // "media/Search?pageSize=20&pageIndex=2".
            string url = QueryHelpers.AddQueryString(this.ServiceName + "/Search", values);
            using (HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, url))
            {
                req.Content = this.Serializer.SerializeToStreamContent<QueryList>(queryList);
                // ResponseContentRead buffers the whole body before SendAsync completes. The
                // result must be read inside this using block, because the response is disposed as
                // soon as the block ends.
                using (HttpResponseMessage response = await this.HttpClient.SendAsync(req, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
                {
                    return await response.GetContentResultAsync<List<MediaBaseDto>>(this.Serializer).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Unlike SearchAsync, orderKeys goes straight to the serializer with no null check and no
        /// paging, so every match comes back in a single list.
        /// </summary>
        public async Task<IList<MediaBaseDto>> SearchByOrderKeysAsync(
            IList<int> orderKeys,
            CancellationToken cancellationToken = default)
        {
            using (HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Post, this.ServiceName + "/SearchByOderIds"))
            {
                req.Content = this.Serializer.SerializeToStreamContent<IList<int>>(orderKeys);
                using (HttpResponseMessage response = await this.HttpClient.SendAsync(req, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
                {
                    return await response.GetContentResultAsync<List<MediaBaseDto>>(this.Serializer).ConfigureAwait(false);
                }
            }
        }
    }
}
