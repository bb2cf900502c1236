/*
 * Media summary type for extension media that adds no data or behaviour of its own and passes
 * every constructor argument unchanged to the MediaSummary base.
 */
using System;
using System.Collections.Generic;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.Media
{
    internal class ExtensionMediaSummary : MediaSummary, IExtensionMediaSummary
    {
        public ExtensionMediaSummary(Guid guid, string name, bool isInitial, DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid) 
            : base(guid, name, isInitial, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {
        }
    }
}
