using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Api.DeviceService.V3.Types.Query;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using QualityCheckQuery = VelnoLin.Api.DeviceService.V3.Types.Query.QualityCheckQuery;
using QualityCheckType = VelnoLin.Api.DeviceService.V3.Types.Query.QualityCheckType;
using SortDirection = VelnoLin.Api.DeviceService.V3.Types.Query.SortDirection;

namespace VelnoLin.Data.DeviceManagement.V3
{
	/// <summary>
	/// The v3 device service implementation.
	/// </summary>
	public partial class V3DeviceService : ApiController, VelnoLin.Api.DeviceService.V3.Types.IDeviceService
	{
		/// <summary>
		/// Returns null only when no standard is given. An existing dto found by Guid keeps its
		/// stored name, and the name in the request is used only when inserting.
		/// </summary>
		private QualityCheckStandardDto TryGetOrCreateQualityCheckStandardDto(QualityCheckStandard qualityCheckStandard)
		{
			QualityCheckStandardDto qualityCheckStandardDto = null;
			if (qualityCheckStandard != null)
			{
				qualityCheckStandardDto = TryGetByGuid<QualityCheckStandardDto>(qualityCheckStandard.Guid);
				if (qualityCheckStandardDto == null)
				{
					qualityCheckStandardDto = _dataRepository.Insert(new QualityCheckStandardDto { Guid = qualityCheckStandard.Guid, Name = qualityCheckStandard.Name, IsActive = true });
				}
			}

			return qualityCheckStandardDto;
		}


		/// <inheritdoc/>
		[Route("qualityCheck/{qualityCheck}")]
		[ActionName("DeleteQualityCheck")]
		[HttpDelete]
		public void DeleteQualityCheck([FromUri] Guid qualityCheck)
		{
			_lock.Write(() => { DeleteCascaded(GetByGuid<QualityCheckSlimDto>(qualityCheck)); });
		}

		/// <inheritdoc/>
		[Route("qualityCheck/undelete")]
		[ActionName("DeleteQualityCheck")]
		[HttpPost]
		public void UndeleteQualityCheck([FromUri] Guid qualityCheck)
		{
			// This restores only the check with this Guid. Children that DeleteCascaded marked as
			// deleted stay marked.
			_lock.Write(() => { _dataRepository.UndeleteDto<QualityCheckDto>(qualityCheck); });
		}

		/// <inheritdoc/>
		[Route("qualityCheck/{qualityCheckGuid}")]
		[ActionName("UpdateQualityCheck")]
		[HttpPost]
		public void UpdateQualityCheck(Guid qualityCheckGuid, QualityCheckUpdateRequest qualityCheckUpdateRequest)
		{
			_lock.Write(() =>
			{
				// The load, the field updates and the save all run under one write lock, so no
				// reader sees a check that is only half updated.
				var dto = GetByGuid<QualityCheckSlimDto>(qualityCheckGuid);

				dto.Comment = qualityCheckUpdateRequest.Comment;
				dto.Description = qualityCheckUpdateRequest.Description;

				// A null standard in the request unlinks the standard. A standard with an unknown
				// Guid is inserted with the request's name.
				dto.StandardId = TryGetOrCreateQualityCheckStandardDto(qualityCheckUpdateRequest.Standard)?.Key;

				_dataRepository.Save(dto);
			});
		}

		/// <inheritdoc/>
		[Route("qualityCheck/reportdata")]
		[ActionName("GetQualityCheckReportData")]
		[HttpGet]
		public IActionResult GetQualityCheckReportData([FromUri] QualityCheckReportDataRequest request)
		{
			var filePath = CreateRelativeFilePath(request.QualityCheckGuid, request.ReportDataType);
			return TryLoadQualityCheckAdditionalData(filePath);
		}

		/// <inheritdoc/>
		[Route("qualityCheck/reportdata")]
		[ActionName("SaveQualityCheckReportData")]
		[HttpPost]
		public async Task<IActionResult> SaveQualityCheckReportData([FromUri]QualityCheckReportDataRequest request)
		{
			var filePath = CreateRelativeFilePath(request.QualityCheckGuid, request.ReportDataType); // FPT_PHP.3(Tamper protection for device maintenance data)[DALO01 V1.9] Use always the same file names
			await TrySaveQualityCheckAdditionalData(filePath);
			return new OkResult();
		}

		private static string CreateRelativeFilePath(Guid qualityCheckGuid, ReportDataType reportDataType)
		{
			// Example: for a check whose Guid string starts "3f2a", the file lands at 3f2a\<full
			// guid>\report.bin. The first four characters spread files over subfolders, and the
			// path is always the same for a given check and data type, so a second save overwrites
			// the first.
			return $"{qualityCheckGuid.ToString().Substring(0, 4)}\\{qualityCheckGuid}\\{ReportDataTypeToFileName(reportDataType)}";
		}

		private static string ReportDataTypeToFileName(ReportDataType reportDataType)
		{
			switch (reportDataType)
			{
				case ReportDataType.Report:
					return "report.bin";
				case ReportDataType.ReportResult:
					return "reportresult.bin";
			}

			// Reached for any ReportDataType value other than the two mapped above, so both the
			// GET and the POST fail before the storage is touched.
			throw new HttpRequestException("Invalid report data type");
		}

		private static HttpResponseMessage CreateResponse(object stream, string mimeType = "application/octet-stream", string downloadFilename = null)
		{
			HttpResponseMessage result = new HttpResponseMessage();
			result.Content = new StreamContent((System.IO.Stream)stream);
			result.Content.Headers.ContentType = new MediaTypeHeaderValue(mimeType);
			if (downloadFilename != null)
			{
				result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
				{
					FileName = downloadFilename,
				};
			}
			result.StatusCode = HttpStatusCode.OK;
			return result;
		}

		private void DeleteCascaded(QualityCheckSlimDto parentQualityCheckDto)
		{
			// The parent is marked and saved before its children are loaded, and the recursion
			// walks the whole tree depth first. The rows are only marked as deleted, which lets
			// UndeleteQualityCheck bring them back.
			parentQualityCheckDto.MarkAsDeleted();
			_dataRepository.Save(parentQualityCheckDto);
			foreach (var qualityCheckResultDto in _specializedRepository.LoadChildren(parentQualityCheckDto, false))
			{
				DeleteCascaded(qualityCheckResultDto);
			}
			// After deleting... Actually, we could delete it here but we keep the data for two reasons:
			// - moved from system (e.g. from work computer) we need to keep the guid
			// - the measurement data can be pretty big so maybe there is an automatic killer deleting old data.
		}

		private IActionResult TryLoadQualityCheckAdditionalData(string filePath)
		{
			var stream = _qualityCheckStorage.TryLoad(filePath); // EACS.1(Identified access measures and protections for component and storage medium is enforced)[DALO01 V2.0] OWS backup files are not encrypted
			// A missing file gives 404 instead of an empty 200. The response takes the stream and
			// sends it as application/octet-stream without a download filename.
			return stream != null ? new ResponseMessageResult(V3DeviceService.CreateResponse(stream)) : (IActionResult)new NotFoundResult();
		}

		private async Task TrySaveQualityCheckAdditionalData(string filePath)
		{
			using (var memoryStream = new System.IO.MemoryStream())
			{
				// The whole request body is buffered in memory so storage gets a seekable stream.
				// Resetting Position to 0 is needed, because after the copy the stream sits at its
				// end and storage would read nothing.
				await Request.Content.CopyToAsync(memoryStream);
				memoryStream.Position = 0;				
				await _qualityCheckStorage.Save(filePath, memoryStream); // EACS.1(Identified access measures and protections for component and storage medium is enforced)[DALO01 V2.0] OWS backup files are not encrypted
			}
		}

		/// <inheritdoc/>
		[Route("qualityCheck/summaries")]
		[ActionName("GetQualityChecks")]
		[HttpGet]
		public QualityCheckSummary[] GetQualityChecks([FromUri] QualityCheckQuery qualityCheckQuery)
		{
			return _lock.Read(() => 
			{
				// The summaries' media are read while the repository's session is still open.
				QualityCheckSummary[] summaries = null;
				_dataRepository.InvokeInTransactionContext(() => summaries = Search<QualityCheckSummaryDto>(BuildQualityCheckSummaryFilter(qualityCheckQuery), qualityCheckQuery.PageSize.GetValueOrDefault(), qualityCheckQuery.PageOffset.GetValueOrDefault())
				.Select(dto => ((QualityCheckSummaryDto)dto).Map(true, false))
				.ToArray());
				return summaries;
			});
		}

		private static QueryList BuildQualityCheckSummaryFilter(object qualityCheckQuery)
		{
			// Every null filter value is skipped. StartDate and EndDate together give an inclusive
			// CreationDate range, and either one alone leaves that side open.
			var filter = new AndQueryList()
				.AddAndQueryEntryIfFilterValueNotNull(((QualityCheckQuery)qualityCheckQuery).DeviceGuid, "DeviceGuid", QueryOperator.Equals)
				.AddAndQueryEntryIfFilterValueNotNull(((QualityCheckQuery)qualityCheckQuery).HardwareSetGuid, "HardwareSetGuid", QueryOperator.Equals)
				.AddAndQueryEntryIfFilterValueNotNull(((QualityCheckQuery)qualityCheckQuery).StartDate, "CreationDate", QueryOperator.GreaterOrEqualThan)
				.AddAndQueryEntryIfFilterValueNotNull(((QualityCheckQuery)qualityCheckQuery).EndDate, "CreationDate", QueryOperator.SmallerOrEqualThan) // DIAG_CYCL.1(Measurement interval monitoring) Query by CreationDate and IsAcceptance
				.AddAndQueryEntryIfFilterValueNotNull(((QualityCheckQuery)qualityCheckQuery).Interval, "Interval", QueryOperator.Equals)
				.AddAndQueryEntryIfFilterValueNotNull(((QualityCheckQuery)qualityCheckQuery).StandardGuid, "StandardGuid", QueryOperator.Equals);
			// A null type adds no IsAcceptance filter, so both acceptance and maintenance checks
			// are returned. Values other than these two also add none.
			var qualityCheckType = ((QualityCheckQuery)qualityCheckQuery).QualityCheckType;
			if (qualityCheckType.HasValue) {
				if (qualityCheckType == QualityCheckType.Acceptance) {
					filter.AddAndQueryEntry("IsAcceptance", true, QueryOperator.Equals);
				}
				else if (qualityCheckType == QualityCheckType.Constancy) {
					filter.AddAndQueryEntry("IsAcceptance", false, QueryOperator.Equals);
				}
			}
			// Whether deleted rows are included is decided by AddIncludeDeletedFilterCriteria from the
			// query flag.
			filter.AddIncludeDeletedFilterCriteria(((QualityCheckQuery)qualityCheckQuery).IncludeDeleted);
			
			var sortDescription = ((QualityCheckQuery)qualityCheckQuery).SortDescription;
			// Without a SortDescription no ordering entry is added, and the order stays as the
			// repository returns it.
			if (sortDescription != null) 
			{
				filter.AddAndQueryEntry("CreationDate", sortDescription.SortDirection == SortDirection.Ascending ? QueryOrderType.Ascending : QueryOrderType.Descending);
			} 
			return filter;
		}

		/// <summary>
		/// Tries to get the device by its DeviceUid.
		/// </summary>
		/// <param name="deviceUid">DeviceUid of device to find.</param>
		/// <returns>The device or Null if not found.</returns>
		[Route("device/uid/{deviceUid}")]
		[ActionName("TryGetDeviceByUid")]
		[HttpGet]
		public DeviceInfo TryGetDeviceByUid(string deviceUid)
		{
			// Null or whitespace UIDs return null without querying the repository.
			if (!string.IsNullOrWhiteSpace(deviceUid)) 
			{
				var deviceSlimDto = DoTryGetDeviceByUid(deviceUid);
				if (deviceSlimDto != null)
				{
					return deviceSlimDto.Map(MapContext.Start(_specializedRepository), false, false);
				}
			}

			return null;
		}

		/// <summary>
		/// Tries to get the device by its DeviceGuid.
		/// </summary>
		/// <param name="deviceGuid">DeviceGuid of device to find.</param>
		/// <returns>The device or Null if not found.</returns>
		[Route("device/guid/{deviceGuid}")]
		[ActionName("TryGetDeviceByGuid")]
		[HttpGet]
		public DeviceInfo TryGetDeviceByGuid(Guid deviceGuid)
		{
			var deviceSlimDto = DoTryGetDeviceByGuid(deviceGuid);
			return deviceSlimDto == null ? null : deviceSlimDto.Map(MapContext.Start(_specializedRepository), false, false);
		}

		private DeviceSlimDto DoTryGetDeviceByGuid(Guid deviceGuid)
		{
			// This runs without taking _lock, unlike DoTryGetDeviceByUid. SingleOrDefault throws
			// if more than one device shares the Guid.
			return TryFind<DeviceSlimDto>(false, new[] { new QueryToken("Guid", deviceGuid) // FDP_DAU.1(Identity of the data origin)[DALO01 V2.0] Use Guids
					}).SingleOrDefault();
		}

		private DeviceSlimDto DoTryGetDeviceByUid(string deviceUid)
		{
			// FirstOrDefault picks the first match when several devices share a UID.
			return _lock.Read(() => (DeviceSlimDto)TryFind<DeviceSlimDto>(false, new[] {
					new QueryToken("DeviceUid", deviceUid) ,
					new QueryToken("Guid", "<>Guid") // when removing a device, it gets a new UID in iFGDLL and Cockpit, thus making a new connection, to prevent this from getting triggered, use Guid comparison here
				}).FirstOrDefault());
		}
	}
}
