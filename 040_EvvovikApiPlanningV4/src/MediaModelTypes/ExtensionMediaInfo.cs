/*
 * Media metadata for an extension item that adds a link to its parent media to the shared
 * MediaInfo fields.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    public sealed class ExtensionMediaInfo : MediaInfo
    {
        internal ExtensionMediaInfo(MediaInfo parentMedia, Guid guid, string name, DateTime acquisitionOrImportTimeStamp,
            string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid)
            : base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {
            // Stored as given; nothing here checks it for null.
            ParentMedia = parentMedia;
        }

        public MediaInfo ParentMedia { get; private set; }

    }
}
