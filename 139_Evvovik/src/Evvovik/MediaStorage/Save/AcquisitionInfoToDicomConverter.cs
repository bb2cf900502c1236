/*
 * Builds a DICOM writer for a raster or volume media model and fills it from the model, its raw
 * acquisition info and configuration. General modules are written first, then pixel or volume
 * modules chosen by the model's kind, then media info tags from image metadata gathered from the
 * raw info and completed from the model, its order and the site configuration. Further tags depend
 * on the raw info: S42 acquisition info writes exposure values directly, while any other non-null
 * raw info gets an image XML dump and X-ray acquisition attributes from merged tag sources. The
 * raster header is shared by these steps and is null for volumes, and the rescue flag is applied
 * last.
 */
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.RawConvert;
using Evvovik.MediaStorage.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;

namespace Evvovik.MediaStorage.Save
{
    /// <summary>
    /// Acquisition info to dicom converter
    /// </summary>
    public class AcquisitionInfoToDicomConverter
    {
        /// <summary>
        /// Read for the site configuration twice per conversion: once for the site name in the
        /// metadata and once as a station name fallback.
        /// </summary>
        private readonly IOwsCategorizedConfiguration _configuration;
        /// <summary>
        /// Queried only for non-S42 raw info on models that report findings.
        /// </summary>
        private readonly IFindingManager _findingManager;

        /// <summary>
        /// Create acquisition info to dicom converter with configuration as data source
        /// </summary>
        /// <param name="configuration">Configuration</param>
        /// <param name="findingManager">Finding Manager.</param>
        public AcquisitionInfoToDicomConverter(IOwsCategorizedConfiguration configuration,
            IFindingManager findingManager)
        {
            _configuration = configuration;
            _findingManager = findingManager;
        }

        /// <summary>
        /// Converts MediaManagement RawInfo to DicomRawInfo.
        /// </summary>
        /// <param name="model">The image model where to read the acquisition infos.</param>
        /// <param name="isRescue">if set to <c>true</c> configure dicom for rescue image.</param>
        public DicomWriter ConvertToDicomRawInfo(IMediaBaseModel model, bool isRescue)
        {
            DicomWriter dicomRawInfo = new DicomWriter();

            DicomModuleWriterGeneral.CreateGeneralDicomModules(dicomRawInfo, model);

            // Non-null only for raster models; the later S42 and metadata branches treat null as
            // the volume case.
            RasterImageHeader rasterImageHeader;

            if (model is IRasterImageModel rasterImageModel)
            {
                rasterImageHeader = rasterImageModel.GetDefaultSourceInstance().RasterImage.Header;

                DicomModuleWriterRasterImage.SetImagePixelModuleAttributes(dicomRawInfo,
                    rasterImageHeader,
                    (string) model.MediaDescriptor.ClassicTakeType);

                // For raster models the image type is written as is, while volumes append two more
                // values, so a site-created volume gets ORIGINAL\PRIMARY\VOLUME\NONE.
                dicomRawInfo.SetStringValue(0x0008, 0x0008, GetImageType(model));
            }
            else if (model is IVolumeModel volumeModel)
            {
                rasterImageHeader = null;

                DicomModuleWriterVolume.CreateStandardDicomModules(dicomRawInfo, volumeModel);

                dicomRawInfo.SetStringValue(0x0008, 0x0008, GetImageType(model) + @"\VOLUME\NONE");
            }
            else throw new NotImplementedException();

            // Null when the model has no acquisition source; metadata is still gathered and
            // written, but the type-specific branch below is skipped.
            object rawInfo = model.AcquisitionInfoSource?.RawAcquisitionInfo;

            // Must run before the media info tags, which read Site, Regio, Type, Make and HW from
            // this metadata.
            DDImageMetadata imageMetadata = ReadAndUpdateCommonDDMetadata(rawInfo, model);

            SetDicomMediaInfoTagsFromDDMetadata(dicomRawInfo, imageMetadata);

            if (rawInfo != null)
            {
                // The S42 path writes no image XML dump and never queries findings.
                if (rawInfo is AcquisitionInfoS42)
                {
                    SetAdditionalS4BasedMetadata(dicomRawInfo, rawInfo as AcquisitionInfoS42, rasterImageHeader);
                }
                else
                {
                    // Null, not an empty list, when the model has no findings.
                    List<IFindingModel> findings = model.HasFinding ? _findingManager.GetFindingsOfMedia(model).ToList() : null;

                    string imageXml = ImageXmlBuilder.BuildImageXmlString(rasterImageHeader, imageMetadata,
                        findings);

                    dicomRawInfo.SetPrivImageXmlDump(imageXml);

                    SetAdditionalDDBasedMetadata(dicomRawInfo, rasterImageHeader,
                        imageMetadata);
                }
            }

            // Set last so it overrides the manufacturer taken from the metadata.
            if (isRescue)
            {
                dicomRawInfo.DicomMediaInfo.Manufacturer = "EvvovikRescue";
            }

            return dicomRawInfo;
        }

        private static string GetImageType(IMediaBaseModel mbm)
        {
            // A null value counts as not created on site, giving DERIVED\SECONDARY.
            bool? wasCreated = mbm.WasCreatedOnSite;

            return wasCreated == true
                ? @"ORIGINAL\PRIMARY"
                : @"DERIVED\SECONDARY";
        }

        /// <summary>
        /// Fills metadata gaps: TimeStamp, Title and Type are taken from the model only when null,
        /// while NGResponsible, NGDoseValues, Regio and Site are always overwritten. For example, a
        /// null Title with a model named "Pano" becomes "Pano".
        /// </summary>
        private DDImageMetadata ReadAndUpdateCommonDDMetadata(object rawInfo, IMediaBaseModel model)
        {
            DDImageMetadata imageMetadata = StorageMetadataGatherer.GetDDImageMetadata(rawInfo);

            IOrderModel orderModel =
                VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaBaseModelTreeExtensions.TryGetOrderFromTree(model);
            // Empty string when the model has no order in its tree or the order has no indicating
            // doctor.
            imageMetadata.NGResponsible = orderModel?.IndicatingDoctor?.FullName ?? string.Empty;

            imageMetadata.NGDoseValues = FillNGDoseValues(model, imageMetadata.NGDoseValues);

            // The "s" format gives the sortable pattern yyyy-MM-ddTHH:mm:ss, independent of
            // culture.
            imageMetadata.TimeStamp = imageMetadata.TimeStamp ?? model.CreationTimeStamp.ToString("s");

            imageMetadata.Title = imageMetadata.Title ?? model.Name;
            imageMetadata.Type = imageMetadata.Type ?? model.EffectiveTakeType;
            imageMetadata.Regio = model.EffectiveRegion;

            SiteConfigurationModel siteConfigurationModel =
                _configuration.LoadGlobalConfigurationFor<SiteConfigurationModel>();

            imageMetadata.Site = siteConfigurationModel.Name;
            return imageMetadata;
        }

        /// <summary>
        /// Sets the dicom media information tags from image data.
        /// </summary>
        /// <param name="dicomWriter">the Dicom wrapper</param>
        /// <param name="ddImageMetadata">the source image.</param>
        private void SetDicomMediaInfoTagsFromDDMetadata(DicomWriter dicomWriter,
            DDImageMetadata ddImageMetadata)
        {
            dicomWriter.DicomMediaInfo.Manufacturer = ddImageMetadata.Make;
            dicomWriter.DicomMediaInfo.ManufacturerModelName = ddImageMetadata.HW;
            dicomWriter.DicomMediaInfo.InstitutionName = ddImageMetadata.Site;

            // Region and take type are joined with no separator.
            dicomWriter.DicomMediaInfo.DerivationDescription =
                (string)ddImageMetadata.Regio + ddImageMetadata.Type;

            SiteConfigurationModel siteConfigurationModel =
                _configuration.LoadGlobalConfigurationFor<SiteConfigurationModel>();

            // A missing section or a missing StationName key falls back to the site name, and a
            // null or empty result falls back to the machine name; with no key and an empty site
            // name the machine name is used.
            var stationNameFromConfig = (NameValueCollection)ConfigurationManager.GetSection("SidexisCommonConfiguration");
            var stationNameFromConfigValue = stationNameFromConfig == null ? null : stationNameFromConfig.Get("StationName");

            string stationName = stationNameFromConfigValue ?? siteConfigurationModel.Name;

            if (string.IsNullOrEmpty(stationName))
            {
                stationName = Environment.MachineName;
            }

            dicomWriter.DicomMediaInfo.StationName = stationName;

            // Fixed values, written whatever the metadata holds.
            dicomWriter.DicomMediaInfo.PositionerType = "NONE";
            dicomWriter.DicomMediaInfo.DetectorType = "SCINTILLATOR";
        }

        private static void SetAdditionalS4BasedMetadata(DicomWriter dicomWriter, AcquisitionInfoS42 acquisitionInfoS42,
            RasterImageHeader rasterImageHeader)
        {
            dicomWriter.DicomRadiation.SoftwareVersions = acquisitionInfoS42.AcquisitionDriver;

            // Without a header this branch handles a volume, which is also treated as indirect.
            bool hasHeader = rasterImageHeader != null;

            // Any pixel format other than Bgr24 counts as indirect, so only such images, and
            // volumes, get the exposure tags below.
            bool isIndirect = rasterImageHeader == null ||
                              rasterImageHeader.Format != PixelFormats.Bgr24;

            if (isIndirect)
            {
                // Invariant culture keeps a decimal point in the numbers; a missing value is
                // written as an empty string.
                dicomWriter.SetStringValue(0x0018, 0x0060, acquisitionInfoS42.XRayTubeVoltage?.ToString(CultureInfo.InvariantCulture) ?? string.Empty);

                dicomWriter.SetStringValue(0x0018, 0x1151, acquisitionInfoS42.XRayTubeCurrent?.ToString(CultureInfo.InvariantCulture) ?? string.Empty);

                dicomWriter.SetStringValue(0x0018, 0x1150, acquisitionInfoS42.ExposureTime?.ToString(CultureInfo.InvariantCulture) ?? string.Empty);

                dicomWriter.SetStringValue(0x18, 0x115e, acquisitionInfoS42.ImageAreaDoseProduct?.ToString(CultureInfo.InvariantCulture) ?? string.Empty);
            }

            if (hasHeader)
            {
                // With a header, the element used for laterality depends on whether the image is
                // indirect.
                ushort lateralityElement = isIndirect ? (ushort)0x0062 : (ushort)0x0060;

                dicomWriter.SetStringValue(0x0020, lateralityElement, "B");  // Laterality: both

                dicomWriter.InsertEmptyTag(0x0020, 0x0020);         // Patient Orientation
                // Returning here means the device serial number is written only when there is no
                // header.
                return;
            }

            dicomWriter.DicomRadiation.DeviceSerialNumber =
                acquisitionInfoS42.CameraSerial ?? string.Empty;
        }

        private static void SetAdditionalDDBasedMetadata(DicomWriter dicomWriter, RasterImageHeader rasterImageHeader,
            DDImageMetadata image)
        {
            // Software versions are written as logo and version separated by one space.
            XGSoftwareString xgSoftwareString = new XGSoftwareString(image.SW);

            dicomWriter.DicomRadiation.SoftwareVersions =
                xgSoftwareString.Logo + @" " + xgSoftwareString.Version;

            var collectTagsFromAllDDSources = CollectTagsFromAllDDSources(image);

            DicomModuleWriterUtils.SetXRayAcquisitionModuleAttributes(dicomWriter,
                collectTagsFromAllDDSources, rasterImageHeader);
        }

        /// <summary>
        /// Merges X-ray parameter tags with device plugin tags. Union with a key-only comparer
        /// keeps the first entry for a duplicate key, so X-ray parameter values win over plugin
        /// values.
        /// </summary>
        private static Dictionary<string, string> CollectTagsFromAllDDSources(DDImageMetadata image)
        {
            var xParamTags = image.XRayParam.GetDicomTagData();
            var ngDevicePluginTags = image.NGDevicePluginData.ToNgDevicePluginDataObject().GetDicomTagData();

            var doseTag =
                image.NGDoseValues.TryGetDap();

            Dictionary<string, string> union = xParamTags.Union(ngDevicePluginTags, new KeyOnlyEquality<string>())
                .ToDictionary(key => key.Key, value => value.Value);

            // The dose from the dose values is used only when neither source supplied
            // ImageAreaDoseProduct.
            if (doseTag != null && !union.ContainsKey("ImageAreaDoseProduct"))
            {
                union.Add("ImageAreaDoseProduct", doseTag);
            }

            return union;
        }

        private static string FillNGDoseValues(IMediaBaseModel mediaBaseModel, string ngDoseValuesOld)
        {
            // The old dose XML is parsed and its DOSEVALUES element passed to ConvertTools; the
            // returned string replaces NGDoseValues in the caller.
            var root = XDocumentUtil.SaveElement(XDocumentUtil.SaveParse(ngDoseValuesOld), "DOSEVALUES");

            return ConvertTools.FillNgDoseValuesXml(mediaBaseModel, root);
        }
    }
}
