using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Tools.Extensions.WebApi
{
    public static class HttpResponseMessageExtensions
    {
		// overwritten by consumers.
		// want it to work out of the box, but give folks the option to use our serializer.
	    private static readonly Lazy<ISerializer> _defaultJsonSerializer = new Lazy<ISerializer>(() => new Serialization.Json.JsonSerializer(null));
        /// <summary>
        /// Settable hook for problem-detail parsing; the default builds one shared serializer
        /// lazily on first use and reuses it afterwards.
        /// </summary>
        public static Func<ISerializer> JsonSerializer { get; set; } = () => _defaultJsonSerializer.Value;

        /// <summary>An HTTP response message.</summary>
        /// <param name="responseMessage">The HTTP response message.</param>
        /// <param name="serializer">A serializer that can be used to deserialize the stream.</param>
        /// <returns>Returns <see cref="T:byte[]" />.</returns>
        public static async Task<byte[]> GetContentBytesAsync(this HttpResponseMessage responseMessage, ISerializer serializer)
        {
            // The status check comes before reading so an error body is turned into a
            // WebApiException instead of being returned as data.
            await responseMessage.ThrowOnErrorStatusCodeAsync(serializer).ConfigureAwait(false);
            var stream = await responseMessage.ReadContentStreamAsync().ConfigureAwait(false);
            
            // No body (204 or null content) becomes an empty array, never null.
            return stream != null ? await stream.ReadAllBytesAsync().ConfigureAwait(false) : Array.Empty<byte>();
        }

        /// <summary>An HTTP response message.</summary>
        /// <param name="responseMessage">The HTTP response message.</param>
        /// <param name="serializer">A serializer that can be used to deserialize the stream.</param>
        /// <returns>Returns <see cref="T:object" />.</returns>
        public static async Task<T> GetContentResultAsync<T>(this HttpResponseMessage responseMessage, ISerializer serializer)
        {
            await (responseMessage.ThrowOnErrorStatusCodeAsync(serializer)).ConfigureAwait(false);
            return await responseMessage.ReadContentAsAsync<T>(serializer).ConfigureAwait(false);
        }

        /// <summary>An HTTP response message.</summary>
        /// <param name="responseMessage">The HTTP response message.</param>
        /// <param name="serializer">A serializer that can be used to deserialize the stream.</param>
        /// <returns>Returns <see cref="T:Stream" />.</returns>
        public static async Task<Stream> GetContentStreamAsync(this HttpResponseMessage responseMessage, ISerializer serializer)
        {
            await (responseMessage.ThrowOnErrorStatusCodeAsync(serializer)).ConfigureAwait(false);
            var stream = await responseMessage.ReadContentStreamAsync().ConfigureAwait(false);
            // Stream.Null is mapped to null too, so callers see one "no body" value; the wrapper
            // is handed the response message along with the stream.
            return stream != null && stream != Stream.Null ? new Services.OwsReadOnceStream(stream, responseMessage) : null;
        }

        /// <summary>An HTTP response message.</summary>
        /// <param name="responseMessage">The HTTP response message.</param>
        /// <param name="serializer">A serializer that can be used to deserialize the stream.</param>
        /// <returns>Returns <see cref="T:Task" />.</returns>
        public static async Task ThrowOnErrorStatusCodeAsync(this HttpResponseMessage responseMessage, ISerializer serializer)
        {
            if (responseMessage == null) throw new ArgumentNullException(nameof(responseMessage));
            // Success responses return without touching the content, so the body remains unread
            // for the Get methods that follow.
            if (responseMessage.IsSuccessStatusCode) return;

            var httpContent = responseMessage.Content;
            // With no content there is no body to parse, so the exception carries an empty string
            // as its detail.
            if (httpContent == null)
                throw new WebApiException((int)responseMessage.StatusCode, responseMessage.ReasonPhrase, string.Empty);

            // Only this branch ignores the passed serializer and always uses the JsonSerializer
            // hook, so problem-detail bodies parse the same whatever serializer the caller
            // supplies.
            if (httpContent.Headers.ContentType.IsJsonProblemDetails())
            {
                var stream = await httpContent.ReadAsStreamAsync().ConfigureAwait(false);
                
            	// default to newtonsoft if we cant find a serializer that supports the contenttype
                ProblemDetails problemDetails = JsonSerializer().Deserialize<ProblemDetails>(stream);
                throw new WebApiException((int)responseMessage.StatusCode, responseMessage.ReasonPhrase, problemDetails);
            }

            var responseContentAsString = await httpContent.ReadContentAsStringAsync(serializer).ConfigureAwait(false);
            throw new WebApiException((int)responseMessage.StatusCode, responseMessage.ReasonPhrase, responseContentAsString);
        }
        
        private static async Task<string> ReadContentAsStringAsync(this HttpContent httpContent, ISerializer serializer)
        {
            // A missing content type passes a null media type to CanHandle; if the serializer
            // rejects it, the body is read as raw text.
            if (!serializer.CanHandle(httpContent.Headers.ContentType?.MediaType))
                return await httpContent.ReadAsStringAsync().ConfigureAwait(false);

            var stream = await httpContent.ReadAsStreamAsync().ConfigureAwait(false);
            try
            {
                return serializer.Deserialize<string>(stream);
            }
            catch (Exception) // will throw if failed to deserialize as json, but doesn't seem to be a way to detect json
            {
                return await IO.StreamExtensions.ReadAsStringAsync(stream).ConfigureAwait(false);
            }
		}
	    
	    private static async Task<Stream> ReadContentStreamAsync(this HttpResponseMessage responseMessage)
	    {
		    // A 204 No Content gives null here even when Content is set, so the byte reader yields
		    // an empty array and the stream reader yields null.
		    if (responseMessage.StatusCode == HttpStatusCode.NoContent)
			    return null;

		    if (responseMessage.Content == null)
			    return null;
	    	
		    return await responseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false);
	    }
    }
}
