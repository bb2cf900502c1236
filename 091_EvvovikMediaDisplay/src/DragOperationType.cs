namespace Evvovik.MediaDisplay
{
	#region Using Directives


	#endregion

	/// <summary>
	/// Represents the current drag and drop operation.
	/// </summary>
	public enum DragOperationType
	{
		/// <summary>
		/// Unspecified operation has been performed.
		/// </summary>
		Unspecified,

		/// <summary>
		/// User wants to scale the great sub element with the restriction 
		/// that the left bottom corner position keeps their orientation.
		/// </summary>
		LeftBottomScale,

		/// <summary>
		/// User wants to scale the great sub element with the restriction 
		/// that the right bottom corner position keeps their orientation.
		/// </summary>
		RightBottomScale
	}
}
