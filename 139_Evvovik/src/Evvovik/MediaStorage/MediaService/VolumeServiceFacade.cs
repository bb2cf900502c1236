/*
 * Exposes volume data from the media share as a WCF service: loads a DICOM volume or an XG
 * multi-file volume as a stream, and saves uploaded voxel data back as a DICOM file. Every load
 * path first resolves a volume header and an open source stream, then passes both to GetStream,
 * which either returns the raw stream or wraps it in a compressing stream. Saving builds a DICOM
 * writer from the volume model, attaches the raw voxel buffer, writes the file and then
 * invalidates the media cache for the whole volume tree. Paths given as virtual paths are checked
 * by CombineWithinShare before any file access.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using CompressionStream.Strategies;
using CompressionStream.Streams;
using ManagedDcmtkWrapper2;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage.Save;

namespace Evvovik.MediaStorage.MediaService
{
    /// <summary>
    /// One instance serves all calls and runs them concurrently, so the fields are only assigned in
    /// the constructor and never changed afterwards.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class VolumeServiceFacade : IVolumeService
    {
        private readonly ISecureMediaShare _mediaShare;
        private readonly XGVolumeRepository _xgVolumeRepository;
        private readonly IMediaManager _mediaManager;
        private readonly VelnoLin.Business.Model.Contracts.Configuration.IOwsCategorizedConfiguration _configuration;
        private readonly AcquisitionInfoToDicomConverter _acquisitionInfoToDicomConverter;
        private readonly ILogger _logger;

        public VolumeServiceFacade(ISecureMediaShare secureMediaShare, IMediaShare mediaShare, IMediaManager mediaManager,
            VelnoLin.Business.Model.Contracts.Configuration.IOwsCategorizedConfiguration configuration,
            AcquisitionInfoToDicomConverter acquisitionInfoToDicomConverter, ILoggerService loggerService)
        {
            _mediaShare = secureMediaShare;
            // The XG repository is built on the plain media share, while path checks use the
            // secure share.
            _xgVolumeRepository = new XGVolumeRepository(mediaShare);
            _mediaManager = mediaManager;
            _configuration = configuration;
            _acquisitionInfoToDicomConverter = acquisitionInfoToDicomConverter;
            _logger = loggerService.GetLogger(GetType());
        }

        public System.IO.Stream LoadVolume(string virtualPath, int volumeID, CompressionMode compressionMode)
        {
            var fileName = CombineWithinShare(virtualPath);
            VolumeHeader header;

            _logger.Info($"Loading volume {volumeID} from {fileName} with compression {compressionMode}");
            _logger.Info($"DICOM file size {new FileInfo(fileName).Length} bytes");

            // The reader is not wrapped in a using block because the returned stream reads from it
            // after this method returns.
            StreamedDcmReader streamedDcmReader = null;
            streamedDcmReader = new StreamedDcmReader(fileName);
            // Disposal is tied to completion of the current WCF operation, which is when the
            // response stream has been sent. If there is no operation context, nothing is
            // registered here.
            if (OperationContext.Current != null)
            {
                OperationContext.Current.OperationCompleted += (sender, args) =>
                {
                    _logger.Info("Disposing streamedDcmReader - reference is " + ((streamedDcmReader != null) ? "not null" : "NULL"));
                    streamedDcmReader?.Dispose();
                };
            }

            // A volume ID of -1 means no media model is used, and the header is built from the
            // DICOM file's own multiframe data.
            if (volumeID == -1)
            {
                using (var dicomReader = new DicomReader(fileName))
                {
                    var v = dicomReader.TryBuildVolumeHeaderFromMultiframe(); 
                    header = v.Value;
                }

                return GetStream(compressionMode, header, streamedDcmReader);
            }

            var volumeModel = _mediaManager.GetMediaModel<IVolumeModel>(volumeID);
            // Metadata is refreshed so the header reflects the stored model rather than a cached
            // copy.
            volumeModel.RefreshMetadata();

            header = volumeModel.Header.Value;

            return GetStream(compressionMode, header, streamedDcmReader);
        }

        public void SaveVolume(VolumeUploadMessage volumeUploadMessage)
        {
            var areBytesUsedPerVoxel = volumeUploadMessage.Metadata.virtualPath;
            var volumeModel = _mediaManager.GetMediaModel<IVolumeModel>(volumeUploadMessage.Metadata.key);
            volumeModel.RefreshMetadata();
            int size;
            // This is true when BitsPerVoxel exceeds 8, and then each voxel takes two bytes.
            var isVoxelSizeNotGreaterThan8Bits = volumeModel.BitsPerVoxel > 8;
            // Expected byte count, for example 512 × 512 × 100 = 26,214,400 voxels, doubled to
            // 52,428,800 bytes for 16-bit data.
            size = volumeModel.VoxelCountX * volumeModel.VoxelCountY * volumeModel.VoxelCountZ;
            if (isVoxelSizeNotGreaterThan8Bits) size *= 2;
            var serverStream = volumeUploadMessage.VoxelData;
            // The first metadata value is used as the virtual path of the target file.
            var fullFileName = CombineWithinShare(areBytesUsedPerVoxel);
            Directory.CreateDirectory(Path.GetDirectoryName(fullFileName));

            using (var dicomWriter = _acquisitionInfoToDicomConverter.ConvertToDicomRawInfo(volumeModel, false))
            {
                // A MemoryStream already holds the data, so its buffer is used directly, and any
                // other stream is first copied into memory.
                if (!(serverStream is MemoryStream))
                {
                    // The capacity is preset to the expected size, so when the upload delivers
                    // exactly that many bytes, GetBuffer returns an array of exactly that length.
                    using (var volumeStream = new MemoryStream(size))
                    {
                        serverStream.CopyTo(volumeStream);

                        // GetBuffer hands over the internal array without copying, and the writer
                        // property used depends on the voxel width.
                        if (isVoxelSizeNotGreaterThan8Bits)
                            dicomWriter.UInt16RawData = volumeStream.GetBuffer();
                        else
                            dicomWriter.ByteRawData = volumeStream.GetBuffer();
                    }
                }
                else
                {
                    var volumeStream = (MemoryStream) serverStream;
                    if (isVoxelSizeNotGreaterThan8Bits)
                        dicomWriter.UInt16RawData = volumeStream.GetBuffer();
                    else
                        dicomWriter.ByteRawData = volumeStream.GetBuffer();
                }

                var saveToFileResult = dicomWriter.SaveToFile(fullFileName);
                _logger.Info(string.Format("Volume written to: {0}. Result code {1}.", fullFileName, saveToFileResult));
            }

            // Every node under the root shares the changed file, so all of their GUIDs are
            // invalidated and later loads read the new data.
            var volumesAllNodes = volumeModel.RootNode.GetSelfAndAllChildrenModels();

            var volumeModelsToInvalidate = volumesAllNodes.Select(it => it.Guid).ToArray();
            _mediaManager.InvalidateCache(volumeModelsToInvalidate);
        }

        private string CombineWithinShare(string virtualPath)
        {
            var sharePath = _mediaShare.UncPath;
            // An empty share path falls back to the current directory as root, and a trailing
            // separator is added so that a sibling folder whose name starts with the root name
            // does not pass the prefix test.
            var root = Path.GetFullPath(string.IsNullOrEmpty(sharePath) ? "." : sharePath);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;

            // Normalizing resolves ".." segments, so a path such as "..\other" ends up outside the
            // root and is rejected. The comparison ignores case.
            var fullPath = Path.GetFullPath(Path.Combine(root, virtualPath));
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("The path must refer to a location inside the media share.", nameof(virtualPath));

            // Only the check uses the normalized path, and the returned value is the plain
            // combination of the share and the virtual path.
            return Path.Combine(sharePath, virtualPath);
        }

        public string TryGetVolumeMainPath(string virtualPath, string fileType) =>
            _xgVolumeRepository.TryGetVolumeMainPath(virtualPath, fileType);

        public System.IO.Stream LoadXGVolume(string volumePath, int volumeID, CompressionMode compressionMode)
        {
            var orderedXGFilePaths = ServerSideXGVolumeProcessing.ParseDescXml(volumePath);
            // The whole multi-file stream is treated as compressed or not according to the first
            // file alone.
            var isFirstFileCompressed = ServerSideXGVolumeProcessing.IsCompressed(orderedXGFilePaths.First());
            var multiFileStream = new MultiFileStream(orderedXGFilePaths, isFirstFileCompressed);

            // The header comes from the FBP parameters XML of the volume, not from the data files.
            var volumeHeader = XGVolumeMetadata.BuildVolumeHeader(ServerSideXGVolumeProcessing.GetFbpParamsXml(volumePath));

            return GetStream(compressionMode, volumeHeader, multiFileStream);
        }

        private System.IO.Stream GetStream(CompressionMode compressionMode, VolumeHeader volumeHeader,
            System.IO.Stream serverStream)
        {
            System.IO.Stream result = serverStream;

            if (compressionMode == CompressionMode.None)
            {
                _logger.Info("Effective compression: CompressionMode.None");
                return result;
            }

            // Parameters are read from global configuration on each compressed request, so
            // configuration changes apply without a restart.
            var opParams = _configuration.LoadGlobalConfigurationFor<CompressVolumeStreamParameters>();

            switch (compressionMode)
            {
                case CompressionMode.ShiftEraseZeroes:
                    _logger.Info("Effective compression: CompressionMode.ShiftEraseZeroes");

                    // The header is passed so the compressing stream knows the volume's dimensions
                    // and voxel format.
                    return new CompressVolumeStream(volumeHeader, serverStream,
                        new ShiftEraseZeroesCompressionStrategy(), opParams);

                case CompressionMode.MsJpegXr:
                    _logger.Info("Effective compression: CompressionMode.MsJpegXr");

                    return new CompressVolumeStream(volumeHeader, serverStream,
                        new WmpBitmapEncoderStrategy(volumeHeader),
                        opParams);

                // Unknown modes do not fail the request, and the uncompressed stream is returned
                // instead.
                default:
                    _logger.Warn("Attention - unknown compression requested. Using fallbsck CompressionMode.None");
                    return result;
            }
        }

        public string GetXGFbpParamsXml(string volumePath) => ServerSideXGVolumeProcessing.GetFbpParamsXml(volumePath);
    }
}
