/*
 * Builds HttpResponseException and HttpResponseMessage objects for Web API controllers, each with
 * a status code and usually a plain-text or JSON body. Some status helpers return the exception
 * for the caller to throw and others throw it themselves. RequestExtensions, Transformed and
 * ValidationResult reach the IEnumerable overload of BadRequestException, which throws. The stream
 * helpers wrap content as a 200 response, optionally as a named attachment.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using System.Collections.Generic;

namespace Evvovik.Api.AppServicesTools.Framework
{
    public static class HttpExtensions
    {
        public static Exception NotFoundException(this ApiController apiController, object resourceId)
        {
            // Sends a 404 whose body is "Could not find resource: " plus resourceId's text; a null
            // id leaves only the prefix.
            return new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound)
            {
                Content = new StringContent("Could not find resource: " + resourceId)
            });
        }

        public static Exception MovedException(this ApiController apiController, object resourceId)
        {
            return new HttpResponseException(new HttpResponseMessage(HttpStatusCode.MovedPermanently)
            {
                Content = new StringContent("Resource moved: " + resourceId)
            });
        }

        public static Exception NotSupportedException(this ApiController apiController, string message = null)
        {
            // The 415 response gets a body only when a message is given.
            var responseMessage = new HttpResponseMessage(HttpStatusCode.UnsupportedMediaType);
            if (message != null)
            {
                responseMessage.Content = new StringContent(message);
            }
            // The exception is thrown here rather than returned; ForbiddenException,
            // LockedException and the IEnumerable BadRequestException do the same.
            throw new HttpResponseException(responseMessage);
        }

        public static Exception ForbiddenException(this ApiController apiController, string message)
        {
            throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent(message)
            });
        }

        public static Exception LockedException(this ApiController apiController, string message = null)
        {
            message = message ?? "The resource is locked at another client.";
            // 423 is the HTTP Locked status, given as a number cast to HttpStatusCode; a null
            // message is replaced by the default text.
            throw new HttpResponseException(new HttpResponseMessage((HttpStatusCode)423)
            {
                Content = new StringContent(message)
            });
        }

        public static Exception BadRequestException(this ApiController apiController, params string[] parameterNames)
        {
            // Forwards to the IEnumerable overload, which throws, so this call throws too.
            return BadRequestException(parameterNames);
        }

        public static Exception BadRequestException(IEnumerable<string> parameterNames)
        {
            // Names are comma-joined with no spaces: ("id", "name") gives "Wrong parameter
            // names/values: id,name", and an empty list leaves just the prefix.
            throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
            {
                Content = new StringContent("Wrong parameter names/values: " + String.Join(",", parameterNames))
            });
        }

        public static HttpResponseException CreateResponseException(this ApiController apiController, object data)
        {
            // Wraps the 417 response built by ExpectationFailed.
            return new HttpResponseException(ExpectationFailed(apiController, data));
        }

        public static HttpResponseMessage ExpectationFailed(this ApiController apiController, object data)
        {
            // Sends a 417 with data serialized as indented JSON; null data serializes to "null".
            return new HttpResponseMessage(HttpStatusCode.ExpectationFailed)
            {
                Content = new StringContent(JsonConvert.SerializeObject(data, Formatting.Indented))
            };
        }

        public static Exception HttpException(this ApiController apiController, HttpStatusCode statusCode, string message)
        {
            return new HttpResponseException(new HttpResponseMessage(statusCode)
            {
                Content = new StringContent(message)
            });
        }

        public static HttpResponseMessage CreateResponse(this System.IO.Stream stream, string mimeType = "application/octet-stream")
        {
            var response = new HttpResponseMessage();
            // StreamContent reads the stream when the response is sent and disposes it along with
            // the content, so the caller must not dispose the stream first.
            response.Content = new StreamContent(stream);
            response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            response.StatusCode = HttpStatusCode.OK;
            return response;
        }

        /// <summary>
        /// As <see cref="CreateResponse(System.IO.Stream, string)"/>; with a <paramref name="fileName"/> the
        /// reply is marked as an attachment of that name, so clients save it under the name.
        /// </summary>
        public static HttpResponseMessage CreateResponse(this ApiController apiController, System.IO.Stream stream, string mimeType = "application/octet-stream", string fileName = null)
        {
            var response = CreateResponse(stream, mimeType);
            if (!string.IsNullOrEmpty(fileName))
            {
                response.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment")
                {
                    FileName = fileName
                };
            }

            return response;
        }
    }
}
