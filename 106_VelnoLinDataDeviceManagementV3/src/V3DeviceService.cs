/*
 * Exposes versioned device endpoints over HTTPS, answering both the V3 device service and the V2
 * one, whose calls reuse the V3 queries. Reads go through generic lookup helpers that build an AND
 * or OR query from property tokens, run it on the data repository and, for quality checks, map
 * slim records to info objects through a mapping context over a slim-record repository built on
 * the same data repository. Deletes and undeletes load an entity by Guid, check its deleted flag,
 * flip it and save. Quality-check list reads and inserts run through a single static reader-writer
 * lock shared by every instance, and the JSON endpoints embed type names so callers can tell the
 * check kinds apart.
 */
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Fundamentals.Logging.Contracts;
using V2 = VelnoLin.Api.DeviceService.V2.Types;


namespace VelnoLin.Data.DeviceManagement.V3
{
    [Authorize(AuthenticationSchemes = "GaldedorLink")]
    [RequireHttps]
    [ApiVersion("3")]
    [Route("v{version:apiVersion}")]
    public partial class V3DeviceService : System.Web.Http.ApiController, IDeviceService, V2.IDeviceService
    {
        private readonly IDataRepository _dataRepository;
        /// <summary>
        /// Static, so every controller instance shares one lock; the recursion policy lets a thread
        /// that already holds it take it again when one locked call leads into another.
        /// </summary>
        private static readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private readonly ILogger _logger;
        private readonly QualityCheckStorage _qualityCheckStorage;
        /// <summary>
        /// Serves the slim-record loads of hardware sets and quality checks, and is the source each
        /// MapContext.Start is given when records are mapped to info objects.
        /// </summary>
        private readonly SlimDtoRepository _specializedRepository;
        private readonly JsonSerializerSettings _qualityCheckJsonSerializerSettings;
        /// <summary>
        /// V3 implementation of the device service.
        /// </summary>
        public V3DeviceService(DeviceServiceRepositoryFactory deviceServiceRepositoryFactory, ILoggerService loggerService,
            QualityCheckStorage qualityCheckStorage)
        {
            // The repository is fetched once per instance, and both the generic helpers and the
            // slim repository below use this same object.
            _dataRepository = deviceServiceRepositoryFactory.GetRepository();
            _specializedRepository = new SlimDtoRepository(_dataRepository);
            // GetType() is the runtime type, so log entries carry the concrete controller type.
            _logger = loggerService.GetLogger(GetType());
            _qualityCheckStorage = qualityCheckStorage;
            // TypeNameHandling.All makes Newtonsoft.Json write a $type entry for every object, so
            // an acceptance or constancy check keeps its concrete kind in the JSON sent back.
            _qualityCheckJsonSerializerSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
        }

        private T Delete<T>(Guid guid)
            where T : DtoStandardBase
        {
            // GetByGuid throws 404 for an unknown Guid, so deletion of a missing entity fails
            // before the deleted-flag check.
            return Delete(GetByGuid<T>(guid));
        }

        private T Delete<T>(T dto)
            where T : DtoStandardBase
        {
            // Deleting an entity that is already deleted throws 417 Expectation Failed and nothing
            // is saved.
            AssertNotDeleted(dto);
            // The flag change is only persisted by the Save that follows; the same instance is
            // handed back to the caller.
            dto.MarkAsDeleted();
            _dataRepository.Save(dto);

            return dto;
        }

        private T Undelete<T>(Guid guid)
            where T : DtoStandardBase
        {
            // Mirrors Delete: an unknown Guid gives 404 before the deleted-flag check.
            return Undelete(GetByGuid<T>(guid));
        }

        private T Undelete<T>(T dto)
            where T : DtoStandardBase
        {
            // Undeleting an entity that is not deleted throws 417 and leaves storage untouched.
            AssertIsDeleted(dto);
            dto.Undelete();
            _dataRepository.Save(dto);

            return dto;
        }

        private void AssertIsDeleted(DtoStandardBase dto)
        {
            // Guard used by Undelete; it turns a wrong state into an HTTP error rather than a
            // silent no-op.
            if (dto.IsDeleted == false) throw this.HttpException(HttpStatusCode.ExpectationFailed, "Cannot perform the operation on a not deleted entity.");
        }

        private void AssertNotDeleted(DtoStandardBase dto)
        {
            // Guard used by Delete, the counterpart of AssertIsDeleted.
            if (dto.IsDeleted) throw this.HttpException(HttpStatusCode.ExpectationFailed, "Cannot perform the operation on a deleted entity.");
        }

        private T GetByGuid<T>(Guid guid)
            where T : DtoBase
        {
            var returnValue = TryGetByGuid<T>(guid);
            // Turns the null from TryGetByGuid into a 404 naming the DTO type and Guid, e.g. "DTO
            // DeviceSlimDto with guid … was not present in the DB."
            if (returnValue is null) throw this.HttpException(HttpStatusCode.NotFound, $"DTO {typeof(T).Name} with guid {guid} was not present in the DB.");

            return returnValue;
        }

        private T TryGetByGuid<T>(Guid guid)
            where T : DtoBase
        {
            // SingleOrDefault yields null when nothing matches and throws
            // InvalidOperationException if more than one record has this Guid.
            return TryFind<T>(useOrQuery: false, new QueryToken("Guid", guid)).SingleOrDefault();
        }

        private IReadOnlyCollection<T> TryFind<T>(bool useOrQuery, params QueryToken[] queryEntries)
            where T : DtoBase
        {
            // false builds an AndQueryList and true an OrQueryList; with tokens Name=A and Type=B,
            // AND matches only records having both, OR matches records having either.
            IQueryList queryList = useOrQuery switch { false => new AndQueryList(), true => new OrQueryList(), };
            foreach (QueryToken entry in queryEntries)
            {
                // Each token adds one property/value pair to the list in the order given.
                queryList.AddQueryEntry(entry.Property, entry.Value);
            }

            // ToList materializes the results, so the caller gets a fixed collection rather than a
            // deferred repository query.
            return _dataRepository.Search<T>(queryList).ToList();
        }

        /// <summary>
        /// Attempts to locate entities that match all properties the set <see cref="IQueryList"/>. If
        /// full property graph queries are needed consider querying the IDataRepository directly.
        /// </summary>
        /// <typeparam name="T">Data type requested in return</typeparam>
        /// <param name="queryList">Required query to use when locating entities.</param>
        /// <param name="pageSize">Number of entities to return in a result set. 0 means no limit.</param>
        /// <param name="pageIndex">Which page of results to return, determines the offset of the returned result set based on th page size (pageSize * pageIndex). 0 means no offset.</param>
        /// <returns>Results that match the <see cref="IQueryList"/></returns>
        public IReadOnlyCollection<T> Search<T>(IQueryList queryList, int pageSize, int pageIndex)
            where T : DtoBase
        {
            // The paging values go straight to the repository; e.g. pageSize 20 and pageIndex 2
            // skip 40 matches and return at most 20.
            return _dataRepository.Search<T>(queryList, pageSize, pageIndex).ToList();
        }

        /// <summary>
        /// The devices for version 2's callers (the app services' V2 metadata finds a device there by its Guid). Version 2
        /// knows no inactive devices, so they are listed too.
        /// </summary>
        V2.DeviceInfo[] V2.IDeviceService.GetDevices(string deviceTypeFilter, bool includeDeleted)
            => GetDevices(deviceTypeFilter, includeDeleted, includeInactive: true).Select(device => new V2.DeviceInfo { Guid = device.Guid }).ToArray();

        /// <summary>
        /// The quality checks for version 2's callers, inactive ones too.
        /// </summary>
        V2.QualityCheckInfo[] V2.IDeviceService.GetQualityChecks(bool includeDeleted)
            => GetQualityChecks(includeDeleted, includeInactive: true).Select(qualityCheck => new V2.QualityCheckInfo { Guid = qualityCheck.Guid }).ToArray();
        /// <inheritdoc />
        [HttpPost]
        [ActionName("AssociateHardwareSetToComponent")]
        [Route("hardwareSet/{hardwareSet}/associate")]
        public void AssociateHardwareSetToComponent(Guid hardwareSet, [FromBody] Guid hardwareComponent)
        {
            // The route supplies the hardware set and the request body the component; both are
            // passed on in that order to the shared association method.
            AssociateHardwareComponentWithHardwareSet(hardwareSet, hardwareComponent);
        }
        /// <inheritdoc />
        [HttpPost]
        [Route("hardwareSet/{hardwareSet}/disassociate")]
        [ActionName("RemoveHardwareSetToComponentAssociation")]
        public void RemoveHardwareSetToComponentAssociation(Guid hardwareSet, [FromBody] Guid hardwareComponent)
        {
            // Same split as the associate endpoint: set from the route, component from the body,
            // handed to the removal method.
            RemoveAssociationBetweenHardwareComponentAndHardwareSet(hardwareSet, hardwareComponent);
        }
        #region QualityChecks

        /// <inheritdoc />
        [ActionName("AssociateMediaToQualityCheck")]
        [Route("qualityCheck/{qualityCheckGuid}/associate")]
        [HttpPost]
        public void AssociateMediaToQualityCheck([FromBody] Guid rootMedia, Guid qualityCheckGuid)
            => AssociateRootMediaToQualityCheck(qualityCheckGuid, rootMedia);
        /// <inheritdoc />
        public QualityCheckInfo[] GetQualityChecks(bool includeDeleted = false, bool includeInactive = false)
            => _lock.Read(() => GetAllQualityChecks(includeDeleted, includeInactive));
        /// <returns><see cref="JsonResult"/> containing <see cref="QualityCheckInfo"/>[] </returns>
        /// <inheritdoc cref="GetQualityChecks"/>
        [ActionName("GetQualityChecks")]
        [HttpGet]
        [Route("qualityCheck")]
        public IActionResult GetQualityChecksActionResult(bool includeDeleted = false, bool includeInactive = false)
            => Json(GetQualityChecks(includeDeleted, includeInactive), _qualityCheckJsonSerializerSettings);
        /// <inheritdoc />
        public QualityCheckInfo TryGetQualityCheckByGuid(Guid guid)
            => TryFind<QualityCheckSlimDto>(useOrQuery: false, new QueryToken("Guid", guid)).SingleOrDefault() is { } qualityCheckSlimDto
            ? qualityCheckSlimDto.Map(MapContext.Start(_specializedRepository), false, false)
            : null;
        /// <inheritdoc cref="TryGetQualityCheckByGuid"/>
        /// <returns><see cref="JsonResult"/> containing <see cref="QualityCheckInfo"/></returns>
        [ActionName("TryGetQualityCheckByGuid")]
        [Route("qualityCheck/{guid}")]
        [HttpGet]
        public IActionResult TryGetQualityCheckByGuidActionResult(Guid guid)
            => Json(TryGetQualityCheckByGuid(guid), _qualityCheckJsonSerializerSettings);
        /// <inheritdoc />
        [HttpGet]
        [ActionName("GetAcceptanceQualityChecks")]
        [Route("qualityCheck/acceptance")]
        [Obsolete("This method is deprecated in DeviceApi V3.")]
        public AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecks(bool includeDeleted = false, bool includeInactive = false)
        {
            // The warning is logged on every call, after which the full result is still served
            // under the shared lock's Read helper.
            _logger.Warn("This method is deprecated in DeviceApi V3.");
            return _lock.Read(() => GetAllAcceptanceQualityChecks(includeDeleted, includeInactive));
        }
        /// <inheritdoc />
        [HttpGet]
        [Route("qualityCheck/acceptance/{guid}")]
        [ActionName("TryGetAcceptanceQualityCheckByGuid")]
        public AcceptanceQualityCheckInfo TryGetAcceptanceQualityCheckByGuid(Guid guid)
        {
            // Reuses the general lookup; the as-cast yields null both for an unknown Guid and for
            // a Guid that belongs to a check of another kind.
            return TryGetQualityCheckByGuid(guid) as AcceptanceQualityCheckInfo;
        }
        /// <inheritdoc />
        [ActionName("GetConstancyQualityChecks")]
        [Route("qualityCheck/constancy")]
        [Obsolete("This method is deprecated in DeviceApi V3.")]
        [HttpGet]
        public ConstancyQualityCheckInfo[] GetConstancyQualityChecks(bool includeDeleted = false, bool includeInactive = false)
        {
            // Same pattern as the acceptance list: warn on each call, then read through the lock's
            // Read helper.
            _logger.Warn("This method is deprecated in DeviceApi V3.");
            return _lock.Read(() => GetAllConstancyQualityChecks(includeDeleted, includeInactive));
        }
        /// <inheritdoc />
        [ActionName("TryGetConstancyQualityCheckByGuid")]
        [Route("qualityCheck/constancy/{qualityCheckGuid}")]
        [HttpGet]
        public ConstancyQualityCheckInfo TryGetConstancyQualityCheckByGuid(Guid qualityCheckGuid)
        {
            // Returns null when the Guid is unknown or names an acceptance check rather than a
            // constancy one.
            return TryGetQualityCheckByGuid(qualityCheckGuid) as ConstancyQualityCheckInfo;
        }
        /// <inheritdoc />
        [HttpGet]
        [Route("device/{deviceGuid}/qualityCheck/acceptance")]
        [Obsolete("This method is deprecated in DeviceApi V3.")]
        [ActionName("GetAcceptanceQualityChecksByDevice")]
        public AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecksByDevice(Guid deviceGuid, bool includeDeleted = false, bool includeInactive = false)
        {
            _logger.Warn("This method is deprecated in DeviceApi V3.");
            // An unknown device Guid ends the call with 404 before any hardware set is loaded.
            var device = GetByGuid<DeviceSlimDto>(deviceGuid);
            // Loads the device's hardware sets filtered by both flags, collects each set's quality
            // checks filtered by includeDeleted, and maps each one with a fresh context; the
            // direct cast expects every mapped check to be an acceptance check and throws
            // InvalidCastException otherwise.
            return _specializedRepository.LoadHardwareSets(device, includeDeleted, includeInactive)
                .SelectMany(hws => _specializedRepository.LoadQualityChecks(hws, includeDeleted))
                .Select(qc => (AcceptanceQualityCheckInfo)qc.Map(MapContext.Start(_specializedRepository), includeDeleted, includeInactive)).ToArray();
        }
        /// <inheritdoc />
        [HttpGet]
        [Route("hardwareSet/{hwSetGuid}/qualityCheck/acceptance")]
        [Obsolete("This method is deprecated in DeviceApi V3.")]
        [ActionName("GetAcceptanceQualityChecksByHardwareSet")]
        public AcceptanceQualityCheckInfo[] GetAcceptanceQualityChecksByHardwareSet(Guid hwSetGuid, bool includeDeleted = false, bool includeInactive = false)
        {
            _logger.Warn("This method is deprecated in DeviceApi V3.");
            // An unknown hardware set Guid gives 404 before any checks are loaded.
            var hardwareSet = GetByGuid<HardwareSetSlimDto>(hwSetGuid);
            // Only acceptance checks of this set are loaded, each mapped with its own context;
            // Cast throws if a mapped result is not an AcceptanceQualityCheckInfo.
            return _specializedRepository.LoadAcceptanceQualityChecks(hardwareSet, includeDeleted)
                .Select(q => q.Map(MapContext.Start(_specializedRepository), includeDeleted, includeInactive)).Cast<AcceptanceQualityCheckInfo>().ToArray();
        }
        /// <summary>
        /// A constancy <see cref="QualityCheckInfo"/> object (from subclasses <see cref="ConstancyQualityCheckInfo"/>)
        /// contains information about a constancy quality check.
        /// To add an acceptance quality check, please use <see cref="AddAcceptanceQualityCheck"/>.
        /// </summary>
        /// <param name="constancyQualityCheck">The <see cref="ConstancyQualityCheckInfo"/> to add with optional values set. Do not set the Guid nor dates as these will be overridden.</param>
        /// <returns>The <see cref="ConstancyQualityCheckInfo"/> filled with additional information provided by the server, such as for instance the Guid.</returns>
        [ActionName("AddConstancyQualityCheck")]
        [Route("qualityCheck/constancy")]
        [HttpPost]
        public ConstancyQualityCheckInfo AddConstancyQualityCheck(NewConstancyQualityCheckInfo constancyQualityCheck)
            => (ConstancyQualityCheckInfo)_lock.Write(() => InsertConstancyQualityCheck(constancyQualityCheck));
        /// <inheritdoc />
        [Route("qualityCheck/acceptance")]
        [HttpPost]
        [ActionName("AddAcceptanceQualityCheck")]
        public AcceptanceQualityCheckInfo AddAcceptanceQualityCheck(NewAcceptanceQualityCheckInfo acceptanceQualityCheck)
            => (AcceptanceQualityCheckInfo)_lock.Write(() => InsertAcceptanceQualityCheck(acceptanceQualityCheck));
        #endregion
    }
}
