/*
 * Pairs a sort field with a sort direction as two settable properties.
 */
namespace VelnoLin.Api.DeviceService.V3.Types.Query;

public sealed class SortDescription
{
	public SortByField SortByField{ get; set; }


	public SortDirection SortDirection{ get; set; }

}
