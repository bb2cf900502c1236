/*
 * Collects the values an export needs from raw info read out of an existing Evvovik TIFF and packs
 * them into one XgAcquisitionData for the converter. Make and Model come from the TIFF tags, and
 * Software passes through CreateSwStringForClassicExport. The X-ray parameters and auto-correction
 * come from the supplemental block, and the extension XML comes from the private tag.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VelnoLin.Tools;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.RawInfo;
using static VelnoLin.Tools.MediaFileIO.XGSoftwareString;

namespace Evvovik.MediaImExport.FileExport.EvvovikTiff
{
    internal abstract class EvvovikTiffRawInfoGatherer
    {
        public static XgAcquisitionData GatherXgAcquisitionData(EvvovikTiffRawInfo evvovikTiffRawInfo, bool? hasLrMarker)
        {
            var sw = TryTag(evvovikTiffRawInfo.TiffTags, "Software");
            var xgAcquisitionData = new XgAcquisitionData(
                xRayParams: evvovikTiffRawInfo.EvvovikSupplemental.ReadXRayParams(),
                autoCorr: evvovikTiffRawInfo.EvvovikSupplemental.GetAutoCorr(),
                make: TryTag(evvovikTiffRawInfo.TiffTags, "Make"),
                sw: CreateSwStringForClassicExport(sw, squashUfa: true, hasLrMarker: hasLrMarker),
                hw: TryTag(evvovikTiffRawInfo.TiffTags, "Model"),
                extensionTag: CreateExtensionTag(evvovikTiffRawInfo));
            return xgAcquisitionData;
        }

        /// <summary>
        /// Starts from the EXTENSION element of the stored private tag. When the text does not
        /// parse or lacks that element, the pattern fails and a new empty element is used.
        /// NGDoseValues is then dropped so the converter writes the only dose entry.
        /// </summary>
        private static XElement CreateExtensionTag(EvvovikTiffRawInfo evvovikTiffRawInfo)
        {
            var evvovikPrivateTag = FreeImageReader.GetTiffTagAsString(evvovikTiffRawInfo.TiffTags, "EvvovikPrivateTag");
            if ((XDocumentUtil.SaveParse(XDocumentUtil.DecodeXgLineBreaks(evvovikPrivateTag))?.Element("EXTENSION") is { } extensionTag) == false)
            {
                extensionTag = new XElement("EXTENSION");
            }

            if (extensionTag.Element("NGDoseValues") is { } doseValues)
            {
                doseValues.Remove();
            }

            return extensionTag;
        }

        private static string TryTag(List<FreeImageTiffTag> sourceTags, string make)
        {
            // Blank or whitespace-only values come back as null, so defaults such as the Make
            // fallback apply.
            var tagValue = sourceTags.Find(tag => tag.TagKey == make).TagValue;
            var result = string.IsNullOrWhiteSpace(tagValue) == false
                ? tagValue
                : null;
            return result;
        }
    }
}
