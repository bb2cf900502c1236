/*
 * Gives the two sort orders, with implicit values 0 for Ascending and 1 for Descending.
 */
namespace VelnoLin.Api.DeviceService.V3.Types.Query
{
	public enum SortDirection
	{
		Ascending,
		Descending
	}
}
