using System.IO;

namespace Evvovik.MediaStorage.Tools
{
    /// <summary>
    ///     Tag to abbreviation mapping for official Evvovik application.
    /// </summary>
    internal class TiffMappings
    {
        /// <summary>
        /// The message text is shown to whoever hits a rejected code, so keep it meaningful to the
        /// person who reads it.
        /// </summary>
        private const string DevicePluginDataMessage =
            "Using TiffMappings for NgDevicePluginData image tag! Report this error to jdoe immediately!";

        /// <summary>
        ///     Maps every Tag Abbreviation used by the official Evvovik-made applications.
        /// </summary>
        /// <remarks>
        ///     Be very careful with this mapping! Every single abbreviateion is a part of the tiff image specification used by
        ///     the Evvovik-made images!
        ///     Each abbreviation is a „public contract“ and external systems know what to expect from each tag.
        /// </remarks>
        /// <param name="abbreviation">Abbreviation to map.</param>
        public static string MapXRayParamAbbreviations(string abbreviation)
        {
            // Matching is case-sensitive: "mA" maps to a name while "ma" throws, so the casing of
            // each code decides which format it belongs to. An unknown code is returned unchanged,
            // so an empty string comes back as an empty string. A null input matches no constant
            // and falls to the default arm, which returns null. Adding a lowercase arm here
            // changes which inputs are rejected.
            return abbreviation switch
            {
                "mA" => "XRayTubeCurrent",
                "kV" => "XRayTubeVoltage",
                "SH" => "TripodPosition",
                "SW" => "TempleWidth",
                "SS" => "ForheadBrace",
                "Pg" => "ProgramId",
                "St" => "TakeState",
                "OF" => "OverflowsEDCCam",
                "UF" => "UnderflowsEDCCam",
                "Vm" => "SoftwareVersion",
                "Ca" => "SensorId",
                "S" => "SequenceID",
                "E" => "AutoExposureControl",
                "C" => "CameraSerial",
                "X" => "DeviceSerial",
                "J" => "JawForm",
                "A" => "Anomaly",
                "Q" => "ScanSpeed",
                "O" => "Orientation",
                "L" => "Page",
                "M" => "LRMarking",
                "Z" => "ConstantZoom",
                "W" => "SuppressArtifacts",
                "Aj" => "AutoAdjust",
                "TXRay" => "ExposureTime",
                "ma" => throw new InvalidDataException(DevicePluginDataMessage),
                "kv" => throw new InvalidDataException(DevicePluginDataMessage),
                "tripodposition" => throw new InvalidDataException(DevicePluginDataMessage),
                "programid" => throw new InvalidDataException(DevicePluginDataMessage),
                "xrayduration" => throw new InvalidDataException(DevicePluginDataMessage),
                "doseareaproduct" => throw new InvalidDataException(DevicePluginDataMessage),
                _ => abbreviation
            };
        }
    }
}
