/*
 * Exposes HTTP endpoints under "v2" that read, probe and write binary metadata in a key-value
 * store, keyed by an anchor GUID, a namespace and a path. Each request first checks through
 * IsEntityPresent that the anchor exists as an entity of the requested kind, using the matching
 * data or device service, and only then goes to the store. Reads return the value as octet-stream
 * or 204 No Content. The query endpoint returns a boolean, and writes copy the request body into
 * the store.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using VelnoLin.Api.DeviceService.V2.Types;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using Evvovik.Api.AppServices.V2.Types.Metadata;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServices.V2.Metadata
{
    [RoutePrefix("v2")]
    public class V2MetadataServiceFacade : ApiController 
    {
        private readonly IOrderDataService _orderDataService;
        private readonly IPatientDataService _patientDataService;
        private readonly IKeyValueStore _keyValueStore;
        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly IDeviceService _deviceService;

        public V2MetadataServiceFacade(IOrderDataService orderDataService, IPatientDataService patientDataService,
            IMediaBaseDataService mediaBaseDataService, IKeyValueStore keyValueStore, IDeviceService deviceService)
        {
        
            _orderDataService = orderDataService;
            _patientDataService = patientDataService;
            _mediaBaseDataService = mediaBaseDataService;
            _keyValueStore = keyValueStore;
            _deviceService = deviceService;
        }

        [HttpGet]
        [Route("{entityType}/{anchorGuid}/metadata/{metadataNamespace}/{*metadataPath}")]
        [ActionName("TryLoadMetadata")]
        public HttpResponseMessage TryLoadMetadata(MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // The existence check runs before the argument checks in TryLoad, so an empty
            // anchorGuid is first passed to the data services; an unknown entity becomes a
            // not-found error rather than an empty response.
            if (!IsEntityPresent(anchorGuid, entityType))
                throw this.NotFoundException("anchorGuid");

            var stream = TryLoad(anchorGuid, metadataNamespace, metadataPath);

            // A null stream from the store is answered with 204 No Content, which keeps it apart
            // from the 404 raised for an unknown entity.
            if (stream == null)
                return new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.NoContent
                };

            const string octetStreamMediaType = "application/octet-stream";
            return stream.CreateResponse(octetStreamMediaType);
        }

        [HttpGet]
        [Route("{entityType}/{anchorGuid}/metadata/query/{metadataNamespace}/{*metadataPath}")]
        [ActionName("HasMetadata")]
        public bool HasMetadata(MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // Unknown entities give false here instead of an error, unlike TryLoadMetadata; a
            // blank namespace or path still throws a bad request from TryLoad.
            if (!IsEntityPresent(anchorGuid, entityType))
                return false;

            var metadataStream = TryLoad(anchorGuid, metadataNamespace, metadataPath);

            if (metadataStream != null)
            {
                // Only existence matters, so the opened stream is disposed at once instead of
                // being read.
                metadataStream.Dispose();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Used by both GET actions; it throws bad-request exceptions instead of returning results
        /// so that actions returning HttpResponseMessage and bool can share it.
        /// </summary>
        private System.IO.Stream TryLoad(Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            if (anchorGuid.Equals(Guid.Empty))
                throw this.BadRequestException("anchorGuid must not be empty.");

            if (string.IsNullOrWhiteSpace(metadataNamespace))
                throw this.BadRequestException("metadataNamespace is not given.");

            if (string.IsNullOrWhiteSpace(metadataPath))
                throw this.BadRequestException("metadataPath is not given.");

            return _keyValueStore.TryLoad(anchorGuid, metadataNamespace, metadataPath);
        }

        [HttpPut]
        [Route("{entityType}/{anchorGuid}/metadata/{metadataNamespace}/{*metadataPath}")]
        [ActionName("SaveMetadata")]
        public async Task<IHttpActionResult> SaveMetadata(MetadataEntityType entityType, Guid anchorGuid, string metadataNamespace, string metadataPath)
        {
            // Same checks as TryLoad, returned as IHttpActionResult values, and here they run
            // before the existence check, so an empty GUID gives 400 before any lookup.
            if (anchorGuid.Equals(Guid.Empty))
                return BadRequest("anchorGuid must not be empty.");

            if (string.IsNullOrWhiteSpace(metadataNamespace))
                return BadRequest("metadataNamespace is not given.");

            if (string.IsNullOrWhiteSpace(metadataPath))
                return BadRequest("metadataPath is not given.");

            if (!IsEntityPresent(anchorGuid, entityType))
                return NotFound();

#pragma warning disable 1998
            // The body stream is disposed as soon as Save returns, so the store can use it only
            // during that call.
            using (var stream = await Request.Content.ReadAsStreamAsync())
#pragma warning restore 1998
            {
                _keyValueStore.Save(anchorGuid, metadataNamespace, metadataPath, stream);
                return Ok();
            }
        }

        /// <summary>
        /// Media base, order and patient are looked up directly by GUID, while devices and quality
        /// checks are found by loading the whole list and scanning for a matching Guid, so that
        /// cost grows with the list. An enum value not handled here throws
        /// ArgumentOutOfRangeException, which no action turns into an HTTP status.
        /// </summary>
        private bool IsEntityPresent(Guid anchorGuid, MetadataEntityType entityType)
        {
            switch (entityType)
            {
                case MetadataEntityType.MediaBase:
                    return _mediaBaseDataService.GetByGuid(anchorGuid) != null;
                case MetadataEntityType.Order:
                    return _orderDataService.GetByGuid(anchorGuid) != null;
                case MetadataEntityType.Patient:
                    return _patientDataService.GetByGuid(anchorGuid) != null;

                case MetadataEntityType.Device:
                    return _deviceService.GetDevices(null, true).Any(deviceInfo => deviceInfo.Guid == anchorGuid);
                case MetadataEntityType.QualityCheck:
                    return _deviceService.GetQualityChecks(true).Any(qualityCheckInfo => qualityCheckInfo.Guid == anchorGuid);

                default:
                    throw new ArgumentOutOfRangeException("entityType");
            }
        }
    }
}
