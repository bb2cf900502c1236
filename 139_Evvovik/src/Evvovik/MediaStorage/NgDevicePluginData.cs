using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.DataFilter;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

// ReSharper disable once CheckNamespace
namespace Evvovik.MediaStorage
{
	/// <summary>
	/// Parses plugin XML once in the constructor. The remaining members derive filter handles, the
	/// acquisition time and DICOM-named tags from the stored dictionaries.
	/// </summary>
	public class NgDevicePluginData
    {
        /// <summary>
        /// Raised when an image attribute uses one of the short X-ray string keys, which this tag
        /// mapping rejects.
        /// </summary>
        private const string XrayStringMappingMessage = "Using NgDevicePluginData image tag mappings for Xray string! Report this error to mmuster immediately!";

        /// <summary>
        /// Values are compared against the XIOS plugin GUID in upper-case braced form, so the
        /// stored text must match that exact formatting.
        /// </summary>
        private readonly IDictionary<string, string> ngDevPiData;
        private readonly IDictionary<string, string> image;
        private readonly string astraFilterState;

        /// <summary>
        /// These properties expose the same dictionaries built in the constructor, so callers that
        /// modify them change what later calls to GetDicomTagData and GetDataFilter see.
        /// </summary>
        public IDictionary<string, string> NGDevPiData => ngDevPiData;
        public IDictionary<string, string> Patient { get; private set; }
        public IDictionary<string, string> Image => image;
        public string AstraFilterState => astraFilterState;

        /// <summary>
        /// Base constructor for NgDevicePluginData. Serializing an inputted XML string representation
        /// of NgDevicePluginData into its specific class format (where each representative class field
        /// corresponds to a specific portion of the original XML).
        /// </summary>
        /// <param name="ngDevicePluginDataXml">XML string representation of device plugin data.</param>
        public NgDevicePluginData(string ngDevicePluginDataXml)
        {
            // Every later lookup goes through the Save* helpers on the parsed document, so the
            // constructor depends on how they treat absent elements.
            var dicomData = XDocumentUtil.SaveParse(ngDevicePluginDataXml);

            // Extract images.
            var devicePluginData = dicomData.SaveElement("DEVICEPLUGIN");
            // Patient, image and filter data are all read beneath this element.
            var imageData = devicePluginData.SaveElement("IMAGEDESCRIPTION");

            // Extract individual components from image section.
            ngDevPiData = dicomData.Elements("NGDEVPIDATA").Elements("ITEMS").Elements("ITEM").Where(xElement => xElement.Attribute("name") != null)
                                   .ToDictionary(key => key.Attribute("name").Value, value => (string)value);
            // ToDictionary throws on duplicate keys. Attribute names are unique within one
            // element, so these two lookups can't collide.
            Patient = imageData.SaveElement("PATIENT").Attributes().ToDictionary(key => key.Name.ToString(), value => (string)value);
            image = imageData.SaveElement("IMAGE").Attributes().ToDictionary(key => key.Name.ToString(), value => value.Value);

            // Grab filter status for Astra plugin.
            var filterNode = devicePluginData.SaveElement("ASTRA").Elements("FILTER");
            // The Astra filter value is taken only when the device plugin carries an ASTRA
            // section. GetDataFilter checks it before any XIOS match.
            astraFilterState = filterNode.Select(xElement => (string)xElement).SaveSingleOrGivenDefault(null);
        }

        /// <summary>
        /// Finds and creates an appropriate filter handle among the different variations of direct filters.
        /// </summary>
        /// <returns>Filter handle. Null if no filter acquired.</returns>
        public VelnoLin.Business.MediaManagement.Contracts.Filters.IFilterHandle GetDataFilter()
        {
            // Direct dental filters.
            if (astraFilterState != null)
                return new DirectDentalDataFilterHandle(DirectDentalFilterPluginDefines.DirectDentalFilterHandleName, astraFilterState, XGPluginGuids.ASTRA);
            else if (ngDevPiData.Values.Contains(XGPluginGuids.XIOS_XG.ToString("B").ToUpper()))
                return new DirectDentalDataFilterHandle(DirectDentalFilterPluginDefines.DirectDentalFilterHandleName, string.Empty, XGPluginGuids.XIOS_XG_FILTER);

            // No filter required.
            return null;
        }

        /// <summary>
        /// Parses picture acquisition date time.
        /// </summary>
        /// <returns>Converted date and time. Null if conversion fails.</returns>
        public DateTime? ParseAcquisitionDateTime()
        {
            // Parse through DateTime
            if (image.ContainsKey("takedate") && image.ContainsKey("taketime"))
            {
                // Both keys were checked just above, so the indexers can't throw here.
                var date = image["takedate"];
                // Joined with a single space to match the "yyyy-MM-dd HH:mm:ss" pattern.
                var time = image["taketime"];

                // Both parts must match the exact pattern, including two-digit hours and seconds.
                // Any extra whitespace or a different separator yields null.
                if (DateTime.TryParseExact($"{date} {time}", "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture.NumberFormat, DateTimeStyles.None, out DateTime acquisitionDateTime))
                    return acquisitionDateTime;
            }

            // Reached when either key is missing or the combined text doesn't parse.
            return null;
        }

        /// <summary>
        /// Get Dictionary of TIFF data.
        /// 
        /// Notes:
        /// 
        /// X-Ray tube and KVP properties are converted to absolute values before returning to meet dicom standards.
        /// The expected unit type is mas since the default value that the XIOS is saying the x-ray tube current and 
        /// KVP properties are in is µA and 10x V respectfully.
        /// </summary>
        /// <returns>Dictionary of TIFF data.</returns>
        public Dictionary<string, string> GetDicomTagData() => ConvertCurrentAndVoltage(image.ToDictionary(key => MapNgDevicePluginDataImageTagAbbreviations(key.Key), value => value.Value));

        /// <summary>
        /// Maps NgDevicePluginData Image tag abbreviations to proper values.
        /// </summary>
        /// <param name="abbr">Abbreviation to map.</param>
        /// <returns>Proper value.</returns>
        private static string MapNgDevicePluginDataImageTagAbbreviations(string abbr) => abbr switch
        {
            "tripodposition" => "TripodPosition",
            "xrayduration" => "ExposureTime",
            "ma" => "XRayTubeCurrent",
            "kv" => "KVP",
            "doseareaproduct" => "InternalImageAreaDoseProduct",
            "programid" => "ProgramId",

            "Vm" => throw new InvalidDataException(XrayStringMappingMessage),
            "Aj" => throw new InvalidDataException(XrayStringMappingMessage),
            "Pg" => throw new InvalidDataException(XrayStringMappingMessage),
            "St" => throw new InvalidDataException(XrayStringMappingMessage),
            "Ca" => throw new InvalidDataException(XrayStringMappingMessage),
            "SH" => throw new InvalidDataException(XrayStringMappingMessage),
            "SS" => throw new InvalidDataException(XrayStringMappingMessage),
            "SW" => throw new InvalidDataException(XrayStringMappingMessage),
            "UF" => throw new InvalidDataException(XrayStringMappingMessage),
            "kV" => throw new InvalidDataException(XrayStringMappingMessage),
            "mA" => throw new InvalidDataException(XrayStringMappingMessage),
            "OF" => throw new InvalidDataException(XrayStringMappingMessage),
            "TXRay" => throw new InvalidDataException(XrayStringMappingMessage),
            "E" => throw new InvalidDataException(XrayStringMappingMessage),
            "A" => throw new InvalidDataException(XrayStringMappingMessage),
            "C" => throw new InvalidDataException(XrayStringMappingMessage),
            "M" => throw new InvalidDataException(XrayStringMappingMessage),
            "L" => throw new InvalidDataException(XrayStringMappingMessage),
            "O" => throw new InvalidDataException(XrayStringMappingMessage),
            "J" => throw new InvalidDataException(XrayStringMappingMessage),
            "W" => throw new InvalidDataException(XrayStringMappingMessage),
            "Q" => throw new InvalidDataException(XrayStringMappingMessage),
            "S" => throw new InvalidDataException(XrayStringMappingMessage),
            "X" => throw new InvalidDataException(XrayStringMappingMessage),
            "Z" => throw new InvalidDataException(XrayStringMappingMessage),
            _ => (string)abbr
        };

        /// <summary>
        /// Convert Current and Voltage if detected in a dictionary.
        /// </summary>
        /// <param name="tiffData">TIFF data to compare voltage and current.</param>
        /// <returns>Converted TIFF data if detected.</returns>
        private static Dictionary<string, string> ConvertCurrentAndVoltage(Dictionary<string, string> tiffData)
        {
            // A null input gives a null result rather than an exception.
            if (tiffData == null)
                return null;

            // Convert KVP property to absolute value for dicom
            if (tiffData.ContainsKey("KVP"))
            {
                var convertedKvp = GetParsedDoubleValue(tiffData["KVP"]);
                // If parsing fails, the raw tag text is written back unchanged, so the result
                // holds a mix of scaled and unscaled values.
                tiffData["KVP"] = convertedKvp ?? tiffData["KVP"];
            }

            // Convert XRayTubeCurrent property to absolute value for dicom
            if (tiffData.ContainsKey("XRayTubeCurrent"))
            {
                // Current goes through the integer parser and voltage through the double parser,
                // so each is scaled by 100 with different rounding.
                var convertedXRayTubeCurrent = GetParsedIntValue(tiffData["XRayTubeCurrent"]);
                tiffData["XRayTubeCurrent"] = convertedXRayTubeCurrent ?? tiffData["XRayTubeCurrent"];
            }

            // The same dictionary instance is modified and returned, not a copy.
            return tiffData;
        }

        /// <summary>
        /// Parses inputted int value for as expected (placed in method for readability in each condition).
        /// </summary>
        /// <param name="valueToParse">Value to parse as int.</param>
        /// <returns>Correctly parsed double value in string or null if parsing fails.</returns>
        private static string GetParsedIntValue(string valueToParse)
        {
            // A value that isn't a plain integer (for example "12.5") fails to parse, and the
            // caller keeps the original string.
            if (int.TryParse(valueToParse, out int parsedInt))
            {
                // Integer division drops the remainder before formatting, so "1234" becomes 12 and
                // is returned as "12.00", never "12.34".
                parsedInt /= 100;
                return $"{parsedInt:0.00}";
            }

            return null;
        }

        /// <summary>
        /// Parses inputted double value for as expected (placed in method for readability in each condition).
        /// </summary>
        /// <param name="valueToParse">Value to parse as double.</param>
        /// <returns>Correctly parsed double value in string or null if parsing fails.</returns>
        private static string GetParsedDoubleValue(string valueToParse)
        {
            // AllowDecimalPoint alone rejects signs, exponents and thousands separators, so "-700"
            // or "1,000" fail and keep their original text. "7000" becomes 70 and is returned as
            // "70.00".
            if (double.TryParse(valueToParse, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double parsedDouble))
            {
                parsedDouble /= 100;
                return $"{parsedDouble:0.00}";
            }

            return null;
        }
    }
}
