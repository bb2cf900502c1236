/*
 * Builds a DDImageMetadata record for a media item from the raw acquisition data attached to it.
 * GetRawData checks the runtime type of that data and sends it to one of four builders: TIFF tags,
 * a DICOM header turned into XML, a key/value list, or an AcquisitionInfoS42 object combined with
 * the site configuration. Each builder fills the device, software, X-ray and NG fields,
 * regenerates the software string through XGSoftwareString and rebuilds the dose values from the
 * model. The public GetDDImageMetadata then replaces Regio with the model's effective region, so
 * any region read from raw data is discarded.
 */
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto.Tools;
using VelnoLin.Tools;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaStorage.RawConvert
{
  public class DDImageMetadataConverter
  {
    /// <summary>
    /// Only the AcquisitionInfoS42 builder reads this, to get the site name from the global site
    /// configuration.
    /// </summary>
    private readonly IOwsCategorizedConfiguration _configuration;

    #region CONSTRUCTION

    public DDImageMetadataConverter(IOwsCategorizedConfiguration configuration)
    {
      _configuration = configuration;
    }

    /// <summary>
    /// Returns null when the model has no acquisition source or its raw data matches none of the
    /// four handled types; otherwise it returns the built record with its region patched.
    /// </summary>
    public DDImageMetadata GetDDImageMetadata(IMediaBaseModel mediaBaseModel)
    {
      var rawData = GetRawData(mediaBaseModel);
      if (rawData != null)
        return PatchData(rawData, mediaBaseModel);

      return null;
    }

    /// <summary>
    /// Mutates and returns the same instance, so a region derived from a take type, a DICOM
    /// attribute or a "Regio" key is overwritten here.
    /// </summary>
    private static DDImageMetadata PatchData(DDImageMetadata data, IMediaBaseModel mediaBaseModel)
    {
      data.Regio = mediaBaseModel.EffectiveRegion;
      return data;
    }

    #endregion CONSTRUCTION

    #region PROPERTIES

    #endregion PROPERTIES

    #region METHODS

    /// <summary>
    /// Creates a new XG software string
    /// </summary>
    /// <param name="mediaBaseModel"></param>
    /// <param name="oldSwString"></param>
    /// <param name="wasImport">wether the image was imported or not.</param>
    /// <returns></returns>
    private static string UpdateSwString(IMediaBaseModel mediaBaseModel, string oldSwString, bool wasImport)
    {
      // This is three-state: null when OrientationMarkers is null, false when it is empty, true
      // when it has at least one marker.
      bool? hasMarkers = mediaBaseModel.AcquisitionInfo.OrientationMarkers?.Any();
      // Null, empty or whitespace input builds a fresh S4 string, otherwise the old string is
      // adapted. The S42 builder always passes null, and the key/value builder passes an empty
      // string when "SW" is missing, so both then take the S4 branch.
      if (string.IsNullOrWhiteSpace(oldSwString))
        return XGSoftwareString.CreateSwStringForS4Export(hasMarkers);
      else
        return XGSoftwareString.CreateSwStringForClassicExport(oldSwString, wasImport, hasMarkers);
    }

    private static string FillNGDoseValues(IMediaBaseModel mediaBaseModel, string ngDoseValuesOld)
    {
      // The old value is parsed and only its DOSEVALUES element is handed on, together with the
      // model, to ConvertTools for the rebuilt XML.
      var dosevalues = XDocumentUtil.SaveParse(ngDoseValuesOld).SaveElement("DOSEVALUES");
      return ConvertTools.FillNgDoseValuesXml(mediaBaseModel, dosevalues);
    }

    private static void SetFromImageXml(XElement imageXml, string attributeName, Action<string> setter)
    {
      // The setter runs only when the attribute exists, so a missing attribute leaves the field's
      // current value; an attribute that is present but empty still overwrites it.
      string value = (string)imageXml.Attribute(attributeName);
      if (value != null)
      {
        setter(value);
      }
    }

    private static string FindData(AcquisitionRawInfo acquisitionRawInfo, string key)
    {
      // List.Find returns the first matching tuple, so with duplicate keys the earliest entry
      // wins; a missing key yields an empty string, not null.
      var entry = acquisitionRawInfo.AcquisitionData.Find(x => x.Item1 == key);
      if (entry == null)
      {
        return string.Empty;
      }

      return entry.Item2;
    }

    private static string FindData(List<FreeImageTiffTag> freeImageTiffTags, string key)
    {
      // Find yields default(FreeImageTiffTag) when no tag key matches, which is why the result is
      // compared with default rather than null.
      FreeImageTiffTag freeImageTiffTag = freeImageTiffTags.Find(x => x.TagKey == key);
      if (freeImageTiffTag.Equals(default(FreeImageTiffTag)))
      {
        return string.Empty;
      }

      return freeImageTiffTag.TagValue;
    }

    private static void TrySetOrderDataFromMediaBaseModel(DDImageMetadata image, IMediaBaseModel mediaBaseModel)
    {
      // Nothing is changed when no order is found in the tree, leaving any values the builder
      // already set.
      if (mediaBaseModel.TryGetOrderFromTree() is IOrderModel orderModel)
      {
        image.NGRequestReason = orderModel.BuildXgReasonString(true);
        // An external id of 0 becomes an empty string; for example 4711 becomes "4711".
        image.NGRequestID = orderModel.ExternalOrderId == 0 ? string.Empty : orderModel.ExternalOrderId.ToString();
        PatientSnapshot patientSnapshot = orderModel.Patient;
        // The pregnancy flag is written as the code "2" for pregnant and "0" otherwise.
        image.NGPregnant = patientSnapshot.IsPatientPregnant ? "2" : "0";
        image.NGResponsible = orderModel.IndicatingDoctor == null ? string.Empty : orderModel.IndicatingDoctor.FullName;
      }
    }

    private static DDImageMetadata GetDDImageMetadata(IMediaBaseModel mediaBaseModel, EvvovikTiffRawInfo evvovikTiffRawInfo)
    {
      // TIFF tags Make, HostComputer, Model and Software map to Make, Site, HW and SW, and a
      // missing tag gives an empty string. Unlike the key/value and S42 builders, this path does
      // not apply order data.
      DDImageMetadata image = new DDImageMetadata();
      List<FreeImageTiffTag> tiffTags = evvovikTiffRawInfo.TiffTags;
      image.Make = FindData(tiffTags, "Make");
      image.Site = FindData(tiffTags, "HostComputer");
      image.HW = FindData(tiffTags, "Model");
      image.SW = UpdateSwString(mediaBaseModel, FindData(tiffTags, "Software"), true);
      image.XRayParam = CommonLoadSaveTools.ReadXRayParams(evvovikTiffRawInfo.EvvovikSupplemental);
      image.AutoCorr = CommonLoadSaveTools.GetAutoCorr(evvovikTiffRawInfo.EvvovikSupplemental);
      // Regio and Type both come from the take type in the supplemental block, though Regio is
      // later replaced by PatchData.
      var takeType = CommonLoadSaveTools.GetCleanStringFromRawBytes(evvovikTiffRawInfo.EvvovikSupplemental.SzTakeType);
      image.Regio = ClassicTakeTypeHelper.GetRegio(takeType);
      image.Type = ClassicTakeTypeHelper.GetType(takeType);
      // All seven NG fields come from the TIFF tags through ConvertTools, including responsible,
      // request reason and request id.
      NgProperties ngProperties = ConvertTools.GetNgProperties(tiffTags);
      image.NGDoseValues = FillNGDoseValues(mediaBaseModel, ngProperties.NgDoseValues);
      image.NGDevicePluginData = ngProperties.NgDevicePluginData;
      image.NGPostProcessing = ngProperties.NgPostProcessing;
      image.NGTypeVerbose = ngProperties.NgTypeVerbose;
      image.NGResponsible = ngProperties.NgResponsible;
      image.NGRequestReason = ngProperties.NgRequestReason;
      image.NGRequestID = ngProperties.NgRequestID;
      return image;
    }

    private static DDImageMetadata GetDDImageMetadata(IMediaBaseModel mediaBaseModel, DicomRawInfo dicomRawInfo)
    {
      DDImageMetadata image = null;
      DicomReader dicomReader = default;
      try
      {
        // Both nested finally blocks dispose the reader and the property enumerator even when
        // parsing throws; the exception itself is not caught and reaches the caller.
        image = new DDImageMetadata();
        dicomReader = new DicomReader(new MemoryStream(dicomRawInfo.DicomHeader));

        XElement dicomImageXml = dicomReader.ImageXml();

        SetFromImageXml(dicomImageXml, "make", value => image.Make = value);
        SetFromImageXml(dicomImageXml, "site", value => image.Site = value);
        SetFromImageXml(dicomImageXml, "hw", value => image.HW = value);
        SetFromImageXml(dicomImageXml, "sw", value => image.SW = value);
        // This runs after the "sw" attribute is read so the old string can be adapted; when the
        // attribute is absent SW is still null and a fresh S4 string is built.
        image.SW = UpdateSwString(mediaBaseModel, image.SW, true);
        SetFromImageXml(dicomImageXml, "xrayp", value => image.XRayParam = value);
        SetFromImageXml(dicomImageXml, "autcr", value => image.AutoCorr = value);

        // Take type, region and type are read from the header only for the Evvovik manufacturer.
        // The derivation description takes precedence over the "regio" and "type" attributes.
        if (CommonLoadSaveTools.HasEvvovikManufacturer(dicomReader))
        {
          if (dicomReader.DicomMediaInfo.DerivationDescription.IsNotNullOrEmpty())
          {
            var takeType = dicomReader.DicomMediaInfo.DerivationDescription;
            image.Regio = ClassicTakeTypeHelper.GetRegio(takeType);
            image.Type = ClassicTakeTypeHelper.GetType(takeType);
          }
          else
          {
            SetFromImageXml(dicomImageXml, "regio", imageRegio => image.Regio = imageRegio);
            SetFromImageXml(dicomImageXml, "type", imageType => image.Type = imageType);
          }
        }

        // These fallbacks run for every header, not only Evvovik ones. They fill Type and Regio
        // only when the manufacturer-specific branch left them null or empty.
        if (string.IsNullOrEmpty(image.Type))
          image.Type = CommonLoadSaveTools.TryGetClassicTypeFromModality(dicomReader);
        if (string.IsNullOrEmpty(image.Regio))
          image.Regio = CommonLoadSaveTools.TryGetClassicRegionFromAnatomicStructureSequence(dicomReader);

        // The enumerator is handled by hand with its own finally; it behaves like a foreach over
        // the PROPERTY child elements.
        IEnumerator<XElement> properties = default;
        try
        {
          properties = dicomImageXml.Elements("PROPERTY").GetEnumerator();

          while (properties.MoveNext())
          {
            XElement property = properties.Current;
            var name = (string)property.Attribute("name");
            // Line-break decoding is applied before any assignment, so NGDoseValues is decoded
            // before it is parsed as XML.
            var value = XDocumentUtil.DecodeXgLineBreaks((string)property.Attribute("value"));

            // Names not listed here are ignored, and a repeated name overwrites the earlier value
            // because the last matching element wins.
            switch (name)
            {
              case "NGRequestReason":
                image.NGRequestReason = value;
                break;
              case "NGDoseValues":
                image.NGDoseValues = FillNGDoseValues(mediaBaseModel, value);
                break;
              case "NGDevicePluginData":
                image.NGDevicePluginData = value;
                break;
              case "NGPostProcessing":
                image.NGPostProcessing = value;
                break;
              case "NGTypeVerbose":
                image.NGTypeVerbose = value;
                break;
              case "NGResponsible":
                image.NGResponsible = value;
                break;
              case "NGRequestID":
                image.NGRequestID = value;
                break;
            }
          }
        }
        finally
        {
          properties?.Dispose();
        }
      }
      finally
      {
        dicomReader?.Dispose();
      }

      return image;
    }

    private static DDImageMetadata GetDDImageMetadata(IMediaBaseModel mediaBaseModel, AcquisitionRawInfo acquisitionRawInfo)
    {
      // The software string is rebuilt with wasImport false here, while the TIFF and DICOM
      // builders pass true.
      DDImageMetadata image = new DDImageMetadata();
      image.Make = FindData(acquisitionRawInfo, "Make");
      image.Site = FindData(acquisitionRawInfo, "Site");
      image.HW = FindData(acquisitionRawInfo, "HW");
      image.SW = UpdateSwString(mediaBaseModel, FindData(acquisitionRawInfo, "SW"), false);
      image.XRayParam = FindData(acquisitionRawInfo, "XRayParam");
      image.AutoCorr = FindData(acquisitionRawInfo, "AutoCorr");
      image.Regio = FindData(acquisitionRawInfo, "Regio");
      image.Type = FindData(acquisitionRawInfo, "Type");
      var ngDoseValuesOld = FindData(acquisitionRawInfo, "NGDoseValues");
      image.NGDoseValues = FillNGDoseValues(mediaBaseModel, ngDoseValuesOld);
      image.NGDevicePluginData = FindData(acquisitionRawInfo, "NGDevicePluginData");
      image.NGPostProcessing = FindData(acquisitionRawInfo, "NGPostProcessing");
      image.NGTypeVerbose = FindData(acquisitionRawInfo, "NGTypeVerbose");
      // NGResponsible, NGRequestReason and NGRequestID are not read from the list; they are set
      // only when an order is found, and otherwise stay unset.
      TrySetOrderDataFromMediaBaseModel(image, mediaBaseModel);

      return image;
    }

    private DDImageMetadata GetDDImageMetadata(IMediaBaseModel mediaBaseModel, AcquisitionInfoS42 acquisitionInfo)
    {
      // No raw software string or dose XML exists on this path, so SW and NGDoseValues are built
      // only from the model, and Regio and Type are left for PatchData and the caller.
      var image = new DDImageMetadata();
      image.Make = "Evvovik";
      image.Site = _configuration.LoadGlobalConfigurationFor<SiteConfigurationModel>().Name;
      image.HW = acquisitionInfo.Hardware;
      image.SW = UpdateSwString(mediaBaseModel, null, false);
      image.NGDoseValues = FillNGDoseValues(mediaBaseModel, null);

      //EVVOVIK specific. We need to store the auto correction into the field the image autocorrection usually goes into as they will only be considered when writing the raw data
      //and calculating histogram data and scaling imformation...
      var autocal = acquisitionInfo.AutoCal;

      // When AutoCal is null, AutoCorr stays unset. Example: an AutoCal of 0.125 mm becomes 125
      // μm, written with no decimals as "V,1 C,125".
      if (autocal.HasValue)
      {
        autocal = acquisitionInfo.AutoCal;
        const double mm_to_μm = 1000d;
        var autocalInMicrons = autocal.Value * mm_to_μm;
        image.AutoCorr = $"V,1 C,{autocalInMicrons:F0}";
      }

      image.XRayParam = CommonLoadSaveTools.BuildXRayParams(acquisitionInfo);
      TrySetOrderDataFromMediaBaseModel(image, mediaBaseModel);
      return image;
    }

    private DDImageMetadata GetRawData(IMediaBaseModel mediaBaseModel)
    {
      // A null AcquisitionInfoSource gives null raw data, which matches no pattern below, so the
      // method returns null.
      var rawData = mediaBaseModel.AcquisitionInfoSource?.RawAcquisitionInfo;

      // The checks run in order and the first match wins, which matters only if one of these types
      // derives from another.
      if (rawData is EvvovikTiffRawInfo evvovikTiffRawInfo)
        return GetDDImageMetadata(mediaBaseModel, evvovikTiffRawInfo);

      if (rawData is DicomRawInfo dicomRawInfo)
        return GetDDImageMetadata(mediaBaseModel, dicomRawInfo);

      if (rawData is AcquisitionRawInfo acquisitionRawInfo)
        return GetDDImageMetadata(mediaBaseModel, acquisitionRawInfo);

      if (rawData is AcquisitionInfoS42 acquisitionInfo)
        return GetDDImageMetadata(mediaBaseModel, acquisitionInfo);

      return null;
    }

    #endregion METHODS
  }
}
