/*
 * HTTP endpoints under "v2/privateStorage" over PrivateStore, where the namespace is the first key
 * segment. GET lists a directory as a DirectoryList with download URLs, or else streams a file as
 * octet-stream. PUT creates a directory when the body length is zero and otherwise saves the body
 * as a file. DELETE removes a file or a directory tree. Each action turns the namespace and URL
 * path into a backslash-separated store key through GetPath.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.Results;
using VelnoLin.Tools.Extensions.Communication;
using Evvovik.Api.AppServices.V2.Types.PrivateStorage;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V2.PrivateStorage
{
    [RoutePrefix("v2/privateStorage")]
    public class V2PrivateStorageFacade : ApiController
    {
        private readonly PrivateStore _privateStore;
        private readonly IWebApiAddressResolver _addressResolver;

        public V2PrivateStorageFacade(PrivateStore privateStore, IWebApiAddressResolver addressResolver)
        {
            _privateStore = privateStore;
            _addressResolver = addressResolver;
        }

        [HttpGet]
        [Route("{namespace}/{*relativePath}")]
        [ActionName("Get")]
        [ResponseType(typeof(DirectoryList))]
        public IHttpActionResult Get(string @namespace, string relativePath)
        {
            if (string.IsNullOrWhiteSpace(@namespace))
                return BadRequest("namespace is not given.");

            // A directory takes precedence: only when TryList finds none is the key loaded as a
            // file, and a missing file gives 404.
            var directoryInfo = _privateStore.TryList(GetPath(@namespace, relativePath));

            if (directoryInfo != null)
            {
                // The base address mirrors the request path; e.g. namespace "ns" and relativePath
                // "a/b" give "{base}/v2/privateStorage/ns/a/b", to which the converter appends
                // "/sub/file" for nested entries.
                var baseAddress = _addressResolver.GetBaseAddress(Request) + "/v2/privateStorage/" + @namespace;
                if (!string.IsNullOrWhiteSpace(relativePath))
                    baseAddress += "/" + relativePath;
                return Ok(new DirectoryListConverter(directoryInfo, baseAddress).ToDirectoryList());
            }

            var stream = _privateStore.TryLoad(GetPath(@namespace, relativePath));
            if (stream == null)
                return NotFound();

            const string octetStreamMediaType = "application/octet-stream";
            return new ResponseMessageResult(stream.CreateResponse(octetStreamMediaType));
        }

        [HttpPut]
        [Route("{namespace}/{*relativePath}")]
        [ActionName("Save")]
        public async Task<IHttpActionResult> Save(string @namespace, string relativePath)
        {
            if (string.IsNullOrWhiteSpace(@namespace))
                return BadRequest("namespace is not given.");

            if (string.IsNullOrWhiteSpace(relativePath))
                return BadRequest("relativePath is not given.");

            // Only a declared length of exactly 0 creates a directory; a request with no
            // Content-Length header has null here and takes the stream branch.
            if (Request.Content.Headers.ContentLength == 0)
                await _privateStore.Save(GetPath(@namespace, relativePath));
            else
            using (var stream = await Request.Content.ReadAsStreamAsync())
            {
                await _privateStore.Save(GetPath(@namespace, relativePath), stream);
            }

            return Ok();
        }

        [HttpDelete]
        [Route("{namespace}/{*relativePath}")]
        [ActionName("Delete")]
        public IHttpActionResult Delete(string @namespace, string relativePath)
        {
            if (string.IsNullOrWhiteSpace(@namespace))
                return BadRequest("namespace is not given.");

            if (string.IsNullOrWhiteSpace(relativePath))
                return BadRequest("relativePath is not given.");

            // Only DirectoryNotFoundException becomes 404; the plain exceptions raised by key
            // validation in the store are not caught here.
            try
            {
                _privateStore.Delete(GetPath(@namespace, relativePath));
            }
            catch (DirectoryNotFoundException)
            {
                return NotFound();
            }

            return Ok();
        }

        /// <summary>
        /// E.g. ("ns", "a/b%20c.txt") gives "ns\a/b c.txt" and then "ns\a\b c.txt". UrlDecode also
        /// turns "+" into a space, and a blank relativePath leaves just the namespace.
        /// </summary>
        private static string GetPath(string @namespace, string relativePath)
        {
            var pdataRelativePath = @namespace;
            if (!string.IsNullOrWhiteSpace(relativePath))
                pdataRelativePath += "\\" + HttpUtility.UrlDecode(relativePath);
            pdataRelativePath = pdataRelativePath.Replace("/", "\\");
            return pdataRelativePath;
        }
    }
}
