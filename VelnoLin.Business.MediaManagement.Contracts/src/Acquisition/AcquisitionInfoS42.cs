using System;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// The acquisition data of an exposure as written by the acquisition (S4.2 layout).
    /// </summary>
    public class AcquisitionInfoS42
    {
        public DateTime? AcquisitionDateTime { get; set; }

        public string AcquisitionDriver { get; set; }

        public bool? AcquisitionWasInterrupted { get; set; }

        public double? AutoCal { get; set; }

        public string CameraSerial { get; set; }

        public string DeviceSerial { get; set; }

        public string DiaphragmSerial { get; set; }

        public double? ExposureTime { get; set; }

        public double? ForheadBrace { get; set; }

        public string Hardware { get; set; }

        public double? ImageAreaDoseProduct { get; set; }

        public string ImageProcessingSoftwareVersion { get; set; }

        public Point3D? IncisalPoint { get; set; }

        public Point3D? Origin { get; set; }

        public Point3D? RotationCenter { get; set; }

        public string Region { get; set; }

        public string SoftwareVersion { get; set; }

        public string TakeType { get; set; }

        public string TubeSerial { get; set; }

        public string Vendor { get; set; }

        public double? XRayTubeCurrent { get; set; }

        public double? XRayTubeVoltage { get; set; }

        public OrientationMarkerS41 OrientationMarker { get; set; }
    }
}
