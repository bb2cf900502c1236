using System;

namespace Evvovik.Api.AppServices.V4.Types.Media
{
    /// <summary>
    /// A media item of a patient as the app services list it.
    /// </summary>
    public class MediaInfo
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Hash of the media's container; together with Id it names one version of the media.
        /// </summary>
        public string ContainerHash { get; set; }

        public int ImageNumber { get; set; }

        public string Name { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public DescriptorInfo Descriptor { get; set; }

        public bool IsXRay { get; set; }

        public string[] AnatomicRegions { get; set; } = new string[0];

        public FindingInfo[] Findings { get; set; } = new FindingInfo[0];

        /// <summary>
        /// Absolute URL of the media's preview image.
        /// </summary>
        public string PreviewImageUrl { get; set; }
    }
}
