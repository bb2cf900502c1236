/*
 * A raster image container for an original image that also exposes the computed projections
 * derived from it.
 */
using Evvovik.Api.Common.V2.Media;
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Internal.Media
{
	internal class OriginalRasterImageContainer : RasterImageContainer, IOriginalRasterImageContainer
	{
		private readonly Lazy<IReadOnlyCollection<IComputedRasterImageContainer>> _projections;

		public OriginalRasterImageContainer(IRasterImageMediaSummary rasterImage, IScanMediaSummary scan, Lazy<IReadOnlyCollection<IComputedRasterImageContainer>> projections)
			: base(rasterImage, scan)
		{
			_projections = projections;
		}

		/// <summary>
		/// The Lazy builds the projections on the first read, and later reads return that same
		/// collection.
		/// </summary>
		public IReadOnlyCollection<IComputedRasterImageContainer> Projections => _projections.Value;
	}
}
