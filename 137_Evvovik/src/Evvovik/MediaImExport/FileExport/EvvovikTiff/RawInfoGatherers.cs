using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage.RawInfo;
using static VelnoLin.Tools.MediaFileIO.XGSoftwareString;

namespace Evvovik.MediaImExport.FileExport.EvvovikTiff
{
    /// <summary>
    /// Reads the classic acquisition data from a stored DICOM header: the x-ray parameters,
    /// automatic correction and software string from its image XML, make and model from the DICOM
    /// tags (the image XML's "make"/"hw" where the tags are blank).
    /// </summary>
    internal abstract class DicomRawInfoGatherer
    {
        public static XgAcquisitionData GatherXgAcquisitionData(DicomRawInfo dicomRawInfo, bool? hasLrMarker)
        {
            if (dicomRawInfo?.DicomHeader == null)
                return XgAcquisitionData.Empty();

            using var reader = new DicomReader(new MemoryStream(dicomRawInfo.DicomHeader));
            var imageXml = reader.ImageXml();

            var make = NonBlank(reader.DicomMediaInfo.Manufacturer) ?? NonBlank((string)imageXml?.Attribute("make"));
            var hw = NonBlank(reader.DicomMediaInfo.ManufacturerModelName) ?? NonBlank((string)imageXml?.Attribute("hw"));
            var sw = (string)imageXml?.Attribute("sw");

            return new XgAcquisitionData(
                xRayParams: (string)imageXml?.Attribute("xrayp"),
                autoCorr: (string)imageXml?.Attribute("autcr"),
                make: make,
                sw: CreateSwStringForClassicExport(sw, squashUfa: true, hasLrMarker: hasLrMarker),
                hw: hw,
                extensionTag: ExtensionTagWithoutDoseValues(imageXml?.Element("EXTENSION")));
        }

        /// <summary>A copy of the EXTENSION element (a new empty one if there is none) without its old dose values, which the converter writes anew.</summary>
        internal static XElement ExtensionTagWithoutDoseValues(XElement extension)
        {
            var result = extension == null ? new XElement("EXTENSION") : new XElement(extension);
            result.Element("NGDoseValues")?.Remove();
            return result;
        }

        internal static string NonBlank(string value) => string.IsNullOrWhiteSpace(value) ? null : value;
    }

    /// <summary>
    /// Reads the classic acquisition data from the name/value pairs an acquisition recorded
    /// ("XRayParam", "AutoCorr", "Make", "HW", "SW", "NGDevicePluginData").
    /// </summary>
    internal abstract class AcquisitionRawInfoGatherer
    {
        public static XgAcquisitionData GatherXgAcquisitionData(AcquisitionRawInfo acquisitionRawInfo, bool? hasLrMarker)
        {
            string Get(string key) => acquisitionRawInfo?.AcquisitionData?.Find(d => d.Item1 == key)?.Item2;

            var extension = new XElement("EXTENSION");
            var pluginData = Get("NGDevicePluginData");
            if (!string.IsNullOrWhiteSpace(pluginData))
                extension.Add(new XElement("NGDevicePluginData", pluginData));

            return new XgAcquisitionData(
                xRayParams: Get("XRayParam"),
                autoCorr: Get("AutoCorr"),
                make: Get("Make"),
                sw: CreateSwStringForClassicExport(Get("SW"), squashUfa: true, hasLrMarker: hasLrMarker),
                hw: Get("HW"),
                extensionTag: extension);
        }
    }

    /// <summary>
    /// Builds the classic acquisition data for media acquired by the current acquisition (S4.2
    /// data): the x-ray values in the classic parameter form ("kV,70 mA,7 TXRay,14"), the vendor
    /// and hardware, and a software string for an S4 export.
    /// </summary>
    internal abstract class AcquisitionInfoS42Gatherer
    {
        public static XgAcquisitionData GatherXgAcquisitionData(AcquisitionInfoS42 acquisitionInfoS42, IMediaBaseModel mediaBaseModel, bool? hasLrMarker)
        {
            var values = new[]
            {
                Pair("kV", acquisitionInfoS42.XRayTubeVoltage),
                Pair("mA", acquisitionInfoS42.XRayTubeCurrent),
                Pair("TXRay", acquisitionInfoS42.ExposureTime),
            }.Where(pair => pair != null);

            var xRayParams = string.Join(" ", values);

            return new XgAcquisitionData(
                xRayParams: xRayParams.Length == 0 ? null : xRayParams,
                autoCorr: null,
                make: acquisitionInfoS42.Vendor,
                sw: CreateSwStringForS4Export(hasLrMarker),
                hw: acquisitionInfoS42.Hardware,
                extensionTag: new XElement("EXTENSION"));
        }

        private static string Pair(string abbreviation, double? value) =>
            value.HasValue ? abbreviation + "," + value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
    }
}
