using Evvovik.MediaDisplay.Widgets;

namespace Evvovik.MediaDisplay.MediaTemplate
{
	/// <summary>
	/// Specifies the anatomic layout properties.
	/// </summary>
	internal enum AnatomicLayout
	{
		/// <summary>
		/// Anatomic layout kinds for media templates.
		/// </summary>
		Bitewing,
		Xray,
		PhotoStatus
	}
}
