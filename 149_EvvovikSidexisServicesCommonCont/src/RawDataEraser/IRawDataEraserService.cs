/*
 * Service contract over the combined overview: it reads and replaces the overview, runs one
 * category, and returns the problems found for a backup path as a list.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace Evvovik.Sidexis.Services.Common.Contracts.RawDataEraser
{
	[ServiceContract]
	public interface IRawDataEraserService
	{
		[OperationContract]
		EraserOverviewDatagram GetCurrentSettings();

		[OperationContract]
		void UpdateSettings(EraserOverviewDatagram eraserOverviewDatagram);

		[OperationContract]
		void RunNow(RawDataCategoryDatagram rawDataEraserConfiguration);

		[OperationContract]
		List<CheckDirectoryError> CheckBackupDirectory(string path);

		[OperationContract]
		string CreateBackupDirectory(string path);
	}
}
