/*
 * Web API actions on the partial V3DeviceService controller read, create, rename, activate, delete
 * and undelete devices, and manage the hardware sets under a device. Devices are addressed either
 * by their string UID or by their Guid key. Each action looks records up through _dataRepository
 * or shared lookup helpers, copies request values onto the stored DTO, saves it and maps the
 * result to an API type using _specializedRepository. Creating a device or giving it a new UID
 * first checks that no other device already holds that UID. Deletions pair Delete with
 * DeleteCascaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using Mvc = Microsoft.AspNetCore.Mvc;
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// Device service V3 controller
    /// </summary>
    public partial class V3DeviceService : ApiController, IDeviceService
    {
        /// <inheritdoc />
        [Route("DeviceQualityCheckSummary")]
        [HttpGet]
        public QualityCheckSummary[] GetQualityCheckSummary()
        {
            // The filter is built from the repository and passed as querySummary, and each
            // returned summary DTO is mapped to the API type.
            var filter = BuildQualityCheckSummaryFilter(_dataRepository);
            return _dataRepository.Search<QualityCheckSummaryDto>(querySummary: filter).Select(dto => dto.Map()).ToArray();
        }

        /// <inheritdoc />
        [Route("Devices")]
        [HttpGet]
        public DeviceInfo[] GetDevices(bool includeDeleted = false, bool includeInactive = false)
        {
            // Conditions collect in a single list. With both flags true the list stays empty, so
            // no Deleted or Activated condition limits the search.
            var filter = new AndQueryList();
            // With includeDeleted false only non-deleted devices match; with true deleted
            // ones are included as well.
            if (!includeDeleted)
                filter.AddPropertyQuery<DeviceSlimDto>(dto => dto.Deleted, false);
            // With includeInactive false only activated devices match; with true
            // non-activated ones are included as well.
            if (!includeInactive)
                filter.AddPropertyQuery<DeviceSlimDto>(dto => dto.Activated, true);

            // The same flags that shaped the query are also passed to Map, and a new MapContext is
            // started for each device.
            return _dataRepository.Search<DeviceSlimDto>(filter)
                                  .Select(deviceDto => deviceDto.Map(MapContext.Start(_specializedRepository), includeDeleted, includeInactive))
                                  .ToArray();
        }

        /// <inheritdoc />
        [Route("Devices")]
        [HttpPost]
        public DeviceInfo PostDevice([FromBody] NewDeviceInfo device)
        {
            // Any existing device with the same UID rejects the request with status 300 before
            // anything is inserted.
            if (TryFind<DeviceSlimDto>(false, new QueryToken(nameof(DeviceSlimDto.DeviceUid), device.DeviceUid)).Any())
				throw this.HttpException(HttpStatusCode.MultipleChoices, "A device with Uid '" + device.DeviceUid + "' is already present.");

            var mappedNewDevice = device.Map();
            // The DTO returned by Insert, not the request body, is the one mapped for the
            // response.
            var insertedDeviceDto = _dataRepository.Insert(mappedNewDevice);

            return insertedDeviceDto.Map(MapContext.Start(_specializedRepository));
        }

        /// <inheritdoc />
        [Route("Devices/{deviceUid}")]
        [HttpPut]
        public void PutDevice([FromUri] string deviceUid, [FromBody] UpdateDeviceInfo updateDeviceInfo)
        {
            // The route UID identifies the device to update. An unknown UID gives 404 before any
            // change is made.
            var oldDeviceDto = TryGetDeviceByUid(deviceUid);
            if (oldDeviceDto == null)
                throw this.HttpException(HttpStatusCode.NotFound, "A device with UID " + deviceUid + " does not exist.");

            // A rename happens only when the body UID differs from the route UID. string.Equals
            // compares ordinally, so "abc" and "ABC" count as different and "ABC" must be free, or
            // the request fails with 417.
            if (!string.Equals(deviceUid, updateDeviceInfo.DeviceUid))
            {
                if (TryGetDeviceByUid(updateDeviceInfo.DeviceUid) != null)
                    throw this.HttpException(HttpStatusCode.ExpectationFailed, "A device with UID " + updateDeviceInfo.DeviceUid + " already exists.");

                oldDeviceDto.DeviceUid = updateDeviceInfo.DeviceUid;
            }

            // These three fields are overwritten on every call, so a field left empty in the body
            // replaces the stored value.
            oldDeviceDto.Name = updateDeviceInfo.Name;
            oldDeviceDto.Location = updateDeviceInfo.Location;
            oldDeviceDto.DeviceType = updateDeviceInfo.DeviceType;

            _dataRepository.Save(oldDeviceDto);
        }

        /// <inheritdoc />
        [Route("Devices/{deviceUid}/UpdateActiveState")]
        [HttpPut]
        public void PutDeviceActiveState([FromUri] string deviceUid, [FromBody] UpdateDeviceActiveStateRequest updateDeviceInfo)
        {
            var oldDeviceDto = TryGetDeviceByUid(deviceUid);
            if (oldDeviceDto == null)
                throw this.HttpException(HttpStatusCode.NotFound, $"A device with UID {deviceUid} does not exist.");

            if (!string.Equals(deviceUid, updateDeviceInfo.DeviceUid))
            {
                if (TryGetDeviceByUid(updateDeviceInfo.DeviceUid) != null)
                    throw this.HttpException(HttpStatusCode.ExpectationFailed, $"A device with UID {updateDeviceInfo.DeviceUid} already exists.");

                oldDeviceDto.DeviceUid = updateDeviceInfo.DeviceUid;
            }

            // Activated and Deleted are always stored as opposites. Deactivating a device marks it
            // deleted, so the default GetDevices excludes it on both conditions.
            oldDeviceDto.Activated = updateDeviceInfo.Activated;
            oldDeviceDto.Deleted = !updateDeviceInfo.Activated;

            _dataRepository.Save(oldDeviceDto);
        }

        /// <inheritdoc />
        [Route("Devices/{deviceGuid}/Uid/{deviceUid}")]
        [HttpPut]
        public void ChangeDeviceUid([FromUri] Guid deviceGuid, [FromUri] string deviceUid)
        {
            // A device found with the target UID, even the one identified by deviceGuid, fails the
            // request with 417. Setting a device's current UID again is therefore rejected.
            var newDeviceUid = TryGetDeviceByUid(deviceUid);

            if (newDeviceUid != null)
                throw this.HttpException(HttpStatusCode.ExpectationFailed, $"A device with UID {deviceUid} already exists.");

            // The device is loaded by Guid only after the UID check has passed.
            var oldDeviceDto = this.Get<DeviceSlimDto>(deviceGuid);

            oldDeviceDto.DeviceUid = deviceUid;

            _dataRepository.Save(oldDeviceDto);
        }

        /// <inheritdoc />
        [Route("Devices/{deviceGuid}")]
        [HttpDelete]
        public void DeleteDevice([FromUri] Guid deviceGuid)
        {
            // Deleting the device and cascading to its dependents run inside one transaction
            // context.
            _dataRepository.InvokeInTransactionContext(() =>
            {
                var dtoToBeDeleted = Delete<DeviceSlimDto>(deviceGuid);
                DeleteCascaded(dtoToBeDeleted);
            });
        }

        /// <inheritdoc />
        [Route("Devices/{deviceGuid}")]
        [HttpPost]
        public DeviceInfo UndeleteDevice([FromUri]Guid deviceGuid)
        {
            // The DTO that Undelete returns is mapped and returned to the caller.
            return Undelete<DeviceSlimDto>(deviceGuid).Map(MapContext.Start(_specializedRepository));
        }

        /// <inheritdoc />
		[Route("Devices/{deviceUid}/HardwareSets")]
		[HttpPost]
		public HardwareSetInfo ActivateHardwareSet([FromUri] string deviceUid, [FromBody] ActivateHardwareSetRequest activateHardwareSetRequest)
		{
			// A set is created for the device and signal base UID. Modify pairs the request
			// entries with the set's components, and the lambda copies each entry's Activated flag
			// onto its component. Nothing is stored until Save runs.
			var dto = CreateHardwareSet(deviceUid, activateHardwareSetRequest.HardwareSetSignalBaseUid);
			activateHardwareSetRequest.UpdateHardwareComponentActiveStateRequests.Modify(dto.HardwareComponents, (i, o) => i.Activated = o.Activated);

			var savedDto = _dataRepository.Save(dto);
			// The DTO returned by Save is the one mapped, not the DTO built above.
			return savedDto.Map(_specializedRepository);
		}

		/// <inheritdoc />
		[Route("Devices/{deviceUid}/ActiveHardwareSets/{hardwareSetSignalBaseUid}")]
		[HttpGet]
		public HardwareSetInfo GetActiveHardwareSet([FromUri] string deviceUid, [FromUri] string hardwareSetSignalBaseUid)
		{
			// Only an active set matching both the device UID and the signal base UID is looked up
			// and mapped.
			var dto = TryGetActiveHardwareSetDtoByUid(deviceUid, hardwareSetSignalBaseUid);
			return dto.Map(_specializedRepository);
		}

		/// <inheritdoc />
		[Route("Devices/{deviceUid}/HardwareSets/{hardwareSetSignalBaseUid}")]
		[HttpPut]
		public void PutHardwareSetActiveState([FromUri] string deviceUid, [FromUri] string hardwareSetSignalBaseUid, [FromBody] UpdateHardwareSetActiveStateRequest updateHardwareSetActiveStateRequest)
		{
			// modInfo carries both the saved set (Result) and the original request. The component
			// states below use both.
			var modInfo = AddOrUpdateHardwareSet(deviceUid, hardwareSetSignalBaseUid, updateHardwareSetActiveStateRequest);

			// The key checked by EnsureValidKey identifies the set whose component active states
			// are updated from the request.
			var updatedDto = EnsureValidKey(modInfo.Result);
			var request = new ModificationRequest<int, IEnumerable<UpdateHardwareComponentActiveStateRequest>>(updatedDto.Key, modInfo.Request.UpdateHardwareComponentActiveStateRequests);

			_dataRepository.UpdateHardwareComponentActiveState(request);
		}

        /// <inheritdoc />
        [Route("Devices/{deviceUid}/UndeleteHardwareSet/{hardwareSetSignalBaseUid}")]
        [HttpPost]
        public HardwareSetInfo UndeleteHardwareSet([FromUri] string deviceUid, [FromUri] string hardwareSetSignalBaseUid)
        {
            // The set is looked up among deleted sets. Its Uid is passed to Undelete, and the same
            // DTO is mapped for the response.
            var dto = TryGetDeletedHardwareSetDtoByUid(deviceUid, hardwareSetSignalBaseUid);
            var hardwareSetUid = dto.Uid;
            Undelete<HardwareSetSlimDto>(hardwareSetUid);
            return dto.Map(_specializedRepository);
        }

        /// <inheritdoc />
        [Route("Devices/{deviceUid}/HardwareSets/{hardwareSetSignalBaseUid}")]
        [HttpDelete]
        public void DeleteHardwareSet([FromUri] string deviceUid, [FromUri] string hardwareSetSignalBaseUid)
        {
            // Only an active set can be found here for deletion. Its dependents are then removed
            // with DeleteCascaded.
            var dto = TryGetActiveHardwareSetDtoByUid(deviceUid, hardwareSetSignalBaseUid);
            var hardwareSetUid = dto.Uid;
            var deletedDto = Delete<HardwareSetSlimDto>(hardwareSetUid);
            DeleteCascaded(deletedDto);
        }
    }
}
