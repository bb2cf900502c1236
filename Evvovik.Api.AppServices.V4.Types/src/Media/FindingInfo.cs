using System;

namespace Evvovik.Api.AppServices.V4.Types.Media
{
    /// <summary>
    /// A finding attached to a media item.
    /// </summary>
    public class FindingInfo
    {
        public string Title { get; set; }

        public string[] AnatomicRegions { get; set; } = new string[0];

        public DateTime CreationTimeStamp { get; set; }
    }
}
