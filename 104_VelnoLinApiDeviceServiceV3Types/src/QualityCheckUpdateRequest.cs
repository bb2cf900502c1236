/*
 * Holds an optional new standard, comment and description; each may be null.
 */
namespace VelnoLin.Api.DeviceService.V3.Types;

public class QualityCheckUpdateRequest
{
	public QualityCheckStandard? Standard { get; set; }

	public string? Comment { get; set; }

	public string? Description { get; set; }
}
