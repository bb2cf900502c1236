/*
 * Serves read queries for quality checks and inserts new acceptance and constancy checks. Every
 * query loads DTOs from one of two repositories and maps each one to an API info object through
 * Map, starting a fresh MapContext on _specializedRepository and passing the includeDeleted and
 * includeInactive flags through. Both insert helpers follow the same order: validate the
 * description, resolve the parent entity by guid, resolve an optional standard, insert the DTO,
 * and map the stored result back with default flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;

namespace VelnoLin.Data.DeviceManagement.V3
{
    public partial class V3DeviceService : ApiController, IDeviceService
    {
        /// <summary>
        /// Uses the generic repository search, which takes both flags, so the result can hold
        /// acceptance and constancy checks together.
        /// </summary>
        public QualityCheckInfo[] GetAllQualityChecks(bool includeDeleted, bool includeInactive)
        {
            return _dataRepository.Search<QualityCheckSlimDto>(includeDeleted, includeInactive)
                .Select(qualityCheckDto => qualityCheckDto.Map(MapContext.Start(_specializedRepository), includeDeleted, includeInactive)).ToArray();
        }

        public AcceptanceQualityCheckInfo[] GetAllAcceptanceQualityChecks(bool includeDeleted, bool includeInactive)
        {
            // Only includeDeleted reaches the loader, while includeInactive affects only the
            // mapping step. Cast throws during enumeration if a mapped item is not an
            // AcceptanceQualityCheckInfo.
            return _specializedRepository.LoadAllAcceptanceQualityChecks(includeDeleted)
                .Select(qualityCheckDto => qualityCheckDto.Map(MapContext.Start(_specializedRepository), includeDeleted, includeInactive)).Cast<AcceptanceQualityCheckInfo>().ToArray();
        }

        public ConstancyQualityCheckInfo[] GetAllConstancyQualityChecks(bool includeDeleted, bool includeInactive)
        {
            // Works like the acceptance variant, except that ToList materializes the mapped items
            // before Cast runs over them.
            return _specializedRepository.LoadAllConstancyQualityChecks(includeDeleted).Select(qualityCheckDto => qualityCheckDto.Map(MapContext.Start(_specializedRepository), includeDeleted, includeInactive)).ToList().Cast<ConstancyQualityCheckInfo>().ToArray();
        }

        public IEnumerable<AcceptanceQualityCheckInfo> GetAcceptanceQualityChecks(Guid hardwareSet, bool includeDeleted, bool includeInactive)
        {
            // Resolves the hardware set by guid first, and Into hands that DTO to the loader. Each
            // loaded DTO is then cast to the acceptance type one by one.
            return GetByGuid<HardwareSetSlimDto>(hardwareSet)
                .Into(hardwareSetDto => _specializedRepository.LoadAcceptanceQualityChecks(hardwareSetDto, includeDeleted))
                .Select(qualityCheckDto => (AcceptanceQualityCheckInfo)qualityCheckDto.Map(MapContext.Start(_specializedRepository), includeDeleted, includeInactive));
        }

        public QualityCheckInfo GetQualityCheckByGuid(Guid qualityCheck, bool includeDeleted, bool includeInactive)
        {
            // Looks up a single check by guid and maps it with the caller's flags.
            return GetByGuid<QualityCheckSlimDto>(qualityCheck).Map(MapContext.Start(_specializedRepository), includeDeleted, includeInactive);
        }

        /// <summary>
        /// The parent check is always mapped back with both flags at their default of false.
        /// </summary>
        private QualityCheckInfo InsertAcceptanceQualityCheck(NewAcceptanceQualityCheckInfo acceptanceQualityCheck)
        {
            // Validate quality check
            if (string.IsNullOrWhiteSpace(acceptanceQualityCheck.Description))
                throw this.HttpException(HttpStatusCode.BadRequest, "Name must not be empty.");

            // Validate and convert dto references
            
            var hardwareSetDto = GetByGuid<HardwareSetSlimDto>(acceptanceQualityCheck.HardwareSet);
            // The hardware set must have at least one component, and the lookup passes true for
            // both flags. If it has none, the request fails with 417 ExpectationFailed before the
            // standard is resolved or anything is inserted.
            if (!_specializedRepository.LoadComponents(hardwareSetDto, true, true).Any())
                throw this.HttpException(HttpStatusCode.ExpectationFailed, "Cannot add an acceptance test because the hardware set has no components associated.");

            // Resolve optional references to standards
            var standardDto = TryGetOrCreateQualityCheckStandardDto(acceptanceQualityCheck.Standard);

            // Insert quality check and fetch the guid
            return _dataRepository.Insert(acceptanceQualityCheck.Map(hardwareSetDto.Key, standardDto?.Key))
                .Map(MapContext.Start(_specializedRepository), default, default);
        }

        /// <summary>
        /// Mirrors InsertAcceptanceQualityCheck, but the parent is an existing quality check
        /// instead of a hardware set.
        /// </summary>
        private QualityCheckInfo InsertConstancyQualityCheck(NewConstancyQualityCheckInfo constancyQualityCheck)
        {
            // Validate quality check
            if (string.IsNullOrWhiteSpace(constancyQualityCheck.Description))
                throw this.HttpException(HttpStatusCode.BadRequest, "Name must not be empty.");

            // Validate and convert dto references
            var acceptanceQualityCheckDto = GetByGuid<QualityCheckSlimDto>(constancyQualityCheck.AcceptanceQualityCheck);
            // The referenced check must be an acceptance check, and its key becomes the parent key
            // of the new constancy check. When no standard is resolved, standardDto?.Key passes
            // null to Map.
            if (!acceptanceQualityCheckDto.IsAcceptance())
                throw this.HttpException(HttpStatusCode.ExpectationFailed, "The given quality check must be an acceptance check.");

            // Resolve optional references to standards
            var standardDto = TryGetOrCreateQualityCheckStandardDto(constancyQualityCheck.Standard);

            // Insert quality check and fetch the guid
            return _dataRepository.Insert(constancyQualityCheck.Map(acceptanceQualityCheckDto.Key, standardDto?.Key))
                .Map(MapContext.Start(_specializedRepository), default, default);
        }
    }
}
