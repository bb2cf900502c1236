/*
 * Moves dose readings and other NG metadata between a media model, XML and TIFF tags.
 * FillNgDoseValuesXml copies up to four optional acquisition readings of a media base model into a
 * caller-supplied XML container and returns it serialized. The two GetNgProperties overloads read
 * the same eight NG values into an NgProperties object, each with its own private lookup helper.
 * One reads them from PROPERTY elements of a document XML. The other reads them from an EXTENSION
 * element parsed out of the TIFF tag named EvvovikPrivateTag. All methods are static and share no
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Tools;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage
{
    /// <summary>
    /// Provides methods to write and read dose information and further Ng-Properties (NG).
    /// </summary>
    public abstract class ConvertTools
    {
        /// <summary>
        /// Fill in dose values in <paramref name="doseValues" />.
        /// </summary>
        /// <param name="mediaBaseModel">Media base model.</param>
        /// <param name="doseValues">An empty dose values storage (not filled in dose values).</param>
        /// <returns>An updated dose values storage.</returns>
        public static string FillNgDoseValuesXml(VelnoLin.Business.MediaManagement.Contracts.MediaBase.IMediaBaseModel mediaBaseModel, XContainer doseValues)
        {
            // The model must carry AcquisitionInfo with its General part, because both are
            // dereferenced here without a null check.
            var generalAcquisitionInfo = mediaBaseModel.AcquisitionInfo.General;

            var ngDoseValuesElements = new NGDoseValuesElements();

            // Each of the four values is written only when it has a value; a null reading makes no
            // call, so the container keeps whatever it held for that value.
            if (mediaBaseModel.EffectiveDap != null)
                doseValues.InsertOrUpdateValueByTag(ngDoseValuesElements.ProvideDapElement(mediaBaseModel.EffectiveDap.Value));

            if (generalAcquisitionInfo.ExposureTime != null)
                doseValues.InsertOrUpdateValueByTag(ngDoseValuesElements.ProvideExposureTimeElement(generalAcquisitionInfo.ExposureTime.Value));

            if (generalAcquisitionInfo.XRayTubeVoltage != null)
                doseValues.InsertOrUpdateValueByTag(ngDoseValuesElements.ProvideKvpElement(generalAcquisitionInfo.XRayTubeVoltage.Value));

            if (generalAcquisitionInfo.XRayTubeCurrent != null)
                doseValues.InsertOrUpdateValueByTag(ngDoseValuesElements.ProvideXRayTubeCurrentElement(generalAcquisitionInfo.XRayTubeCurrent.Value));

            // The container itself is changed in place. The returned string is its serialized form
            // with no indentation and with repeated namespace declarations omitted.
            return doseValues.ToString(SaveOptions.DisableFormatting | SaveOptions.OmitDuplicateNamespaces);
        }

        /// <summary>
        /// Parses Ng-Properties from <paramref name="imageXml"/>.
        /// </summary>
        /// <param name="imageXml">The Doc-Xml containing Ng-Properties.</param>
        /// <returns>A filled in <see cref="NgProperties"/> object</returns>
        public static NgProperties GetNgProperties(XContainer imageXml)
        {
            // The list is materialized once because ExtractFromProperty scans it eight times, once
            // per NG value. Only direct PROPERTY children are considered.
            var properties = imageXml.Elements("PROPERTY").ToArray();
            return new NgProperties
            {
                NgDoseValues = ExtractFromProperty(properties, "NGDoseValues"),
                NgDevicePluginData = ExtractFromProperty(properties, "NGDevicePluginData"),
                NgPostProcessing = ExtractFromProperty(properties, "NGPostProcessing"),
                NgTypeVerbose = ExtractFromProperty(properties, "NGTypeVerbose"),
                NgRequestID = ExtractFromProperty(properties, "NGRequestID"),
                NgRequestReason = ExtractFromProperty(properties, "NGRequestReason"),
                NgPregnant = ExtractFromProperty(properties, "NGPregnant"),
                NgResponsible = ExtractFromProperty(properties, "NGResponsible")
            };
        }

        /// <summary>
        /// Returns the value attribute of the one PROPERTY whose name attribute matches, after
        /// line-break decoding. With no match, or a match lacking a value attribute, the result is
        /// null and decoding is skipped. Two matching elements make SingleOrDefault throw.
        /// </summary>
        private static string ExtractFromProperty(IEnumerable<XElement> properties, string elementName)
        {
            return properties
                .Where(xElement => (string)xElement.Attribute("name") == elementName)
                .Select(xElement => (string)xElement.Attribute("value"))
                .SingleOrDefault()?.DecodeXgLineBreaks();
        }


        /// <summary>
        /// Parses Ng-Properties from <paramref name="tiffTags"/>.
        /// </summary>
        /// <param name="tiffTags">The TIFF-tag collection containing metadata.</param>
        /// <returns>A filled in <see cref="NgProperties"/> object</returns>
        public static NgProperties GetNgProperties(List<FreeImageTiffTag> tiffTags)
        {
            var tag = FreeImageReader.GetTiffTagAsString(tiffTags, "EvvovikPrivateTag");
            var artist = FreeImageReader.GetTiffTagAsString(tiffTags, "Artist");
            // Line breaks are decoded before parsing. If the parsed result has no EXTENSION child,
            // an empty EXTENSION element is used instead, so every lookup below yields null rather
            // than failing.
            var extension = tag.DecodeXgLineBreaks().SaveParse().Element("EXTENSION") ?? new XElement("EXTENSION");
            // Two child names differ from the PROPERTY names in the other overload:
            // DEVICEPLUGINDATA and POSTPROCESSING. NgResponsible takes the Artist tag value when
            // the NGResponsible element or its data attribute is absent.
            return new NgProperties
            {
                NgDoseValues = ExtractFromElement(extension, "NGDoseValues"),
                NgDevicePluginData = ExtractFromElement(extension, "DEVICEPLUGINDATA"),
                NgPostProcessing = ExtractFromElement(extension, "POSTPROCESSING"),
                NgTypeVerbose = ExtractFromElement(extension, "NGTypeVerbose"),
                NgRequestID = ExtractFromElement(extension, "NGRequestID"),
                NgRequestReason = ExtractFromElement(extension, "NGRequestReason"),
                NgPregnant = ExtractFromElement(extension, "NGPregnant"),
                NgResponsible = ExtractFromElement(extension, "NGResponsible") ?? artist
            };
        }

        /// <summary>
        /// Reads the data attribute of the first direct child with the given name, or returns null
        /// if that child or its attribute is missing. No line-break decoding happens here, because
        /// the whole tag text was already decoded before parsing.
        /// </summary>
        private static string ExtractFromElement(XContainer extensionTag, string elementName)
        {
            var element = extensionTag.Element(elementName);
            return element == null ? null : (string)element.Attribute("data");
        }
    }
}
