namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
	using System;
	using System.Windows;
	using Evvovik.Sidexis.Presentation.Common.Reporting.FlowDocumentElements;

	/// <summary>
	/// Helper class for scaling of header, footer and flow document depending on the actual paper height
	/// </summary>
	public class ReportScaling
	{
		/// <summary>
		/// The delegate is called on every GetScale call, so a change of reference printer takes
		/// effect without a new instance.
		/// </summary>
		private readonly Func<double> _referencePaperHeight;

		/// <summary>
		/// Creates a new instance
		/// </summary>
		/// <param name="referencePaperHeight">Returns the paper height of the reference printer</param>
		public ReportScaling(Func<double> referencePaperHeight)
		{
			_referencePaperHeight = referencePaperHeight;
		}

		/// <summary>
		/// Calculate the scaling factor of header, footer, and flow document depending on the actual paper height of the printer
		/// </summary>
		/// <param name="pageSize">Size page of the printer</param>
		/// <returns>The scale factor</returns>
		public double GetScale(Size pageSize)
		{
			// The longer side is used, so portrait and landscape give the same factor. The cap of
			// 1 lets smaller paper shrink the layout but larger paper never enlarges it. Example:
			// reference 1000, page 800 x 600 gives 0.8; page 1200 x 900 gives 1.
			return Math.Min(Math.Max(pageSize.Height, pageSize.Width) / _referencePaperHeight(), 1d);
		}

		/// <summary>
		/// Scale header or footer model. This is done on a copy of the header and footer model so the original data is not
		/// scaled. In the copy the parameters that are affected by printer paper size are set based on the reference settings and the actual paper size.
		/// </summary>
		/// <param name="model">The header or footer model</param>
		/// <param name="pageSize">The printer paper size</param>
		/// <returns>Includes copy of the header or footer data with scaled parameters</returns>
		public HeaderFooterSettings Scale(HeaderFooterBase model, Size pageSize)
		{
			double scale = GetScale(pageSize);
			// A new settings object is filled, so the model is never modified. Only the height and
			// the font sizes are set here.
			HeaderFooterSettings scaleResult = new HeaderFooterSettings();

			scaleResult.Height = model.Height * scale;
			scaleResult.FontSize = model.FontSize * scale;
			scaleResult.HeadlineFontSize = model.HeadlineFontSize * scale;
			scaleResult.FontSizeSiteInfoRow0 = model.FontSizeSiteInfoRow0 * scale;
			scaleResult.FontSizeSiteInfoRow1 = model.FontSizeSiteInfoRow1 * scale;
			scaleResult.FontSizeSiteInfoRow2 = model.FontSizeSiteInfoRow2 * scale;
			scaleResult.FontSizeSiteInfoRow3 = model.FontSizeSiteInfoRow3 * scale;

			return scaleResult;
		}
	}
}
