/*
 * Builds a DDImageMetadata record from one of four kinds of raw acquisition input, chosen by the
 * runtime type of the object passed to GetDDImageMetadata. Each branch reads a different source:
 * direct properties for AcquisitionInfoS42, a key/value list for AcquisitionRawInfo, TIFF tags
 * plus a supplemental byte block for EvvovikTiffRawInfo, and an XML view of a DICOM header for
 * DicomRawInfo. Take-type strings from the TIFF and DICOM paths are split into region and type by
 * ClassicTakeTypeHelper. Each gatherer creates a fresh record and none of them share state, so
 * calls are independent and need no order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.RawConvert;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaStorage.Save
{
    /// <summary>
    /// Declared abstract and has only static members, so it cannot be instantiated and is used
    /// through GetDDImageMetadata.
    /// </summary>
    internal abstract class StorageMetadataGatherer
    {
        internal static DDImageMetadata GetDDImageMetadata(object rawInfo)
        {
            // Cases are tested top to bottom and the first match wins, so if one of these types
            // derived from another, the earlier case would take it.
            switch (rawInfo)
            {
                case AcquisitionInfoS42 acquisitionInfoS42:
                    return GatherFromAcquisitionInfoS42(acquisitionInfoS42);
                case AcquisitionRawInfo acquisitionRawInfo:
                    return GatherFromAcquisitionRawInfo(acquisitionRawInfo);
                case EvvovikTiffRawInfo evvovikTiffRawInfo:
                    return GatherFromEvvovikRawTiff(evvovikTiffRawInfo);
                case DicomRawInfo dicomRawInfo:
                    return GatherFromDicomRawInfo(dicomRawInfo);
            }
            // Type patterns never match null, so a null rawInfo, like any unrecognised type, ends
            // up here with only Make set.
            return new DDImageMetadata { Make = "Evvovik" };
        }

        /// <summary>
        /// Copies only four values; every other field keeps whatever DDImageMetadata starts with,
        /// and Make is fixed rather than read from the input.
        /// </summary>
        private static DDImageMetadata GatherFromAcquisitionInfoS42(AcquisitionInfoS42 acquisitionInfoS42)
        {
            var ddMeta = new DDImageMetadata();
            ddMeta.Make = "Evvovik";
            ddMeta.HW = acquisitionInfoS42.Hardware;
            ddMeta.Regio = acquisitionInfoS42.Region;
            ddMeta.Type = acquisitionInfoS42.TakeType;
            return ddMeta;
        }

        /// <summary>
        /// Every lookup goes through GetAcquisitionRawDataProperty, so each of these fields becomes
        /// a non-null string that is empty when its key is absent. Title is explicitly null, and
        /// the three pregnancy and request fields are always empty because they are not read from
        /// the list.
        /// </summary>
        private static DDImageMetadata GatherFromAcquisitionRawInfo(AcquisitionRawInfo acquisitionRawInfo)
        {
            var ddMeta = new DDImageMetadata();
            ddMeta.Title = null;
            ddMeta.TimeStamp = GetAcquisitionRawDataProperty(acquisitionRawInfo, "TimeStamp");
            ddMeta.SW = GetAcquisitionRawDataProperty(acquisitionRawInfo, "SW");
            ddMeta.Regio = GetAcquisitionRawDataProperty(acquisitionRawInfo, "Regio");
            ddMeta.Type = GetAcquisitionRawDataProperty(acquisitionRawInfo, "Type");
            ddMeta.Make = GetAcquisitionRawDataProperty(acquisitionRawInfo, "Make");
            ddMeta.HW = GetAcquisitionRawDataProperty(acquisitionRawInfo, "HW");
            // A missing "Site" key yields an empty string here, not null.
            ddMeta.Site = GetAcquisitionRawDataProperty(acquisitionRawInfo, "Site");
            ddMeta.XRayParam = GetAcquisitionRawDataProperty(acquisitionRawInfo, "XRayParam");
            ddMeta.AutoCorr = GetAcquisitionRawDataProperty(acquisitionRawInfo, "AutoCorr");
            ddMeta.NGResponsible = GetAcquisitionRawDataProperty(acquisitionRawInfo, "NGResponsible");
            ddMeta.NGTypeVerbose = GetAcquisitionRawDataProperty(acquisitionRawInfo, "NGTypeVerbose");
            ddMeta.NGDevicePluginData = GetAcquisitionRawDataProperty(acquisitionRawInfo, "NGDevicePluginData");
            ddMeta.NGDoseValues = GetAcquisitionRawDataProperty(acquisitionRawInfo, "NGDoseValues");
            ddMeta.NGPostProcessing = GetAcquisitionRawDataProperty(acquisitionRawInfo, "NGPostProcessing");
            ddMeta.NGPregnant = "";
            ddMeta.NGRequestID = "";
            ddMeta.NGRequestReason = "";
            return ddMeta;
        }

        private static DDImageMetadata GatherFromEvvovikRawTiff(EvvovikTiffRawInfo evvovikTiffRawInfo)
        {
            var ddMeta = new DDImageMetadata();
            ddMeta.Title = Find(evvovikTiffRawInfo, "PageName");
            // These three values come from raw byte buffers in the supplemental block, turned into
            // strings by GetCleanStringFromRawBytes, not from TIFF tags.
            ddMeta.XRayParam = CommonLoadSaveTools.GetCleanStringFromRawBytes(evvovikTiffRawInfo
                .EvvovikSupplemental.SzXRayParam);
            ddMeta.AutoCorr =
                CommonLoadSaveTools.GetCleanStringFromRawBytes(
                    evvovikTiffRawInfo.EvvovikSupplemental.SzAutoCorr);
            var takeType = CommonLoadSaveTools.GetCleanStringFromRawBytes(evvovikTiffRawInfo
                .EvvovikSupplemental.SzTakeType);
            // A single take-type string carries both region and type; the same helper splits the
            // DICOM DerivationDescription further down.
            ddMeta.Regio = ClassicTakeTypeHelper.GetRegio(takeType);
            ddMeta.Type = ClassicTakeTypeHelper.GetType(takeType);
            ddMeta.SW = Find(evvovikTiffRawInfo, "Software");
            ddMeta.Make = Find(evvovikTiffRawInfo, "Make");
            ddMeta.HW = Find(evvovikTiffRawInfo, "Model");
            ddMeta.Site = Find(evvovikTiffRawInfo, "HostComputer");
            // The TIFF DateTime tag uses colons in the date part. A successful parse is re-emitted
            // in the sortable "s" form yyyy-MM-ddTHH:mm:ss, while a missing or malformed value
            // leaves TimeStamp null rather than empty.
            ddMeta.TimeStamp = DateTime.TryParseExact(Find(evvovikTiffRawInfo, "DateTime"), "yyyy:MM:dd HH:mm:ss",
                NumberFormatInfo.InvariantInfo, DateTimeStyles.None, out var dtm)
                ? dtm.ToString("s")
                : null;
            // Unlike the raw-info path, all eight NG fields, including the pregnancy and request
            // ones, are taken from the TIFF tags via ConvertTools.
            var ngp = ConvertTools.GetNgProperties(evvovikTiffRawInfo.TiffTags);
            ddMeta.NGResponsible = ngp.NgResponsible;
            ddMeta.NGTypeVerbose = ngp.NgTypeVerbose;
            ddMeta.NGDevicePluginData = ngp.NgDevicePluginData;
            ddMeta.NGDoseValues = ngp.NgDoseValues;
            ddMeta.NGPostProcessing = ngp.NgPostProcessing;
            ddMeta.NGPregnant = ngp.NgPregnant;
            ddMeta.NGRequestID = ngp.NgRequestID;
            ddMeta.NGRequestReason = ngp.NgRequestReason;

            return ddMeta;
        }

        /// <summary>
        /// Returns the TagValue of the tag that Find matches by exact, case-sensitive comparison of
        /// its key.
        /// </summary>
        private static string Find(EvvovikTiffRawInfo evvovikTiffRawInfo, string key)
        {
            return evvovikTiffRawInfo.TiffTags
                .Find(tag => tag.TagKey == key)
                .TagValue;
        }

        /// <summary>
        /// Looks up the entry whose first item equals key. When nothing matches, Find yields null
        /// and the value becomes empty; a null second item is also turned into an empty string by
        /// the final coalesce.
        /// </summary>
        private static string GetAcquisitionRawDataProperty(AcquisitionRawInfo acquisitionRawInfo, string key)
        {
            string value;
            var entry = acquisitionRawInfo.AcquisitionData
                .Find(d => d.Item1 == key);
            if (entry == null)
            {
                value = string.Empty;
            }
            else
            {
                value = entry.Item2;
            }

            if (string.IsNullOrEmpty(value))
            {
                // Only "IndicatingDoctor" has a fallback: when its value is empty it takes the
                // "RadiologyTech" value instead, so IndicatingDoctor "" with RadiologyTech "X"
                // gives "X". The recursive call cannot loop because "RadiologyTech" is not in the
                // fallback list.
                if (new[] {"IndicatingDoctor"}.Contains(key))
                {
                    value = GetAcquisitionRawDataProperty(acquisitionRawInfo, "RadiologyTech");
                }
            }

            return value ?? string.Empty;
        }

        private static DDImageMetadata GatherFromDicomRawInfo(DicomRawInfo dicomRawInfo)
        {
            var image = new DDImageMetadata();
            // The reader is disposed at the end of this block, so every read from it and from its
            // XML view happens inside.
            using (var dr = new DicomReader(new MemoryStream(dicomRawInfo.DicomHeader)))
            {
                var imageXml = dr.ImageXml();
                // SetFromImageXml only assigns when the attribute exists, so an absent attribute
                // leaves the property unchanged, which keeps Regio and Type unset for the empty
                // checks further down.
                SetFromImageXml(imageXml, "sw", value => image.SW = value);
                SetFromImageXml(imageXml, "make", value => image.Make = value);
                SetFromImageXml(imageXml, "site", value => image.Site = value);
                SetFromImageXml(imageXml, "hw", value => image.HW = value);
                SetFromImageXml(imageXml, "xrayp", value => image.XRayParam = value);
                SetFromImageXml(imageXml, "autcr", value => image.AutoCorr = value);

                // The DerivationDescription take type and the "regio"/"type" XML attributes are
                // only consulted for Evvovik-made images. Other manufacturers go straight to the
                // modality and anatomy fallbacks below.
                if (CommonLoadSaveTools.HasEvvovikManufacturer(dr))
                {
                    var derivationDescription = dr.DicomMediaInfo.DerivationDescription;
                    if (derivationDescription.IsNotNullOrEmpty())
                    {
                        image.Regio = ClassicTakeTypeHelper.GetRegio(derivationDescription);
                        image.Type = ClassicTakeTypeHelper.GetType(derivationDescription);
                    }
                    else
                    {
                        SetFromImageXml(imageXml, "regio", value => image.Regio = value);
                        SetFromImageXml(imageXml, "type", value => image.Type = value);
                    }
                }

                // These fallbacks run for any manufacturer whenever Type or Regio is still null or
                // empty, including an Evvovik image whose XML supplied an empty attribute value.
                if (string.IsNullOrEmpty(image.Type))
                {
                    image.Type = CommonLoadSaveTools.TryGetClassicTypeFromModality(dr);
                }

                if (string.IsNullOrEmpty(image.Regio))
                {
                    image.Regio = CommonLoadSaveTools.TryGetClassicRegionFromAnatomicStructureSequence(dr);
                }

                // Walks every PROPERTY child of the image element. Names without a case, including
                // any pregnancy entry, are ignored, and a repeated name overwrites the earlier
                // value, so the last one wins.
                using (var props = imageXml.Elements("PROPERTY").GetEnumerator())
                {
                    while (props.MoveNext())
                    {
                        var current = props.Current;
                        var key = (string) current.Attribute("name");
                        // The string casts give null for a missing name or value attribute, and a
                        // null key matches no case.
                        var value = XDocumentUtil.DecodeXgLineBreaks((string) current.Attribute("value"));
                        switch (key)
                        {
                            case "NGRequestReason":
                                image.NGRequestReason = value;
                                break;
                            case "NGRequestID":
                                image.NGRequestID = value;
                                break;
                            case "NGDoseValues":
                                image.NGDoseValues = value;
                                break;
                            case "NGPostProcessing":
                                image.NGPostProcessing = value;
                                break;
                            case "NGResponsible":
                                image.NGResponsible = value;
                                break;
                            case "NGTypeVerbose":
                                image.NGTypeVerbose = value;
                                break;
                            case "NGDevicePluginData":
                                image.NGDevicePluginData = value;
                                break;
                        }
                    }
                }
            }

            return image;
        }

        /// <summary>
        /// The explicit string conversion of XAttribute yields null for a missing attribute, which
        /// is the signal to skip the setter; an attribute that is present with an empty value is
        /// still passed on.
        /// </summary>
        private static void SetFromImageXml(XElement imageXml, string attributeName, Action<string> setter)
        {
            var s = (string) imageXml.Attribute(attributeName);
            if (s != null)
            {
                setter(s);
            }
        }
    }
}
