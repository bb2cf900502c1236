/*
 * Raster image media info that adds no members to MediaInfo. Its internal constructor forwards all
 * six arguments, and the class stays unsealed so that ProjectionMediaInfo can extend it.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V5.MediaModelTypes {
    public class RasterImageMediaInfo : MediaInfo {
        internal RasterImageMediaInfo(Guid guid, string name, DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid) : base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid) {
        }
    }
}
