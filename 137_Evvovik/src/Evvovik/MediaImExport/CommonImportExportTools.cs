/*
 * Gathers import data for a set of media models out of an ImportDataSource and writes it into a
 * MediaLoadResult, then copies the stored name, initial flag and regions back onto the main model.
 * Other helpers build order infos from NG properties and a DICOM referring physician, and choose a
 * descriptor logical name from a DicomReader. They also read a configuration switch for
 * third-party volumes and build PNG thumbnails. For thumbnails, pixel data is loaded, hashed,
 * converted to 24 bit and rescaled so its longer side is 150 pixels; volume middle slices are
 * first shifted up to fill 16-bit words.
 */
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Cryptography;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Xml;
using Evvovik.MediaImExport.GenericImExport;
using Evvovik.MediaStorage;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Evvovik.MediaImExport
{
    public static class CommonImportExportTools
    {
        /// <summary>
        /// Fills the <see cref="MediaLoadResult"/>'s <see cref="MediaLoadResult.GenxData"/> property with fully retrieved <see cref="GenericImExport.ImportDataSource"/> - related infos..
        /// </summary>
        public static void FillGenxData(this ImportDataSource importDataSource,
            MediaLoadResult mediaLoadResult,
            List<Guid> relevantModelsGuids)
        {
            // At most one order per guid; guids without an order yield null and are dropped.
            var orders = relevantModelsGuids
                .Select(importDataSource.TryGetOrderImportInfoByMedia)
                .Where(order => order != null)
                .ToList();

            // A guid may contribute any number of findings, flattened into one list.
            var findings = relevantModelsGuids
                .SelectMany(importDataSource.GetFindingImportInfos)
                .ToList();

            // Extension media are gathered before the chunks because their guids are needed for
            // the chunk lookup below.
            var extensionMediaImportInfos = relevantModelsGuids
                .SelectMany(importDataSource.GetExtensionMediaInfosForParent)
                .ToList();

            var viewsetInfos = relevantModelsGuids
                .SelectMany(importDataSource.GetViewsetImportInfos)
                .ToList();

            // Same pattern as the orders: one optional patch per guid, with the nulls filtered
            // out.
            var acquisitionInfoPatchInfos = relevantModelsGuids
                .Select(importDataSource.TryGetAcquisitionInfoPatchImportInfo)
                .Where(patch => patch != null)
                .ToList();

            // Chunks are looked up for the relevant guids and for every extension media guid found
            // above; ToDictionary throws if two lookups return the same key.
            var attachedChunks = relevantModelsGuids.Concat(extensionMediaImportInfos.Select(extensionMediaImportInfo => extensionMediaImportInfo.Guid))
                .SelectMany(importDataSource.GetChunksForGuid)
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            mediaLoadResult.AddGenxData(
                generatedOrders: orders,
                generatedFindings: findings,
                generatedExtensionMedia: extensionMediaImportInfos,
                generatedAcquisitionInfos: acquisitionInfoPatchInfos,
                viewsetInfos: viewsetInfos,
                generatedChunks: attachedChunks);
        }

        /// <summary>
        /// Sets the given main model's initial flag, name and classic regions using the <see cref="ImportDataSource"/>'s <see cref="MediaBaseModelImExport"/> values so that it
        /// becomes equal to its origin.
        /// </summary>
        public static void SetMainmodelData(this ImportDataSource importDataSource, IMediaBaseModel mainModel, Guid mainModelGuid)
        {
            // A null result means no stored model data exists for this guid, and the main model is
            // then left untouched.
            var mbmImExport = importDataSource.TryGetMbmImExport(mainModelGuid);

            if (mbmImExport == null)
            {
                return;
            }

            mainModel.IsInitial = mbmImExport.IsInitial;

            mainModel.Name = mbmImExport.Name;

            // When no regions were stored, the model's existing ClassicRegions are kept rather
            // than cleared.
            if (mbmImExport.AnatomicRegions != null)
            {
                mainModel.ClassicRegions = ClassicRegionCollection.SafeBuild(mbmImExport.AnatomicRegions);
            }
        }

        /// <summary>
        /// Returns a new instance of <see cref="ReadOrderData"/>, if a request reason or a responsible could be retrieved from the <see cref="NgProperties"/>, <see langword="null"/> otherwise.
        /// </summary>
        public static ReadOrderData TryReadOrderDataFromNgProperties(NgProperties ngProperties)
        {
            // Either value is enough on its own: a responsible with an empty reason still yields
            // order data, but a request ID or pregnancy flag alone does not.
            if (string.IsNullOrWhiteSpace(ngProperties.NgRequestReason) && string.IsNullOrWhiteSpace(ngProperties.NgResponsible))
            {
                return null;
            }

            UserImportInfo? indicatingDoctor = null;

            if (!string.IsNullOrWhiteSpace(ngProperties.NgResponsible))
            {
                // The whole responsible string becomes the last name; it is not split, so "Dr.
                // Smith" ends up entirely in LastName.
                var doctor = new UserImportInfo
                {
                    FirstName = string.Empty,
                    LastName = ngProperties.NgResponsible
                };
                indicatingDoctor = doctor;
            }

            // Only a trimmed value of exactly "2" counts as pregnant; " 2 " gives true, while "1",
            // an empty value or null give false.
            var isPatientPregnant = ngProperties.NgPregnant?.Trim() == "2";


            // Reason can still be null or blank here when only the responsible was set.
            var orderData = new ReadOrderData
            {
                Reason = ngProperties.NgRequestReason,
                RequestID = ngProperties.NgRequestID,
                IsPatientPregnant = isPatientPregnant,
                IndicatingDoctor = indicatingDoctor
            };

            return orderData;
        }

        /// <summary>
        /// Tries to fill <see cref="MediaLoadResult.GenxData"/> with information that are retrieved from the given <see cref="ImportDataSource"/> via its <see cref="MediaBaseModelImExport"/>.
        /// </summary>
        internal static void TryFillGenxData(this ImportDataSource importDataSource, 
            MediaLoadResult mediaLoadResult,
            IMediaBaseModel mainModel,
            params IMediaBaseModel[] allRelevantModels)
        {
            // A null source fills nothing, and the main model keeps its current values.
            if (importDataSource == null) return;

            // Only these guids are queried; the main model's own data is collected only if the
            // caller also passes it among allRelevantModels.
            var relevantModelsGuids = allRelevantModels.Select(x => x.Guid).ToList();

            importDataSource.FillGenxData(mediaLoadResult, relevantModelsGuids);

            importDataSource.SetMainmodelData(mainModel, mainModel.Guid);
        }

        /// <summary>
        /// Reads a key/value section from the application configuration, which returns false if the
        /// section or key is missing. The check ignores case but not surrounding spaces: "True"
        /// enables the import, but " true" does not.
        /// </summary>
        internal static bool AllowThirdPartyVolumeImport()
        {
            const string sectionName = "ImportConfiguration";
            var importSection = ConfigurationManager.GetSection(sectionName) as NameValueCollection;

            var configuredValue = importSection?.Get("allowThirdPartyVolumeImport") ?? string.Empty;
            return configuredValue.ToLower() == "true";
        }



        /// <summary>
        /// Builds at most one order, tied to the raster image's guid, and returns null rather than
        /// an empty list when nothing usable is found.
        /// </summary>
        internal static List<OrderImportInfo> TryGetOrders(IMediaBaseModel rasterImageModel, NgProperties ngProperties, string dicomReferringPhysicianTag = null)
        {
            var orderImportInfo = new OrderImportInfo
            {
                AssociatedMedia = rasterImageModel.Guid
            };

            var ngOrders = TryReadOrderDataFromNgProperties(ngProperties);
            if (ngOrders != null)
            {
                orderImportInfo.Reason = ngOrders.Reason;
                orderImportInfo.RequestID = ngOrders.RequestID;
                orderImportInfo.IsPatientPregnant = ngOrders.IsPatientPregnant;
                orderImportInfo.IndicatingDoctor = ngOrders.IndicatingDoctor;
            }

            // A doctor parsed from the DICOM referring physician replaces one taken from the NG
            // properties.
            var dicomOrders = DicomTools.TryReadUserFromDicomReferringPhysician(dicomReferringPhysicianTag);
            if (dicomOrders != null)
            {
                orderImportInfo.IndicatingDoctor = dicomOrders;
            }

            // Informational values are not satisfying to build a valid order.
            if (orderImportInfo.Reason == null && orderImportInfo.IndicatingDoctor == null)
            {
                return null;
            }

            var orderList = new List<OrderImportInfo> { orderImportInfo };

            return orderList;
        }

        /// <summary>
        /// Expects an IMAGE root with a PROPERTY child carrying that name. A missing element, a
        /// missing value attribute or a value that is not a guid all give null.
        /// </summary>
        internal static Guid? TryGetMbmGuid(XNode imageXml)
        {
            const string mbmGuidXPath = "/IMAGE/PROPERTY[@name='S4_MBM_GUID']";

            var mbmGuidProperty = imageXml.XPathSelectElement(mbmGuidXPath);
            if (mbmGuidProperty == null) return null;

            var mbmGuidValueOk = Guid.TryParse(mbmGuidProperty.Attribute("value")?.Value, out var mbmGuid);
            if (!mbmGuidValueOk) return null;

            return mbmGuid;
        }

        /// <summary>
        /// Drops the empty entries and unwraps the rest, e.g. [1, null, 3] becomes [1, 3].
        /// </summary>
        internal static List<T> BoilDownToExistingValues<T>(this IEnumerable<T?> nullableInput) where T : struct
        {
            return nullableInput.Where(item => item.HasValue).Select(item => item.Value).ToList();
        }

        /// <summary>
        /// The existence check uses descriptorLogicalName, while creation and the icon update use
        /// newDescriptor.LogicalName. When a descriptor is found, nothing is changed.
        /// </summary>
        internal static void ImportDescriptorIfNotPresent(this IMediaBaseDescriptorManager descriptorManager, string descriptorLogicalName, MediaDescriptorImportInfo newDescriptor)
        {
            if (descriptorManager.TryGetByLogicalName(descriptorLogicalName) == null)
            {
                // The CultureInfo constructor throws for a culture code it does not know, which
                // aborts the whole import of this descriptor.
                var descriptorLocalizations = newDescriptor.DescriptorLocalizations
                    .Select(mdlii => new MediaDescriptorLocalization(new System.Globalization.CultureInfo(mdlii.CultureCode), mdlii.ShortName, mdlii.VerboseName))
                    .ToList();

                var newDescModel = descriptorManager.CreateMediaBaseDescriptorModel(
                    newDescriptor.LogicalName,
                    newDescriptor.Category,
                    newDescriptor.Classification,
                    newDescriptor.IsXRay,
                    newDescriptor.IsDisplayable,
                    descriptorLocalizations,
                    newDescriptor.ClassicTakeType,
                    newDescriptor.DefaultAnatomicRegions);

                // The icon is set by logical name only after the new model has been saved.
                descriptorManager.SaveMediaBaseDescriptorModel(newDescModel);

                descriptorManager.UpdateIcon(newDescriptor.LogicalName, newDescriptor.Icon);
            }
        }

        /// <summary>
        /// For files where HasEvvovikManufacturer holds, the name comes from device plugin data or
        /// the take type. For other files only the modalities IO and PX are mapped, and anything
        /// else yields null.
        /// </summary>
        internal static string TryGetDescriptorLogicalName(this DicomReader dicomReader)
        {
            // Check for Pluginware cases.
            if (dicomReader.HasEvvovikManufacturer())
            {
                var imageNode = dicomReader.ImageXml();

                var exportProperties = ConvertTools.GetNgProperties(imageNode);
                var pluginData = exportProperties.NgDevicePluginData;

                // When there is no root element, logicalName becomes empty; that cannot match the
                // prefix below, so the take-type path is used.
                var doc = pluginData.SaveParse();
                var root = doc.Root;

                var logicalNameAttribute = root?.Attribute("logicalname");
                var logicalName = logicalNameAttribute?.Value ?? string.Empty;

                // Names with this prefix are returned exactly as stored, bypassing the take-type
                // conversion.
                if (logicalName.StartsWith("XRay2D.Extraoral.Panorama.BW"))
                {
                    return logicalName;
                }

                // The DICOM derivation description wins; the image XML's type and regio attributes
                // are used only when it is null.
                var takeType = dicomReader.DicomMediaInfo.DerivationDescription ?? TryGetTakeTypeFromImageXml(imageNode);
                var xrayProgram = imageNode.Attribute("xrayp")?.Value;

                return DDMediaTypeConverter.TryGetLogicalNameForClassicTakeType(takeType, xrayProgram);
            }

            var modality = dicomReader.DicomMediaInfo.Modality;

            if (modality == "IO") return "XRay2D.Intraoral";
            if (modality == "PX") return "XRay2D.Extraoral.Panorama";

            return null;
        }


        /// <summary>
        /// Returns the pixel byte count, a hash of the pixel bytes and a PNG thumbnail stream.
        /// </summary>
        internal static Tuple<long, string, Stream> GetSizeHashAndPreview(this FreeImageBitmap bitmap)
        {
            var rasterImage = FreeImageReader.LoadRasterImageDataAndHeader(bitmap);
            var pixelData = rasterImage.PixelData;
            var imageHeader = rasterImage.Header;

            // PixelHeight is cast to long before the multiplication so large images do not
            // overflow int, e.g. 3000 rows × 6000 stride gives 18,000,000.
            var dataSize = (long)imageHeader.PixelHeight * imageHeader.Stride;
            var bitmapHash = HashingAlgorithm.ComputeHash(pixelData);
            var previewImage = CreatePreviewImage(pixelData, imageHeader);
            return Tuple.Create(dataSize, bitmapHash, previewImage);
        }


        /// <summary>
        /// Splits the DICOM patient name into first and last name and adds birth date and sex; this
        /// method never returns null.
        /// </summary>
        internal static PatientImportInfo? GetPatientInfoNoFilter(this DicomReader dicomReader)
        {
            var nameTools = DicomTools.DecomposeDicomPatient(dicomReader.DicomPatient.PatientsName);
            var dateOfBirth = dicomReader.PatientsBirthDateTime();
            return new PatientImportInfo(nameTools.FirstName, nameTools.LastName, dateOfBirth, dicomReader.DicomPatient.PatientsSex);
        }


        /// <summary>
        /// The returned MemoryStream is handed back right after Save, without seeking back to the
        /// start, and the caller owns it.
        /// </summary>
        internal static Stream CreatePreviewImage(byte[] pixelData, RasterImageHeader rasterImageHeader)
        {
            // Piping the image into FreeImage to create bitmap
            var bitmap = new FreeImageBitmap(rasterImageHeader.PixelWidth, rasterImageHeader.PixelHeight,
                rasterImageHeader.Stride, ToPixelFormat(rasterImageHeader.Format), pixelData);

            // 24 bit needed for png save
            bitmap.ConvertColorDepth(FREE_IMAGE_COLOR_DEPTH.FICD_24_BPP);

            // Rescale thumbnail one time with Lanczos interpolation for sufficient quality at end .png
            var resizedThumbnailDimensions = ComputeThumbnailSize(rasterImageHeader);

            // For example, 2000 × 1000 pixels (height × width) become 75 × 150 (width × height)
            // through ComputeThumbnailSize.
            bitmap.Rescale(resizedThumbnailDimensions.Width, resizedThumbnailDimensions.Height, FREE_IMAGE_FILTER.FILTER_LANCZOS3);

            var pngStream = new MemoryStream();
            bitmap.Save(pngStream, FREE_IMAGE_FORMAT.FIF_PNG);

            return pngStream;
        }

        /// <summary>
        /// An 8-bit voxel size maps to Gray8, and every other value maps to Gray16. middleSlice is
        /// changed in place before the preview is built.
        /// </summary>
        internal static PreviewImageImportInfo ComputePreview(byte[] middleSlice, int voxelCountX, int voxelCountY, int bitsPerVoxel, int dataBitsPerVoxel)
        {
            // MiddleSlice (raster image) for Volume
            RasterImageHeader rasterImageHeader = new RasterImageHeader(width: voxelCountX, height: voxelCountY,
                pixelFormat: bitsPerVoxel == 8 ? PixelFormats.Gray8 : PixelFormats.Gray16);

            AmplifyWordValues(middleSlice, dataBitsPerVoxel);

            return new PreviewImageImportInfo(".png", CreatePreviewImage(middleSlice, rasterImageHeader));
        }

        /// <summary>
        /// Builds a tree with a "Scan" root, a "XRay3D.Scan" child and the volume beneath it. The
        /// result carries only that root; its other two arguments are null.
        /// </summary>
        internal static MediaLoadResult LoadVolumeTree(IMediaFactory mediaFactory, IMediaBaseModel volume)
        {
            var scan = mediaFactory.CreateMediaModel<IScanModel>("XRay3D.Scan");
            ((INewMediaBaseModel)scan).AddChild(volume);

            var scanRoot = mediaFactory.CreateMediaModel<IScanModel>("Scan");
            ((INewMediaBaseModel)scanRoot).AddChild(scan);

            return new MediaLoadResult(scanRoot, null, null);
        }

        /// <summary>
        /// A region is padded to two characters and prefixed, e.g. regio "3" and type "PA" give "3
        /// PA". A region of two or more characters is used unchanged, and a missing type gives
        /// null.
        /// </summary>
        private static string TryGetTakeTypeFromImageXml(XElement imageElement)
        {
            var takeType = imageElement.Attribute("type")?.Value;
            var region = imageElement.Attribute("regio")?.Value;

            if (takeType == null) return null;
            if (region == null) return takeType;
            return region.PadRight(2, ' ') + takeType;
        }

        /// <summary>
        /// Only data depths strictly between 8 and 16 bits are changed. Each value is shifted left
        /// so that its top bit lands in bit 15; for 12 bits the shift is 4.
        /// </summary>
        private static void AmplifyWordValues(byte[] middleSlice, int databits)
        {
            if (databits <= 8 || databits >= 16) return;

            var higherBitMask = 16 - databits;

            // The loop handles two bytes per pass; the extra i++ inside the body moves to the
            // second byte of the word.
            for (var i = 0; i < middleSlice.Length; i++)
            {
                // BitConverter uses machine byte order. On little-endian hardware, the bytes FF 0F
                // (0x0FFF) become 0xFFF0 and are written back as F0 FF.
                byte[] value = BitConverter.GetBytes((ushort)(BitConverter.ToUInt16(middleSlice, i) << higherBitMask));

                middleSlice[i] = value[0];
                i++;

                middleSlice[i] = value[1];
            }
        }

        /// <summary>
        /// The longer side becomes 150 pixels and the shorter one is scaled by the aspect ratio and
        /// truncated. For example, 800 high by 1200 wide gives a ratio of about 0.667, which yields
        /// 150 × 100; a square image gives 150 × 150.
        /// </summary>
        private static Size ComputeThumbnailSize(RasterImageHeader rasterImageHeader)
        {
            var lHeight = 0;
            var lWidth = 0;

            var thumbnailRatio = (double)rasterImageHeader.PixelHeight / (double)rasterImageHeader.PixelWidth;

            if (thumbnailRatio >= 1)
            {
                lHeight = 150;
                lWidth = (int)(150 / thumbnailRatio);
            }
            else
            {
                lHeight = (int)(150 * thumbnailRatio);
                lWidth = 150;
            }

            return new Size(lWidth, lHeight);
        }

        /// <summary>
        /// Gray8 and Indexed8 both map to 8bpp indexed. Any format not listed falls back to 24bpp
        /// RGB.
        /// </summary>
        private static System.Drawing.Imaging.PixelFormat ToPixelFormat
        (System.Windows.Media.PixelFormat pixelFormat)
        {
            if (pixelFormat == System.Windows.Media.PixelFormats.Gray16) return System.Drawing.Imaging.PixelFormat.Format16bppGrayScale;

            if (pixelFormat == System.Windows.Media.PixelFormats.Indexed8) return System.Drawing.Imaging.PixelFormat.Format8bppIndexed;

            if (pixelFormat == System.Windows.Media.PixelFormats.Gray8) return System.Drawing.Imaging.PixelFormat.Format8bppIndexed;

            return System.Drawing.Imaging.PixelFormat.Format24bppRgb;
        }
    }
}
