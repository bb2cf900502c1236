using Microsoft.AspNetCore.WebUtilities;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.ChunkManagement.Client
{
    /// <summary>
    /// HTTP client of the chunk service (the ChunkService controller of the data services). Every request path is
    /// "ChunkService/ACTION" relative to the configured base address, the chunk addressed by the "virtualPath" query
    /// parameter. A failed request raises <see cref="WebApiException"/> (a missing chunk on load: status 404). The
    /// blocking forms run the async ones through <see cref="AsyncExtensions"/>.
    /// </summary>
    public class ChunkServiceClient : ClientBase, IChunkService
    {
        /// <summary>
        /// The buffer the caller's stream is copied to the request with (128 KiB, as for the other stream uploads).
        /// </summary>
        private const int UploadBufferSize = 131072;

        private readonly string _serviceName;

        /// <summary>
        /// Establishes an HTTP connection to the chunk service.
        /// </summary>
        /// <param name="configuration">The HTTP configuration rules to use for the connection.</param>
        /// <param name="loggerService">Where to log connection errors.</param>
        public ChunkServiceClient(IClientConfiguration configuration, ILoggerService loggerService) : base(configuration, loggerService)
        {
            // The route name of the service's controller.
            _serviceName = "ChunkService";
        }

        /// <inheritdoc />
        public override string ServiceName => _serviceName;

        /// <inheritdoc />
        public string GetVirtualPath(DtoBase dto)
        {
            return AsyncExtensions.CallSynchronous<DtoBase, string>(GetVirtualPathAsync, dto);
        }

        /// <inheritdoc />
        public async Task<string> GetVirtualPathAsync(DtoBase body, CancellationToken cancellationToken)
        {
            if (body == null)
                throw new ArgumentNullException(nameof(body));

            using var httpRequest = new HttpRequestMessage(HttpMethod.Post, $"{ServiceName}/VirtualPath");
            httpRequest.Content = Serializer.SerializeToStreamContent(body);

            using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            return await response.GetContentResultAsync<string>(Serializer).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public void Save(string virtualPath, Stream data)
        {
            AsyncExtensions.CallSynchronous(cancellationToken => SaveAsync(virtualPath, data, cancellationToken));
        }

        /// <inheritdoc />
        public async Task SaveAsync(string virtualPath, Stream data, CancellationToken cancellationToken)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            using var httpRequest = new HttpRequestMessage(HttpMethod.Post, GetRequestPath("Save", virtualPath));
            // The stream is sent from its current position and stays open: it is the caller's to dispose.
            httpRequest.Content = new CallerStreamContent(data);

            using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public Stream Load(string virtualPath)
        {
            return AsyncExtensions.CallSynchronous<string, Stream>(LoadAsync, virtualPath);
        }

        /// <inheritdoc />
        public async Task<Stream> LoadAsync(string virtualPath, CancellationToken cancellationToken)
        {
            using var httpRequest = new HttpRequestMessage(HttpMethod.Get, GetRequestPath("Load", virtualPath));

            // Only the headers are awaited, so a large chunk is read from the connection as the caller reads the
            // stream; disposing the returned stream disposes the response.
            var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
            try
            {
                var stream = await response.GetContentStreamAsync(Serializer).ConfigureAwait(false);
                if (stream != null)
                {
                    return stream;
                }

                // An empty chunk has no body; the caller still gets a stream.
                response.Dispose();
                return new MemoryStream(new byte[0], false);
            }
            catch
            {
                response.Dispose();
                throw;
            }
        }

        /// <inheritdoc />
        public bool Exists(string virtualPath)
        {
            return AsyncExtensions.CallSynchronous<string, bool>(ExistsAsync, virtualPath);
        }

        /// <inheritdoc />
        public async Task<bool> ExistsAsync(string virtualPath, CancellationToken cancellationToken)
        {
            using var httpRequest = new HttpRequestMessage(HttpMethod.Get, GetRequestPath("Exists", virtualPath));
            using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            return await response.GetContentResultAsync<bool>(Serializer).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public long GetSize(string virtualPath)
        {
            return AsyncExtensions.CallSynchronous<string, long>(GetSizeAsync, virtualPath);
        }

        /// <inheritdoc />
        public async Task<long> GetSizeAsync(string virtualPath, CancellationToken cancellationToken)
        {
            using var httpRequest = new HttpRequestMessage(HttpMethod.Get, GetRequestPath("Size", virtualPath));
            using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            return await response.GetContentResultAsync<long>(Serializer).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public void Delete(string virtualPath)
        {
            AsyncExtensions.CallSynchronous<string>(DeleteAsync, virtualPath);
        }

        /// <inheritdoc />
        public async Task DeleteAsync(string virtualPath, CancellationToken cancellationToken)
        {
            using var httpRequest = new HttpRequestMessage(HttpMethod.Post, GetRequestPath("Delete", virtualPath));
            using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            await response.ThrowOnErrorStatusCodeAsync(Serializer).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public ulong GetAvailableSpaceInPData()
        {
            return AsyncExtensions.CallSynchronous<ulong>(GetAvailableSpaceInPDataAsync);
        }

        /// <inheritdoc />
        public async Task<ulong> GetAvailableSpaceInPDataAsync(CancellationToken cancellationToken)
        {
            using var httpRequest = new HttpRequestMessage(HttpMethod.Get, $"{ServiceName}/AvailableSpaceInPData");
            using var response = await HttpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            return await response.GetContentResultAsync<ulong>(Serializer).ConfigureAwait(false);
        }

        /// <summary>
        /// "ChunkService/ACTION?virtualPath=..." with the path percent-encoded, so separators and spaces in it reach
        /// the service unchanged.
        /// </summary>
        private string GetRequestPath(string action, string virtualPath)
        {
            if (virtualPath == null)
                throw new ArgumentNullException(nameof(virtualPath));

            return QueryHelpers.AddQueryString($"{ServiceName}/{action}", nameof(virtualPath), virtualPath);
        }

        /// <summary>
        /// A request body read from the caller's stream, from its current position, that leaves the stream open when
        /// the request is disposed (a <see cref="StreamContent"/> would dispose it).
        /// </summary>
        private sealed class CallerStreamContent : HttpContent
        {
            private readonly Stream _data;

            public CallerStreamContent(Stream data)
            {
                _data = data;
                Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
            }

            protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                return _data.CopyToAsync(stream, UploadBufferSize);
            }

            protected override bool TryComputeLength(out long length)
            {
                // A stream of unknown length goes out chunked.
                if (_data.CanSeek)
                {
                    length = Math.Max(0, _data.Length - _data.Position);
                    return true;
                }

                length = 0;
                return false;
            }
        }
    }
}
