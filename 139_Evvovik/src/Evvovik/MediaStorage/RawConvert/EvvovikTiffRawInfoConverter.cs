/*
 * Turns an Evvovik TIFF raw info record into a generic AcquisitionInfo. ConvertToAcquisitionInfo
 * first fills device fields from the Make, Model, Software and DateTime TIFF tags. It then adds
 * the take type, values from the X-ray parameters, filters from the private tag, orientation
 * markers and an auto-correction model. When a libParams element is given, it also adds spatial
 * volume information. The private helpers are called only from this public entry point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage.RawConvert;

/// <summary>Convert data related to TIFF specific <see cref="EvvovikMediaManager.RawToAcquisitionInfoConversion"/>.</summary>
public static class EvvovikTiffRawInfoConverter
{
    private static GeneralAcquisitionInfo BuildGeneralAcquisitionInfo(List<FreeImageTiffTag> tiffTags)
    {
        // The Software tag is parsed once so that its Logo and Version can be joined with a single
        // space into the driver string.
        var approvedBy = new XGSoftwareString(tiffTags.Find(tiffTag => tiffTag.TagKey == "Software").TagValue);

        return new GeneralAcquisitionInfo
        {
            // Device
            Producer = tiffTags.Find(tiffTag => tiffTag.TagKey == "Make").TagValue,
            Hardware = tiffTags.Find(tiffTag => tiffTag.TagKey == "Model").TagValue,
            AcquisitionDriver = approvedBy.Logo + " " + approvedBy.Version,
            AcquisitionDateTime = tiffTags.TryGetAcquisitionDateTime(),
        };
    }

    /// <summary>
    /// Returns null when the DateTime tag value is null, empty, or does not match the exact pattern
    /// below.
    /// </summary>
    private static DateTime? TryGetAcquisitionDateTime(this List<FreeImageTiffTag> tiffTags)
    {
        var acquisitionDateTag = tiffTags.Find(tiffTag => tiffTag.TagKey == "DateTime");

        if (string.IsNullOrEmpty(acquisitionDateTag.TagValue))
            return null;

        // Evvovik: Bestrahlungsdatum und Zeit haben falsche Format
        if (DateTime.TryParseExact(acquisitionDateTag.TagValue, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var acquisitionDateTime))
            return acquisitionDateTime;

        return null;
    }

    /// <summary>Convert from Evvovik specific acquisition parameter object to a generic one.</summary>
    public static AcquisitionInfo ConvertToAcquisitionInfo(this EvvovikTiffRawInfo evvovikTiffRawInfo, XElement libParamsTag)
    {
        // Set all general/known fields.
        var generalAcquisitionInfo = BuildGeneralAcquisitionInfo(evvovikTiffRawInfo.TiffTags);
        // The take type is stored as raw bytes in the supplemental block. It is cleaned into a
        // string, then split into a region part and a type part.
        var takeType = evvovikTiffRawInfo.EvvovikSupplemental.SzTakeType.GetCleanStringFromRawBytes();

        var region = ClassicTakeTypeHelper.GetRegio(takeType);
        var takeTypePart = ClassicTakeTypeHelper.GetType(takeType);
        generalAcquisitionInfo.SetClassicTakeType(takeTypePart, region);

        // Composite extent data
        IDictionary<string, string> xmlValues = CommonLoadSaveTools.ReadXRayParams(evvovikTiffRawInfo.EvvovikSupplemental).GetDicomTagData();
        // These values are applied after the tag-based device fields have been set, and they are
        // set or added on the same general info object.
        generalAcquisitionInfo.SetOrAddValues(xmlValues);

        // Then start back-off to a deprecated but still often used TIFF 6 TAGs as a last resort.
        var approvedByTag = evvovikTiffRawInfo.TiffTags.Find(tiffTag => tiffTag.TagKey == "Software");
        var approvedBy = new XGSoftwareString(approvedByTag.TagValue);
        // The NG properties are read from the same tag list. Their plugin and dose data feed the
        // filters, and their post-processing data feeds the frame configuration.
        var ngProperties = ConvertTools.GetNgProperties(evvovikTiffRawInfo.TiffTags);

        var filters = generalAcquisitionInfo.ProcessEvvovikPrivateTag(ngProperties.NgDevicePluginData, ngProperties.NgDoseValues);
        // The markers use the image width converted to short, together with the region, type part,
        // XML values and parsed software string.
        var orientationMarkers = RawInfoToAcquisitionInfoConverter.ParseOrientationMarkers(CommonLoadSaveTools.ToShort(evvovikTiffRawInfo.TiffTags.Find(tiffTag => tiffTag.TagKey == "ImageWidth")), region, takeTypePart, xmlValues, approvedBy).ToList();

        var corrModel = (string)CommonLoadSaveTools.GetAutoCorr(evvovikTiffRawInfo.EvvovikSupplemental);

        // Stays null unless a libParams element is supplied.
        VolumeSpecificAcquisitionInfo volumeSpecificAcquisitionInfo = null;

        if (libParamsTag is not null)
            volumeSpecificAcquisitionInfo = new VolumeSpecificAcquisitionInfo(libParamsTag.BuildSpatialInformationFromLibParams(), null, null, null, null);

        // The frame configuration receives true only when the software State equals "."; its last
        // three arguments are passed as null.
        return new AcquisitionInfo(generalAcquisitionInfo, RawInfoToAcquisitionInfoConverter.ExtractMediaFrameConfiguration(ngProperties.NgPostProcessing, approvedBy.State == ".", null, null, null), orientationMarkers, corrModel.ParseAutoCorr(), filters, volumeSpecificAcquisitionInfo, null);
    }
}
