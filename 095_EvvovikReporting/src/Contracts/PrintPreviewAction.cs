/*
 * Names the zoom and page-fit commands a print preview can receive.
 */
namespace Evvovik.Reporting.Contracts
{
	public enum PrintPreviewAction
	{
		ZoomIn,
		ZoomOut,
		ShowActualSize,
		FitToWidth,
		FitToWholePage
	}
}
