using System;
using System.Collections.Generic;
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

        public int? ExposureTime { get; set; }

        public double? ForheadBrace { get; set; }

        public string Hardware { get; set; }

        public double? ImageAreaDoseProduct { get; set; }

        public string ImageProcessingSoftwareVersion { get; set; }

        public Vector3D? IncisalPoint { get; set; }

        public Vector3D? Origin { get; set; }

        public Vector3D? RotationCenter { get; set; }

        public string Region { get; set; }

        public string SoftwareVersion { get; set; }

        public string TakeType { get; set; }

        public string TubeSerial { get; set; }

        public string Vendor { get; set; }

        public int? XRayTubeCurrent { get; set; }

        public double? XRayTubeVoltage { get; set; }

        /// <summary>
        /// OrientationMarker, PanCurveInfo and ExposureQuality start as null.
        /// </summary>
        public OrientationMarkerS41 OrientationMarker { get; set; }

        public PanCurveInfo PanCurveInfo { get; set; }

        /// <summary>
        /// ImageProcessingHints and MaterialParameter start as empty objects, so readers need no
        /// null check unless a caller sets them to null.
        /// </summary>
        public ImageProcessingHints ImageProcessingHints { get; set; } = new ImageProcessingHints();

        public double? TripodPosition { get; set; }

        public double? TempleWidth { get; set; }

        public string JawForm { get; set; }

        public string SequenceID { get; set; }

        /// <summary>The gray value offset of the structures of a volume; null if not recorded.</summary>
        public double? StructureOffset { get; set; }

        public List<MaterialParameter> MaterialParameter { get; set; } = new List<MaterialParameter>();

        public ExposureQuality ExposureQuality { get; set; }
    }
}
