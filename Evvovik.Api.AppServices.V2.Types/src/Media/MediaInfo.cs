using System;

namespace Evvovik.Api.AppServices.V2.Types.Media
{
    /// <summary>
    /// A media item as the app services return it.
    /// </summary>
    public class MediaInfo
    {
        public Guid Id { get; set; }

        /// <summary>Hash of the media's container; together with Id it names one version of the media.</summary>
        public string ContainerHash { get; set; }

        public string Name { get; set; }

        public DateTime CreationTimeStamp { get; set; }

        public DescriptorInfo Descriptor { get; set; }

        public bool IsXRay { get; set; }

        public string[] AnatomicRegions { get; set; } = new string[0];

        public FindingInfo[] Findings { get; set; } = new FindingInfo[0];

        /// <summary>URL of the media's preview image; empty when none is offered.</summary>
        public string PreviewImageUrl { get; set; }

        /// <summary>URL of the media itself; empty when none is offered.</summary>
        public string Url { get; set; }

        /// <summary>URL of the media's acquisition info; empty when none is offered.</summary>
        public string AcquisitionInfoUrl { get; set; }
    }
}
