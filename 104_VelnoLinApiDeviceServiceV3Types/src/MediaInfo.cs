/*
 * Metadata for a media item of a quality check: identifier, name and creation time.
 */
using System;

namespace VelnoLin.Api.DeviceService.V3.Types
{
    public sealed class MediaInfo
    {
        public Guid MediaGuid { get; set; }
        public string Name { get; set; }
        public DateTime CreationTimeStamp { get; set; }
    }
}
