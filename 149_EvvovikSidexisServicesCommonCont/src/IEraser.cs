/*
 * Service contract for a single eraser. RunNow takes the backup flag and path as arguments instead
 * of reading them from the eraser's settings.
 */
using System.ServiceModel;

namespace Evvovik.Sidexis.Services.Common.Contracts
{
	[ServiceContract]
	public interface IEraser
	{
		[OperationContract]
		bool SupportsBackup();

		[OperationContract]
		EraserDatagram GetSettings();

		[OperationContract]
		void UpdateSettings(EraserDatagram settings);

		[OperationContract]
		void RunNow(bool isBackupEnabled, string backupPath, RawDataCategoryDatagram rawDataEraserConfiguration);
	}
}
