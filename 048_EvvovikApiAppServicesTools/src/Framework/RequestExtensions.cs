/*
 * Reads a request body into a byte array after checking the declared Content-Length. Each failed
 * check becomes a 400 whose text is "Wrong parameter names/values: " followed by that check's
 * message.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using VelnoLin.Tools.Extensions.Services;

namespace Evvovik.Api.AppServicesTools.Framework
{
    public static class RequestExtensions
    {
        public static async Task<byte[]> ReadBinaryContent(this ApiController apiController)
        {
            var contentLength = apiController.Request.Content.Headers.ContentLength;
            if (!contentLength.HasValue)
            {
                throw HttpExtensions.BadRequestException(apiController, "ContentLength was not given.");
            }

            // The length must fit the int that ToArray takes below.
            if (contentLength.Value < 0 || contentLength.Value > int.MaxValue)
            {
                throw HttpExtensions.BadRequestException(apiController, "ContentLength is out of range.");
            }

            using (Stream stream = await apiController.Request.Content.ReadAsStreamAsync())
            {
                // Only seekable streams can be checked. For other streams the declared length is
                // passed on unchecked, and a body longer than declared is not rejected here.
                if (stream.CanSeek && contentLength.Value > stream.Length)
                {
                    throw HttpExtensions.BadRequestException(apiController, "ContentLength does not match the content.");
                }

                return stream.ToArray((int)contentLength.Value);
            }
        }
    }
}
