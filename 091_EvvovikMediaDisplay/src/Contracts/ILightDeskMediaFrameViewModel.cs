/*
 * Extends the light desk element with a media frame: its inner view model and model, icon,
 * visibility, and settable flags for closing, maximizing and viewset mode.
 */
using System.Windows;
using System.Windows.Media;
using VelnoLin.Presentation.Model.Contracts;
using Evvovik.Business.MediaDisplay;

namespace Evvovik.MediaDisplay.Contracts
{
	using VelnoLin.Presentation.Model.Contracts.MediaFrame;
	using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

	public interface ILightDeskMediaFrameViewModel : ILightDeskElementViewModel
	{
		IMediaFrameViewModel InnerViewModel { get; }
		VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameModel Model { get; }
		bool IsCloseable { get; set; }
		bool IsMaximized { get; set; }
		bool IsParentInMaximizedMode { get; set; }
		bool? IsFrameInViewsetMode { get; set; }
		Visibility Visibility { get; }

		ImageSource Icon { get; }
			
		/// <summary>
		/// IsMultiSelected has no setter here, so callers change selection only through
		/// ToggleMultiSelection.
		/// </summary>
		void ToggleMultiSelection();
		bool IsMultiSelected { get; }
	}
}
