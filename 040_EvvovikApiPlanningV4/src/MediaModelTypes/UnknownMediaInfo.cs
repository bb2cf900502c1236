/*
 * Sealed MediaInfo that adds no members to the shared fields; its internal constructor means only
 * this assembly creates instances.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    public sealed class UnknownMediaInfo : MediaInfo
    {
        internal UnknownMediaInfo(Guid guid, string name, DateTime acquisitionOrImportTimeStamp,
            string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid)
            : base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {
        }
    }
}
