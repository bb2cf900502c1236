/*
 * Lists the fields a sort can use; CreationDate, value 0, is the only one.
 */
namespace VelnoLin.Api.DeviceService.V3.Types.Query
{
	public enum SortByField
	{
		CreationDate = 0,
	}
}
