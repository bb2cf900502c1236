/*
 * Light desk element view model: read-only position, settable stacking order, and tooltips for
 * enabled and disabled states.
 */
using VelnoLin.Presentation.Model.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.MediaDisplay.Contracts
{
	using System.Windows;

	public interface ILightDeskElementViewModel
	{
		double X { get; }
		double Y { get; }

		int ZIndex { get; set; }
		string ToolTip { get; set; }
		string DisabledToolTip { get; set; }
	}
}
