/*
 * Fills a DicomWriter with the attributes of a multi-frame volume image built from an
 * IVolumeModel. CreateStandardDicomModules writes the shared functional group once. It then writes
 * one per-frame functional group for each Z slice, then the pixel description, and finally the
 * dimension organization that tells readers how to index frames. Frames are indexed by a stack ID
 * and an in-stack position, so each frame's DimensionIndexValues "1\n" must keep the same order as
 * the two Dimension Index Sequence items. Decimal values pass through Limit16 so they fit in 16
 * characters, and Tag and SequenceGroup build the key/value items the writer takes.
 */
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using System.Linq;
using System.Windows.Media.Media3D;
using DicomFileWrapper;


namespace Evvovik.MediaStorage.Tools
{
    public abstract class DicomModuleWriterVolume
    {
        public static void CreateStandardDicomModules(DicomWriter dicomWriter, IVolumeModel volumeModel)
        {
            VolumeHeader volumeHeader = volumeModel.Header.Value;

            // The shared group gets one item holding values such as voxel spacing; the per-frame
            // group gets one item per slice, numbered from 0, holding values such as slice
            // position.
            SetSharedFunctionalGroup(dicomWriter, volumeHeader);
            SetPerFrameFunctionalGroup(dicomWriter, volumeHeader, volumeModel);

            // Pixels are described as unsigned, single-sample grayscale with zero shown as black
            // (MONOCHROME2).
            dicomWriter.DicomImaging.PixelRepresentation = 0;
            dicomWriter.DicomImaging.SamplesPerPixel = 1;
            dicomWriter.DicomImaging.PhotometricInterpretation = "MONOCHROME2";
            // Voxel counts are cast to ushort, so in unchecked arithmetic a count above 65535
            // keeps only its low 16 bits; NumberOfFrames comes from the same VoxelCountZ that
            // drives the per-frame loop, so the frame count matches the per-frame items.
            dicomWriter.DicomImaging.Columns = (ushort)volumeHeader.VoxelCountX;
            dicomWriter.DicomImaging.Rows = (ushort)volumeHeader.VoxelCountY;
            dicomWriter.DicomImaging.NumberOfFrames = (ushort)volumeHeader.VoxelCountZ;
            dicomWriter.DicomImaging.BitsAllocated = (ushort)volumeHeader.BitsPerVoxel;
            dicomWriter.DicomImaging.BitsStored = (ushort)volumeHeader.DataBitsPerVoxel;
            // HighBit is the top stored bit counted from zero, e.g. 12 stored bits give HighBit
            // 11.
            dicomWriter.DicomImaging.HighBit = (ushort)(volumeHeader.DataBitsPerVoxel - 1);
            dicomWriter.SetStringValue(0x0008, 0x0008, "ORIGINAL\\PRIMARY\\VOLUME\\NONE");
            dicomWriter.DicomDxImage.BurnedInAnnotation = "NO";
            dicomWriter.DicomDxImage.LossyImageCompression = "00";
            dicomWriter.SetStringValue(0x0008, 0x9205, "MONOCHROME");
            dicomWriter.SetStringValue(0x0008, 0x9206, "VOLUME");
            dicomWriter.SetStringValue(0x0008, 0x9207, "NONE");
            dicomWriter.SetStringValue(0x0018, 0x9004, "PRODUCT");

            // Dimension Organization Sequence
            DicomTag[] dimOrganisationSequence = new[]
            {
                Tag("DimensionOrganizationUID", DicomModuleWriterGeneral.BaseUid())
            };
            dicomWriter.SetDcmSequence(0x0020, 0x9221, 0, dimOrganisationSequence);

            // Dimension Index Sequence: stack id and in-stack position
            DicomTag[] stackIdIndex = new[]
            {
                Tag("DimensionOrganizationUID", DicomModuleWriterGeneral.BaseUid()),
                Tag("DimensionIndexPointer", "(0020,9056)"),
                Tag("FunctionalGroupPointer", "(0020,9111)")
            };
            // Item 0 indexes frames by stack ID and item 1 by in-stack position, both read from
            // the per-frame Frame Content group; this order matches the two numbers in each
            // frame's DimensionIndexValues.
            dicomWriter.SetDcmSequence(0x0020, 0x9222, 0, stackIdIndex);

            DicomTag[] inStackPositionIndex = new[]
            {
                Tag("DimensionOrganizationUID", DicomModuleWriterGeneral.BaseUid()),
                Tag("DimensionIndexPointer", "(0020,9057)"),
                Tag("FunctionalGroupPointer", "(0020,9111)")
            };
            dicomWriter.SetDcmSequence(0x0020, 0x9222, 1, inStackPositionIndex);
        }

        private static void SetPerFrameFunctionalGroup(DicomWriter dicomWriter, VolumeHeader volumeHeader, IVolumeModel volumeModel)
        {
            // Without volume-specific spatial information the volume is placed at (0,0,0).
            var origin = volumeModel.AcquisitionInfo.VolumeSpecific?.SpatialInformation?.Origin ?? new Vector3D(0, 0, 0);
            string imagePosition;
            string decimalXray;
            string intFPS;

            // The explicit cast throws InvalidCastException if General is not an
            // IGeneralAcquisitionInfo.
            var volumeModelAcquisition = (IGeneralAcquisitionInfo)volumeModel.AcquisitionInfo.General;
            var acquisitionDateTime = volumeModelAcquisition.AcquisitionDateTime;
            // A missing acquisition time, or a null result from the converter, becomes an empty
            // string, as a missing exposure time does below; the same values are repeated in every
            // frame.
            var timeToAcquisition = (acquisitionDateTime.HasValue ? DicomVRConverter.GenerateDicomDateTime(acquisitionDateTime.Value) : null) ?? string.Empty;
            intFPS = volumeModelAcquisition.ExposureTime?.ToString(System.Globalization.CultureInfo.InvariantCulture);

            if (intFPS == null)
            {
                intFPS = string.Empty;
            }


            for (int i = 0; i < volumeHeader.VoxelCountZ; i++)
            {
                // Only Z advances per slice: with origin Z 10 and VoxelSizeZ 0.5, frame i = 3 gets
                // Z 11.5, while X and Y stay at the origin.
                imagePosition = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}\\{1}\\{2}", Limit16(origin.X), Limit16(origin.Y), Limit16(origin.Z + i * volumeHeader.VoxelSizeZ));
                // In-stack positions count from 1 while sequence items count from 0, so frame 0
                // gets position "1" and DimensionIndexValues "1\1".
                decimalXray = string.Format("{0}", i + 1);

                var perFrameGroups = new SequenceGroup[2]
                {
                    SequenceGroup("FrameContentSequence", new DicomTag[6]
                        {
                            Tag("FrameAcquisitionDateTime", timeToAcquisition),
                            Tag("FrameReferenceDateTime", timeToAcquisition),
                            Tag("FrameAcquisitionDuration", intFPS),
                            Tag("StackID", "1"),
                            Tag("InStackPositionNumber", decimalXray),
                            Tag("DimensionIndexValues", "1\\" + decimalXray)
                        }),
                    SequenceGroup("PlanePositionSequence", new DicomFileWrapper.DicomTag[1]
                        {
                            Tag("ImagePositionPatient", imagePosition)
                        })
                };
                dicomWriter.SetDcmSequence(0x5200, 0x9230, i, perFrameGroups.ToArray());

            }
        }

        private static void SetSharedFunctionalGroup(DicomWriter dicomWriter, VolumeHeader volumeHeader)
        {
            var groups = new SequenceGroup[5]
            {
                SequenceGroup("PixelMeasuresSequence", new DicomTag[2]
                    {
                        Tag("PixelSpacing", Limit16(volumeHeader.VoxelSizeX) + "\\" + Limit16(volumeHeader.VoxelSizeY)),
                        Tag("SliceThickness", Limit16(volumeHeader.VoxelSizeZ))
                    }),
                SequenceGroup("PlaneOrientationSequence",  new DicomTag[1]
                    {
                        Tag("ImageOrientationPatient", "1\\0\\0" + "\\0\\1\\0")
                    }),
                SequenceGroup("FrameAnatomySequence", new DicomTag[2]
                    {
                        Tag("CodingSchemeDesignator", "SNM3"),
                        Tag("FrameLaterality", "B")
                    }),
                SequenceGroup("FrameVOILUTSequence", new DicomTag[2]
                    {
                        Tag("WindowCenter", "1024"),
                        Tag("WindowWidth", "4096")
                    }),
                SequenceGroup("XRay3DFrameTypeSequence", new DicomTag[4]
                    {
                        Tag("FrameType", "DERIVED\\PRIMARY\\VOLUME\\NONE"),
                        Tag("PixelPresentation", "MONOCHROME"),
                        Tag("VolumetricProperties", "VOLUME"),
                        Tag("VolumeBasedCalculationTechnique", "NONE")
                    })
            };


            // All five groups go into item 0, as these values apply to every frame.
            dicomWriter.SetDcmSequence(0x5200, 0x9229, 0, groups);
        }

        #region Limit ulottuvuus alle 16
        /// <summary>
        /// Returns the invariant-culture text of number in at most 16 characters, the length limit
        /// of a DICOM decimal string; e.g. 0.1 + 0.2 prints as "0.30000000000000004" (19
        /// characters), and the G15 retry yields "0.3".
        /// </summary>
        private static string Limit16(double number)
        {
            // Longer values are rounded to fewer significant digits until they fit, so an
            // exponent such as the "E-05" in "1.2345678901234567E-05" is kept intact.
            var final = number.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (final.Length <= 16)
                return final;

            for (int precision = 15; precision > 0; precision--)
            {
                var shorter = number.ToString("G" + precision, System.Globalization.CultureInfo.InvariantCulture);
                if (shorter.Length <= 16)
                    return shorter;
            }

            // If even one significant digit does not fit, the plain text is cut to its first 16
            // characters.
            return final.Substring(0, 16);
        }
        #endregion Limit ulottuvuus alle 16

        #region Uteliaat haukut TAGIT/Sekvenssit
        /// <summary>
        /// Builds the key/value item handed to SetDcmSequence, with the attribute keyword as
        /// written by the callers as its key.
        /// </summary>
        private static DicomTag Tag(string key, string value)
        {
            DicomTag result = default(DicomTag);
            result.Key = key;
            result.Value = value;
            return result;
        }

        /// <summary>
        /// Groups tag items under a sequence keyword; params lets callers pass the tags inline or
        /// as an array.
        /// </summary>
        private static SequenceGroup SequenceGroup(string key, params DicomTag[] values)
        {
            SequenceGroup result = default(SequenceGroup);
            result.Key = key;
            result.Values = values;
            return result;
        }

        #endregion Uteliaat haukut TAGIT/Sekvenssit
    }
}
