/*
 * Loads a multi-frame DICOM volume into a volume model. The compression mode is read from the
 * global media configuration, and the volume service is asked for the volume's stream in that
 * mode. For compressed modes the stream is wrapped in a preloading buffer and then in a
 * decompression stream chosen by the mode. The result is passed, with the acquisition info from
 * the gateway, to the model's Load. The synchronous and asynchronous paths run the same steps; the
 * async path moves the blocking service call and model load onto the thread pool.
 */
namespace Evvovik.MediaStorage.Load
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using CompressionStream.Streams;
    using CompressionStream.Strategies;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Data.Dto;
    using VelnoLin.Fundamentals.Logging.Contracts;

    public class DicomMultiFrameLoader : IVolumeLoader
    {
        private readonly AcquisitionInfoGateway _acquisitionInfoGateway;

        private readonly IVolumeService _volumeService;

        private readonly VelnoLin.Business.Model.Contracts.Configuration.IOwsCategorizedConfiguration _configuration;

        private readonly ILogger _logger;

        private readonly PreloadingStreamParameters _preloadingStreamParameters;

        public DicomMultiFrameLoader(AcquisitionInfoGateway acquisitionInfoGateway, IVolumeService volumeService, VelnoLin.Business.Model.Contracts.Configuration.IOwsCategorizedConfiguration configuration, VelnoLin.Fundamentals.Logging.Contracts.ILoggerService loggerService)
        {
            _acquisitionInfoGateway = acquisitionInfoGateway;
            _volumeService = volumeService;
            _configuration = configuration;
            _logger = loggerService.GetLogger(typeof(DicomMultiFrameLoader));

            // A single parameter set of three preloaded buffers, each of size 2000000, is built
            // once and reused by every compressed load through this instance.
            _preloadingStreamParameters = new PreloadingStreamParameters
            {
                NumberOfPreloadedBuffers = 3,
                SizeOfPreloadedBuffers = 2000000
            };
        }

        public string SupportedFileType => "DICOM.MultiFrame";

        public void Load(IVolumeModel volumeModel)
        {
            // The mode is read again on every call, so a configuration change applies to the next
            // load without rebuilding the loader.
            var compressionMode = _configuration.LoadGlobalConfigurationFor<MediaConfiguration>().CompressionMode;

            _logger.Info(string.Format("[VolumeLoad] Before _mediaLoaderService.LoadVolume with parameters [path={0}, volumeID={1}, CompressionMode={2}]", volumeModel.FilePath, volumeModel.Id, compressionMode));

            var msg = compressionMode == CompressionMode.NoCompression ? "with NO compression" : "COMPRESSED";

            _logger.Info($"[VolumeLoad] Loading {msg}");

            // The mode sent to the service is also used below to choose buffering and decoding, so
            // the two must describe the same stream format.
            var serverStream = _volumeService.LoadVolume(volumeModel.FilePath, volumeModel.Id, compressionMode);

            _logger.Info("[VolumeLoad] After _mediaLoaderService.LoadVolume");

            var effectiveStream = BufferIfNecessary(serverStream, compressionMode);

            var acquisitionInfoSource = _acquisitionInfoGateway.TryGetAcquisitionInfoSource(volumeModel);
            volumeModel.Load(acquisitionInfoSource, GetStream(compressionMode, effectiveStream));
        }

        public async Task LoadAsync(MediaBaseDto mediaBaseDto, IVolumeModel volumeModel, CancellationToken cancellationToken)
        {
            var compressionConfiguration = await _configuration.LoadGlobalConfigurationForAsync<MediaConfiguration>(cancellationToken).ConfigureAwait(false);

            var compressionMode = compressionConfiguration.CompressionMode;

            _logger.Info("[VolumeLoad] Before _mediaLoaderService.LoadVolume");

            // LoadVolume is blocking, so it runs on the thread pool. With Task.Run, the token only
            // stops work that has not started yet and does not interrupt a load already in
            // progress.
            var serverStream = await Task.Run(() => _volumeService.LoadVolume(mediaBaseDto.FilePath, volumeModel.Id, compressionMode), cancellationToken).ConfigureAwait(false);

            var effectiveStream = BufferIfNecessary(serverStream, compressionMode);

            var acquisitionInfoSource = _acquisitionInfoGateway.TryGetAcquisitionInfoSource(volumeModel);

            // The local function captures the mode and buffered stream, so the decoder is built
            // and consumed on the thread-pool thread that runs the model's Load.
            void LoadingAction()
            {
                volumeModel.Load(acquisitionInfoSource, GetStream(compressionMode, effectiveStream));
            }

            await Task.Run((Action) LoadingAction, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Any mode other than NoCompression is buffered, including modes that GetStream does not
        /// recognise. Such a stream is passed on still wrapped in the PreloadingStream but not
        /// decompressed.
        /// </summary>
        private Stream BufferIfNecessary(Stream serverStream, CompressionMode compressionMode)
        {
            if (compressionMode == CompressionMode.NoCompression)
            {
                _logger.Info("[VolumeLoad] No PreloadingStream");
                return serverStream;
            }

            _logger.Info("[VolumeLoad] Using PreloadingStream");
            return new PreloadingStream(serverStream, _preloadingStreamParameters);
        }

        private void DumpToFile(string fileName, MemoryStream ms)
        {
            // The stream is rewound before copying and again afterwards, so the caller can read
            // the MemoryStream from the start.
            ms.Position = 0;
            using (var fs = File.OpenWrite(fileName))
            {
                ms.CopyTo(fs);
            }

            ms.Position = 0;
        }

        /// <summary>
        /// Maps the mode to a decoder, checking the modes in order. For example,
        /// _3D_Volume_Compression_WMP wraps the stream in a DecompressVolumeStream driven by
        /// WmpBitmapDecoderStrategy, while an unmatched mode reaches the fallback.
        /// </summary>
        private Stream GetStream(CompressionMode compressionMode, Stream serverStream)
        {
            if (compressionMode == CompressionMode.NoCompression)
            {
                _logger.Info("[VolumeLoad] No decompression");
                return serverStream;
            }

            if (compressionMode == CompressionMode._3D_Volume_Compression_WMP)
            {
                _logger.Info("[VolumeLoad] Using WmpBitmapDecoderStrategy");
                return new DecompressVolumeStream(new WmpBitmapDecoderStrategy(serverStream));
            }
            
            if (compressionMode == CompressionMode._3D_Volume_Compression_ShiftEraseZeroes)
            {
                _logger.Info("[VolumeLoad] Using ShiftEraseZeroesDecompressionStrategy");
                return new DecompressVolumeStream(new ShiftEraseZeroesDecompressionStrategy(serverStream));
            }


            // An unmatched mode returns the stream undecoded and only logs it, with no exception.
            _logger.Info("[VolumeLoad] No decompression - FALLBACK!");
            return serverStream;
        }
    }
}
