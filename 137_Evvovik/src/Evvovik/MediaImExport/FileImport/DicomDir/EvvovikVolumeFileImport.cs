/*
 * Reads one DICOM file from a DICOMDIR series and, without loading the volume voxels, describes a
 * combined scan that may hold an X-ray volume, a face scan, or both. TryGetMediaInfo checks the
 * file, sums memory sizes, picks a logical name and identifier, hashes a middle slice for the
 * preview, and stores deferred builder delegates in the returned MediaInfo. When the MediaInfo's
 * root delegate runs, BuildRootScan creates the root scan and calls the volume builder, then the
 * face scan builder, under it. Guids read from the import data source are reused for the tree's
 * models; absent ones are replaced with new Guids.
 */
namespace Evvovik.MediaImExport.FileImport.DicomDir
{
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
    using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
    using VelnoLin.Tools.Cryptography;
    using VelnoLin.Tools.MediaFileIO;
    using Evvovik.MediaImExport.FileImport.Directory;
    using Evvovik.MediaStorage;
    using Evvovik.MediaStorage.ExternalLegacyMetadata;
    using Evvovik.MediaStorage.RawInfo;
    using Evvovik.MediaStorage.Save;
    using Evvovik.MediaImExport.GenericImExport;
    using System.Xml.Linq;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using System;
    using VelnoLin.Business.MediaManagement.Contracts;
    using System.IO;
    using System.Linq;
    using VelnoLin.Tools.Extensions.Media.Contracts;
    using System.Collections.Generic;
    using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
    using VelnoLin.Tools.Extensions.Media;
    using VelnoLin.Tools.Extensions.Mixins;
    using VelnoLin.Tools.Extensions;

    /// <summary>
    /// DicomDir import for Evvovik format
    /// </summary>
    public class EvvovikVolumeFileImport : IMediaDirectoryFileImporter
    {
        /// <summary>
        /// Used only by BuildEvvovikVolume, to register the imported descriptor before the volume
        /// model is created under that logical name.
        /// </summary>
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;

        /// <summary>
        /// Ctor
        /// </summary>
        public EvvovikVolumeFileImport(
            IMediaBaseDescriptorManager mediaBaseDescriptorManager)
        {
            _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
        }

        /// <summary>
        /// Try to interpret the dicom file as media INFO without actually loading the files content.
        /// </summary>
        public Tuple<MediaInfo, ImportDataSource> TryGetMediaInfo(IStreamProvider streamProvider, SeriesPathsHolder seriesPathsHolder, ImportDataSource importDataSource)
        {
            // This reader is disposed when the method returns, so the deferred volume builder
            // opens its own reader on the same path.
            using (DicomReader dicomReader = new DicomReader(streamProvider.Filepath))
            {
                // Returning null means this importer does not claim the file, whereas
                // CreateFailedMediaInfo reports a recognised but broken file.
                if (!dicomReader.IsDicomFile()) return null;

                // The composite XML decides which branches run below: volume, face scan, or both.
                CombiFaceScanBlobs combi = new CombiFaceScanBlobs(dicomReader.CompositeXml());
                // Rejects a volume whose series ID cannot be resolved, and a file that has neither
                // a volume nor a face scan.
                if (!IsValidMedia(dicomReader, combi, seriesPathsHolder)) return null;

                // Without a volume Guid in the image XML or without a data source, a fresh
                // instance is used, and the builders fall back to Guid.NewGuid().
                VolumeTreeGuids treeGuids = TryGetVolumeTreeGuids(importDataSource, dicomReader) ?? new VolumeTreeGuids();

                // Volume estimate from the volume node plus the on-disk sizes of the mesh and
                // texture blobs, when present.
                long memSize = 0;
                // The volume ID wins; the face scan UID is used only when there is no volume.
                string identifier = null;

                string effectiveLogicalName = null;

                MediaDescriptorImportInfo? genxDescriptor = null;

                string previewImageHash = null;

                MediaInfo.CreateImportedMediaModel volumeFactory = null;
                MediaInfo.CreateImportedMediaModel facescanFactory = null;

                if (combi.HasVolume)
                {
                    memSize += EvvovikVolumeTools.DoCalculateMemorySize(combi.VolumeNode);

                    // IsValidMedia already required this to be non-null for the volume case.
                    string volumeID = DicomDirTools.TryGetVolumeID(dicomReader, seriesPathsHolder, combi);
                    identifier = volumeID;

                    genxDescriptor = TryGetGenxDescriptor(importDataSource, treeGuids);
                    // Name precedence: genx descriptor, then the DICOM descriptor name if it is a
                    // volume category, then "XRay3D.Volume". This chain never yields null, so the
                    // face scan default below applies only to face-scan-only files.
                    effectiveLogicalName = genxDescriptor?.LogicalName
                        ?? TryPreventVolumeLogicalName(CommonImportExportTools.TryGetDescriptorLogicalName(dicomReader))
                        ?? "XRay3D.Volume";

                    IList<string> slicePaths = TryGetSlicePaths(seriesPathsHolder, volumeID);
                    // Fails if the series is empty or any slice path is null or missing on disk;
                    // the identifier and any known Guids still travel with the failure.
                    if (slicePaths == null) return CreateFailedMediaInfo("Missing volume slice", streamProvider, identifier, treeGuids);

                    // The middle slice serves only as input to the SHA384 preview hash.
                    byte[] buffer = EvvovikVolumeTools.LoadMiddleSlice(slicePaths);
                    if (buffer == null) return CreateFailedMediaInfo("Middle slice could not be loaded", streamProvider, identifier, treeGuids);
                    previewImageHash = HashingAlgorithm.ComputeHash(buffer, HashingAlgorithm.HashAlgorithmType.SHA384);
                    // The lambda captures the locals, so the variables' values when it is invoked
                    // are what it uses; none of them is reassigned later on the volume path.
                    volumeFactory = (factory, progressSequenceFactory, parent) =>
                        BuildEvvovikVolume(volumeID, effectiveLogicalName, parent, streamProvider, seriesPathsHolder, factory, treeGuids, importDataSource, genxDescriptor);
                }

                if (combi.HasFaceScan)
                {
                    string meshGuid = combi.MeshGuid();
                    string textureGuid = combi.TextureGuid();
                    // Both sizes come from FileInfo.Length of the resolved blob paths.
                    long meshSize = CalculateBlobSize(seriesPathsHolder, meshGuid);
                    long textureSize = CalculateBlobSize(seriesPathsHolder, textureGuid);
                    memSize += meshSize + textureSize;
                    // The mesh GUID is turned into a DICOM UID so it can serve as the identifier.
                    identifier = identifier ?? DicomDirTools.GUIDtoUID(meshGuid);

                    effectiveLogicalName = effectiveLogicalName ?? "FS.Surface";
                    facescanFactory = (factory, progressSequenceFactory, parent) => FaceScanBuilders.BuildFaceScan(factory, parent, streamProvider, seriesPathsHolder, meshGuid, textureGuid, treeGuids, importDataSource);
                }

                // Guid.NewGuid() is evaluated per invocation, so without a stored root Guid each
                // build yields a different root Guid.
                MediaInfo mediaInfo = new MediaInfo(
                    (factory, progressSequenceFactory, parent) =>
                        BuildRootScan(factory, treeGuids.RootScanGuid ?? Guid.NewGuid(), importDataSource, volumeFactory, facescanFactory),
                    streamProvider.Filepath,
                    effectiveLogicalName,
                    dicomReader.AcquisitionDateTime(),
                    memSize,
                    previewImageHash,
                    GetPreviewImageInfo(dicomReader),
					CommonImportExportTools.GetPatientInfoNoFilter(dicomReader),
                    false)
                {
                    // TopLevelGuid may be null; ContainedGuids passes all seven tree Guids, null
                    // or not, through BoilDownToExistingValues.
                    Identifier = identifier,
                    MediaDescriptorImportInfo = genxDescriptor,
                    TopLevelGuid = treeGuids.RootScanGuid,
                    ContainedGuids = (IReadOnlyCollection<Guid>)CommonImportExportTools.BoilDownToExistingValues(new Guid?[]
                        {
                        treeGuids.RootScanGuid,
                        treeGuids.VolumeScanGuid,
                        treeGuids.VolumeGuid,
                        treeGuids.FsScanGuid,
                        treeGuids.SurfaceGuid,
                        treeGuids.MeshGuid,
                        treeGuids.TextureSequenceGuid,
                    }),
                };

                // No follow-up data source is returned on success.
                return Tuple.Create(mediaInfo, (ImportDataSource)null);
            }
        }

        /// <summary>
        /// Example: three slice paths where one file no longer exists returns null, which the
        /// caller reports as "Missing volume slice".
        /// </summary>
        private static IList<string> TryGetSlicePaths(SeriesPathsHolder seriesPathsHolder, string volumeID)
        {
            var slicePaths = seriesPathsHolder.GetAllPathsBySeries(volumeID);
            if (slicePaths.Count == 0 || slicePaths.Any(path => path == null || !File.Exists(path))) return null;

            return slicePaths;
        }

        /// <summary>
        /// Returns a descriptor only when a data source exists, a volume Guid was found, and the
        /// source holds an MBM entry for that Guid.
        /// </summary>
        private static MediaDescriptorImportInfo? TryGetGenxDescriptor(ImportDataSource importDataSource, VolumeTreeGuids treeGuids)
        {
            if (importDataSource == null || treeGuids.VolumeGuid == null) return null;

            var mbm = importDataSource.TryGetMbmImExport(treeGuids.VolumeGuid.Value);
            if (mbm == null) return null;

            return importDataSource.GetDescriptorImportInfo(mbm.DescriptorLogicalName);
        }

        private static bool IsValidMedia(DicomReader dicomReader, CombiFaceScanBlobs combi, SeriesPathsHolder seriesPathsHolder) => combi.HasVolume
            ? DicomDirTools.TryGetVolumeID(dicomReader, seriesPathsHolder, combi) != null
            : combi.HasFaceScan;
        
        /// <summary>
        /// Reads the MBM Guid from the image XML and resolves the full tree Guids through the data
        /// source; null when either is missing.
        /// </summary>
        private static VolumeTreeGuids TryGetVolumeTreeGuids(ImportDataSource importDataSource, DicomReader dicomReader)
        {
            var volGuid = CommonImportExportTools.TryGetMbmGuid(dicomReader.ImageXml());

            if (volGuid == null) return null;

            return importDataSource == null
                ? null
                : VolumeTreeGuidUtils.TryGetVolumeTreeGuids(importDataSource, volGuid.Value, true);
        }

        /// <summary>
        /// Volume results are merged before face scan results, so children are attached to the root
        /// in that order; genx data is filled for the root before either child builder runs.
        /// </summary>
        private static MediaLoadResult BuildRootScan(IMediaFactory mediaFactory, Guid guid, ImportDataSource importDataSource, MediaInfo.CreateImportedMediaModel volumeFactory, MediaInfo.CreateImportedMediaModel facescanFactory)
        {
            var combiModel = mediaFactory.CreateMediaModel<IScanModel>("Scan");
            ((IMediaBaseModelInternal)combiModel).Guid = guid;

            var result = new MediaLoadResult(combiModel, null, null);

            CommonImportExportTools.TryFillGenxData(importDataSource, result, combiModel, combiModel);

            if (volumeFactory != null)
                result = MediaLoadResult.Merge(result, volumeFactory(mediaFactory, null, (INewMediaBaseModel)combiModel));

            if (facescanFactory != null)
                result = MediaLoadResult.Merge(result, facescanFactory(mediaFactory, null, (INewMediaBaseModel)combiModel));

            return result;
        }

        /// <summary>
        /// FileInfo.Length throws FileNotFoundException when the resolved path does not exist.
        /// </summary>
        private static long CalculateBlobSize(SeriesPathsHolder seriesPathsHolder, string compositeGUID) => new FileInfo(DicomDirTools.GetPath(seriesPathsHolder, compositeGUID)).Length;

        private static PreviewImageImportInfo GetPreviewImageInfo(DicomReader dicomReader)
        {
            // Raster pixels and header from the DICOM file are converted into a preview image,
            // labelled with a ".png" extension.
            OwsRasterImage raster = dicomReader.GetRasterImageDataAndHeader(true, false);
            return new PreviewImageImportInfo(".png", CommonImportExportTools.CreatePreviewImage(raster.PixelData, raster.Header));
        }

        /// <summary>
        /// Example: a descriptor name outside the volume category becomes "XRay3D.Volume"; null
        /// passes through so the caller's fallback chain continues.
        /// </summary>
        private static string TryPreventVolumeLogicalName(string descriptorLogicalName)
        {
            if (descriptorLogicalName == null)
                return null;

            return CommonLoadSaveTools.IsVolumeCategory(descriptorLogicalName)
                ? descriptorLogicalName
                : "XRay3D.Volume";
        }

        private MediaLoadResult BuildEvvovikVolume(
            string uid,
            string descriptorLogicalName,
            INewMediaBaseModel parent,
            IStreamProvider directoryStreamProvider,
            SeriesPathsHolder seriesPathsHolder,
            IMediaFactory mediaFactory,
            VolumeTreeGuids treeGuids,
            ImportDataSource importDataSource,
            MediaDescriptorImportInfo? genxDescriptor)
        {
            // Importing the descriptor happens before the volume model is created with
            // descriptorLogicalName.
            if (genxDescriptor.HasValue)
                CommonImportExportTools.ImportDescriptorIfNotPresent(_mediaBaseDescriptorManager, descriptorLogicalName, genxDescriptor.Value);

            var scanModel = mediaFactory.CreateMediaModel<IScanModel>("XRay3D.Scan");
            ((IMediaBaseModelInternal)scanModel).Guid = treeGuids.VolumeScanGuid ?? Guid.NewGuid();
            // The scan is attached to the parent before its own volume child is added.
            parent.AddChild(scanModel);

            // A fresh reader is opened because the one from TryGetMediaInfo was disposed when that
            // method returned.
            using (DicomReader reader = new DicomReader(directoryStreamProvider.Filepath))
            {
                //Create VolumeModel and Guid list from all images contained in the volume series dicom folder
                var volumeModel = mediaFactory.CreateMediaModel<IVolumeModel>(descriptorLogicalName);
                ((IMediaBaseModelInternal)volumeModel).Guid = treeGuids.VolumeGuid ?? Guid.NewGuid();
                // Loads every slice of the series into memory; unlike TryGetSlicePaths it throws
                // rather than returning a failure.
                LoadMainVolume(volumeModel, uid, seriesPathsHolder, reader);

                ((INewMediaBaseModel)scanModel).AddChild(volumeModel);

                // The same implant tuple is parsed twice, once into scan-level and once into
                // volume-level metadata; each is set only when the parser returns non-null.
                var norvalinProperties = EvvovikVolumeTools.LoadNorvalinImplant(reader, seriesPathsHolder);

                var metadataScan = new LegacyMetadataXMLParser().ParseXMLToMetadataScan(norvalinProperties.Item1, norvalinProperties.Item2);

                if (metadataScan != null)
                    scanModel.RootNode.Mixin().Set(metadataScan);

                var metadataVolume = new LegacyMetadataXMLParser().ParseXMLToMetadataVolume(norvalinProperties.Item1, norvalinProperties.Item2);

                if (metadataVolume != null)
                    volumeModel.Mixin().Set(metadataVolume);

                XElement genx = reader.ImageXml();
                // Orders are derived from the genx properties in the image XML and the referring
                // physician's name.
                var orderimports = CommonImportExportTools.TryGetOrders(volumeModel,
                    ConvertTools.GetNgProperties(genx),
                    reader.DicomMediaInfo.ReferringPhysiciansName);

                // Findings are keyed to the volume's Guid, which is assigned above, so this call
                // must stay after that assignment.
                IReadOnlyCollection<FindingImportInfo> findingimports = DicomFindingTools.GetFindings(reader, ((VelnoLin.Tools.IIdentifyable)volumeModel).Guid);

                // The result is rooted at the scan model, which BuildRootScan merges into the root
                // result.
                MediaLoadResult result = new MediaLoadResult(scanModel, orderimports, findingimports);
                CommonImportExportTools.TryFillGenxData(importDataSource, result, volumeModel, scanModel, volumeModel);

                return result;
            }
        }

        private void LoadMainVolume(IVolumeModel volumeModel, string uid, SeriesPathsHolder seriesPathsHolder, DicomReader dicomReader)
        {
            // Acquisition info is built from the raw DICOM header bytes of the directory file, not
            // from the slices.
            var acquisition = new AcquisitionInfoSource(new DicomRawInfo { DicomHeader = dicomReader.GetHeaderBuffer() });

            volumeModel.IsInitial = true;

            var sliceFiles = seriesPathsHolder.GetAllPathsBySeries(uid);
            // Only null paths are rejected here; a missing slice file is left to the slice reader.
            if (sliceFiles.Count == 0 || sliceFiles.Any(it => it == null)) throw new VelnoLin.Tools.Exceptions.OwsReadException("InputEntityNoReadableDataStream");

            // The header comes from the first slice, scaled by the slice count; for example, 200
            // slice files give a header spanning 200 slices.
            VolumeHeader header = EvvovikVolumeTools.GetReader(sliceFiles.First()).BuildVolumeHeaderFromSlice(sliceFiles.Count);

            // The buffer is sized from that header and filled with the slices in the order the
            // series holder lists them.
            byte[] buffer = new byte[EvvovikVolumeTools.GetVolumeBufferSize(header)];
            EvvovikVolumeTools.CopyVolumeSlicesToBuffer(sliceFiles, buffer);
            
            volumeModel.Import(header, acquisition, buffer, true, null);
        }

        /// <summary>
        /// Keeps the identifier and the same tree Guid list as the success path, so a failed entry
        /// can still be matched to known Guids.
        /// </summary>
        internal static Tuple<MediaInfo, ImportDataSource> CreateFailedMediaInfo(string errorMessage, IStreamProvider sp, string identifier, VolumeTreeGuids treeGuids)
        {
            MediaInfo mediaInfo = MediaInfo.Fail(errorMessage, sp.Filepath);
            mediaInfo.Identifier = identifier;
            mediaInfo.ContainedGuids = (IReadOnlyCollection<Guid>)CommonImportExportTools.BoilDownToExistingValues(new Guid?[]
            {
                treeGuids.RootScanGuid,
                treeGuids.VolumeScanGuid,
                treeGuids.VolumeGuid,
                treeGuids.FsScanGuid,
                treeGuids.SurfaceGuid,
                treeGuids.MeshGuid,
                treeGuids.TextureSequenceGuid,
            });
            // Like the success path, no follow-up data source is returned.
            return Tuple.Create(mediaInfo, (ImportDataSource) null);
        }
    }
}
