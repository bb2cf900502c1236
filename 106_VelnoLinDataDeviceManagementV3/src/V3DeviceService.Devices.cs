/*
 * Serves the device endpoints of the V3 device service: it lists, adds, renames, updates, deletes
 * and undeletes devices and changes active state. Reads run inside _lock.Read and every write runs
 * inside _lock.Write, so callers share one lock with the rest of the partial class and its
 * repositories. Bad parameters raise BadRequest, while missing or clashing records raise
 * ExpectationFailed, both through this.HttpException. The load-and-modify helpers change IsActive
 * on loaded DTOs without saving them, so the code that calls them must persist the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.DeviceManagement.V3
{
    public partial class V3DeviceService : ApiController, VelnoLin.Api.DeviceService.V3.Types.IDeviceService
    {
        /// <summary>
        /// Builds one AND filter, searches slim device DTOs under the read lock and maps each to
        /// DeviceInfo, passing the same include flags to the mapper as to the filter.
        /// </summary>
        [Route("device")]
        [ActionName("GetDevices")]
        [HttpGet]
        public DeviceInfo[] GetDevices(string deviceTypeFilter = null, bool includeDeleted = false, bool includeInactive = false)
        {
            var filter = new AndQueryList();

            // A null, empty or whitespace filter adds no type criterion, so devices of every type
            // are returned.
            if (string.IsNullOrWhiteSpace(deviceTypeFilter) == false)
                filter.AddQueryEntry("DeviceType", deviceTypeFilter);

            filter.AddIncludeDeletedAndInactiveFilterCriteria(includeDeleted, includeInactive);

            // A new MapContext is started for each device, so mapping state is not shared between
            // results.
            return _lock.Read(() => _dataRepository.Search<DeviceSlimDto>(filter).Select(deviceDto => deviceDto.Map(MapContext.Start(_specializedRepository), includeDeleted, includeInactive)).ToArray());
        }

        /// <summary>
        /// Validates the UID and type, inserts the mapped DTO under the write lock and maps the
        /// stored result back with both include flags false.
        /// </summary>
        [Route("device")]
        [ActionName("AddDevice")]
        [HttpPost]
        public DeviceInfo AddDevice(NewDeviceInfo device)
        {
            // Whitespace-only values such as "  " are rejected with 400, not just null or empty
            // ones.
            if (device.DeviceUid is null || string.IsNullOrWhiteSpace(device.DeviceUid))
                throw this.HttpException(HttpStatusCode.BadRequest, "DeviceUid must not be empty.");

            if (device.DeviceType is null || string.IsNullOrWhiteSpace(device.DeviceType))
                throw this.HttpException(HttpStatusCode.BadRequest, "DeviceType must not be empty.");

            // No lookup for an existing UID is made before the insert.
            return _lock.Write(() => _dataRepository.Insert(device.Map()).Map(MapContext.Start(_specializedRepository), false, false));
        }

        [ActionName("ChangeDeviceUid")]
        [Obsolete("This method is obsolete in device API v3. Use new API method 'UpdateDevice' instead.")]
        [HttpPost]
        [Route("device/uid/{oldDeviceUid}/changeUid")]
        public void ChangeDeviceUid(string oldDeviceUid, [FromBody] string newDeviceUid)
        {
            if (oldDeviceUid is null || string.IsNullOrWhiteSpace(oldDeviceUid))
                throw this.HttpException(HttpStatusCode.BadRequest, "OldDeviceUid must not be empty.");

            if (newDeviceUid is null || string.IsNullOrWhiteSpace(newDeviceUid))
                throw this.HttpException(HttpStatusCode.BadRequest, "NewDeviceUid must not be empty.");

            // The old device is loaded before the write lock is taken; only the clash check and
            // the save run inside it.
            var oldDeviceDto = DoTryGetDeviceByUid(oldDeviceUid);
            if (oldDeviceDto is null)
                throw this.HttpException(HttpStatusCode.ExpectationFailed, $"Could not find device with UID {oldDeviceUid}");

            _lock.Write(() =>
            {
                // Any device already holding the new UID fails the call with 417, including the
                // device itself, so changing "A" to "A" is refused.
                var newDeviceDto = DoTryGetDeviceByUid(newDeviceUid);
                if (newDeviceDto is null == false)
                    throw this.HttpException(HttpStatusCode.ExpectationFailed, $"A device with UID '{newDeviceUid}' already exists.");

                oldDeviceDto.DeviceUid = newDeviceUid;
                _dataRepository.Save(oldDeviceDto);
            });
        }

        /// <summary>
        /// Replaces UID, type, name and location in one save; unlike ChangeDeviceUid it accepts an
        /// unchanged UID.
        /// </summary>
        [Route("device/{deviceUid}")]
        [ActionName("UpdateDevice")]
        [HttpPost]
        public void UpdateDevice(string deviceUid, UpdateDeviceInfo updateDeviceInfo)
        {
            AssertDeviceUpdateParameters(deviceUid, updateDeviceInfo);
            var oldDeviceDto = DoTryGetDeviceByUid(deviceUid);
            if (oldDeviceDto is null)
                throw this.HttpException(HttpStatusCode.ExpectationFailed, $"Could not find device with UID {deviceUid}");

            _lock.Write(() =>
            {
                var newDeviceDto = DoTryGetDeviceByUid(updateDeviceInfo.DeviceUid);
                // The second condition lets a device keep its own UID: for deviceUid "A" and new
                // UID "A" the lookup finds the same device and the save goes ahead, while new UID
                // "B" held by another device gives 417.
                if (newDeviceDto is null == false && updateDeviceInfo.DeviceUid != deviceUid)
                    throw this.HttpException(HttpStatusCode.ExpectationFailed, $"A device with UID '{updateDeviceInfo.DeviceUid}' already exists.");

                oldDeviceDto.DeviceUid = updateDeviceInfo.DeviceUid;
                oldDeviceDto.DeviceType = updateDeviceInfo.DeviceType;
                oldDeviceDto.Name = updateDeviceInfo.Name;
                oldDeviceDto.Location = updateDeviceInfo.Location;

                _dataRepository.Save(oldDeviceDto);
            });
        }

        /// <summary>
        /// Runs inside one write lock so the active flag and the cascade are written together.
        /// </summary>
        [Route("device/{deviceGuid}")]
        [HttpDelete]
        [ActionName("DeleteDevice")]
        public void DeleteDevice(Guid deviceGuid)
        {
            _lock.Write(() =>
            {
                // IsActive is set to false here only in memory; DeleteCascaded sets IsDeleted and
                // performs the save that stores both flags.
                var deviceDto = LoadAndModifyActiveState(deviceGuid, isActive: false);
                DeleteCascaded(deviceDto);
            });
        }

        /// <summary>
        /// Undeletes the device with the specified <paramref name="deviceGuid"/>.
        /// </summary>
        /// <param name="deviceGuid">The GUID of the device to be undeleted.</param>
        [HttpPost]
        [Route("device/undelete")]
        [ActionName("UndeleteDevice")]
        public void UndeleteDevice([FromBody] Guid deviceGuid)
        {
            // The device is set active again and saved undeleted (a device that is not deleted fails).
            _lock.Write(() => Undelete(LoadAndModifyActiveState(deviceGuid, isActive: true)));
        }

        /// <summary>
        /// Marks the device as deleted and saves it first, then cascades to its hardware sets. Sets
        /// are loaded with includeDeleted set to true, so sets that are already deleted are visited
        /// again. Components are not loaded here.
        /// </summary>
        private void DeleteCascaded(DeviceSlimDto deviceDto)
        {
            deviceDto.IsDeleted = true;

            _dataRepository.Save(deviceDto);
            var hardwareSets = _specializedRepository.LoadHardwareSets(deviceDto, includeDeleted: true, includeInactive: true);
            foreach (var hardwareSet in hardwareSets)
                DeleteCascaded(hardwareSet);
        }

        /// <summary>
        /// The two UID checks use IsNullOrEmpty, while type, name and location use
        /// IsNullOrWhiteSpace.
        /// </summary>
        private void AssertDeviceUpdateParameters(string deviceUid, UpdateDeviceInfo updateDeviceInfo)
        {
            // These two checks pass a whitespace-only UID such as "   ", unlike the three checks
            // below.
            if (string.IsNullOrEmpty(deviceUid))
                throw this.HttpException(HttpStatusCode.BadRequest, "Old device UID must not be null, empty or whitespace.");

            // The null-conditional turns a null update body into a 400 here, before the next
            // checks dereference it.
            if (string.IsNullOrEmpty(updateDeviceInfo?.DeviceUid))
                throw this.HttpException(HttpStatusCode.BadRequest, "New device UID must not be null, empty or whitespace.");

            if (string.IsNullOrWhiteSpace(updateDeviceInfo.DeviceType))
                throw this.HttpException(HttpStatusCode.BadRequest, "Device type must not be null, empty or whitespace.");

            if (string.IsNullOrWhiteSpace(updateDeviceInfo.Name))
                throw this.HttpException(HttpStatusCode.BadRequest, "Device name must not be null, empty or whitespace.");

            if (string.IsNullOrWhiteSpace(updateDeviceInfo.Location))
                throw this.HttpException(HttpStatusCode.BadRequest, "Device location must not be null, empty or whitespace.");
        }

        [Route("device/update")]
        [HttpPost]
        [ActionName(nameof(UpdateDeviceActiveState))]
        public void UpdateDeviceActiveState(UpdateDeviceActiveStateRequest updateDeviceInfo)
        {
            // The device and all its children are updated under a single write lock, so readers
            // never see a partly applied change.
            _lock.Write(() => UpdateDeviceAndChildrenActiveState(updateDeviceInfo));
        }

        /// <summary>
        /// Fails with 417 when no device has the GUID; otherwise it sets IsActive without saving
        /// and returns the DTO for the caller to save.
        /// </summary>
        private DeviceSlimDto LoadAndModifyActiveState(Guid deviceGuid, bool isActive)
        {
            var deviceDto = DoTryGetDeviceByGuid(deviceGuid);
            if (deviceDto is null)
                throw this.HttpException(HttpStatusCode.ExpectationFailed, $"A device with GUID {deviceGuid} does not exist.");

            deviceDto.IsActive = isActive;
            return deviceDto;
        }

        private IReadOnlyCollection<ModificationResult<HardwareSetSlimDto, UpdateHardwareSetActiveStateRequest>> LoadAndModifyHardwareSetsActiveState(int deviceId, IEnumerable<UpdateHardwareSetActiveStateRequest> updateHardwareSetActiveStateRequests)
        {
            // A null request list yields an empty list. ToList runs every lookup at once, so a
            // missing set throws before the caller can save anything.
            return updateHardwareSetActiveStateRequests?.Select(hardwareSetRequest => LoadAndUpdateHardwareSetActiveState(deviceId, hardwareSetRequest)).ToList() ?? new List<ModificationResult<HardwareSetSlimDto, UpdateHardwareSetActiveStateRequest>>();
        }

        private ModificationResult<HardwareSetSlimDto, UpdateHardwareSetActiveStateRequest> LoadAndUpdateHardwareSetActiveState(int deviceId, UpdateHardwareSetActiveStateRequest hardwareSetRequest)
        {
            // Filtering on both DeviceId and Guid means a set that belongs to another device
            // counts as missing and raises 417.
            var getHardwareSetFilter = new AndQueryList();
            getHardwareSetFilter.AddQueryEntry(nameof(HardwareSetSlimDto.DeviceId), deviceId);
            getHardwareSetFilter.AddQueryEntry(nameof(HardwareSetSlimDto.Guid), hardwareSetRequest.HardwareSetGuid);
            // SingleOrDefault throws InvalidOperationException if more than one set matches,
            // rather than picking one.
            var getHardwareSetResult = _dataRepository.Search<HardwareSetSlimDto>(getHardwareSetFilter).SingleOrDefault();
            if (getHardwareSetResult is null)
                throw this.HttpException(HttpStatusCode.ExpectationFailed, $"A hardware set with GUID {hardwareSetRequest.HardwareSetGuid} does not exist.");

            getHardwareSetResult.IsActive = hardwareSetRequest.IsActive;
            // Returns the modified set together with its request, so the caller keeps both in one
            // result.
            return new ModificationResult<HardwareSetSlimDto, UpdateHardwareSetActiveStateRequest>(getHardwareSetResult, hardwareSetRequest);
        }

        private IReadOnlyCollection<HardwareComponentSlimDto> LoadAndModifyHardwareComponentsActiveState(IEnumerable<ModificationRequest<int, IEnumerable<UpdateHardwareComponentActiveStateRequest>>> modificationRequests)
        {
            // Requests whose Context is 0 add no components. For contexts 5 and 0, only the
            // components requested for set 5 are loaded.
            return modificationRequests.SelectMany(req => req.Context != 0 ? LoadAndModifyHardwareComponentsActiveState(req.Context, req.Modification) : new HardwareComponentSlimDto[0]).ToList();
        }

        private IReadOnlyCollection<HardwareComponentSlimDto> LoadAndModifyHardwareComponentsActiveState(int hardwareSetId, IEnumerable<UpdateHardwareComponentActiveStateRequest> componentRequests)
        {
            // ToList makes every component lookup and ownership check run now, so any failure
            // throws before the caller saves.
            return componentRequests.Select(request => LoadAndModifyHardwareComponentActiveState(hardwareSetId, request.HardwareComponentGuid, request.IsActive)).ToList();
        }

        private HardwareComponentSlimDto LoadAndModifyHardwareComponentActiveState(int hardwareSetId, Guid hardwareComponentGuid, bool isActive)
        {
            // The component is found by GUID alone; the set it belongs to is checked separately
            // below.
            var component = this.TryGetByGuid<HardwareComponentSlimDto>(hardwareComponentGuid);

            if (component is null)
                throw this.HttpException(HttpStatusCode.ExpectationFailed, $"A hardware component with GUID {hardwareComponentGuid} does not exist.");

            // Fails with 417 when the component exists but does not belong to the given hardware
            // set id.
            if (DoesHardwareSetBelongToHardwareComponent(hardwareSetId, component.Key) == false)
                throw this.HttpException(HttpStatusCode.ExpectationFailed, $"The hardware component with Guid {hardwareComponentGuid} does not belong to the specified hardware set.");

            // Only the in-memory flag changes here; saving is left to the caller.
            component.IsActive = isActive;

            return component;
        }
    }
}
