/*
 * Turns a DICOM raw-info record into an AcquisitionInfo by reading its header bytes with a
 * DicomReader and combining DICOM attributes with attributes of the embedded image XML.
 * ConvertToAcquisitionInfo first builds the general acquisition data and merges the "xrayp" tag
 * data into it. It then passes the resulting region and take type to orientation-marker parsing,
 * so that order matters. Frame configuration, filters from the private tag, auto-correction
 * settings and optional volume spatial data are gathered separately and handed to the
 * AcquisitionInfo constructor. Volume data comes from a LibParams element parsed out of a property
 * value in the composite XML.
 */
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Tools;
using Evvovik.MediaStorage.Save;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using XExtensions = System.Xml.Linq.Extensions;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.MediaStorage.RawConvert
{
    public static class DicomRawInfoConverter
    {
        public static AcquisitionInfo ConvertToAcquisitionInfo(this DicomRawInfo dicomRawInfo)
        {
            // The reader wraps a MemoryStream over the DicomHeader bytes and is disposed when the
            // method returns.
            using var dicomHeaderReader = new DicomReader(new MemoryStream(dicomRawInfo.DicomHeader));
            AcquisitionInfo result = null;
            var compositeXml = dicomHeaderReader.CompositeXml();
            var imageXml = dicomHeaderReader.ImageXml();
            var ngProperties = ConvertTools.GetNgProperties(imageXml);

            var generalAcquisitionInfo = BuildGeneralAcquisitionInfo(dicomHeaderReader, imageXml);

            var tags = XmlDataExtensions.GetDicomTagData((string)imageXml.Attribute("xrayp"));

            // Merging the tags must happen before ParseOrientationMarkers, which reads Region and
            // TakeType from this updated object.
            generalAcquisitionInfo.SetOrAddValues(tags);

            // The "sw" attribute is parsed again here because orientation-marker parsing takes the
            // software string as an argument.
            var hw = new XGSoftwareString((string)imageXml.Attribute("sw"));
            var orientationMarkers = RawInfoToAcquisitionInfoConverter.ParseOrientationMarkers(
                                  dicomHeaderReader.DicomImaging.Columns,
                                  generalAcquisitionInfo.Region,
                                  generalAcquisitionInfo.TakeType,
                                  tags, hw).ToList();

            var frameConf = DicomWindowingHelpers.GetMediaFrameConfiguration(dicomRawInfo, dicomHeaderReader, ngProperties);

            var filters = RawInfoToAcquisitionInfoConverter.ProcessEvvovikPrivateTag(generalAcquisitionInfo, ngProperties.NgDevicePluginData, ngProperties.NgDoseValues);

            var volumeSpecificAcquisitionInfo = TryGetVolumeSpecificAcquisitionInformation(compositeXml);
            result = new AcquisitionInfo(generalAcquisitionInfo, frameConf, orientationMarkers,
                RawInfoToAcquisitionInfoConverter.ParseAutoCorr((string)imageXml.Attribute("autcr")), filters, volumeSpecificAcquisitionInfo, null);

            return result;
        }

        /// <summary>
        /// Returns null when the composite XML has no volume or no LibParams element can be found
        /// for it. Otherwise only the spatial part is filled, and the other four constructor
        /// arguments are passed as null.
        /// </summary>
        private static VolumeSpecificAcquisitionInfo? TryGetVolumeSpecificAcquisitionInformation(XDocument compositeXml)
        {
            var scanBlobs = new CombiFaceScanBlobs(compositeXml);
            if (!scanBlobs.HasVolume)
            {
                return null;
            }

            var libParams = TryGetLibParamsTag(scanBlobs.VolumeNode);
            if (libParams == null)
            {
                return null;
            }

            var spatial = RawInfoToAcquisitionInfoConverter.BuildSpatialInformationFromLibParams(libParams);

            return new VolumeSpecificAcquisitionInfo(spatial, null, null, null, null);
        }

        private static GeneralAcquisitionInfo BuildGeneralAcquisitionInfo(DicomReader dicomHeaderReader, XElement imageXml)
        {
            var hw = new XGSoftwareString((string)imageXml.Attribute("sw"));

            // AcquisitionDriver joins Logo and Version with one space, so a Logo of "A" and a
            // Version of "1.2" give "A 1.2".
            var generalAcquisitionInfo = new GeneralAcquisitionInfo()
            {
                Producer = (string)imageXml.Attribute("make"),
                Hardware = (string)imageXml.Attribute("hw"),
                AcquisitionDriver = hw.Logo + " " + hw.Version,
                AcquisitionDateTime = TryGetAcquisitionDateTime(dicomHeaderReader, imageXml),
                ExposureTime = dicomHeaderReader.DicomRadiation.ExposureTime,
                XRayTubeCurrent = dicomHeaderReader.DicomRadiation.XRayTubeCurrent,
                XRayTubeVoltage = dicomHeaderReader.DicomRadiation.KVp,
                ImageAreaDoseProduct = dicomHeaderReader.DicomRadiation.ImageAndFluoroscopyAreaDoseProduct
            };

            // The sanitized XML attribute takes priority. Only when sanitizing yields null does
            // the code fall back to the DICOM modality, and for the region to the anatomic
            // structure sequence.
            var type = ClassicTakeTypeHelper.SanitizeTakeTypePart((string)imageXml.Attribute("type"))
                       ?? CommonLoadSaveTools.TryGetClassicTypeFromModality(dicomHeaderReader);

            var region = ClassicTakeTypeHelper.SanitizeTakeTypePart((string)imageXml.Attribute("regio"))
                         ?? CommonLoadSaveTools.TryGetClassicRegionFromAnatomicStructureSequence(dicomHeaderReader);

            generalAcquisitionInfo.SetClassicTakeType(type, region);
            return generalAcquisitionInfo;
        }

        private static DateTime? TryGetAcquisitionDateTime(DicomReader dicomHeaderReader, XElement imageXml)
        {
            // A date-time from the DICOM header takes priority, and the XML "ts" attribute is used
            // only when the header has none.
            if (dicomHeaderReader.AcquisitionDateTime() is { } acquisitionDateTime)
            {
                return acquisitionDateTime;
            }

            // The text must match the pattern exactly, with no fractional seconds or zone suffix.
            // A missing attribute casts to null, so TryParseExact fails and the method returns
            // null.
            if (DateTime.TryParseExact((string)imageXml.Attribute("ts"), "yyyy-MM-ddTHH:mm:ss",
                    NumberFormatInfo.InvariantInfo, DateTimeStyles.None, out var ts))
            {
                return ts;
            }

            return null;
        }

        private static XContainer? TryGetLibParamsTag(XContainer composite)
        {
            // The XPath query takes the first PROPERTY under COMPONENTS/COMPONENT whose name is
            // NGDataDescription and that has a value attribute. Its value is itself XML text.
            if (composite.XPathSelectElements("./COMPONENTS/COMPONENT/PROPERTY[@name='NGDataDescription' and @value]")
                    .FirstOrDefault() is { } tag)
            {
                var libParamsContainer = XDocumentUtil.SaveParse((string)tag.Attribute("value"));
                // The first FBPParams/LibParams element of the parsed text is returned, or null
                // when there is none.
                return libParamsContainer.Elements("FBPParams").Elements("LibParams").FirstOrDefault();
            }

            return null;
        }
    }
}
