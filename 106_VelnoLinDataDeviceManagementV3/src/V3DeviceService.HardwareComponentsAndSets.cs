using VelnoLin.Api.DeviceService.V3.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using Microsoft.AspNetCore.Mvc;

namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    ///     DeviceService Api Controller.
    /// </summary>
    public partial class V3DeviceService : ApiController, IDeviceService
    {
        private bool DoesHardwareSetBelongToHardwareComponent(int hardwareSetId, int hardwareComponentId)
        {
            var query = new AndQueryList();
            query.AddQueryEntry("HardwareSetId", hardwareSetId);
            query.AddQueryEntry("HardwareComponentId", hardwareComponentId);
            // True when at least one relationship row links exactly this set and this component.
            // Both conditions must match because they are combined with AND.
            return _dataRepository.Search<HardwareSetHardwareComponentRelationshipDto>(query).Any();
        }

        private void SaveActiveStates(
            DeviceSlimDto modifiedDeviceDto,
            IReadOnlyCollection<HardwareSetSlimDto> modifiedHardwareSets,
            IReadOnlyCollection<HardwareComponentSlimDto> modifiedHardwareComponents)
        {
            // The device is saved first, then the sets, then the components, each through a
            // separate repository call.
            _dataRepository.Save(modifiedDeviceDto);
            _dataRepository.SaveAll(modifiedHardwareSets);
            _dataRepository.SaveAll(modifiedHardwareComponents);
        }

        /// <summary>
        ///     Get a list of all HardwareComponents
        /// </summary>
        /// <returns>List of <see cref="HardwareComponentInfo" />.</returns>
        [HttpGet]
        [Route("hardwareComponent")]
        [ActionName("GetHardwareComponents")]
        public HardwareComponentInfo[] GetHardwareComponents(bool includeDeleted = false, bool includeInactive = false)
        {
            // Inactive items are dropped unless includeInactive is set. Whether deleted rows
            // appear depends only on includeDeleted.
            return _lock.Read(() => ListHardwareComponents(includeDeleted, includeInactive));
        }

        /// <summary>
        ///     Get the hardware components with the given serial number.
        /// </summary>
        /// <param name="serialNumber">Serial number</param>
        /// <returns>Array of HardwareComponentInfo, empty if the serial number is blank.</returns>
        [HttpGet]
        [Route("hardwareComponent/serial/{serialNumber}")]
        [ActionName("GetHardwareComponentsBySerialNumber")]
        public HardwareComponentInfo[] GetHardwareComponentsBySerialNumber(string serialNumber)
        {
            // A blank serial returns an empty array straight away and never takes the lock.
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                return new HardwareComponentInfo[0];
            }
            // Deleted components are excluded, but inactive ones are kept. Several components may
            // share a serial, so every match is returned.
            return _lock.Read(() => FindHardwareComponentsBySerialNumber(serialNumber));
        }

        /// <summary>
        ///     Get a HardwareComponent by name
        /// </summary>
        /// <param name="name">Device name</param>
        /// <returns>HardwareComponentInfo or null</returns>
        [HttpGet]
        [Route("hardwareComponent/name/{name}")]
        [ActionName("TryGetHardwareComponentByName")]
        public HardwareComponentInfo TryGetHardwareComponentByName(string name)
        {
            // A blank name returns null without taking the lock.
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            return _lock.Read(() => FindHardwareComponentByName(name));
        }

        /// <summary>
        ///     Add a new hardware component.
        /// </summary>
        /// <param name="hardwareComponent">Device description</param>
        /// <returns>New HardwareComponentInfo</returns>
        [HttpPost]
        [Route("hardwareComponent")]
        [ActionName("AddHardwareComponent")]
        public HardwareComponentInfo AddHardwareComponent(NewHardwareComponentInfo hardwareComponent) =>
            _lock.Write(() => AddNewHardwareComponent(hardwareComponent));

        /// <summary>
        ///     Update a HardwareComponent
        /// </summary>
        /// <param name="hardwareComponent">Guid of the component to change.</param>
        /// <param name="hardwareComponentInfo">Update the meta information of a device example Name.</param>
        [HttpPut]
        [Route("hardwareComponent/{hardwareComponent}")]
        [ActionName("UpdateHardwareComponent")]
        public void UpdateHardwareComponent(
            Guid hardwareComponent,
            UpdateHardwareComponentInfo hardwareComponentInfo)
        {
            // The whole update runs under the write lock, so readers never see it half applied.
            _lock.Write(() => UpdateExistingHardwareComponent(hardwareComponent, hardwareComponentInfo));
        }

        private void AssertHwComponentBaseValues(string name, string serialNumber)
        {
            // Name is checked before SerialNumber, so when both are blank only the name error is
            // returned.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw this.HttpException(HttpStatusCode.BadRequest, "Name must not be empty.");
            }
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                throw this.HttpException(HttpStatusCode.BadRequest, "SerialNumber must not be empty.");
            }
            // Name uniqueness is checked through the public lookup, so only components that are
            // not deleted are compared. Inactive ones still count. A name held only by a deleted
            // component can be reused.
            if (TryGetHardwareComponentByName(name) != null)
            {
                // A duplicate name is reported as ExpectationFailed, not BadRequest, so callers
                // can tell it apart from an empty field.
                throw this.HttpException(HttpStatusCode.ExpectationFailed,
                    $"A hardware component with name '{name}' is already present.");
            }
        }

        /// <summary>
        ///     Delete HardwareComponent.
        /// </summary>
        /// <param name="hardwareComponent">HardwareComponent guid.</param>
        [HttpDelete]
        [Route("hardwareComponent/{hardwareComponent}")]
        [ActionName("DeleteHardwareComponent")]
        public void DeleteHardwareComponent(
            Guid hardwareComponent)
            => _lock.Write(() => DoLogicalDeleteComponent(hardwareComponent));

        /// <summary>
        ///     Un-delete an already deleted HardwareComponent.
        /// </summary>
        /// <param name="hardwareComponent">HardwareComponent guid.</param>
        [HttpPost]
        [Route("hardwareComponent/undelete")]
        [ActionName("DeleteHardwareComponent")]
        public void UndeleteHardwareComponent(
            [FromBody] Guid hardwareComponent)
            => _lock.Write(() => UndeleteExistingHardwareComponent(hardwareComponent));

        /// <summary>
        ///     Get all Hardware Set defintions.
        /// </summary>
        /// <returns><see cref="HardwareSetInfo"/>[]</returns>
        [HttpGet]
        [Route("hardwareSet")]
        [ActionName("GetHardwareSets")]
        public HardwareSetInfo[] GetHardwareSets(bool includeDeleted = false, bool includeInactive = false)
            => _lock.Read(() => GetAllHardwareSets(includeDeleted, includeInactive));

        /// <summary>
        ///     Try to get hardware set by name.
        /// </summary>
        /// <param name="name">Hardware set name.</param>
        /// <returns><see cref="HardwareSetInfo" /> or <see langword="null" />.</returns>
        [HttpGet]
        [Route("hardwareSet/name/{name}")]
        [ActionName("TryGetHardwareSetByName")]
        [Obsolete("This API method is obsolete in DeviceApi.V3. Use new method 'TryGetHardwareSetByUid' instead.")]
        public HardwareSetInfo TryGetHardwareSetByName(string name)
        {
            // A blank name skips the query and the lock and falls through to return null.
            if (!string.IsNullOrWhiteSpace(name))
            {
                return _lock.Read(() => FindHardwareSetByName(name));
            }
            return null;
        }

        /// <summary>
        ///     Add a Hardware Set definition.
        /// </summary>
        /// <param name="hardwareSet">Hardware set info.</param>
        /// <returns>Newly added <see cref="HardwareSetInfo" />.</returns>
        [HttpPost]
        [ActionName("AddHardwareSet")]
        [Route("hardwareSet")]
        public HardwareSetInfo AddHardwareSet(NewHardwareSetInfo hardwareSet)
            => _lock.Write(() => AddNewHardwareSet(hardwareSet));

        /// <summary>
        ///     Update hardware set
        /// </summary>
        /// <param name="hardwareSetGuid">Hardware set guid.</param>
        /// <param name="hardwareSetInfo">Hardware set.</param>
        [HttpPut]
        [Route("hardwareSet/{hardwareSetGuid}")]
        [ActionName("UpdateHardwareSet")]
        public void UpdateHardwareSet(Guid hardwareSetGuid, UpdateHardwareSetInfo hardwareSetInfo)
            => _lock.Write(() => UpdateExistingHardwareSet(hardwareSetGuid, hardwareSetInfo));

        /// <summary>
        ///     Delete logically a hardware set.
        /// </summary>
        /// <param name="hardwareSet">Guid of the hardware set.</param>
        [HttpDelete]
        [Route("hardwareSet/{hardwareSet}")]
        [ActionName("DeleteHardwareSet")]
        public void DeleteHardwareSet(Guid hardwareSet)
        {
            // The set is deleted logically, not removed, so UndeleteHardwareSet can restore it
            // later.
            _lock.Write(() => LogicalDeleteHardwareSet(hardwareSet));
        }

        /// <summary>
        ///     Undelete a hardware set.
        /// </summary>
        /// <param name="hardwareSet">Guid of the hardware set.</param>
        [HttpPost]
        [Route("hardwareSet/undelete")]
        [ActionName("UndeleteHardwareSet")]
        public void UndeleteHardwareSet(
            [FromBody] Guid hardwareSet)
        {
            // The set is looked up by guid and saved again with its deleted mark cleared, under
            // the write lock.
            _lock.Write(() => UndeleteExistingHardwareSet(hardwareSet));
        }

        /// <summary>
        /// The set is marked deleted and saved before its quality checks are loaded. Each quality
        /// check is then handled by the same method, so its own quality checks are deleted as well,
        /// depth first.
        /// </summary>
        private void DeleteCascaded(HardwareSetSlimDto hardwareSetDto)
        {
            hardwareSetDto.MarkAsDeleted();
            _dataRepository.Save(hardwareSetDto);

            // The false argument is passed through to LoadQualityChecks unchanged.
            var qualityChecks = _specializedRepository.LoadQualityChecks(hardwareSetDto, false);
            foreach (var item in qualityChecks)
                DeleteCascaded(item);
        }

        /// <summary>
        ///     Get a hardware set by UId.
        /// </summary>
        /// <param name="hardwareSetUid">Hardware set Uid.</param>
        /// <returns><see cref="HardwareSetInfo" /> or <see langword="null" />.</returns>
        [HttpGet]
        [Route("hardwareSet/UId/{hardwareSetUId}")]
        [ActionName("TryGetHardwareSetByUId")]
        public HardwareSetInfo TryGetHardwareSetByUid(string hardwareSetUid)
            => _lock.Read(() => DoTryGetHardwareSetByUid(hardwareSetUid));

        private HardwareSetInfo DoTryGetHardwareSetByUid(string hardwareSetUId)
        {
           // A blank UId returns null without querying. This runs inside the read lock taken by
           // the caller.
           if (string.IsNullOrWhiteSpace(hardwareSetUId)) return null;

            // Deleted sets are excluded, but inactive ones are not. Results go through
            // MapHardwareSetInfo rather than ToInfoType.
            var match = TryFind<HardwareSetSlimDto>(false,
                new QueryToken("HardwareSetUId", hardwareSetUId))
                .Select(MapHardwareSetInfo);
            // SingleOrDefault throws if more than one set that is not deleted shares the UId. The
            // lookup by name uses FirstOrDefault and returns the first match instead.
            return match.SingleOrDefault();
        }
    }
}
