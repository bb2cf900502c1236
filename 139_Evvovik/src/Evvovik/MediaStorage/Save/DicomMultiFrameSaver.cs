/*
 * Persists volume models and builds multi-frame DICOM from them. Save packages the voxel bytes
 * with the virtual path and uses the volume id as the key. It stores external acquisition metadata
 * through the gateway, then hands the message to the volume service.
 * BuildMultiFrameStreamFromVolume is a separate path: it asks the converter for a DICOM writer
 * prefilled from the volume, attaches the contiguous voxel buffer and returns the encoded DICOM in
 * memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage.Save
{
    public class DicomMultiFrameSaver : IVolumeSaver
    {
        private readonly AcquisitionInfoGateway _acquisitionInfoGateway;
        private readonly AcquisitionInfoToDicomConverter _acquisitionInfoToDicomConverter;
        private readonly IVolumeService _volumeService;

        public DicomMultiFrameSaver(AcquisitionInfoGateway acquisitionInfoGateway, AcquisitionInfoToDicomConverter acquisitionInfoToDicomConverter, IVolumeService volumeService)
        {
            _acquisitionInfoGateway = acquisitionInfoGateway;
            _acquisitionInfoToDicomConverter = acquisitionInfoToDicomConverter;
            _volumeService = volumeService;
        }

        public string SupportedFileType => "DICOM.MultiFrame";

        public void Save(string virtualPath, IVolumeModel volumeModel)
        {
            VolumeUploadMessage volumeUploadMessage = new VolumeUploadMessage
            {
                Metadata = new FileMetaData
                {
                    virtualPath = virtualPath,
                    key = volumeModel.Id
                },
                VoxelData = GetVoxelStream(volumeModel)
            };

            _acquisitionInfoGateway.SaveExternalMetadata(volumeModel);
            _volumeService.SaveVolume(volumeUploadMessage);
        }
        
        private static Stream GetVoxelStream(IVolumeModel volumeModel)
        {
            byte[][] chunkBuffers = volumeModel.GetChunkBuffers();

            // A single chunk is wrapped directly as a read-only MemoryStream over its own array,
            // without copying, and publiclyVisible lets readers call GetBuffer. Several chunks are
            // passed to MultiBufferStream as they are.
            if (chunkBuffers.Length == 1)
                return new MemoryStream(chunkBuffers.Single(), 0, chunkBuffers.Single().Length, writable: false, publiclyVisible: true);

            return new MultiBufferStream(chunkBuffers);
        }

        public MemoryStream BuildMultiFrameStreamFromVolume(IVolumeModel volumeModel, bool isRescue)
        {
            MemoryStream result;
            DicomWriter dicomWriter = _acquisitionInfoToDicomConverter.ConvertToDicomRawInfo(volumeModel, isRescue);

            try
            {
                byte[] continuousVolumeBuffer = volumeModel.GetContinuousVolumeBuffer();

                // Voxel depth picks the writer property: 8 bits or fewer uses ByteRawData, 9 to 16
                // bits (for example 12) uses UInt16RawData, and a deeper volume sets neither.
                if (volumeModel.BitsPerVoxel <= 8)
                {
                    dicomWriter.ByteRawData = continuousVolumeBuffer;
                }
                else
                {
                    if (volumeModel.BitsPerVoxel <= 16)
                        dicomWriter.UInt16RawData = continuousVolumeBuffer;
                }

                result = (MemoryStream)dicomWriter.SaveToStream();
            }
            finally
            {
                // Runs on both success and failure, so the writer is disposed after the stream has
                // been produced or after any exception.
                dicomWriter?.Dispose();
            }
            return result;
        }
    }
}
