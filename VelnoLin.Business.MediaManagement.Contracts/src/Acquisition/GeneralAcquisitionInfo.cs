using System;
using System.Collections.Generic;
using System.Globalization;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
    /// <summary>The general acquisition data of a medium: device, exposure values and classic take type.</summary>
    public class GeneralAcquisitionInfo : IGeneralAcquisitionInfo
    {
        private readonly Dictionary<string, string> _additionalValues = new Dictionary<string, string>();

        public DateTime? AcquisitionDateTime { get; set; }
        public string Hardware { get; set; }
        public string Producer { get; set; }
        public string AcquisitionDriver { get; set; }
        public double? ImageAreaDoseProduct { get; set; }
        public int? ExposureTime { get; set; }
        public int? XRayTubeCurrent { get; set; }
        public double? XRayTubeVoltage { get; set; }
        public double? TripodPosition { get; set; }
        public double? TempleWidth { get; set; }
        public double? ForheadBrace { get; set; }
        public string JawForm { get; set; }
        public string SequenceID { get; set; }
        public string CameraSerial { get; set; }
        public bool? AcquisitionWasInterrupted { get; set; }
        public string DeviceSerial { get; set; }
        public string SoftwareVersion { get; set; }
        public string ImageProcessingSoftwareVersion { get; set; }
        public string TubeSerial { get; set; }
        public string DiaphragmSerial { get; set; }

        /// <summary>The type part of the classic take type (e.g. "XI").</summary>
        public string TakeType { get; private set; }

        /// <summary>The regio part of the classic take type (e.g. a tooth "36").</summary>
        public string Region { get; private set; }

        /// <summary>Type and regio together, e.g. "XI36"; null when there is no type.</summary>
        public string ClassicTakeType => TakeType == null ? null : TakeType + Region;

        /// <summary>Recorded values that have no property of their own, by name.</summary>
        public IReadOnlyDictionary<string, string> AdditionalValues => _additionalValues;

        /// <summary>Sets the classic take type from its parts (each sanitized; blank parts become null).</summary>
        public void SetClassicTakeType(string type, string region)
        {
            TakeType = ClassicTakeTypeHelper.SanitizeTakeTypePart(type);
            Region = ClassicTakeTypeHelper.SanitizeTakeTypePart(region);
        }

        /// <summary>
        /// Applies named values (e.g. from the x-ray parameters): known names set their property
        /// ("*" or an unparsable number leaves it unchanged), any other name is kept in
        /// <see cref="AdditionalValues"/> (replacing an earlier value).
        /// </summary>
        public void SetOrAddValues(IDictionary<string, string> values)
        {
            if (values == null)
                return;
            foreach (var pair in values)
            {
                var value = pair.Value;
                if (value == "*")
                    continue;
                switch (pair.Key)
                {
                    case "XRayTubeCurrent": XRayTubeCurrent = ToInt(ParseDouble(value)) ?? XRayTubeCurrent; break;
                    case "XRayTubeVoltage": XRayTubeVoltage = ParseDouble(value) ?? XRayTubeVoltage; break;
                    case "ExposureTime": ExposureTime = ToInt(ParseDouble(value)) ?? ExposureTime; break;
                    case "ImageAreaDoseProduct": ImageAreaDoseProduct = ParseDouble(value) ?? ImageAreaDoseProduct; break;
                    case "TripodPosition": TripodPosition = ParseDouble(value) ?? TripodPosition; break;
                    case "TempleWidth": TempleWidth = ParseDouble(value) ?? TempleWidth; break;
                    case "ForheadBrace": ForheadBrace = ParseDouble(value) ?? ForheadBrace; break;
                    case "SoftwareVersion": SoftwareVersion = value; break;
                    case "SequenceID": SequenceID = value; break;
                    case "CameraSerial": CameraSerial = value; break;
                    case "DeviceSerial": DeviceSerial = value; break;
                    case "JawForm": JawForm = value; break;
                    default: _additionalValues[pair.Key] = value; break;
                }
            }
        }

        private static int? ToInt(double? value) => value.HasValue ? (int?)Math.Round(value.Value) : null;

        /// <summary>Parses a number written with "." or "," as decimal separator; null if it is none.</summary>
        internal static double? ParseDouble(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            return double.TryParse(value.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : (double?)null;
        }
    }
}
