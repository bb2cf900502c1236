/*
 * Wraps a stream as HTTP content labelled as generic binary data.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace VelnoLin.Tools.Extensions.WebApi;

public static class StreamExtensions
{
    /// <summary>
    /// The default buffer is 128 KiB. The stream is read from its current position, so callers
    /// rewind it first.
    /// </summary>
    public static StreamContent CreateStreamContent(this Stream stream, int bufferSize = 131072)
    {
        var streamContent = new StreamContent(stream, bufferSize);
        
        streamContent.Headers.ContentType = 
            MediaTypeHeaderValue.Parse("application/octet-stream");
        
        return streamContent;
    }
}
