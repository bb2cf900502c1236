/*
 * Covers two areas: logical delete and undelete of hardware components, and listing, name lookup,
 * creation, update, logical delete and undelete of hardware sets. Records are searched, inserted
 * and saved through _dataRepository, while _specializedRepository supplies the map context that
 * turns stored DTOs into HardwareSetInfo results and loads a set's parent device. A set must
 * belong to a device that is not deleted, both when it is added and when it is undeleted, and its
 * UId must be non-blank and not used by another set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// The base implementation of the VelnoLin Device-Service v3.
    /// </summary>
    public partial class V3DeviceService : ApiController, IDeviceService
    {
        #region Hardware Components

        /// <inheritdoc/>
        private void DoLogicalDeleteComponent(Guid hardwareComponent)
        {
            // Deletion is keyed by the slim DTO type, while the undelete below uses the full DTO
            // type.
            Delete<HardwareComponentSlimDto>(hardwareComponent);
        }

        /// <inheritdoc/>
        private void UndeleteExistingHardwareComponent(Guid hardwareComponent)
        {
            Undelete<HardwareComponentDto>(hardwareComponent);
        }

        #endregion

        #region Hardware Sets

        /// <inheritdoc/>
        public HardwareSetInfo[] GetAllHardwareSets(bool includeDeleted, bool includeInactive)
        {
            // The include flags become filter criteria, so deleted or inactive sets are excluded
            // from the search unless asked for.
            var criteria = new AndQueryList()
                .AddIncludeDeletedAndInactiveFilterCriteria(includeDeleted, includeInactive);

            var result = _dataRepository.Search<HardwareSetSlimDto>(criteria, 0, 0);

            // Each set gets its own map context, and the same include flags are passed on to its
            // mapping.
            return result
                .Select(hardwareSetDto => hardwareSetDto.Map(MapContext.Start(_specializedRepository), includeDeleted, includeInactive))
                .ToArray();
        }

        /// <inheritdoc/>
        private HardwareSetInfo FindHardwareSetByName(string name)
        {
            // SingleOrDefault returns null when no set has this name and throws when more than one
            // does; the mapping passes true for both include flags.
            return TryFind<HardwareSetSlimDto>(false, new QueryToken(nameof(HardwareSetSlimDto.Name), name))
                .Select(hardwareSetDto => hardwareSetDto.Map(MapContext.Start(_specializedRepository), true, true))
                .SingleOrDefault();
        }

        /// <inheritdoc/>
        private HardwareSetInfo AddNewHardwareSet(NewHardwareSetInfo hardwareSet)
        {
            // A blank UId is rejected with 400 before any lookup happens; a UId that is already
            // taken is then rejected with 417.
            if (string.IsNullOrWhiteSpace(hardwareSet.HardwareSetUId))
                throw Extensions.HttpException(this, HttpStatusCode.BadRequest, "UId must not be empty.");

            if (DoTryGetHardwareSetByUid(hardwareSet.HardwareSetUId) != null)
                throw Extensions.HttpException(this, HttpStatusCode.ExpectationFailed, "A hardware set with UId '" + hardwareSet.HardwareSetUId + "' is already present.");

            // The parent device is looked up by its guid, but the new set is linked to it through
            // the device's Key at the Map call below.
            var parentDevice = GetByGuid<DeviceSlimDto>(hardwareSet.Device);

            if (parentDevice.IsDeleted)
                throw Extensions.HttpException(this, HttpStatusCode.ExpectationFailed, $"A hardware set with UId '{hardwareSet.HardwareSetUId}' cannot be added to device {hardwareSet.Device} because the device is deleted.");

            var hardwareSetDto = hardwareSet.Map(parentDevice.Key);

            var result = _dataRepository.Insert(hardwareSetDto);

            // The mapping here passes false for both include flags.
            return result.Map(MapContext.Start(_specializedRepository), false, false);
        }


        /// <inheritdoc/>
        private void UpdateExistingHardwareSet(Guid hardwareSetGuid, UpdateHardwareSetInfo hardwareSetInfo)
        {
            if (string.IsNullOrWhiteSpace(hardwareSetInfo.Name))
                throw Extensions.HttpException(this, HttpStatusCode.BadRequest, "Name must not be empty.");

            if (string.IsNullOrWhiteSpace(hardwareSetInfo.HardwareSetUId))
                throw Extensions.HttpException(this, HttpStatusCode.BadRequest, "UId must not be empty.");

            // A set may keep its own UId. If set A is saved with its current UId "X", the lookup
            // finds A itself and the check passes. If set B tries to take "X", the guids differ
            // and the call fails with 417.
            var existingHardwareSetDto = DoTryGetHardwareSetByUid(hardwareSetInfo.HardwareSetUId);
            if (existingHardwareSetDto != null)
            {
                if (existingHardwareSetDto.Guid != hardwareSetGuid)
                    throw Extensions.HttpException(this, HttpStatusCode.ExpectationFailed, "A hardware set with UId '" + hardwareSetInfo.HardwareSetUId + "' is already present.");
            }

            // Only Name, UId and type are changed; all other fields on the loaded DTO are saved
            // unchanged.
            var hardwareSetDtoToUpdate = GetByGuid<HardwareSetSlimDto>(hardwareSetGuid);

            hardwareSetDtoToUpdate.Name = hardwareSetInfo.Name;

            hardwareSetDtoToUpdate.HardwareSetUId = hardwareSetInfo.HardwareSetUId;
            hardwareSetDtoToUpdate.HardwareSetType = hardwareSetInfo.HardwareSetType;

            _dataRepository.Save(hardwareSetDtoToUpdate);
        }

        /// <inheritdoc/>
        private void LogicalDeleteHardwareSet(Guid hardwareSet)
        {
            // executing this in a transaction context to ensure the children get deleted within the same transaction
            _dataRepository.InvokeInTransactionContext(() =>
            {
                // The DTO that Delete returns is what DeleteCascaded works from.
                var deletedSin = Delete<HardwareSetSlimDto>(hardwareSet);
                DeleteCascaded(deletedSin);
            });
        }

        /// <inheritdoc/>
        private void UndeleteExistingHardwareSet(Guid hardwareSet)
        {
            var sinDto = GetByGuid<HardwareSetSlimDto>(hardwareSet);

            // The set stays deleted while its parent device is deleted, which keeps the same rule
            // as AddNewHardwareSet.
            if (_specializedRepository.TryLoadDevice(sinDto, true, true).IsDeleted)
                throw Extensions.HttpException(this, HttpStatusCode.ExpectationFailed, "Cannot undelete hardware set because the parent device is deleted.");

            Undelete(sinDto);
        }

        #endregion
    }
}
