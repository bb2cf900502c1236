/*
 * Loads a stored volume into an IVolumeModel, with the same steps in a blocking and an awaitable
 * form. Each form resolves the volume root path from the file path and type and reads the params
 * XML there. It then copies the file's chunks into a memory stream to extract acquisition info and
 * reads the compression mode from the global MediaConfiguration. It loads the volume stream with
 * that mode and builds a header from the same XML. GetStream wraps the stream in the matching
 * decompressor, and Migrate hands header, acquisition info and stream to the model.
 */
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage.MediaService;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using CompressionStream.Strategies;
using CompressionStream.Streams;

namespace Evvovik.MediaStorage.Load
{
    /// <summary>
    /// Provides functionality and logic for loading a volume from a Evvovik Storage server
    /// </summary>
    public class EvvovikVolumeLoader : IVolumeLoader
    {
        /// <summary>
        /// Set once in the constructor and shared by both load paths; the loader keeps no other
        /// state between calls.
        /// </summary>
        private readonly IChunkService _chunkService;
        private readonly IOwsCategorizedConfiguration _configuration;
        private readonly IVolumeService _volumeService;

        /// <inheritdoc />
        public EvvovikVolumeLoader(IVolumeService volumeService, IChunkService chunkService, IOwsCategorizedConfiguration configuration)
        {
            _chunkService = chunkService;
            _configuration = configuration;
            _volumeService = volumeService;
        }

        /// <summary>
        /// Supported File Type, at this time only volumes.
        /// </summary>
        public string SupportedFileType => "XG.Volume";

        /// <summary>
        /// Loads a volume synchronously
        /// </summary>
        /// <param name="volumeModel"></param>
        public void Load(IVolumeModel volumeModel)
        {
            // Get the volume root path.
            var volumeRootPath = (string)_volumeService.TryGetVolumeMainPath(volumeModel.FilePath, volumeModel.FileType);

            // Get volumeObj Params xml
            var xGFbpParamsXml = _volumeService.GetXGFbpParamsXml(volumeRootPath);

            // Load AcquisitionInfo from MemoryStream
            IAcquisitionInfoSource acInfoSource;
            // The chunk data is buffered in memory only while LoadAcquisitionInfo runs, and the
            // using block disposes the buffer once acInfoSource has been produced.
            using (var onlyAcqSpaceFasterStream = (MemoryStream)_chunkService.Load(volumeModel.FilePath).ToMemoryStream())
            {
                acInfoSource = ClientSideXGVolumeProcessing.LoadAcquisitionInfo(onlyAcqSpaceFasterStream, xGFbpParamsXml);
            }

            // Get the compression mode from the configuration.
            var compressionMode = _configuration.LoadGlobalConfigurationFor<MediaConfiguration>().CompressionMode;

            // Load Volume with added compression
            var volumeObj = _volumeService.LoadXGVolume(volumeRootPath, volumeModel.Id, compressionMode);

            // The header is derived from the same params XML that was read before the chunk load,
            // so header and acquisition info describe one volume.
            var vHeader = XGVolumeMetadata.BuildVolumeHeader(xGFbpParamsXml);

            // Decompress
            volumeObj = GetStream(compressionMode, volumeObj);

            // The model receives the wrapped stream, not the raw one, so reads through the model
            // see decompressed data.
            volumeModel.Migrate(vHeader, acInfoSource, volumeObj);
        }

        /// <inheritdoc />
        public async Task LoadAsync(MediaBaseDto mediaBaseDto, IVolumeModel volumeModel, CancellationToken cancellationToken)
        {
            // Get the volume root path.
            var volumeRootPath = (string)_volumeService.TryGetVolumeMainPath(mediaBaseDto.FilePath, mediaBaseDto.FileType);

            // Get volumeObj Params xml
            var xGFbpParamsXml = (string)_volumeService.GetXGFbpParamsXml(volumeRootPath);

            // Extract AcquisitionInfo
            IAcquisitionInfoSource acInfoSource;
            // The outer await fetches the chunk data and the inner await copies it into a memory
            // stream; ConfigureAwait(false) lets both continuations resume on any thread.
            using (var onlyAcqSpaceFasterStream = await (await _chunkService.LoadAsync(mediaBaseDto.FilePath, cancellationToken).ConfigureAwait(false)).ToMemoryStreamAsync().ConfigureAwait(false))
            {
                acInfoSource = (IAcquisitionInfoSource)ClientSideXGVolumeProcessing.LoadAcquisitionInfo(onlyAcqSpaceFasterStream, xGFbpParamsXml);
            }

            // Get the compression mode from the configuration.
            var compressionMode = (await _configuration.LoadGlobalConfigurationForAsync<MediaConfiguration>(cancellationToken)
                .ConfigureAwait(false)).CompressionMode;

            // Load Volume with added compression.
            var volumeObj = await Task.Run(() => _volumeService.LoadXGVolume(volumeRootPath, volumeModel.Id, compressionMode), cancellationToken);

            // The header is built after the volume load, as in Load, and uses the XML read at the
            // start.
            var vHeader = XGVolumeMetadata.BuildVolumeHeader(xGFbpParamsXml);

            // Decompress
            volumeObj = GetStream(compressionMode, volumeObj);

            volumeModel.Migrate(vHeader, acInfoSource, volumeObj);
        }

        /// <summary>
        /// Load a stream with the compression mode enum
        /// </summary>
        /// <param name="compressionMode"></param>
        /// <param name="serverStream"></param>
        private static Stream GetStream(CompressionMode compressionMode, Stream serverStream)
        {
            // The same mode is used for LoadXGVolume and for the wrapper, so the decompressor
            // matches how the stream was requested. For example, DeflateStream yields a
            // DecompressVolumeStream over ShiftEraseZeroesDecompressionStrategy.
            switch (compressionMode)
            {
                case CompressionMode.DontAggregateData:
                    {
                        // With no aggregation the server stream is passed through unchanged.
                        return serverStream;
                    }
                case CompressionMode.DeflateStream:
                    {
                        return new CompressionStream.Streams.DecompressVolumeStream(new ShiftEraseZeroesDecompressionStrategy(serverStream));
                    }
                case CompressionMode.WmpStreamStreamMemoryCollection:
                    {
                        return new CompressionStream.Streams.DecompressVolumeStream(new WmpBitmapDecoderStrategy(serverStream));
                    }
                // Any mode not listed also returns the raw stream, so no decompressor is applied.
                default:
                    {
                        return serverStream;
                    }
            }
        }
    }
}
