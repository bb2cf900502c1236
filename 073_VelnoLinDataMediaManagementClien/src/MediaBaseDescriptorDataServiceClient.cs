using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Client;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <summary>
    /// HTTP client of the media descriptor data service. Reading by key or guid, saving and deleting are the data
    /// service base's; the whole list and the lookup by logical name go to the service's actions
    /// ("MediaBaseDescriptorDataService/[action]"). Each operation has an async form that sends the request and a
    /// blocking form that runs it synchronously.
    /// </summary>
    public class MediaBaseDescriptorDataServiceClient : DataServiceClientBase<MediaBaseDescriptorDto>, IMediaBaseDescriptorDataService
    {
        public MediaBaseDescriptorDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService)
            : base(configuration, loggerService)
        {
        }

        public override string ServiceName => "MediaBaseDescriptorDataService";

        public IList<MediaBaseDescriptorDto> GetAll()
            => AsyncExtensions.CallSynchronous(cancellationToken => GetAllAsync(cancellationToken));

        /// <summary>
        /// Every stored descriptor; no body (none stored) gives an empty list.
        /// </summary>
        public async Task<IList<MediaBaseDescriptorDto>> GetAllAsync(CancellationToken cancellationToken)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, $"{ServiceName}/GetAll");

            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            return await response.GetContentResultAsync<List<MediaBaseDescriptorDto>>(Serializer).ConfigureAwait(false) ?? new List<MediaBaseDescriptorDto>();
        }

        public MediaBaseDescriptorDto GetByLogicalName(string logicalName)
            => AsyncExtensions.CallSynchronous(cancellationToken => GetByLogicalNameAsync(logicalName, cancellationToken));

        /// <summary>
        /// The descriptor of the logical name; no body (none stored) gives null.
        /// </summary>
        public async Task<MediaBaseDescriptorDto> GetByLogicalNameAsync(string logicalName, CancellationToken cancellationToken)
        {
            Assertion.IsTrue(!string.IsNullOrEmpty(logicalName), "The logicalName must not be empty.");

            using var request = new HttpRequestMessage(HttpMethod.Get, $"{ServiceName}/GetByLogicalName/{Uri.EscapeDataString(logicalName)}");

            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            return await response.GetContentResultAsync<MediaBaseDescriptorDto>(Serializer).ConfigureAwait(false);
        }
    }
}
