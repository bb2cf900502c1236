/*
 * Part of the device Web API controller. It cascades an active-state change from a device down to
 * its hardware sets and their hardware components, then saves all of them together in one
 * transaction context. It also lists, finds, adds and updates hardware components. Repository DTOs
 * are turned into returned info objects through Map with a MapContext started over
 * _specializedRepository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using Newtonsoft.Json;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// Manages devices, FPS and components in the DeviceManagement core module.
    /// </summary>
    public partial class V3DeviceService : System.Web.Http.ApiController, IDeviceService
    {
        #region Device public methods
        /// <inheritdoc />
        private void UpdateDeviceAndChildrenActiveState(UpdateDeviceActiveStateRequest updateDeviceInfo)
        {
            // The device is loaded and changed first because its Key is what the hardware-set step
            // uses to find that device's sets.
            var modifiedDeviceDto = this.LoadAndModifyActiveState(updateDeviceInfo.DeviceGuid, updateDeviceInfo.IsActive);

            var modifiedHardwareSets = this.LoadAndModifyHardwareSetsActiveState(modifiedDeviceDto.Key, updateDeviceInfo.UpdateHardwareSetActiveStateRequests);
            // Each modified set pairs its result with its original request. The results are saved
            // directly, and their keys are paired with the nested component requests to drive the
            // next step.
            var qualityChecks = modifiedHardwareSets.Select(x => x.Result).ToList();
            var hardwareComponentRequests = modifiedHardwareSets.Select(x => new ModificationRequest<int, IEnumerable<UpdateHardwareComponentActiveStateRequest>>(x.Result.Key, x.Request.UpdateHardwareComponentActiveStateRequests)).ToList();
            var modifiedHardwareComponents = this.LoadAndModifyHardwareComponentsActiveState(hardwareComponentRequests);
            // Loading and modifying happen outside this call. Only the three saves run inside the
            // repository's transaction context, so they are issued together after every change is
            // prepared.
            _dataRepository.InvokeInTransactionContext(() =>
            {
                SaveActiveStates(modifiedDeviceDto, qualityChecks, modifiedHardwareComponents);
            });
        }
        #endregion Device public methods

        #region Hardware component public methods

        /// <inheritdoc />
        public HardwareComponentInfo[] ListHardwareComponents(bool includeDeleted = false, bool includeInactive = false)
        {
            // The two flags go both to the search and to Map, so the same deleted and inactive
            // filtering applies to the mapping step.
            return _dataRepository.Search<HardwareComponentSlimDto>(includeDeleted, includeInactive)
                                  .Select(hardwareComponentDto => (HardwareComponentInfo)hardwareComponentDto.Map(MapContext.Start(_specializedRepository), includeDeleted, includeInactive))
                                  .ToArray();
        }

        /// <inheritdoc />
        public HardwareComponentInfo[] FindHardwareComponentsBySerialNumber(string serialNumber)
        {
            // Map gets true for both flags that ListHardwareComponents forwards, so a
            // serial-number hit is mapped without the deleted or inactive filtering.
            return TryFind<HardwareComponentSlimDto>(false, new QueryToken(nameof(HardwareComponentSlimDto.SerialNumber), serialNumber))
                       .Select(hardwareComponentDto => (HardwareComponentInfo)hardwareComponentDto.Map(MapContext.Start(_specializedRepository), true, true))
                       .ToArray();
        }

        /// <inheritdoc />
        public HardwareComponentInfo FindHardwareComponentByName(string name)
        {
            // SingleOrDefault yields null when no component has this name and throws when more
            // than one does.
            return TryFind<HardwareComponentSlimDto>(false, new QueryToken(nameof(HardwareComponentSlimDto.Name), name))
                       .Select(hardwareComponentDto => (HardwareComponentInfo)hardwareComponentDto.Map(MapContext.Start(_specializedRepository), true, true))
                       .SingleOrDefault();
        }

        /// <inheritdoc />
        private HardwareComponentInfo AddNewHardwareComponent(NewHardwareComponentInfo hardwareComponent)
        {
            AssertHwComponentBaseValues(hardwareComponent.Name, hardwareComponent.SerialNumber);
            // A null, empty or whitespace-only ComponentType is rejected with 400 Bad Request
            // before anything is inserted.
            if (string.IsNullOrWhiteSpace(hardwareComponent.ComponentType))
                throw this.HttpException(HttpStatusCode.BadRequest, "ComponentType must not be empty.");

            var modifiedHardwareComponent = _dataRepository.Insert(InfoToDtoExtensions.Map(hardwareComponent));

            // The inserted DTO returned by the repository is mapped, so the result reflects what
            // was stored.
            return (HardwareComponentInfo)modifiedHardwareComponent.Map(MapContext.Start(_specializedRepository), false, false);
        }

        /// <inheritdoc />
        private void UpdateExistingHardwareComponent(Guid hardwareComponent, UpdateHardwareComponentInfo hardwareComponentInfo)
        {
            AssertHwComponentBaseValues(hardwareComponentInfo.Name, hardwareComponentInfo.SerialNumber);

            // Only Name and SerialNumber are overwritten on the loaded DTO. Every other stored
            // field is saved back unchanged.
            var modifiedHardwareComponent = GetByGuid<HardwareComponentSlimDto>(hardwareComponent);
            modifiedHardwareComponent.Name = hardwareComponentInfo.Name;
            modifiedHardwareComponent.SerialNumber = hardwareComponentInfo.SerialNumber;

            _dataRepository.Save(modifiedHardwareComponent);
        }

        #endregion Hardware component public methods
    }
}
