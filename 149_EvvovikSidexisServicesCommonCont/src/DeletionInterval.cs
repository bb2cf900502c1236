namespace Evvovik.Sidexis.Services.Common.Contracts
{
	public enum DeletionInterval
	{
		/// <summary>
		/// Values are serialized by name in the data contract; renaming one breaks peers.
		/// </summary>
		Never,
		EveryDay,
		EveryWeek,
		EveryMonth,

		/// <summary>
		/// Client-side names of the same intervals; they are written under the names above.
		/// </summary>
		Daily = EveryDay,
		Weekly = EveryWeek,
		Monthly = EveryMonth
	}
}
