using System;

namespace Evvovik.Api.AppServices.V1.Media
{
    /// <summary>
    /// A media item of a patient.
    /// </summary>
    public class MediaInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public DescriptorInfo Descriptor { get; set; }

        /// <summary>The anatomic regions the item shows, as stored (comma separated).</summary>
        public string AnatomicRegions { get; set; }
    }
}
