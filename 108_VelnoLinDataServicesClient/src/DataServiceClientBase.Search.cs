using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Data.Services.Client
{
    public abstract partial class DataServiceClientBase<TDto>
    {
        /// <summary>
        /// One page of the records matching <paramref name="query"/>, posted in the body to the service's
        /// <paramref name="action"/> with the paging in the query string; no body (none found) gives an empty list.
        /// </summary>
        protected async Task<IList<TDto>> SearchAsync(string action, object query, int pageSize, int pageIndex, bool includeDeleted, CancellationToken cancellationToken)
        {
            Assertion.IsTrue(pageSize >= 0, "The pageSize must not be negative.");
            Assertion.IsTrue(pageIndex >= 0, "The pageIndex must not be negative.");

            var queryParams = new Dictionary<string, string>
            {
                ["pageSize"] = pageSize.ToString(CultureInfo.InvariantCulture),
                ["pageIndex"] = pageIndex.ToString(CultureInfo.InvariantCulture),
                ["includeDeleted"] = includeDeleted.ToString(),
            };

            using var request = new HttpRequestMessage(HttpMethod.Post, QueryHelpers.AddQueryString($"{ServiceName}/{action}", queryParams));
            request.Content = Serializer.SerializeToStreamContent(query);

            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            return await response.GetContentResultAsync<List<TDto>>(Serializer).ConfigureAwait(false) ?? new List<TDto>();
        }
    }
}
