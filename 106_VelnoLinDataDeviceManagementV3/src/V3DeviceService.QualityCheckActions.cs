/*
 * Handles the quality-check endpoints of the device service: storing report data, searching,
 * updating and undeleting quality checks. Report data is not taken from the request object but
 * streamed from the raw HTTP body into `_qualityCheckStorage` under a path built from the check's
 * guid and report type. Updates and undeletes load a slim DTO by guid, change it, and save it back
 * through the repositories. Undeleting is refused while a deleted parent hardware set or parent
 * acceptance check would be left behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Api.DeviceService.V3.Types.Query;
using VelnoLin.Api.DeviceService.V3.Types.Query.Base;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Query;
using Device = VelnoLin.Api.DeviceService.V3.Types.Device;
using DeviceAssembly = VelnoLin.Api.DeviceService.V3.Types.DeviceAssembly;
using FilterTypeEnum = VelnoLin.Api.DeviceService.V3.Types.FilterTypeEnum;
using QualityCheckCreateRequest = VelnoLin.Api.DeviceService.V3.Types.QualityCheckCreateRequest;
using QualityCheckReportDataRequest = VelnoLin.Api.DeviceService.V3.Types.QualityCheckReportDataRequest;
using QualityCheckReportDataResult = VelnoLin.Api.DeviceService.V3.Types.QualityCheckReportDataResult;
using QualityCheckUpdateRequest = VelnoLin.Api.DeviceService.V3.Types.QualityCheckUpdateRequest;
using ReportDataType = VelnoLin.Api.DeviceService.V3.Types.ReportDataType;

namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// V3 of the interface functions required by the device service.
    /// </summary>
    public partial class V3DeviceService : ApiController, IDeviceService
    {
        /// <inheritdoc />
        public async Task<IActionResult> GetQualityCheckReportData(QualityCheckReportDataRequest request)
        {
            // The storage location depends only on the quality check guid and the report data
            // type, so sending the same pair again targets the same path.
            var filePath = CreateRelativeFilePath(request.QualityCheckGuid, request.ReportDataType);

            // The payload is the body of the current HTTP request, so callers send the report data
            // as raw content rather than inside the request type.
            await TrySaveQualityCheckAdditionalData(filePath).ConfigureAwait(false);

            return Ok();
        }

        private async Task TrySaveQualityCheckAdditionalData(string filePath)
        {
            // The awaited `Save` finishes before the `using` block disposes the stream.
            using (var stream = await Request.Content.ReadAsStreamAsync().ConfigureAwait(false))
            {
                await _qualityCheckStorage.Save(filePath, stream).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public QualityCheckSummary[] SearchQualityChecks(QualityCheckQuery qualityCheckQuery)
        {
            // The explicit conversion turns the API query into the `QueryList` filter form that
            // `Search` consumes.
            var query = (QueryList)qualityCheckQuery;

            // A missing page size or offset becomes 0 through `GetValueOrDefault`.
            var foundQualityChecks = Search<QualityCheckSummaryDto>(query, qualityCheckQuery.PageSize.GetValueOrDefault(), qualityCheckQuery.PageOffset.GetValueOrDefault());

            // Each found DTO is converted to the API summary type through its explicit conversion
            // operator.
            return foundQualityChecks.Select(e => (QualityCheckSummary)e).ToArray();
        }

        /// <inheritdoc />
        public void UpdateQualityCheck(Guid qualityCheckGuid, QualityCheckUpdateRequest qualityCheckUpdateRequest)
        {
            var qualityCheck = GetByGuid<QualityCheckSlimDto>(qualityCheckGuid);

            // Set simple updates
            qualityCheck.Comment = qualityCheckUpdateRequest.Comment;
            // Comment and description are overwritten unconditionally, so a null in the request
            // clears the stored value.
            qualityCheck.Description = qualityCheckUpdateRequest.Description;
            
            // Find or generate quality check standard.
            qualityCheck.StandardId = TryGetOrCreateQualityCheckStandardDto(qualityCheckUpdateRequest.Standard)?.Key;

            // `StandardId` is null here when the standard lookup returned nothing.
            _dataRepository.Save(qualityCheck);
        }

        /// <inheritdoc />
        public void UndeleteQualityCheck(Guid qualityCheck)
        {
            var qualityCheckDto = GetByGuid<QualityCheckSlimDto>(qualityCheck);

            // Load the hardware set, including deleted and inactive items.
            var hardwareSet = (HardwareSetSlimDto)_specializedRepository.TryLoadHardwareSet(qualityCheckDto, true, true);

            // Throw exception if the hardware set is deleted.
            if (hardwareSet is not null && hardwareSet.IsDeleted)
                throw this.HttpException(System.Net.HttpStatusCode.ExpectationFailed, $"Cannot undelete quality check set because the parent hardware set is deleted.");

            // Only non-acceptance checks are checked for a parent acceptance check.
            if (!qualityCheckDto.IsAcceptance())
            {
                // Passing true includes deleted parents in the load, so a deleted parent can be
                // found and rejected.
                var parentQualityCheck = _specializedRepository.TryLoadParent(qualityCheckDto, true);

                // Throw exception if the parent acceptance check is deleted.
                if (parentQualityCheck is not null && parentQualityCheck.IsDeleted)
                    throw this.HttpException(System.Net.HttpStatusCode.ExpectationFailed, $"Cannot undelete quality check set because the parent acceptance check is deleted.");
            }
            
            // This is reached only when no loaded parent is deleted; a parent that was not found
            // does not block the undelete.
            Undelete<QualityCheckSlimDto>(qualityCheck);
        }
    }
}
