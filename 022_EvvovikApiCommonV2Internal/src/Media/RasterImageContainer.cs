/*
 * Pairs a raster image summary with a related scan summary.
 */
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.Media
{
	internal class RasterImageContainer : IRasterImageContainer
	{
		private readonly IScanMediaSummary _scan;

		public RasterImageContainer(IRasterImageMediaSummary rasterImage, IScanMediaSummary scan)
		{
			RasterImage = rasterImage;
			_scan = scan;
		}

		public IRasterImageMediaSummary RasterImage { get; private set; }

		/// <summary>
		/// Returns whatever scan was passed at construction, including null.
		/// </summary>
		public IScanMediaSummary TryGetScan()
		{
			return _scan;
		}
	}
}
