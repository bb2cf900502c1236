/*
 * Defines sort settings; a new SortDescription defaults to CreationDate and Ascending, each enum's
 * zero value.
 */
namespace VelnoLin.Api.DeviceService.V3.Types
{
	public sealed class SortDescription
	{
		public SortByField SortByField { get; set; }
		public SortDirection SortDirection { get; set; }
	}
	public enum SortByField
	{
		CreationDate = 0
	}
	public enum SortDirection
	{
		Ascending = 0,
		Descending = 1
	}
}
