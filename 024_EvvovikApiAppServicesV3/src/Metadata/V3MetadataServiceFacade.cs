/*
 * Exposes a key-value store of external metadata over HTTP, keyed by an anchor GUID, a namespace
 * and a path. The two GET actions share TryLoad. TryLoad rejects an empty GUID, a blank namespace
 * or a blank path by throwing, and otherwise asks the store for a stream. The PUT action repeats
 * the same checks but returns BadRequest results, then saves the request body under the three
 * keys.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Results;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V3.Metadata
{
    /// <summary>Access external metadata</summary>
    [RoutePrefix("v3")]
    public class V3MetadataServiceFacade : ApiController
    {
        private readonly IKeyValueStore _keyValueStore;

        public V3MetadataServiceFacade(IKeyValueStore keyValueStore)
        {
            _keyValueStore = keyValueStore;
        }

        /// <summary>Returns a stream of the content - if exists, else: No content.</summary>
        [HttpGet]
        [Route("metadata/{anchorGuid}/{metadataNamespace}/{*metadataPath}")]
        [ActionName("TryLoadMetadata")]
        public HttpResponseMessage TryLoadMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // A null stream from the store means nothing is saved under these keys.
            var stream = TryLoad(anchorGuid, metadataNamespace, metadataPath);

            if(stream is null)
            {
                // Nothing stored yields 204 No Content rather than an error status, so clients
                // must check the status code and not only whether the call succeeded.
                return new HttpResponseMessage {StatusCode = System.Net.HttpStatusCode.NoContent};
            }

            // The stored bytes are sent as generic binary content, with no more specific media
            // type.
            return this.CreateResponse(stream, "application/octet-stream");
        }

        /// <summary>Returns true if the metadata exists, else false.</summary>
        [HttpGet]
        [Route("metadata/{anchorGuid}/query/{metadataNamespace}/{*metadataPath}")]
        [ActionName("HasMetadata")]
        public bool HasMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // Existence is tested by opening the stored stream and disposing it at once, because
            // only TryLoad is used here.
            var stream = TryLoad(anchorGuid, metadataNamespace, metadataPath);

            if(stream is not null)
            {
                stream.Dispose();

                return true;
            }

            return false;
        }

        /// <summary>
        /// The checks run in order, so a request with both an empty GUID and a blank path reports
        /// only the GUID.
        /// </summary>
        private Stream TryLoad(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            if (anchorGuid.Equals(Guid.Empty))
            {
                throw this.BadRequestException("anchorGuid must not be empty.");
            }

            if (string.IsNullOrWhiteSpace(metadataNamespace))
            {
                throw this.BadRequestException("metadataNamespace is not given.");
            }

            if (string.IsNullOrWhiteSpace(metadataPath))
            {
                throw this.BadRequestException("metadataPath is not given.");
            }

            return _keyValueStore.TryLoad(anchorGuid, metadataNamespace, metadataPath);
        }


        /// <summary>Save stream as external metadata on this image</summary>
        [HttpPut]
        [Route("metadata/{anchorGuid}/{metadataNamespace}/{*metadataPath}")]
        [ActionName("SaveMetadata")]
        public async Task<IHttpActionResult> SaveMetadata(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // These are the same checks as in TryLoad, but they are returned as 400 results
            // instead of thrown. metadataPath comes from a catch-all route segment, so a/b/c.json
            // arrives as one string.
            if (anchorGuid.Equals(Guid.Empty))
            {
                return BadRequest("anchorGuid must not be empty.");
            }

            if (string.IsNullOrWhiteSpace(metadataNamespace))
            {
                return BadRequest("metadataNamespace is not given.");
            }

            if (string.IsNullOrWhiteSpace(metadataPath))
            {
                return BadRequest("metadataPath is not given.");
            }

            // The request body stream is disposed when the method ends, after Save returns, so
            // Save has to finish reading it before it returns.
            using var stream = await Request.Content.ReadAsStreamAsync();
            _keyValueStore.Save(anchorGuid, metadataNamespace, metadataPath, stream);

            return Ok();
        }
    }
}
