using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    /// <summary>
    /// Record for media whose kind is not otherwise recognised; it only carries the common
    /// MediaInfo data.
    /// </summary>
    public sealed class UnknownMediaInfo : MediaInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownMediaInfo"/> class.
        /// </summary>
        /// <param name="guid">The media's unique identifier.</param>
        /// <param name="name">The media's name.</param>
        /// <param name="acquisitionOrImportTimeStamp">The creation time (ISO-8601) or import time of the media (e.g."2012-09-01T19:24:35.4942237+02:00")</param>
        /// <param name="descriptorLogicalName">The media's descriptor logical name.</param>
        /// <param name="anatomicRegions">The anatomic regions to which the rasterimage is assigned.</param>
        /// <param name="patientGuid">The patient GUID.</param>
        internal UnknownMediaInfo(Guid guid, string name,
                                    DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName,
                                    IEnumerable<string> anatomicRegions, Guid patientGuid)
                                    : base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {
        }
    }
}
