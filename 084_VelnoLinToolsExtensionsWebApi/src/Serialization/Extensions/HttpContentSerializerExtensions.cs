using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions.WebApi.Serialization.Extensions
{
    /// <summary>
    /// Reads an HTTP body through a client's <see cref="ISerializer"/>.
    /// </summary>
    public static class HttpContentSerializerExtensions
    {
        /// <summary>
        /// Deserializes the body with <paramref name="serializer"/>. A string body that the serializer
        /// does not handle (ASP.NET Core answers string results as text/plain) is returned as its raw text.
        /// </summary>
        public static async Task<T> ReadAsAsync<T>(this HttpContent content, ISerializer serializer)
        {
            if (content is null)
                throw new ArgumentNullException(nameof(content));
            if (serializer is null)
                throw new ArgumentNullException(nameof(serializer));

            if (typeof(T) == typeof(string) && !serializer.CanHandle(content.Headers.ContentType?.MediaType))
            {
                return (T)(object)await content.ReadAsStringAsync().ConfigureAwait(false);
            }

            using (var stream = await content.ReadAsStreamAsync().ConfigureAwait(false))
            {
                return serializer.Deserialize<T>(stream);
            }
        }
    }
}
