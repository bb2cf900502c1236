using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Tools.Extensions.WebApi
{
    /// <summary>
    /// Reads a response body as an object through a serializer.
    /// </summary>
    internal static class HttpResponseMessageContentExtensions
    {
        /// <summary>
        /// Deserializes the body with <paramref name="serializer"/>; a response without a body
        /// (204 or no content) yields the default of <typeparamref name="T"/>. A string body in
        /// another format than the serializer's (ASP.NET Core answers string results as
        /// text/plain) is returned as its raw text.
        /// </summary>
        public static async Task<T> ReadContentAsAsync<T>(this HttpResponseMessage responseMessage, ISerializer serializer)
        {
            if (responseMessage.StatusCode == HttpStatusCode.NoContent || responseMessage.Content == null)
            {
                return default(T);
            }

            if (typeof(T) == typeof(string) && !serializer.CanHandle(responseMessage.Content.Headers.ContentType?.MediaType))
            {
                return (T)(object)await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
            }

            using (var stream = await responseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false))
            {
                return serializer.Deserialize<T>(stream);
            }
        }
    }
}
