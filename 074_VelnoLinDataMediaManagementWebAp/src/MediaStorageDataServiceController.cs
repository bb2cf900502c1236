/*
 * Exposes media storage over HTTP by passing request bodies to IMediaStorageDataService, under
 * routes such as MediaStorageDataService/Save. Save accepts only multipart bodies, streams them
 * through a multipart reader wrapped in MediaStorageInfo, and returns the stored medium's DTO.
 * SavePreviewImage passes the raw request body straight to the service.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Data.MediaManagement.WebApi
{
    [Route("[controller]/[action]")]
    [ApiController]
    public class MediaStorageDataServiceController : ControllerBase
    {
        private readonly IMediaStorageDataService _mediaStorageDataService;
        private readonly ISerializer _serializer;

        /// <summary>
        /// Throws ArgumentNullException if any dependency is null; the logger is created for the
        /// runtime type, so subclasses log under their own name.
        /// </summary>
        public MediaStorageDataServiceController(IMediaStorageDataService mediaStorageDataService, ILoggerService loggerService, ISerializer serializer)
        {
            if (loggerService == null)
                throw new ArgumentNullException(nameof(loggerService));

            Logger = loggerService.GetLogger(GetType());

            _mediaStorageDataService = mediaStorageDataService ?? throw new ArgumentNullException(nameof(mediaStorageDataService));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        }

        protected ILogger Logger { get; }

        /// <summary>
        /// Uploads a media file sent as a multipart request.
        /// </summary>
        [HttpPost]
        [ProducesResponseType(200)]
        [DisableFormValueModelBinding]
        [ProducesResponseType(415)]
        [ProducesResponseType(500)]
        public async Task<MediaBaseDto> Save(CancellationToken cancellationToken)
        {
            // Checked before any reader is built, so a non-multipart request ends with 415 and its
            // body is never read.
            if (!MultipartRequestHelper.IsMultipartContentType(Request.ContentType))
                throw new HttpResponseException(HttpStatusCode.UnsupportedMediaType);

            // The boundary comes from the Content-Type header and the reader buffers 131072 bytes
            // (128 KiB). Disposal waits until SaveAsync completes, so the stream stays open while
            // the service reads it.
            using (IMediaStorageInfo mediaStorageInfo = new MediaStorageInfo(new MediaStorageInfoMultipartReader(new Microsoft.AspNetCore.WebUtilities.MultipartReader(MultipartRequestHelper.GetBoundary(MediaTypeHeaderValue.Parse(Request.ContentType), int.MaxValue), HttpContext.Request.Body, 131072), _serializer)))
            {
                return await _mediaStorageDataService.SaveAsync(mediaStorageInfo, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The image is the raw request body, not form data; the GUIDs come from the query.
        /// </summary>
        [HttpPut]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public async Task<string> SavePreviewImage(Guid mediumGuid, Guid patientGuid, CancellationToken cancellationToken)
        {
            return await _mediaStorageDataService.SavePreviewImageAsync(mediumGuid, Request.Body, patientGuid, cancellationToken).ConfigureAwait(false);
        }
    }
}
