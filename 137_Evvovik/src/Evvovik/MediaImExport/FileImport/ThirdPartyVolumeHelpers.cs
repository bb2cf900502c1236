/*
 * Turns a MediaDescription from a third-party volume reader into a MediaInfo that describes the
 * volume and can load it later. The header, preview, patient data, acquisition time, byte length
 * and hash are all computed up front from the description. Voxel data is read only when one of two
 * delegates runs: the CreateImportedMediaModel callback or LoadThirdPartyVolume. Both delegates
 * share the captured `volume` variable, so whichever runs first calls LoadVolume and later calls
 * reuse that model. TryCombineDateAndTime merges DICOM date and time values that were parsed
 * separately.
 */
using System;
using ManagedDcmtkWrapper2;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Cryptography;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;

namespace Evvovik.MediaImExport.FileImport
{
    public static class ThirdPartyVolumeHelpers
    {
        public static MediaInfo ToMediaInfo(this ThirdPartyReader thirdPartyReader, MediaDescription description)
        {
            // TryGetVoxelSize is called three times with the same arguments, and elements 0, 1 and
            // 2 supply the X, Y and Z voxel sizes; the voxel counts are cast to int for the
            // header.
            var volumeHeader = new VolumeHeader(
                            (int) description.VoxelCountX,
                            (int) description.VoxelCountY,
                            (int) description.VoxelCountZ,
                            DicomReaderVoxelExtensions.TryGetVoxelSize(null, description.PixelSpacing,
                                description.ImagerPixelSpacing, description.SliceThickness)[0],
                            DicomReaderVoxelExtensions.TryGetVoxelSize(null, description.PixelSpacing,
                                description.ImagerPixelSpacing, description.SliceThickness)[1],
                            DicomReaderVoxelExtensions.TryGetVoxelSize(null, description.PixelSpacing,
                                description.ImagerPixelSpacing, description.SliceThickness)[2],
                            description.BitsPerVoxel,
                            description.DataBitsPerVoxel);

            // Both delegates below capture this variable; null means the voxel data has not been
            // read yet.
            IVolumeModel volume = null;

            // The preview is built from the middle slice alone, using only the in-plane dimensions
            // and bit depths.
            var treePreview = CommonImportExportTools.ComputePreview(description.MiddleSlice,
                description.VoxelCountX,
                description.VoxelCountY,
                description.BitsPerVoxel,
                description.DataBitsPerVoxel);

            DicomTools.PatientName decomposeDicomPatient = DicomTools.DecomposeDicomPatient(description.PatientName);
            // Birthdate stays null whenever the parsed date is null; the birth time is added only
            // when it parses too.
            DateTime? birthdate = TryCombineDateAndTime(DicomVRConverter.ParseDicomDate(description.PatientBirthdate),
                DicomVRConverter.ParseDicomTime(description.PatientBirthtime));
            Sex sex;
            // Only the exact strings "M" and "F" are mapped; null, lowercase or any other value
            // falls to Undiscretionary.
            switch (description.PatientSex)
            {
                case "M":
                    sex = Sex.Male;
                    break;
                case "F":
                    sex = Sex.Female;
                    break;
                default:
                    sex = Sex.Undiscretionary;
                    break;
            }

            var patientInfo = new PatientImportInfo(
                decomposeDicomPatient.FirstName,
                decomposeDicomPatient.LastName,
                birthdate,
                sex);


            // A combined DICOM date-time value is preferred; only when it parses to null are the
            // separate date and time tags combined.
            DateTime? acquisitionDateTime = DicomVRConverter.ParseDicomDateTime(description.AcquisitionDateTime)
                                            ?? TryCombineDateAndTime(DicomVRConverter.ParseDicomDate(description.AcquisitionDate),
                                                DicomVRConverter.ParseDicomTime(description.AcquisitionTime));

            // One byte per voxel at 8 bits and two otherwise, e.g. 512 x 512 x 400 voxels at 16
            // bits gives 209,715,200 bytes.
            long length = description.VoxelCountX * description.VoxelCountY * description.VoxelCountZ *
                          (description.BitsPerVoxel == 8 ? 1 : 2);
            // The hash covers only the middle slice and is passed both to MediaInfo and to the
            // volume import.
            string importHash = HashingAlgorithm.ComputeHash(description.MiddleSlice);

            var importInfo = new MediaInfo(
                new MediaInfo.CreateImportedMediaModel((IMediaFactory mediafactory, Func<IProgressSequence> progresssequencefactory, INewMediaBaseModel parent) =>
                {
                    // Loads the volume lazily, so repeated calls reuse the first loaded model.
                    if (volume == null)
                    {
                        volume = LoadVolume(thirdPartyReader,
                            mediafactory,
                            volumeHeader,
                            description.orderedSlicePaths,
                            acquisitionDateTime,
                            importHash);
                    }

                    // A volume tree is built around the shared volume on every call, even when the
                    // volume was already loaded.
                    return CommonImportExportTools.LoadVolumeTree(mediafactory, volume);
                }),
                description.Filepath,
                "XRay3D.Volume.3rdParty",
                acquisitionDateTime,
                length,
                importHash,
                treePreview,
                patientInfo,
                false) {
                // Returns the bare volume model rather than a tree, but fills the same shared
                // variable as the callback above.
                LoadThirdPartyVolume = (mediaFactory, progressSequenceFactory) =>
                {
                    if (volume == null)
                    {
                        volume = LoadVolume(thirdPartyReader,
                            mediaFactory,
                            volumeHeader,
                            description.orderedSlicePaths,
                            acquisitionDateTime,
                            importHash);
                    }
                    
                    return volume;
                }
            };




            return importInfo;


        }

        /// <summary>
        /// Reads the slices in the given order through the reader, imports them into a new
        /// "XRay3D.Volume.3rdParty" model with the acquisition time and hash, and marks the model
        /// as initial and loaded.
        /// </summary>
        private static IVolumeModel LoadVolume(ThirdPartyReader thirdPartyReader, IMediaFactory mediaFactory, VolumeHeader volumeHeader, string[] orderedSlicePaths, DateTime? acquisitionDateTime, string importHash)
        {
            // Rounds bits up to whole bytes: 8 bits gives 1 byte, while 12 or 16 bits give 2.
            int voxelSizeInByte = (volumeHeader.BitsPerVoxel + 7) / 8;
            // This is the byte size of one X-by-Y slice, not of the whole volume.
            int bufferLength = volumeHeader.VoxelCountX * volumeHeader.VoxelCountY * voxelSizeInByte;
            var volumebytes = thirdPartyReader.LoadVolume(orderedSlicePaths, bufferLength);

            var acquisitioninfo = new Evvovik.MediaStorage.AcquisitionInfoSource(new AcquisitionInfoS42() { AcquisitionDateTime = acquisitionDateTime });
            var volume = mediaFactory.CreateMediaModel<IVolumeModel>("XRay3D.Volume.3rdParty");

            volume.Import(volumeHeader, acquisitioninfo, volumebytes, true,
                importHash);

            // The flags are set only after Import has returned.
            volume.IsInitial = true;
            volume.IsLoaded = true;

            return volume;
        }

        /// <summary>
        /// A null date yields null even when a time exists; otherwise the time's TimeOfDay is added
        /// to the date as given, e.g. a date at midnight plus 14:30:00 becomes that day at 14:30.
        /// </summary>
        private static DateTime? TryCombineDateAndTime(DateTime? dateTag, DateTime? timeTag)
        {
            if (dateTag == null) return null;
            if (timeTag != null)
            {
                var time = timeTag.Value.TimeOfDay;
                return dateTag + time;
            }

            return dateTag;
        }
    }
}
