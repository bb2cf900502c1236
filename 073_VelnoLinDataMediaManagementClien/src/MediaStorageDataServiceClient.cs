/*
 * Sends media records and preview images to a remote media storage service over HTTP, using the
 * HttpClient and Serializer inherited from ClientBase. SaveAsync builds a multipart form from an
 * IMediaStorageInfo and posts it to the Save route. The form holds the serialized media DTO, the
 * original file, and the preview image when there is one. SavePreviewImageAsync puts a raw image
 * stream to SavePreviewImage, with the medium and patient GUIDs in the query string. Both routes
 * are prefixed with ServiceName, and both read the whole response and deserialize it through
 * GetContentResultAsync.
 */
using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.MediaManagement.Client
{
    /// <summary>
    /// HTTP client implementation for Media Storage Data RESTful CRUD operations.
    /// </summary>
    public class MediaStorageDataServiceClient : ClientBase, IMediaStorageDataService
    {
        private readonly string _serviceName;

        /// <summary>
        /// Establishes an HTTP connection to a Media Storage Data RESTful service.
        /// </summary>
        /// <param name="configuration">The HTTP configuration rules to use for the connection.</param>
        /// <param name="loggerService">Where to log connection errors.</param>
        public MediaStorageDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService) : base(configuration, loggerService)
        {
            // This fixed name becomes the first path segment of every request URL, for example
            // "MediaStorageDataService/Save".
            _serviceName = "MediaStorageDataService";
        }

        /// <inheritdoc />
        public override string ServiceName => _serviceName;
        
        /// <inheritdoc/>
        public async Task<MediaBaseDto> SaveAsync(IMediaStorageInfo mediaStorageDto, CancellationToken cancellationToken)
        {
            if (mediaStorageDto == null)
                throw new ArgumentNullException(nameof(mediaStorageDto));

            using var httpRequest = new HttpRequestMessage(HttpMethod.Post, $"{ServiceName}/Save");

            // The multipart content and its parts are disposed when the method returns, after the
            // response has been read.
            using var httpContent = await CreateHttpContentAsync(mediaStorageDto, cancellationToken).ConfigureAwait(false);
            httpRequest.Content = httpContent;

            // ResponseContentRead buffers the whole body before SendAsync completes, so the result
            // can be deserialized straight away.
            using var httpResponse = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            return await httpResponse.GetContentResultAsync<MediaBaseDto>(Serializer).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<string> SavePreviewImageAsync(Guid mediumGuid, Stream previewImageStream, Guid patientGuid, CancellationToken cancellationToken)
        {
            if (previewImageStream == null)
                throw new FenterixInvalidArgumentException("A preview image stream is required for saving a preview image.");

            // Query keys are taken from the parameter names, giving
            // "?mediumGuid=...&patientGuid=...". Renaming either parameter changes what the
            // service receives.
            var requestUrl = QueryHelpers.AddQueryString($"{ServiceName}/SavePreviewImage", new Dictionary<string, string>
            {
                { nameof(mediumGuid), mediumGuid.ToString() },
                { nameof(patientGuid), patientGuid.ToString() }
            });

            using var httpRequest = new HttpRequestMessage(HttpMethod.Put, requestUrl);
            // The caller's stream is sent as the request body as it is.
            httpRequest.Content = previewImageStream.CreateStreamContent();

            using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            return await response.GetContentResultAsync<string>(Serializer).ConfigureAwait(false);
        }

        /// <summary>
        /// Create MultiPartFormDataContent, representing the MediaBaseDto.
        /// </summary>
        private async Task<MultipartFormDataContent> CreateHttpContentAsync(IMediaStorageInfo mediaStorageInfo, CancellationToken cancellationToken)
        {
            MultipartFormDataContent httpContent = new MultipartFormDataContent();

            // The DTO is fetched first and serialized into a part named "MediaDto". Part names
            // must match the names the service reads.
            var mediaDto = await mediaStorageInfo.GetMediaDtoAsync(cancellationToken).ConfigureAwait(false);

            // Serialize JSON to StreamContent.
            var jsonStreamContent = Serializer.SerializeToStreamContent(mediaDto);
            httpContent.Add(jsonStreamContent, "MediaDto");

            // Add original file to the multipart
            var originalMediaData = await mediaStorageInfo.GetOriginalMediaAsync(cancellationToken).ConfigureAwait(false);
            var originalStreamContent = originalMediaData.Data.CreateStreamContent();
            // The part is named after the OriginalMediaData property, and the media extension is
            // passed as its file name argument.
            httpContent.Add(originalStreamContent, nameof(IMediaStorageInfo.OriginalMediaData), originalMediaData.Extension);

            // Add preview image to the multipart
            var previewMediaData = await mediaStorageInfo.TryGetPreviewMediaAsync(cancellationToken).ConfigureAwait(false);
			// The preview is optional. When TryGetPreviewMediaAsync returns null, the form carries
			// only the DTO part and the original part.
			if (previewMediaData != null)
			{
				var previewStreamContent = previewMediaData.Data.CreateStreamContent();
				httpContent.Add(previewStreamContent, nameof(IMediaStorageInfo.PreviewMediaData), previewMediaData.Extension);
			}

            return httpContent;
        }
    }
}
