/*
 * Metadata for raster images. RasterImageMediaInfo adds nothing to MediaInfo, while the sealed
 * ProjectionMediaInfo derived from it also links to a parent volume media.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    public sealed class ProjectionMediaInfo : RasterImageMediaInfo
    {
        internal ProjectionMediaInfo(VolumeMediaInfo parentMedia, Guid guid, string name,
            DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid)
            : base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {
            // Stored as given. A projection's parent is typed as volume media, unlike
            // ExtensionMediaInfo, whose parent may be any MediaInfo.
            ParentMedia = parentMedia;
        }

        public VolumeMediaInfo ParentMedia { get; private set; }
    }

    public class RasterImageMediaInfo : MediaInfo
    {
        internal RasterImageMediaInfo(Guid guid, string name, DateTime acquisitionOrImportTimeStamp,
            string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid)
            : base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {
        }
    }
}
