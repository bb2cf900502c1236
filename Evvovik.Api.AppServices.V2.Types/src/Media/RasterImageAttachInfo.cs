using System;

namespace Evvovik.Api.AppServices.V2.Types.Media
{
    /// <summary>
    /// A computed raster image to attach to an existing scan, without its pixel data.
    /// </summary>
    public class RasterImageAttachInfo
    {
        public string MediaName { get; set; }

        public DateTime CreationTime { get; set; }

        /// <summary>Required.</summary>
        public GeneralAcquisitionInfo GeneralAcquisitionInfo { get; set; }

        /// <summary>Required.</summary>
        public OrientationMarker OrientationMarker { get; set; }

        /// <summary>Optional.</summary>
        public AutoCorrAcquisitionInfo AutoCorrAcquisitionInfo { get; set; }

        /// <summary>The layout of the pixel data sent with the image.</summary>
        public ImageHeader ImageHeader { get; set; }

        /// <summary>The station that computed the image.</summary>
        public string RequestingStationName { get; set; }

        /// <summary>False when the image was made without a user asking for it.</summary>
        public bool WasTriggeredByUser { get; set; }
    }
}
