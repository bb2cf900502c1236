using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Fluent building of HTTP requests, JSON bodies and a retrying send.
    /// </summary>
    public static class HttpExtensions
    {
        /// <summary>How often <see cref="SendWithRetryAsync"/> sends a request at most.</summary>
        public const int MaxSendAttempts = 3;

        private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds(200);

        /// <summary>Adds the header (replacing one of the same name) and returns the request. A null value adds no header.</summary>
        public static HttpRequestMessage WithHeader(this HttpRequestMessage request, string name, string value)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The header name must not be empty.", nameof(name));
            }

            request.Headers.Remove(name);
            if (value != null)
            {
                request.Headers.TryAddWithoutValidation(name, value);
            }

            return request;
        }

        /// <summary>Sets the body to <paramref name="value"/> serialized as UTF-8 JSON (application/json) and returns the request.</summary>
        public static HttpRequestMessage WithJson<T>(this HttpRequestMessage request, T value)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            request.Content = new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");
            return request;
        }

        /// <summary>Reads the content as JSON into <typeparamref name="T"/>; an empty body gives default(T).</summary>
        public static async Task<T> ReadFromJsonAsync<T>(this HttpContent content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            var text = await content.ReadAsStringAsync().ConfigureAwait(false);
            return string.IsNullOrWhiteSpace(text) ? default : JsonConvert.DeserializeObject<T>(text);
        }

        /// <summary>
        /// Sends the request and, when the send fails with an <see cref="HttpRequestException"/> or the server
        /// answers with a transient status (408, 429, 502, 503, 504), sends a copy again, up to
        /// <see cref="MaxSendAttempts"/> sends in all. The last answer (or failure) goes to the caller; other
        /// status codes are returned at once and not checked. Cancellation stops the retries.
        /// </summary>
        public static async Task<HttpResponseMessage> SendWithRetryAsync(this HttpClient client, HttpRequestMessage request, CancellationToken cancellationToken = default)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // A request message can be sent only once, so the body is kept to build the copies.
            var body = request.Content == null ? null : await request.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            var current = request;

            for (var attempt = 1; ; attempt++)
            {
                HttpResponseMessage response;
                try
                {
                    response = await client.SendAsync(current, cancellationToken).ConfigureAwait(false);
                }
                catch (HttpRequestException) when (attempt < MaxSendAttempts && !cancellationToken.IsCancellationRequested)
                {
                    response = null;
                }

                if (response != null && (!IsTransient(response.StatusCode) || attempt >= MaxSendAttempts))
                {
                    return response;
                }

                response?.Dispose();
                await Task.Delay(RetryDelay, cancellationToken).ConfigureAwait(false);
                current = Copy(request, body);
            }
        }

        /// <summary>Whether a status code is worth another try.</summary>
        internal static bool IsTransient(HttpStatusCode statusCode)
        {
            var code = (int)statusCode;
            return code == 408 || code == 429 || code == 502 || code == 503 || code == 504;
        }

        private static HttpRequestMessage Copy(HttpRequestMessage original, byte[] body)
        {
            var copy = new HttpRequestMessage(original.Method, original.RequestUri) { Version = original.Version };
            foreach (var header in original.Headers)
            {
                copy.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            foreach (var property in original.Properties)
            {
                copy.Properties[property.Key] = property.Value;
            }

            if (body != null)
            {
                copy.Content = new ByteArrayContent(body);
                foreach (var header in original.Content.Headers)
                {
                    copy.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            return copy;
        }
    }
}
