using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    /// <summary>
    /// Media record owned by an extension; it keeps a reference to the media it was derived from.
    /// </summary>
    public sealed class ExtensionMediaInfo : MediaInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensionMediaInfo"/> class.
        /// </summary>
        /// <remarks>This instance need only be created for saving of ExtensionMedia.</remarks>
        /// <param name="parentMedia">The ExtensionMedia's parent media.</param>
        /// <param name="guid">The ExtensionMedia's unique identifier.</param>
        /// <param name="name">The name of the ExtensionMedia.</param>
        /// <param name="acquisitionOrImportTimeStamp">The time the media was created in ISO 8601 format (e.g. (e.g."2012-09-01T19:24:35.4942237+02:00")</param>
        /// <param name="descriptorLogicalName">The descriptor logical name of the media.</param>
        /// <param name="anatomicRegions">The anatomic regions the media was aquired from.</param>
        /// <param name="patientGuid">The patient GUID.</param>
        internal ExtensionMediaInfo(MediaInfo parentMedia,
                                            Guid guid, string name, DateTime acquisitionOrImportTimeStamp,
                                            string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid)
                                            : base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {
            // Stored without a null check; callers reading ParentMedia must allow for null.
            ParentMedia = parentMedia;
        }

        /// <summary>
        /// Gets the parent media.
        /// </summary>
        /// <value>The parent media.</value>
        public MediaInfo ParentMedia { get; private set; }
    }
}
