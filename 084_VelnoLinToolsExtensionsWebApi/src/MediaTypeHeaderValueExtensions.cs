/*
 * Provides a null-tolerant check for whether an HTTP media type header names the JSON
 * problem-details format.
 */
using System.Net.Http.Headers;

namespace VelnoLin.Tools.Extensions.WebApi;

public static class MediaTypeHeaderValueExtensions
{
    private static readonly string JsonProblemDetails;

    static MediaTypeHeaderValueExtensions() => JsonProblemDetails = "application/problem+json";

    public static bool IsJsonProblemDetails(this MediaTypeHeaderValue mediaTypeHeaderValue)
    {
        if (mediaTypeHeaderValue is null)
            return false;

        if (string.IsNullOrEmpty(mediaTypeHeaderValue.MediaType))
            return false;

        // Compares only the media type and not its parameters, so a charset parameter doesn't
        // change the result, but the comparison is ordinal and case-sensitive.
        return mediaTypeHeaderValue.MediaType
            .Equals(JsonProblemDetails);
    }
}
