using System;

namespace Evvovik.Api.Common.V2.Acquisition
{
    /// <summary>
    /// Information which must be passed to <see cref="IRasterImageImporter"/> on computed import(s).
    /// </summary>
    public class ComputedImageInfo
    {
        /// <summary>
        /// The optional name.
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// The name of the computing station.
        /// </summary>
        public string RequestingStationName { get; set; }

        /// <summary>
        /// The time of creation in local time as <see cref="DateTime"/>.<see cref="DateTimeKind.Local"/>.
        /// </summary>
        public DateTime CreationTimeStamp { get; set; }
        
        /// <summary>
        /// The image header.
        /// </summary>
        public ImageHeader ImageHeader { get; set; }
        
        /// <summary>
        /// Represents if the id/type of the imported media descriptor of the computed image
        /// can be assumed for predefined image types.
        /// </summary>
        /// <example>
        /// Computed panoramic image. If <see cref="WasTriggeredByUser"/> is set to true,
        /// the media descriptor will be Image2D.Extraoral.Panoramic. If set to false
        /// the media descriptor will be PROTO.Image2D.Extraoral.Panoramic.
        /// </example>
        /// <remarks>
        /// A value of false can have impact on measurement behavior and client reactions since
        /// it is very possible it will be handled as proto-media.
        /// </remarks>
        public bool WasTriggeredByUser { get; set; }
    }
}
