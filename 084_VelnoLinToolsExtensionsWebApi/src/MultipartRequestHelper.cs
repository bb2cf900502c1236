using System;
using System.IO;
using Microsoft.Net.Http.Headers;

namespace VelnoLin.Tools.Extensions.WebApi
{
    /// <summary>
    /// Reads the framing of multipart requests that are streamed rather than model-bound.
    /// </summary>
    public static class MultipartRequestHelper
    {
        /// <summary>
        /// Whether the content type is a multipart one.
        /// </summary>
        public static bool IsMultipartContentType(string contentType)
        {
            return !string.IsNullOrEmpty(contentType)
                   && contentType.IndexOf("multipart/", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The boundary of the multipart content type, unquoted.
        /// </summary>
        /// <exception cref="InvalidDataException">The boundary is missing or longer than <paramref name="lengthLimit"/>.</exception>
        public static string GetBoundary(MediaTypeHeaderValue contentType, int lengthLimit)
        {
            if (contentType == null)
                throw new ArgumentNullException(nameof(contentType));

            var boundary = HeaderUtilities.RemoveQuotes(contentType.Boundary).Value;

            if (string.IsNullOrWhiteSpace(boundary))
                throw new InvalidDataException("Missing content-type boundary.");

            if (boundary.Length > lengthLimit)
                throw new InvalidDataException($"Multipart boundary length limit {lengthLimit} exceeded.");

            return boundary;
        }

        /// <summary>
        /// Whether the section is a form field (form-data without a file name).
        /// </summary>
        public static bool HasFormDataContentDisposition(ContentDispositionHeaderValue contentDisposition)
        {
            // e.g. Content-Disposition: form-data; name="key";
            return contentDisposition != null
                   && contentDisposition.DispositionType.Equals("form-data")
                   && string.IsNullOrEmpty(contentDisposition.FileName.Value)
                   && string.IsNullOrEmpty(contentDisposition.FileNameStar.Value);
        }

        /// <summary>
        /// Whether the section is a file (form-data with a file name).
        /// </summary>
        public static bool HasFileContentDisposition(ContentDispositionHeaderValue contentDisposition)
        {
            // e.g. Content-Disposition: form-data; name="myfile1"; filename="Misc 002.jpg"
            return contentDisposition != null
                   && contentDisposition.DispositionType.Equals("form-data")
                   && (!string.IsNullOrEmpty(contentDisposition.FileName.Value)
                       || !string.IsNullOrEmpty(contentDisposition.FileNameStar.Value));
        }
    }
}
