/*
 * Exposes a WCF service that stores volumes as DICOM files on a media share and streams stored
 * volumes back. Saving looks up the volume model by key, builds a DICOM header from it, fills a
 * writer with voxels from the upload stream and writes the file under the share. Loading returns a
 * stream over one DICOM file, or over the file set listed by an XG description, and can gzip it
 * while it is read. SaveVolume, LoadVolume and LoadXGVolume resolve caller paths through
 * CombineWithSharePath.
 */
using FreeImageAPI;
using ManagedDcmtkWrapper2;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Save;
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;

namespace Evvovik.MediaStorage.MediaService
{
    /// <summary>
    /// One instance serves every call and calls may run at the same time, so the fields are set
    /// only in the constructor and each method keeps its working state in locals.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class VolumeLoadSaveServiceFacade : IVolumeLoadSaveService
    {
        private readonly IMediaShare _mediaShare;
        private readonly XGVolumeRepository _xgVolumeRepository;
        private readonly AcquisitionInfoToDicomConverter _acquisitionInfoToDicomConverter;
        private readonly IMediaManager _mediaManager;

        public VolumeLoadSaveServiceFacade(IMediaShare mediaShare,
            AcquisitionInfoToDicomConverter acquisitionInfoToDicomConverter, IMediaManager mediaManager)
        {
            _mediaShare = mediaShare;
            _acquisitionInfoToDicomConverter = acquisitionInfoToDicomConverter;
            _mediaManager = mediaManager;
            // The XG repository is built over the same share, so main-path lookups resolve against
            // it.
            _xgVolumeRepository = new XGVolumeRepository(mediaShare);
        }

        public void SaveVolume(VolumeUploadMessage volumeUploadMessage)
        {
            var volume = _mediaManager.GetMediaModel<IVolumeModel>(volumeUploadMessage.Metadata.key);
            volume.RefreshMetadata();

            var dicomRawInfo = _acquisitionInfoToDicomConverter.ConvertToDicomRawInfo(volume, null, false, false);

            // More than 8 bits per voxel selects 16-bit storage; e.g. 512×512×100 at 12 bits gives
            // 26,214,400 ushort voxels, read as 52,428,800 bytes from the stream.
            var use16Bit = volume.BitsPerVoxel > 8;
            var volumeVoxelCount = volume.VoxelCountX * volume.VoxelCountY * volume.VoxelCountZ;

            var virtualPath = volumeUploadMessage.Metadata.virtualPath;
            var voxelData = volumeUploadMessage.VoxelData;

            var fullFile = CombineWithSharePath(virtualPath);

            using (var dcmWriter = new DicomWriter(dicomRawInfo.DicomHeader))
            {
                // A MemoryStream's bytes go to the writer unchanged and unsized, whatever the bit
                // depth; other streams are read into a buffer sized from the voxel count.
                if (voxelData is MemoryStream)
                {
                    var byteRawData = (voxelData as MemoryStream).ToArray();

                    dcmWriter.ByteRawData = byteRawData;
                }
                else
                {
                    if (use16Bit)
                    {
                        var uint16TargetBuffer = new ushort[volumeVoxelCount];
                        ReadIntoBuffer(voxelData, uint16TargetBuffer);
                        dcmWriter.UInt16Voxels = uint16TargetBuffer;
                    }
                    else
                    {
                        var byteRawData = new byte[volumeVoxelCount];
                        ReadIntoBuffer(voxelData, byteRawData);
                        dcmWriter.ByteRawData = byteRawData;
                    }
                }

                // Creates the target folder first, so saving into a new sub-path does not fail.
                var targetDir = Path.GetDirectoryName(fullFile);
                if (!Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }

                Console.WriteLine(dcmWriter.SaveToFile(fullFile));
            }
        }

        /// <summary>
        /// Copies the stream from its current position into a primitive array in chunks of up to
        /// 64000 bytes, advancing a byte offset, until Read returns 0. If the stream holds more
        /// bytes than the array, Buffer.BlockCopy throws ArgumentException; if fewer, the rest
        /// stays zero.
        /// </summary>
        private static void ReadIntoBuffer(System.IO.Stream voxelData, Array ushortTargetBuffer)
        {
            int voxelArrayOffset = 0;
            var stagingBuffer = new byte[64000];
            var totalRead = 0;

            do
            {
                var read = voxelData.Read(stagingBuffer, 0, stagingBuffer.Length);
                totalRead = Math.Min(stagingBuffer.Length, read);
                Buffer.BlockCopy(stagingBuffer, 0, ushortTargetBuffer, voxelArrayOffset, totalRead);
                voxelArrayOffset += totalRead;

            } while (voxelData.CanRead && totalRead > 0);
        }

        public Stream LoadVolume(string virtualPath, bool compress)
        {
            // The reader is returned as it is, or wrapped so that gzip compression happens while
            // the caller reads.
            var result = new StreamedDcmReader(CombineWithSharePath(virtualPath));
            if (!compress)
            {
                return result;
            }

            return new GZipOnTheFlyCompressionStream(result);
        }

        /// <summary>
        /// Returns the joined path, not normalized, after checking that its full form lies inside
        /// the share; an empty share path uses the current directory as the base. E.g. share
        /// \\srv\media with ..\other\a.dcm resolves to \\srv\other\a.dcm, which lacks the prefix
        /// \\srv\media\, so UnauthorizedAccessException is thrown.
        /// </summary>
        private string CombineWithSharePath(string virtualPath)
        {
            var sharePath = _mediaShare.UncPath;
            var combined = Path.Combine(sharePath, virtualPath);
            var baseFull = string.IsNullOrEmpty(sharePath)
                ? Directory.GetCurrentDirectory()
                : Path.GetFullPath(sharePath);
            // The trailing separator keeps a sibling such as \\srv\media2 from matching
            // \\srv\media.
            var basePrefix = baseFull.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(combined);
            if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The path lies outside the media share.");
            }

            return combined;
        }

        public string TryGetVolumeMainPath(string virtualPath, string fileType)
        {
            return _xgVolumeRepository.TryGetVolumeMainPath(virtualPath, fileType);
        }

        public Stream LoadXGVolume(string volumePath, bool compress)
        {
            var files = ServerSideXGVolumeProcessing.ParseDescXml(CombineWithSharePath(volumePath));
            // Whether the set is compressed is judged from the first listed file alone; an empty
            // list makes First throw InvalidOperationException.
            var isCompressed = ServerSideXGVolumeProcessing.IsCompressed(files.First());
            var mfs = new MultiFileStream(files, isCompressed);
            if (!compress)
            {
                return mfs;
            }

            return new GZipOnTheFlyCompressionStream(mfs);
        }

        public string GetXGFbpParamsXml(string volumePath)
        {
            return ServerSideXGVolumeProcessing.GetFbpParamsXml(volumePath);
        }
    }
}
