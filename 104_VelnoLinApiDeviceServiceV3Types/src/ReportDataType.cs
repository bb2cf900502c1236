/*
 * Tells a report apart from a report result, using explicit values 0 and 1.
 */
namespace VelnoLin.Api.DeviceService.V3.Types
{
	public enum ReportDataType
	{
		Report = 0,
		ReportResult = 1
	}
}
