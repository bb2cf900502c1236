using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <summary>
    /// HTTP client of the viewset data service ("ViewsetDataService/[action]"): reads and stores the viewset template
    /// configuration.
    /// </summary>
    public class ViewsetDataServiceClient : ClientBase, IViewsetDataService
    {
        public ViewsetDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService)
            : base(configuration, loggerService)
        {
        }

        /// <summary>
        /// This name is also the route prefix. It must equal the route of
        /// ViewsetDataServiceController, which ASP.NET Core takes from the class name without its
        /// "Controller" suffix.
        /// </summary>
        public override string ServiceName => "ViewsetDataService";

        public ViewsetTemplateConfiguration GetTemplateConfiguration()
            => AsyncExtensions.CallSynchronous<ViewsetTemplateConfiguration>(GetTemplateConfigurationAsync);

        /// <summary>
        /// The stored configuration, or null (no body) when none is stored yet.
        /// </summary>
        public async Task<ViewsetTemplateConfiguration> GetTemplateConfigurationAsync(CancellationToken cancellationToken = default)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, $"{ServiceName}/GetTemplateConfiguration");
            // ResponseContentRead buffers the whole body before SendAsync returns. The response is
            // disposed only after the content below has been read.
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);

            return await response.GetContentResultAsync<ViewsetTemplateConfiguration>(Serializer).ConfigureAwait(false);
        }

        public void SaveTemplateConfiguration(ViewsetTemplateConfiguration configuration)
            => AsyncExtensions.CallSynchronous<ViewsetTemplateConfiguration>(SaveTemplateConfigurationAsync, configuration, default);

        public async Task SaveTemplateConfigurationAsync(ViewsetTemplateConfiguration configuration, CancellationToken cancellationToken = default)
        {
            // The check runs before any request is built, so a null configuration never reaches
            // the network.
            Assertion.NotNull(configuration, nameof(configuration));

            using var request = new HttpRequestMessage(HttpMethod.Post, $"{ServiceName}/SaveTemplateConfiguration");
            // The request owns this content and disposes it together with itself at the end of the
            // method.
            request.Content = Serializer.SerializeToStreamContent(configuration);
            using var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);

            await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
        }
    }
}
