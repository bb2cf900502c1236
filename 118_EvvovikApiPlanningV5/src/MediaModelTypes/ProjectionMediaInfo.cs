/*
 * Raster image media info that also references a parent VolumeMediaInfo. The parent comes first in
 * the internal constructor, all other arguments pass unchanged to RasterImageMediaInfo, and the
 * parent is exposed read-only as ParentMedia.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
	public sealed class ProjectionMediaInfo: RasterImageMediaInfo
	{
		private readonly VolumeMediaInfo _parentMedia;

		internal ProjectionMediaInfo(VolumeMediaInfo parentMedia, Guid guid, string name, DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid) : base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
		{
			this._parentMedia = parentMedia;
		}

		public VolumeMediaInfo ParentMedia => _parentMedia;
	}
}
