/*
 * A raster image summary whose pixel data is fetched on demand through a delegate supplied at
 * construction.
 */
using Evvovik.Api.Common.V2.Media;
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Internal.Media
{
	internal class RasterImageMediaSummary : MediaSummary, IRasterImageMediaSummary
	{
		private readonly Func<RasterImage> _loadImageData;

		internal RasterImageMediaSummary(Guid guid, string name, bool isInitial, DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid, Func<RasterImage> loadImageData) : base(guid, name, isInitial, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
		{
			_loadImageData = loadImageData;
		}

		public RasterImage Load()
		{
			// Nothing is cached, so each Load call invokes the delegate again and repeats the
			// load.
			return _loadImageData.Invoke();
		}
	}
}
