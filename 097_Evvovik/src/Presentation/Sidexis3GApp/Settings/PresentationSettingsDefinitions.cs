namespace Evvovik.Presentation.Sidexis3GApp.Settings
{
	using Evvovik.Sidexis.Business.Common.Contracts.Settings;

	/// <summary>
	/// Provides global presentation settings definitions.
	/// </summary>
	public static class PresentationSettingsDefinitions
	{
		/// <summary>
		/// The absolute minimum line thickness for the focus point indicator in the 2D image view.
		/// </summary>
		public static int FocusPointThicknessMinValue => 1;

		/// <summary>
		/// The absolute maximum line thickness for the focus point indicator in the 2D image view.
		/// </summary>
		public static int FocusPointThicknessMaxValue => 5;
	}
}
