using System.IO;
using System.Net;
using System.Threading.Tasks;
using SidexisLinkSidexisClient.Client;

namespace SidexisLinkSidexisClient.Api
{
    /// <summary>
    /// The body of a file request and its status code.
    /// </summary>
    public class GetFileResult
    {
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// The body in memory (a <see cref="MemoryStream"/>, at position 0; empty when there is none).
        /// </summary>
        public Stream Stream { get; set; }
    }

    /// <summary>
    /// Downloads files (images, previews, settings) from the app services by their full URI.
    /// </summary>
    public class FileApi
    {
        private readonly ApiClient _client;

        public FileApi(string basePath)
        {
            _client = new ApiClient(basePath);
        }

        /// <summary>
        /// Reads the file; an error status is returned in the result, not thrown.
        /// </summary>
        public async Task<GetFileResult> GetFile(string requestUri)
        {
            using (var response = await _client.GetRawAsync(requestUri).ConfigureAwait(false))
            {
                var stream = new MemoryStream();
                if (response.Content != null)
                {
                    await response.Content.CopyToAsync(stream).ConfigureAwait(false);
                    stream.Position = 0;
                }

                return new GetFileResult { StatusCode = response.StatusCode, Stream = stream };
            }
        }
    }
}
