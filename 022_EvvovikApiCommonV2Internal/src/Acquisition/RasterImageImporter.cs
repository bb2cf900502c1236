/*
 * Turns WPF bitmaps into raster media in two ways. Import converts one bitmap to Bgr24 and builds
 * a header and pixel buffer from it. It stores them in a new media model tied to a patient,
 * announces the acquisition and can then open the media for display. ImportWithoutSelectedPatient
 * runs only while no patient is open: it empties a user temp folder, writes each bitmap there as a
 * TIFF with default tags and fixed-size supplemental data, and announces the folder once all
 * writes have finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;
using Evvovik.Api.Common.V2.Acquisition;
using Evvovik.Api.Common.V2.CoreServices;
using Evvovik.MediaImExport.FileExport;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using VelnoLin.Tools;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.MediaStorage;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using MediaSummaryContainerTypes = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using MediaSummaryTypes = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace Evvovik.Api.Common.V2.Internal.Acquisition
{
    internal class RasterImageImporter : IRasterImageImporter
    {
        private readonly IMediaFactory _mediaFactory;
        private readonly IPatientManager _patientManager;
        private readonly INotificationClient _notificationClient;
        /// <summary>
        /// Concrete exporter used only by SaveAsEvvovikTiff; its Export result is written to the
        /// temp file with CopyToAsync.
        /// </summary>
        private readonly EvvovikTiffFileExporter _tiffFileExporter;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _containerBuilder;
        private readonly IMediaWorkspaceSelectionStrategies _selectionStrategies;
        /// <summary>
        /// Used only by DisplayNewMedia, and only after its CanExecute accepts the payload.
        /// </summary>
        private readonly Evvovik.Sidexis.Business.Common.Contracts.Workflow.OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;

        /// <summary>
        /// Only stores the dependencies; nothing is checked or called here.
        /// </summary>
        public RasterImageImporter(
            IMediaFactory mediaFactory,
            IPatientManager patientManager,
            INotificationClient notificationClient,
            EvvovikTiffFileExporter exporter,
            IMediaSummaryGateway mediaSummaryGateway,
            IMediaSummaryContainerBuilder containerBuilder,
            IMediaWorkspaceSelectionStrategies selectionStrategies, 
            Evvovik.Sidexis.Business.Common.Contracts.Workflow.OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow)
        {
            _mediaFactory = mediaFactory;
            _patientManager = patientManager;
            _notificationClient = notificationClient;
            _tiffFileExporter = exporter;
            _mediaSummaryGateway = mediaSummaryGateway;
            _containerBuilder = containerBuilder;
            _selectionStrategies = selectionStrategies;
            _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;
        }

        public void Import(BitmapSource bitmap, RasterImageTypes imageType, string captureDevice, Guid patientGuid, bool tryDisplayMedia, bool isBillingRelevant)
        {
            // The patient is looked up before the import and passed unchecked to DoImport, which
            // attaches it to the new media tree.
            var importedPatient = _patientManager.GetPatientModel(patientGuid);

            var importedRasterImageModel = DoImport(bitmap, imageType, captureDevice, importedPatient);
            // The root node's Guid is always listed as acquired; the billing list holds the same
            // Guid when isBillingRelevant is true and is an empty array otherwise.
            _notificationClient.Inform(new AcquisitionFinishedNotification(
                new[]
                {
                    importedRasterImageModel.RootNode.Guid,
                },
                isBillingRelevant
                    ? new[]
                    {
                        importedRasterImageModel.RootNode.Guid,
                    }
                    : new Guid[] { },
                _notificationClient.ClientGuid,
                Environment.MachineName,
                true,
                patientGuid));

            // Display is attempted only after the acquisition notification has been sent.
            if (tryDisplayMedia)
            {
                DisplayNewMedia(importedRasterImageModel.RootNode.Guid);
            }
        }

        /// <summary>
        /// Returns without doing anything when there are no bitmaps, when tempFolderName is null or
        /// empty, or when a patient is currently open.
        /// </summary>
        public async void ImportWithoutSelectedPatient(
            IEnumerable<BitmapSource> bitmaps,
            RasterImageTypes imageType,
            string captureDevice,
            string tempFolderName)
        {
            // Materialized once, so the emptiness check and the save loop read the same items.
            var bitmapsList = bitmaps?.ToArray();
            if (bitmapsList is null ||
                !bitmapsList.Any() ||
                tempFolderName.IsNullOrEmpty() ||
                _patientManager.CurrentPatientModel is not null)
            {
                return;
            }

            var imgNamePrefix = captureDevice;
            // A missing device name falls back to a fixed prefix, so file names never start with
            // an underscore.
            if (imgNamePrefix.IsNullOrEmpty()) imgNamePrefix = "VideoFile";

            var tempFolder = FolderManager.ProvideUserTempFolder(tempFolderName);
            // Only the files directly in the folder are deleted before saving; subfolders stay
            // untouched.
            var dirNfo = new DirectoryInfo(tempFolder);
            // Clean up temp folders before saving
            dirNfo.GetFiles().ToList().ForEach(f => { f.Delete(); });

            var tasks = new List<Task>();
            var imageCounter = 0;
            foreach (var bitmap in bitmapsList)
            {
                // Post-increment numbers files from zero, so a device named "Cam" gives Cam_0.tif,
                // Cam_1.tif and so on.
                var tempFile = Path.Combine(tempFolder, $"{imgNamePrefix}_{imageCounter++}.tif");
                // Each call runs synchronously on this thread up to its first await, so conversion
                // and export happen here; only the file copy overlaps.
                tasks.Add(SaveAsEvvovikTiff(
                    bitmap,
                    imageType,
                    captureDevice,
                    tempFile));
            }

            // The notification is sent only after every TIFF has been written.
            await Task.WhenAll(tasks);

            // Inform tool. "TempImportFilesAvailableNotification" for all handlers
            _notificationClient.Inform(new TempImportFilesAvailableNotification {FolderPath = tempFolder});
        }

        /// <summary>
        /// The result is always exactly limit bytes long, and at most limit - 1 bytes are copied,
        /// so the last byte stays zero. limit must be at least 1.
        /// </summary>
        internal static byte[] CreateLimitedZeroTerminatedBuffer(byte[] source, int limit)
        {
            var result = new byte[limit];
            // With a 10-byte source and a limit of 5, 4 bytes are copied and result[4] stays 0; a
            // 2-byte source copies both bytes and leaves the other 3 zero.
            var len = Math.Min(source.Length, limit - 1);

            Array.Copy(source, 0, result, 0, len);

            return result;
        }

        private static Tuple<RasterImageHeader, byte[]> CreateRasterImageFromBitmapSource(BitmapSource bitmapSource)
        {
            // Rounds the row size up to whole bytes with no further padding: width 3 at 24 bpp
            // gives (72 + 7) / 8 = 9 bytes.
            var stride = (bitmapSource.PixelWidth * bitmapSource.Format.BitsPerPixel + 7) / 8;

            // The buffer holds every row back to back with no gaps, and CopyPixels fills it
            // starting at offset 0.
            var pixelData = new byte[bitmapSource.PixelHeight * stride];
            bitmapSource.CopyPixels(pixelData, stride, 0);
            // The header always declares Bgr24. Callers convert every other source format to
            // Bgr24 first.
            return new Tuple<RasterImageHeader, byte[]>(new
                RasterImageHeader(bitmapSource.PixelWidth,
                    bitmapSource.PixelHeight,
                    PixelFormats.Bgr24,
                    bitmapSource.DpiX.ConvertDpiToMmPerPixel(),
                    bitmapSource.DpiY.ConvertDpiToMmPerPixel(),
                    stride), pixelData);
        }

        /// <summary>
        /// Built anew on each call, so the DateTime tag carries the local time of each save.
        /// </summary>
        private static List<FreeImageTiffTag> CreateDefaultTiffTags(string captureDevice)
        {
            return new List<FreeImageTiffTag>
            {
                new FreeImageTiffTag(0x131, "Software", FreeImageTiffTag.FI_TagType.TASCII, string.Empty),
                new FreeImageTiffTag(0x110, "Model", FreeImageTiffTag.FI_TagType.TASCII, captureDevice),
                new FreeImageTiffTag(0x10F, "Make", FreeImageTiffTag.FI_TagType.TASCII, "Evvovik"),
                new FreeImageTiffTag(0x10E, "ImageDescription", FreeImageTiffTag.FI_TagType.TASCII, "    "),
                new FreeImageTiffTag(0x11D, "PageName", FreeImageTiffTag.FI_TagType.TASCII, string.Empty),
                new FreeImageTiffTag(0x128, "ResolutionUnit", FreeImageTiffTag.FI_TagType.TSHORT, "3"),
                new FreeImageTiffTag(0x132, "DateTime", FreeImageTiffTag.FI_TagType.TASCII, DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss"))
            };
        }

        /// <summary>
        /// Every buffer is allocated at a fixed length, so fields left unset stay all zero and keep
        /// their size.
        /// </summary>
        private static SupplementalData CreateSupplementalData(AcquisitionInfoS42 acquisitionInfo)
        {
            var supplementalData = new SupplementalData
            {
                SzVersion = new byte[7],
                SzExtID = new byte[21],
                SzTreat = new byte[13],
                SzAutoCorr = new byte[96],
                SzXRayParam = new byte[196],
                SzTakeType = new byte[5],
                RgchReserved = new byte[32],
                RgchHeadEnd = new byte[2]
            };

            // The version text is copied into the start of the 7-byte buffer, and the bytes after
            // it stay zero.
            var version = Encoding.GetEncoding("ibm850").GetBytes("STF100");
            Buffer.BlockCopy(version, 0, supplementalData.SzVersion, 0, version.Length);

            var encoding = EncodingHelper.GetCurrentEncoding();

            // X-ray parameters, AutoCal and TakeType are each written only when present; otherwise
            // their zeroed buffers remain.
            var xRayParams = CommonLoadSaveTools.BuildXRayParams(acquisitionInfo);
            if (!string.IsNullOrWhiteSpace(xRayParams))
            {
                var xRayParamsInBytes = encoding.GetBytes(xRayParams);
                supplementalData.SzXRayParam = CreateLimitedZeroTerminatedBuffer(xRayParamsInBytes, 196);
            }

            if (acquisitionInfo.AutoCal != null)
            {
                // AutoCal is multiplied by 1000 and written without decimals: 0.05 gives 50 and
                // the text "V,1 C,50".
                var resMicrometer = acquisitionInfo.AutoCal.Value * 1000;
                var szAutoCorr = $"V,1 C,{resMicrometer:F0}";
                var szAutoCorrInBytes = encoding.GetBytes(szAutoCorr);
                supplementalData.SzAutoCorr = CreateLimitedZeroTerminatedBuffer(szAutoCorrInBytes, 96);
            }

            if (!string.IsNullOrWhiteSpace(acquisitionInfo.TakeType))
            {
                var szTakeTypeInBytes = encoding.GetBytes(acquisitionInfo.TakeType);
                supplementalData.SzTakeType = CreateLimitedZeroTerminatedBuffer(szTakeTypeInBytes, 5);
            }

            return supplementalData;
        }

        private void DisplayNewMedia(Guid importedMediaGuid)
        {
            // Builds display containers from the summary set of the new media and opens them with
            // the OpenThenCatalog selection strategy.
            var summarySet = _mediaSummaryGateway.GetSummarySet(importedMediaGuid, true);

            // Each root of the typed tree can yield several containers, and they are flattened
            // into one list.
            var summaryContainers = _containerBuilder.BuildTypedTree(summarySet)
                .SelectMany<IRootTreeNode<MediaSummaryTypes.TypedMediaSummary>, MediaSummaryContainerTypes.IMediaSummaryContainer>(rootTreeNode =>
                {
                    return _containerBuilder.BuildContainer(rootTreeNode);
                })
                .ToList();

            // With no containers there is nothing to show, so the workflow is never asked.
            if (!summaryContainers.Any()) return;

            var payload = new DisplayMediaPayload(summaryContainers, _selectionStrategies.OpenThenCatalog);

            if (!_openPatientAndShowMediaWorkflow.CanExecute(payload)) return;

            _openPatientAndShowMediaWorkflow.Execute(payload);
        }

        /// <summary>
        /// Through ref, the caller's bitmap is replaced by its Bgr24 conversion. This matches the
        /// Bgr24 format that CreateRasterImageFromBitmapSource always writes into the header.
        /// </summary>
        private AcquisitionInfoS42 CreateAcquisitionInfoAndValidateBitmap(
            RasterImageTypes imageType,
            string captureDevice,
            ref BitmapSource bitmap)
        {
            // Tiff based formats doesnt support bgra32.
            if (bitmap.Format != PixelFormats.Bgr24)
            {
                FormatConvertedBitmap fBitmap = new FormatConvertedBitmap();
                fBitmap.BeginInit();
                fBitmap.Source = bitmap;
                fBitmap.DestinationFormat = PixelFormats.Bgr24;
                fBitmap.EndInit();
                // The converted bitmap stands in for the original from here on, so the pixels
                // copied later really are Bgr24.
                bitmap = fBitmap;
            }

            var takeType = string.Empty;

            // Only intraoral images get the take type "VI". All other types keep an empty string,
            // which CreateSupplementalData skips.
            if (imageType == RasterImageTypes.Image2D_Intraoral)
            {
                takeType = "VI";
            }

            return new AcquisitionInfoS42
            {
                AcquisitionDateTime = DateTime.Now,
                AcquisitionDriver = GetType().Name,
                Hardware = captureDevice,
                ImageAreaDoseProduct = 0,
                TakeType = takeType
            };
        }

        /// <summary>
        /// Converts and exports one bitmap to TIFF bytes and writes them to tempFileName, creating
        /// the file or overwriting it.
        /// </summary>
        private async Task SaveAsEvvovikTiff(
            BitmapSource bitmap,
            RasterImageTypes imageType,
            string captureDevice,
            string tempFileName)
        {
            var acquisitionInfo = CreateAcquisitionInfoAndValidateBitmap(imageType, captureDevice, ref bitmap);
            
            var imageParams = CreateRasterImageFromBitmapSource(bitmap);

            var pixelData = imageParams.Item2;
            var rasterImageHeader = imageParams.Item1;

            // The bitmap's rows are copied top row first, so the data is already top-left oriented.
            pixelData.SetImageOrientationToTopLeft(rasterImageHeader, ImageOrientation.TopLeft);

            var tiffTags = CreateDefaultTiffTags(captureDevice);
            var supplementalData = CreateSupplementalData(acquisitionInfo);
            var data = new EvvovikTiffRawInfo(tiffTags, supplementalData, new byte[0]);
            // Supplemental data travels inside the raw info together with the tags and an empty
            // byte array.
            var tiffBytes = _tiffFileExporter.Export(pixelData, rasterImageHeader, data);

            // The stream is disposed only after the asynchronous copy has finished.
            using (var tiffFile = new FileStream(tempFileName, FileMode.Create))
            {
                await tiffBytes.CopyToAsync(tiffFile);
            }
        }

        /// <summary>
        /// Uses the same conversion and pixel preparation as SaveAsEvvovikTiff, but the data goes
        /// into a new media model instead of a file.
        /// </summary>
        private IRasterImageModel DoImport(
            BitmapSource bitmap,
            RasterImageTypes imageType,
            string captureDevice,
            IPatientModel patient)
        {
            // The model is created from the descriptor logical name of the image type.
            var imageModel = _mediaFactory.CreateMediaModel<IRasterImageModel>(imageType.DescriptorLogicalName);

            var acquisitionInfo = CreateAcquisitionInfoAndValidateBitmap(imageType, captureDevice, ref bitmap);

            var imageParams = CreateRasterImageFromBitmapSource(bitmap);

            var pixelData = imageParams.Item2;
            var rasterImageHeader = imageParams.Item1;

            // The bitmap's rows are copied top row first, so the data is already top-left oriented.
            pixelData.SetImageOrientationToTopLeft(rasterImageHeader, ImageOrientation.TopLeft);
            // The acquisition info built above is handed over as the source of the import
            // metadata.
            imageModel.Import(pixelData, rasterImageHeader, new AcquisitionInfoSource(acquisitionInfo));

            var rootNode = imageModel.RootNode;
            
            // The patient is set on the root node before the tree is saved.
            rootNode.SetPatient(patient);

            // A preview is created or refreshed for each model that SaveTree returns.
            var nodesToSave = rootNode.RootNode.SaveTree();
            foreach (var mediaModel in nodesToSave)
            {
                mediaModel.CreateOrRefreshPreviewImage();
            }

            return imageModel;
        }
    }
}
