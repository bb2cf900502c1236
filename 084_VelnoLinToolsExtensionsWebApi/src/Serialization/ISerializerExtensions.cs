/*
 * Adds helpers that pick a serializer by content type and wrap its output as HTTP content whose
 * Content-Type header matches the serializer.
 */
using System;
using System.IO;
using System.Net.Http;

namespace VelnoLin.Tools.Extensions.WebApi.Serialization;

public static class ISerializerExtensions
{
    public static bool CanHandle(this ISerializer serializer, string contentType)
    {
        if (serializer is null)
            throw new ArgumentNullException(nameof(serializer));

        // Case-insensitive, so "Application/X-Protobuf" matches "application/x-protobuf". A null
        // contentType matches only a serializer whose ContentType is also null.
        return string.Equals(serializer.ContentType, contentType, StringComparison.OrdinalIgnoreCase);
    }

    public static StreamContent SerializeToStreamContent<T>(this ISerializer serializer, T data)
    {
        if (serializer is null)
            throw new ArgumentNullException(nameof(serializer));

        if (data is null)
            throw new ArgumentNullException(nameof(data));

        var memoryStream = new MemoryStream();
        serializer.Serialize(memoryStream, data);

        // The serializer leaves the position at the end of the written data, so the stream is
        // rewound for the content to send from the first byte.
        memoryStream.Position = 0;

        var streamContent = memoryStream.CreateStreamContent();
        // Replaces the octet-stream type that CreateStreamContent sets with the serializer's own
        // content type.
        streamContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(serializer.ContentType);

        return streamContent;
    }
}
