using System;

namespace Evvovik.Api.AppServices.V2.Types.Media
{
    /// <summary>
    /// The general acquisition data of a raster image: when, with what and how it was taken. A
    /// member left null is not recorded.
    /// </summary>
    public class GeneralAcquisitionInfo
    {
        public DateTime? AcquisitionDateTime { get; set; }

        public string Vendor { get; set; }

        public string Hardware { get; set; }

        public string DeviceSerial { get; set; }

        public string SoftwareVersion { get; set; }

        public string TakeType { get; set; }

        public string Region { get; set; }

        /// <summary>Exposure time in milliseconds.</summary>
        public int? ExposureTime { get; set; }

        /// <summary>Tube current in milliampere.</summary>
        public int? XRayTubeCurrent { get; set; }

        /// <summary>Tube voltage in kilovolt.</summary>
        public double? XRayTubeVoltage { get; set; }

        public double? ImageAreaDoseProduct { get; set; }
    }
}
