namespace Evvovik.MediaDisplay.Contracts
{
	/// <summary>
	/// Defines some constants for MediaFrame and related.
	/// </summary>
	public static class FrameConstants
	{
		#region Constants

		/// <summary>
		/// Smallest width a media frame may take, in device-independent pixels.
		/// </summary>
		public const double MINIMUM_MEDIAFRAME_WIDTH = 140.0;

		/// <summary>
		/// Smallest height, equal to the minimum width, so the smallest frame is square.
		/// </summary>
		public const double MINIMUM_MEDIAFRAME_HEIGHT = 140.0;

		#endregion
	}
}
