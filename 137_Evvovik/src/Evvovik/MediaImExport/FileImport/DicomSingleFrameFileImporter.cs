/*
 * Imports single-frame DICOM image files as raster image media in two phases. TryGetMediaInfo
 * screens a file and gathers patient data, a preview, a pixel hash, a model guid and a descriptor
 * logical name into a MediaInfo. It stores ImportFactory in that MediaInfo as a deferred delegate.
 * When the delegate runs, it reopens the file, creates the raster image model, hangs it under a
 * target in the parent tree or under a new scan, and fills regions, orders, findings and pixels.
 * An ImportDataSource, either passed in or built from GENX series data, supplies guids and
 * descriptors; without one the file's guid is dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools;
using VelnoLin.Tools.Cryptography;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using VelnoLin.Tools.Types;
using Evvovik.MediaImExport.FileImport.Directory;
using Evvovik.MediaImExport.FileImport.DicomDir;
using Evvovik.MediaImExport.GenericImExport;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.ExternalLegacyMetadata;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Tools;
using Evvovik.MediaStorage.Save;

namespace Evvovik.MediaImExport.FileImport
{
    public class DicomSingleFrameFileImporter : IMediaFileImporter, IMediaDirectoryFileImporter, IDicomSingleFrameFileImporter
    {
        /// <summary>
        /// Used twice: to look up descriptors by logical name while gathering, and to import
        /// missing descriptor details inside the factory.
        /// </summary>
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly ILogger _logger;

        public DicomSingleFrameFileImporter(IMediaBaseDescriptorManager mediaBaseDescriptorManager, ILoggerService loggerService, Func<IProgressSequence> progressSequenceFactory)
        {
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
            // The logger is keyed by the runtime type, so a derived importer logs under its own
            // name.
            _logger = loggerService.GetLogger(GetType());
            _progressSequenceFactory = progressSequenceFactory;
        }
        
        public bool CanFilesBeDirectoryMonitored => true;

        /// <summary>
        /// Only the MediaInfo half of the result is wrapped; any ImportDataSource built while
        /// gathering is discarded here, and a screened-out file yields null.
        /// </summary>
        public IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider)
        {
            var mediaInfo = TryGetMediaInfo(streamProvider);
            return mediaInfo == null ? null : new SingleMediaInfoSource(mediaInfo.Item1);
        }

        public List<string> GetSupportedFileExtensions()
        {
            return new List<string> { ".dcm" };
        }

        /// <summary>
        /// A null result means the file belongs to another importer, such as a DICOMDIR, an
        /// unsupported SOP or a multi-frame file. A non-null result may still be a failed
        /// MediaInfo. The returned ImportDataSource may differ from the one passed in, because
        /// series data can replace it.
        /// </summary>
        public Tuple<MediaInfo, ImportDataSource> TryGetMediaInfo(IStreamProvider streamProvider, SeriesPathsHolder? seriesPathsHolder = null, ImportDataSource importDataSource = null)
        {
            // The reader is disposed when this method returns, so the deferred factory cannot
            // reuse it and opens its own reader.
            using var dicomReader = new DicomReader(streamProvider.Filepath);

            // no dicom med img or dir
            if (!dicomReader.IsDicomFile() || dicomReader.IsDicomDir())
                return null;

            // not supported SOP (e.g 3d or older importers should handle them)
            if (!dicomReader.IsRelevantSop()) return null;

            // multi frames will fail in factory method
            if (dicomReader.DicomImaging.NumberOfFrames > 1) return null;

            // Only the gathering step is guarded, so exceptions from the screening calls above
            // still propagate to the caller.
            try
            {
                return DoGetMediaInfo(streamProvider, seriesPathsHolder, importDataSource, dicomReader);
            }
            catch (Exception ex)
            {
                // On an exception the data source half is null even if the caller passed one in,
                // so callers chaining sources lose it for this file.
                return Tuple.Create(MediaInfo.Fail($"Error gathering dicom singleframe metadata - exception {ex.Message}", streamProvider.Filepath), (ImportDataSource) null);
            }
        }

        /// <summary>
        /// The guid, descriptor and identifier choices below all depend on importDataSource, so the
        /// GENX step that may replace it must run first.
        /// </summary>
        private Tuple<MediaInfo, ImportDataSource> DoGetMediaInfo(IStreamProvider streamProvider, SeriesPathsHolder? seriesPathsHolder, ImportDataSource importDataSource, DicomReader dicomReader)
        {
            var dicomInfo = CommonImportExportTools.GetPatientInfoNoFilter(dicomReader);

            // Why is a View without real medical data here handled as a fail?
            // Actually we should import all so that all descriptor logical names are known in a server scenario before the call of ImportFromDirectory,
            // but we can't import a medical data related metadata xml here!
            var rasterImageData = dicomReader.GetRasterImageDataAndHeader(loadRaw: true, applyWindowing: false);
            // A file with no pixel data is reported as a failure but keeps its patient info, and
            // the incoming data source is passed on unchanged.
            if (rasterImageData == null)
            {
                var mediaInfoFail = MediaInfo.Fail($"DICOM file without pixel image data", streamProvider.Filepath);
                mediaInfoFail.PatientInfo = dicomInfo;
                return Tuple.Create(mediaInfoFail, importDataSource);
            }
            var imagePreview = CommonImportExportTools.CreatePreviewImage(rasterImageData.PixelData, rasterImageData.Header);
            // The hash is taken over raw pixels without windowing, so it reflects the stored
            // values rather than any display mapping.
            var hash = HashingAlgorithm.ComputeHash(rasterImageData.PixelData, HashingAlgorithm.HashAlgorithmType.SHA256);
            // Byte size is rows times stride; for example 1000 rows with a stride of 3000 bytes
            // gives 3,000,000.
            long imageSize = rasterImageData.Header.PixelHeight * rasterImageData.Header.Stride;
            var compositeXml = dicomReader.CompositeXml();
            var imageXml = dicomReader.ImageXml();
            // May be null when the image XML carries no model guid; it is only a candidate until
            // the data source confirms it below.
            var guid = CommonImportExportTools.TryGetMbmGuid(imageXml);
            var datetime = dicomReader.AcquisitionDateTime();

            MediaDescriptorImportInfo? mediaDescriptorImportInfo = null;
            //  build importdatasource from series data if available
            if (seriesPathsHolder != null)
            {
                GenericImportDto? genericImportDtoGenX = null;
                try
                {
                    genericImportDtoGenX = DicomDirGenxReader.BuildGenxDto(seriesPathsHolder, compositeXml, importDataSource?.MedicalDataXmlHashCode);
                }
                catch (Exception ex)
                {
                    _logger.Warn("Couldn't read GENX data. Maybe a missing or inaccessible file. Trying to import without GENX data.", ex);
                }

                if (genericImportDtoGenX != null)
                {
                    try
                    {
                        // Replaces the caller's source only when construction succeeds.
                        importDataSource = new ImportDataSource(genericImportDtoGenX);
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn("Couldn't build ImportDataSource. Perhaps an encoding problem. Trying to import without GENX data.", ex);
                    }
                }
            }

            string? descriptorFromDescriptorImport = null;
            string? identifier = null;

            // The file's guid is kept only when the data source knows it. Otherwise it is nulled
            // so the factory generates a fresh one.
            if (importDataSource == null)
            {
                guid = null;
            }
            else if (guid.HasValue)
            {
                var mbmImExport = importDataSource.TryGetMbmImExport(guid.Value);
                if (mbmImExport == null)
                {
                    guid = null;
                }
                else
                {
                    // in factory method raster category descriptors will be verified wat real raster category media...
                    var descriptorImportInfo = importDataSource.GetDescriptorImportInfo(mbmImExport.DescriptorLogicalName);
                    // Descriptor details are forwarded to the factory only for raster-image
                    // categories; other categories fall through to the lookups below.
                    if (FilterNonRasterImage(descriptorImportInfo) != null)
                        mediaDescriptorImportInfo = descriptorImportInfo;
                    // If the imported descriptor is not a raster image, the logical name is tried
                    // against locally known descriptors, shortening it one segment at a time.
                    descriptorFromDescriptorImport = FilterNonRasterImage(descriptorImportInfo)
                                                     ?? FilterNonRasterImage(TryGetDescriptorFromLogicalNameHierarchy(mbmImExport.DescriptorLogicalName));

                    // Only an "FF.Scan" parent supplies the identifier; any other parent type
                    // leaves it for the fallbacks further down.
                    if (mbmImExport.Parent.HasValue)
                    {
                        var parentMbmImExport = importDataSource.TryGetMbmImExport(mbmImExport.Parent.Value);
                        if (parentMbmImExport != null && parentMbmImExport.DescriptorLogicalName == "FF.Scan")
                            identifier = parentMbmImExport.Guid.ToString();
                    }
                }
            }

            // Precedence runs from the import data descriptor, to a name read from the DICOM data,
            // to a guess from the photometric interpretation.
            var logicalName = descriptorFromDescriptorImport
                              ?? CommonImportExportTools.TryGetDescriptorLogicalName(dicomReader)
                              ?? GetFallbackDescriptorLogicalName(dicomReader);

            // The lambda captures the values computed here, including the possibly replaced
            // importDataSource and the possibly nulled guid. Any later change to these locals
            // would be seen by the factory.
            var mediaInfo = new MediaInfo((mediaFactory, progressSequenceFactory, parent) => ImportFactory(mediaFactory, parent, streamProvider, logicalName, guid, mediaDescriptorImportInfo, seriesPathsHolder, importDataSource), streamProvider.Filepath, descriptorLogicalName: logicalName,
                datetime, imageSize, hash, new PreviewImageImportInfo(".png", imagePreview), dicomInfo);

            mediaInfo.TopLevelGuid = guid;
            // Built from the single top-level guid, which may be null at this point.
            mediaInfo.ContainedGuids = CommonImportExportTools.BoilDownToExistingValues(new[] { guid });
            var combiFaceScanBlobs = new CombiFaceScanBlobs(dicomReader.CompositeXml());
            // Identifier precedence runs from the FF.Scan parent guid, to the series volume ID, to
            // a UID derived from the face scan mesh guid.
            mediaInfo.Identifier = identifier
                                   ?? DicomDirTools.TryGetVolumeID(dicomReader, seriesPathsHolder, combiFaceScanBlobs)
                                   ?? TryGetFacescanID(combiFaceScanBlobs);
            if (mediaDescriptorImportInfo is { } mdii)
            {
                mediaInfo.MediaDescriptorImportInfo = mdii;
            }

            return Tuple.Create(mediaInfo, importDataSource);
        }

        /// <summary>
        /// in factory method raster category descriptors will be verified wat real raster category media
        /// </summary>
        private static string? FilterNonRasterImage(MediaDescriptorImportInfo? descriptor) =>
            descriptor?.Category != MediaCategory.RasterImage
                ? null
                : descriptor?.LogicalName;

        /// <summary>
        /// in factory method raster category descriptors will be verified wat real raster category media
        /// </summary>
        private static string? FilterNonRasterImage(IMediaBaseDescriptorModel? descriptor) =>
            descriptor?.Category != MediaCategory.RasterImage
                ? null
                : descriptor?.LogicalName;

        /// <summary>
        /// sometimes media descriptor is not present, then we search for matching parent, e.g: take X-Ray 3D Scan, name the take with its shortname, 
        /// this exists in vita realview because select of media descriptor for take does not exist
        /// </summary>
        private IMediaBaseDescriptorModel? TryGetDescriptorFromLogicalNameHierarchy(string? logicalName)
        {
            if (logicalName.IsNullOrEmpty())
                return null;

            // Strips the last dot segment until a descriptor exists. For example "A.B.C" tries
            // "A.B.C", then "A.B", then "A", and returns null once a name without a dot is not
            // found.
            while (true)
            {
                var mediaBaseDescriptorModel = _mediaBaseDescriptorManager.TryGetByLogicalName(logicalName);
                if (mediaBaseDescriptorModel != null)
                    return mediaBaseDescriptorModel;

                var i = logicalName.LastIndexOf(".", StringComparison.Ordinal);
                if (i < 0)
                    return null;

                logicalName = logicalName.Substring(0, i);
            }
        }

        private MediaLoadResult ImportFactory(IMediaFactory mediaFactory, INewMediaBaseModel parent, IStreamProvider streamProvider, string? descriptorLogicalName, Guid? modelGuid, MediaDescriptorImportInfo? descriptorImportInfo, SeriesPathsHolder? seriesPathsHolder, ImportDataSource? importDataSource)
        {
            // force possibly given descriptor details
            if (descriptorImportInfo.HasValue)
                CommonImportExportTools.ImportDescriptorIfNotPresent(_mediaBaseDescriptorManager, descriptorLogicalName, descriptorImportInfo.Value);

            // With no confirmed guid, every factory run creates a new model identity.
            var imageGuidEffective = modelGuid ?? Guid.NewGuid();
            // The file is read again because the gathering reader has already been disposed.
            using var dicomReader = new DicomReader(streamProvider.Filepath);
            var imageXml = dicomReader.ImageXml();
            var compositeXml = dicomReader.CompositeXml();
            var parentModel = (IMediaBaseModel) parent;

            // intermediates will be filtered later
            descriptorLogicalName = CommonLoadSaveTools.IsVolumeCategory(descriptorLogicalName) ? "XRay3D.Projection" : descriptorLogicalName; // e.g ugly but needed for semilegacy vita imports (vior, vio)
            // Runs after the volume remap, so a volume name becomes "XRay3D.Projection" before the
            // parent-based check sees it.
            descriptorLogicalName = ImproveDescriptorLogicalNameByParent(parentModel, descriptorLogicalName);
            var rasterImage = mediaFactory.CreateMediaModel<IRasterImageModel>(descriptorLogicalName);
            ((IMediaBaseModelInternal) rasterImage).Guid = imageGuidEffective;

            // Collects the models handed to TryFillGenxData; a new scan joins the list only when
            // the import data provides its guid.
            var newMediaBaseModels = new List<IMediaBaseModel> {rasterImage};

            // Prefers an initial volume, then an initial surface, then an FF.Scan anywhere under
            // the parent, and otherwise the parent itself.
            var target = FindRealTarget(parentModel);
            // Viewsets are not used as direct parents, so the image is wrapped in a scan in that
            // case as well.
            if (target != null && !ViewsetHandlingSupporter.IsViewsetLogicalName(target.MediaDescriptor.LogicalName))
            {
                target.AddChild(rasterImage);
                // Evaluated after AddChild, so the image itself is among the children checked. It
                // is marked initial only if no child is already initial.
                rasterImage.IsInitial = !target.ChildNodes.Any(mbm => mbm.IsInitial);
            }
            // data has to be packed into an SCAN parent
            else
            {
                // The scan descriptor follows the image's descriptor: "XRay2D.Scan" for X-ray
                // images and "Scan" otherwise.
                var scan = NewScan(mediaFactory, rasterImage);
                scan.AddChild(rasterImage);

                // ...actually not planned and required to serve, but if field is available and
                // no 2d rendering media guid exists yet we will serve it and never return other rendering parent guids
                var imageAndScanGuid = TryGetParentScanGuid(importDataSource, rasterImage.Guid);
                // Without a matching parent entry, the scan keeps the guid the factory gave it and
                // is left out of the GENX fill list.
                if (imageAndScanGuid != null)
                {
                    ((IMediaBaseModelInternal) scan).Guid = imageAndScanGuid.Value;
                    newMediaBaseModels.Add(scan);
                }

                // With no parent at all, the new scan becomes the root of the load result.
                if (target == null)
                    target = scan;
                else
                    target.AddChild(scan);

                // Legacy metadata is only built for series imports and is attached to the new
                // scan, not to an existing target.
                if (seriesPathsHolder != null)
                {
                    // legacy metadata as of vita view import wants always a transparent parent scan
                    BuildLegacyMetadata(seriesPathsHolder, imageXml, compositeXml, scan, rasterImage);
                }
            }

            // _classicregion_ first try raw value, then fallback to tag value
            var classicRegionEnumerable = AnatomicRegionConverter.GetClassicRegionsFromDicom(dicomReader) ?? TryGetTeethFromClassicTakeType(imageXml, dicomReader);
            // Regions come first from DICOM region data, then from the classic take type and
            // region attributes; with neither, ClassicRegions is left untouched.
            if (classicRegionEnumerable != null)
                rasterImage.ClassicRegions = ClassicRegionCollection.SafeBuild(classicRegionEnumerable);

            // Orders combine the image XML properties with the DICOM referring physician name.
            var orders = CommonImportExportTools.TryGetOrders(rasterImage, ConvertTools.GetNgProperties(imageXml), dicomReferringPhysicianTag: dicomReader.DicomMediaInfo.ReferringPhysiciansName);
            var findings = DicomFindingTools.GetFindings(dicomReader, rasterImage.Guid);

            var result = new MediaLoadResult(target, orders, findings);

            // GENX data is applied before the pixel import that follows.
            CommonImportExportTools.TryFillGenxData(importDataSource, result, rasterImage, newMediaBaseModels.ToArray());

            // Pixels are imported last, from a third read of the file.
            ImportRasterImageModel(dicomReader, rasterImage);

            return result;
        }

        /// <summary>
        /// Only the two fallback names are remapped, and only by the parent passed into the
        /// factory, not by the target found later. For example, "XRay2D" under an "XRay3D.Scan"
        /// becomes "XRay3D.Projection".
        /// </summary>
        private static string? ImproveDescriptorLogicalNameByParent(IMediaBaseModel? parent, string? descriptorLogicalName)
        {
            // workaround for dual legacy data problem
            // yes for read but no for write (vita view)
            // new classic 3d tooth is not detextable anyway, much more complex!
            if (descriptorLogicalName != "Image2D.ColorPhoto" && descriptorLogicalName != "XRay2D")
                return descriptorLogicalName;

            // Without a parent there is nothing to refine by, so the name is kept.
            if (parent == null)
                return descriptorLogicalName;

            if (parent.MediaDescriptor.LogicalName == "FS.Scan")
                return "FS.Projection";

            if (parent.MediaDescriptor.LogicalName == "XRay3D.Scan")
                return "XRay3D.Projection";

            return descriptorLogicalName;
        }

        private static IMediaBaseModel NewScan(IMediaFactory mediaFactory, IRasterImageModel rasterImageModel)
        {
            var descriptorType = rasterImageModel.MediaDescriptor.IsXRay ? "XRay2D.Scan" : "Scan";
            return mediaFactory.CreateMediaModel<IScanModel>(descriptorType);
        }

        /// <summary>
        /// Gives "Image2D.ColorPhoto" for RGB data and "XRay2D" for every other photometric
        /// interpretation.
        /// </summary>
        private static string? GetFallbackDescriptorLogicalName(DicomReader dicomReader)
        {
            // handle well known 2d dicom scan classifications
            if (dicomReader.DicomImaging.PhotometricInterpretation == DicomImagingGroup.Photometric_Interpretation.RGB.ToString())
            {
                return "Image2D.ColorPhoto";
            }

            // all other cases
            return "XRay2D";
        }

        /// <summary>
        /// takeType -> C(onventional) 1,2,3 -> Converted to: ToothRegionClassic
        /// The mapping is done in MediaStorage/CommonLoadSaveTools -> TryGetClassicRegionFromAnatomicStructureSequence()
        /// </summary>
        private static string[]? TryGetTeethFromClassicTakeType(XElement imageXml, DicomReader dicomReader)
        {
            // XML attributes win over DICOM-derived values. Take type and region are then combined
            // into at most one tooth number, returned as a single-element array or null.
            var takeType = ClassicTakeTypeHelper.SanitizeTakeTypePart((string?) imageXml.Attribute("type")) ?? CommonLoadSaveTools.TryGetClassicTypeFromModality(dicomReader);
            var regio = ClassicTakeTypeHelper.SanitizeTakeTypePart((string?) imageXml.Attribute("regio")) ?? CommonLoadSaveTools.TryGetClassicRegionFromAnatomicStructureSequence(dicomReader);
            var tooth = ClassicTakeTypeHelper.TryGetToothNumberFromTakeTypeAndRegio(takeType, regio);
            return string.IsNullOrWhiteSpace(tooth) ? null : new[] {tooth};
        }

        /// <summary>
        /// SingleOrDefault throws if the tree holds more than one initial volume, more than one
        /// initial surface, or more than one FF.Scan.
        /// </summary>
        private static IMediaBaseModel? FindRealTarget(IMediaBaseModel? parent)
        {
            if (parent == null)
                return null;

            // The list includes the parent itself, so a parent that is an initial volume is its
            // own target.
            var descendants = parent.GetSelfAndAllChildrenModels().ToList();
            return descendants.OfType<IVolumeModel>()
                       .SingleOrDefault(volumeModel => volumeModel.IsInitial)
                   ?? (IMediaBaseModel?) descendants.OfType<ISurfaceModel>().SingleOrDefault(surfaceModel => surfaceModel.IsInitial)
                   ?? descendants.OfType<IScanModel>()
                       .SingleOrDefault(scanModel => scanModel.MediaDescriptor.LogicalName == "FF.Scan")
                   ?? parent;
        }

        /// <summary>
        /// Pixels are re-read raw and un-windowed, then de-rotated. Mirroring is always reset, and
        /// the DICOM header buffer is kept as acquisition info.
        /// </summary>
        private static void ImportRasterImageModel(DicomReader dicomReader, IRasterImageModel rasterImageModel)
        {
            var rasterImageDataOrg = dicomReader.GetRasterImageDataAndHeader(loadRaw: true, applyWindowing: false);
            // Returns the image turned back to zero rotation and records the stored angle on the
            // model, so the image can still be shown as acquired.
            var rasterImage = GetZeroRotatedImage(dicomReader.ImageXml(), rasterImageDataOrg, out var rotation);
            rasterImageModel.Rotation = rotation;
            rasterImageModel.Mirroring = AxisAligned2DMirroring.None;

            var rawInfo = new DicomRawInfo {DicomHeader = dicomReader.GetHeaderBuffer()};

            rasterImageModel.Import(rasterImage.PixelData, rasterImage.Header, new AcquisitionInfoSource(rawInfo), deleteDisplayPixelDataOptionalChild: true);
        }

        private static void BuildLegacyMetadata(SeriesPathsHolder seriesPathsHolder, XElement imageXml, XDocument compositeXml, IMediaBaseModel target, IRasterImageModel rasterImageModel)
        {
            // legacy metadata as of vita view import wants always a transparent parent scan
            try
            {
                // Scan metadata failures are swallowed entirely, but image metadata parsing below
                // is not guarded.
                var blobData = DicomDirTools.CreateBlobList(compositeXml, seriesPathsHolder, "NGComponentID", string.Empty);
                var scanMetadata = new LegacyMetadataXMLParser().ParseXMLToMetadataScan(blobData.Item1, blobData.Item2);

                if (scanMetadata != null)
                    target.Mixin().Set(scanMetadata);
            }
            catch
            {
            }

            // Image-level legacy metadata is set on the raster image, separate from the scan-level
            // metadata set above.
            var imageMetadata = new LegacyMetadataXMLParser().ParseXMLToMetadataImage(imageXml);
            if (imageMetadata != null)
                rasterImageModel.Mixin().Set(imageMetadata);
        }

        private static string? TryGetFacescanID(CombiFaceScanBlobs combiFaceScanBlobs)
        {
            // A UID is returned only when the composite XML contains a face scan.
            return combiFaceScanBlobs.HasFaceScan ? DicomDirTools.GUIDtoUID(combiFaceScanBlobs.MeshGuid()) : null;
        }

        /// <summary>
        /// Tries to get the parents Scan GUID, if import data source not null
        /// </summary>
        private static Guid? TryGetParentScanGuid(ImportDataSource? importDataSource, Guid rasterImageGuid)
        {
            // Without import data no parent scan guid can be recovered.
            if (importDataSource == null)
                return null;

            var rasterImageMbmim = importDataSource.TryGetMbmImExport(rasterImageGuid);
            // Guid.Empty stands for an image with no known parent entry.
            var scanMbmimExport = importDataSource.TryGetMbmImExport(rasterImageMbmim?.Parent ?? Guid.Empty);
            // The match is a case-sensitive substring test, so "XRay2D.Scan" and "FF.Scan" both
            // count.
            if (scanMbmimExport?.DescriptorLogicalName.Contains("Scan") == true)
                return scanMbmimExport.Guid;

            return null;
        }

        private static IOwsRasterImage GetZeroRotatedImage(XElement imageXml, IOwsRasterImage rasterImage, out double rotation)
        {
            // The attribute holds thousandths; "90000" gives a rotation of -90, and the image is
            // turned by +90. A missing attribute means no turn, and a non-integer value makes
            // int.Parse throw.
            var rot = (string?) imageXml.Attribute("rot");
            rotation = rot == null ? 0 : -int.Parse(rot) / 1000.0;
            return !rotation.AlmostEqual(0) ? rasterImage.Rotate(-rotation) : rasterImage;
        }
    }
}
