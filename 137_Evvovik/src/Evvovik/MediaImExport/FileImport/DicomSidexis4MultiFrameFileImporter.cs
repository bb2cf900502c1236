/*
 * Recognizes multi-frame MONOCHROME2 DICOM files whose manufacturer starts with EVVOVIK and
 * describes each one as a single XRay3D.Volume media entry. TryGatherMedia delegates to
 * TryGetMediaInfo, which runs its checks in order and returns null at the first failure so other
 * importers may take the file. On success it computes size, SHA1 hash, preview and patient data
 * right away, but defers the volume import to a delegate stored in the MediaInfo. That delegate
 * later calls ImportXRay3DVolume, which opens the file a second time and builds the volume model.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Cryptography;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaImExport.FileImport
{
    /// <summary>
    /// this file importer will support the different multi frame dicom format from sidexis 4
    /// </summary>
    public class DicomSidexis4MultiFrameFileImporter : IMediaFileImporter
    {
        public bool CanFilesBeDirectoryMonitored => true;

        public List<string> GetSupportedFileExtensions()
        {
            return [".dcm"];
        }

        public IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider)
        {
            var mediaInfo = TryGetMediaInfo(streamProvider);
            // A null MediaInfo means the file was not recognized; otherwise it becomes the only
            // entry of a single-item source.
            return mediaInfo != null ? new SingleMediaInfoSource(mediaInfo) : null;
        }

        /// <summary>
        /// Returns null when the file is not a multi-frame MONOCHROME2 DICOM, is not from a maker
        /// whose name starts with EVVOVIK, or has no volume header, so other importers can try it.
        /// </summary>
        internal static MediaInfo TryGetMediaInfo(IStreamProvider streamProvider)
        {
            using var dicomReader = new DicomReader(streamProvider.Filepath);
            if (!IsDicomMultiframe(dicomReader))
                return null;
            if (!IsEvvovikMedia(dicomReader))
            {
                return null;
            }

            long dataSize;
            string hash;
            DateTime? aquisitionTime;
            // Null here means the multi-frame data could not be turned into a volume header, which
            // also rejects the file.
            var optVolumeHeader = dicomReader.TryBuildVolumeHeaderFromMultiframe();
            if (optVolumeHeader == null)
            {
                return null;
            }

            var volumeHeader = optVolumeHeader.Value;

            // The delegate runs only when the caller asks for the model, after this method's
            // reader has been disposed by its using declaration, which is why ImportXRay3DVolume
            // opens its own reader on the same path.
            MediaInfo.CreateImportedMediaModel createImportedMediaModel = (manager, progressSequenceFactory, parent) =>
            {
                var volume = ImportXRay3DVolume(volumeHeader, streamProvider, manager);
                return CommonImportExportTools.LoadVolumeTree(manager, volume);
            };
            PreviewImageImportInfo preview;
            var rawData = dicomReader.ByteRawDataSlicesAt();
            aquisitionTime = dicomReader.AcquisitionDateTime();
            // Byte count of the voxel data, with one byte per voxel at 8 bits and two otherwise:
            // 512 x 512 x 400 voxels at 16 bits gives 512*512*400*2 = 209,715,200.
            dataSize = volumeHeader.VoxelCountX * volumeHeader.VoxelCountY * volumeHeader.VoxelCountZ * (((int)volumeHeader.BitsPerVoxel == 8) ? 1 : 2);
            // The hash and the preview are both computed from the same raw slice data.
            hash = HashingAlgorithm.ComputeHash(rawData, HashingAlgorithm.HashAlgorithmType.SHA1);
            preview = CommonImportExportTools.ComputePreview(rawData, volumeHeader.VoxelCountX, volumeHeader.VoxelCountY, volumeHeader.BitsPerVoxel, volumeHeader.DataBitsPerVoxel);

            PatientImportInfo? patientInfo = CommonImportExportTools.GetPatientInfoNoFilter(dicomReader);
            return new MediaInfo(createImportedMediaModel, streamProvider.Filepath, "XRay3D.Volume", 
                aquisitionTime, dataSize, hash, preview, patientInfo, false);
        }

        private static bool IsDicomMultiframe(DicomReader dicomReader)
        {
            if (!dicomReader.IsDicomFile())
            {
                return false;
            }

            var imageinfo = dicomReader.DicomImaging;
            // A file with one frame or none is rejected here.
            var isMultiframeFile = (imageinfo.NumberOfFrames > 1);
            if (!isMultiframeFile)
            {
                return false;
            }

            // The photometric string must equal the enum name exactly, with case taken into
            // account.
            if (imageinfo.PhotometricInterpretation != DicomImagingGroup.Photometric_Interpretation.MONOCHROME2.ToString())
            {
                return false;
            }

            return true;
        }

        private static bool IsEvvovikMedia(DicomReader dicomReader)
        {
            var manufacturer = dicomReader.DicomMediaInfo.Manufacturer;
            // The match ignores case and accepts any manufacturer text starting with EVVOVIK; a
            // missing manufacturer rejects the file.
            return manufacturer != null && manufacturer.ToUpperInvariant().StartsWith("EVVOVIK");
        }

        private static IVolumeModel ImportXRay3DVolume(VolumeHeader volumeHeader, IStreamProvider streamprovider, IMediaFactory mediaFactory)
        {
            // The reader from TryGetMediaInfo is already disposed when this runs, so a fresh one
            // is opened; its header buffer is stored as acquisition info next to the voxel data.
            using var dicomReader = new DicomReader(streamprovider.Filepath);
            var rawInfo = new AcquisitionInfoSource(new DicomRawInfo
            {
                DicomHeader = dicomReader.GetHeaderBuffer()
            });
            var volume = mediaFactory.CreateMediaModel<IVolumeModel>("XRay3D.Volume");
            volume.Import(volumeHeader, rawInfo, dicomReader.ByteRawData(),
                anonymize: true);
            volume.IsInitial = true;
            return volume;
        }
    }
}
