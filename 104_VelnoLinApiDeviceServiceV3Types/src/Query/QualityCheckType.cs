namespace VelnoLin.Api.DeviceService.V3.Types.Query
{
	/// <summary>
	/// Quality check type enum
	/// </summary>
	public enum QualityCheckType
	{
		/// <summary>
		/// Acceptance quality check type
		/// </summary>
		Acceptance = 0,
		/// <summary>
		/// Constancy quality check type
		/// </summary>
		Constancy = 1
	}
}
