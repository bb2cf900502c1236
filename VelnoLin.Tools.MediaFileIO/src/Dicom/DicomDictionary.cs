using System.Collections.Generic;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>
    /// The part of the DICOM data dictionary this program reads and writes: the VR of each tag and the
    /// tag of each keyword used in sequence items.
    /// </summary>
    internal static class DicomDictionary
    {
        /// <summary>
        /// VRs is keyed by DicomDataset.Key, and Keywords maps each keyword to that same key.
        /// </summary>
        private static readonly Dictionary<uint, string> VRs = new Dictionary<uint, string>();
        private static readonly Dictionary<string, uint> Keywords = new Dictionary<string, uint>();

        /// <summary>
        /// Filled once before first use and only read afterwards, so the order of the entries does
        /// not matter.
        /// </summary>
        static DicomDictionary()
        {
            // Group 0002 entries have no keyword: GetTag cannot resolve them, and they only supply
            // the VR.
            Add(0x0002, 0x0000, "UL", null);
            Add(0x0002, 0x0001, "OB", null);
            Add(0x0002, 0x0002, "UI", null);
            Add(0x0002, 0x0003, "UI", null);
            Add(0x0002, 0x0010, "UI", null);
            Add(0x0002, 0x0012, "UI", null);
            Add(0x0004, 0x1220, "SQ", "DirectoryRecordSequence");
            Add(0x0004, 0x1430, "CS", null);
            Add(0x0004, 0x1500, "CS", null);
            Add(0x0008, 0x0008, "CS", "ImageType");
            Add(0x0008, 0x0016, "UI", "SOPClassUID");
            Add(0x0008, 0x0018, "UI", "SOPInstanceUID");
            Add(0x0008, 0x0020, "DA", "StudyDate");
            Add(0x0008, 0x0023, "DA", "ContentDate");
            Add(0x0008, 0x002A, "DT", "AcquisitionDateTime");
            Add(0x0008, 0x0030, "TM", "StudyTime");
            Add(0x0008, 0x0033, "TM", "ContentTime");
            Add(0x0008, 0x0050, "SH", "AccessionNumber");
            Add(0x0008, 0x0060, "CS", "Modality");
            Add(0x0008, 0x0068, "CS", "PresentationIntentType");
            Add(0x0008, 0x0070, "LO", "Manufacturer");
            Add(0x0008, 0x0080, "LO", "InstitutionName");
            Add(0x0008, 0x0090, "PN", "ReferringPhysicianName");
            Add(0x0008, 0x0100, "SH", "CodeValue");
            Add(0x0008, 0x1115, "SQ", "ReferencedSeriesSequence");
            Add(0x0008, 0x0102, "SH", "CodingSchemeDesignator");
            Add(0x0008, 0x0104, "LO", "CodeMeaning");
            Add(0x0008, 0x1010, "SH", "StationName");
            Add(0x0008, 0x1090, "LO", "ManufacturerModelName");
            Add(0x0008, 0x2111, "ST", "DerivationDescription");
            Add(0x0008, 0x2218, "SQ", "AnatomicRegionSequence");
            Add(0x0008, 0x2228, "SQ", "PrimaryAnatomicStructureSequence");
            Add(0x0008, 0x9007, "CS", "FrameType");
            Add(0x0008, 0x9205, "CS", "PixelPresentation");
            Add(0x0008, 0x9206, "CS", "VolumetricProperties");
            Add(0x0008, 0x9207, "CS", "VolumeBasedCalculationTechnique");
            Add(0x0010, 0x0010, "PN", "PatientName");
            Add(0x0010, 0x0020, "LO", "PatientID");
            Add(0x0010, 0x0030, "DA", "PatientBirthDate");
            Add(0x0010, 0x0032, "TM", "PatientBirthTime");
            Add(0x0010, 0x0040, "CS", "PatientSex");
            Add(0x0018, 0x0050, "DS", "SliceThickness");
            Add(0x0018, 0x0060, "DS", "KVP");
            Add(0x0018, 0x1000, "LO", "DeviceSerialNumber");
            Add(0x0018, 0x1020, "LO", "SoftwareVersions");
            Add(0x0018, 0x1150, "IS", "ExposureTime");
            Add(0x0018, 0x1151, "IS", "XRayTubeCurrent");
            Add(0x0018, 0x115E, "DS", "ImageAndFluoroscopyAreaDoseProduct");
            Add(0x0018, 0x1164, "DS", "ImagerPixelSpacing");
            Add(0x0018, 0x1508, "CS", "PositionerType");
            Add(0x0018, 0x5100, "CS", "PatientPosition");
            Add(0x0018, 0x7004, "CS", "DetectorType");
            Add(0x0018, 0x9004, "CS", "ContentQualification");
            Add(0x0018, 0x9074, "DT", "FrameAcquisitionDateTime");
            Add(0x0018, 0x9151, "DT", "FrameReferenceDateTime");
            Add(0x0018, 0x9220, "FD", "FrameAcquisitionDuration");
            Add(0x0020, 0x000D, "UI", "StudyInstanceUID");
            Add(0x0020, 0x000E, "UI", "SeriesInstanceUID");
            Add(0x0020, 0x0010, "SH", "StudyID");
            Add(0x0020, 0x0011, "IS", "SeriesNumber");
            Add(0x0020, 0x0013, "IS", "InstanceNumber");
            Add(0x0020, 0x0020, "CS", "PatientOrientation");
            Add(0x0020, 0x0032, "DS", "ImagePositionPatient");
            Add(0x0020, 0x0037, "DS", "ImageOrientationPatient");
            Add(0x0020, 0x0052, "UI", "FrameOfReferenceUID");
            Add(0x0020, 0x0060, "CS", "Laterality");
            Add(0x0020, 0x0062, "CS", "ImageLaterality");
            Add(0x0020, 0x1040, "LO", "PositionReferenceIndicator");
            Add(0x0020, 0x4000, "LT", "ImageComments");
            Add(0x0020, 0x9056, "SH", "StackID");
            Add(0x0020, 0x9057, "UL", "InStackPositionNumber");
            Add(0x0020, 0x9071, "SQ", "FrameAnatomySequence");
            Add(0x0020, 0x9072, "CS", "FrameLaterality");
            Add(0x0020, 0x9111, "SQ", "FrameContentSequence");
            Add(0x0020, 0x9113, "SQ", "PlanePositionSequence");
            Add(0x0020, 0x9116, "SQ", "PlaneOrientationSequence");
            Add(0x0020, 0x9157, "UL", "DimensionIndexValues");
            Add(0x0020, 0x9164, "UI", "DimensionOrganizationUID");
            Add(0x0020, 0x9165, "AT", "DimensionIndexPointer");
            Add(0x0020, 0x9167, "AT", "FunctionalGroupPointer");
            Add(0x0020, 0x9221, "SQ", "DimensionOrganizationSequence");
            Add(0x0020, 0x9222, "SQ", "DimensionIndexSequence");
            Add(0x0028, 0x0002, "US", "SamplesPerPixel");
            Add(0x0028, 0x0004, "CS", "PhotometricInterpretation");
            Add(0x0028, 0x0006, "US", "PlanarConfiguration");
            Add(0x0028, 0x0008, "IS", "NumberOfFrames");
            Add(0x0028, 0x0010, "US", "Rows");
            Add(0x0028, 0x0011, "US", "Columns");
            Add(0x0028, 0x0030, "DS", "PixelSpacing");
            Add(0x0028, 0x0100, "US", "BitsAllocated");
            Add(0x0028, 0x0101, "US", "BitsStored");
            Add(0x0028, 0x0102, "US", "HighBit");
            Add(0x0028, 0x0103, "US", "PixelRepresentation");
            Add(0x0028, 0x0301, "CS", "BurnedInAnnotation");
            Add(0x0028, 0x1040, "CS", "PixelIntensityRelationship");
            Add(0x0028, 0x1041, "SS", "PixelIntensityRelationshipSign");
            Add(0x0028, 0x1050, "DS", "WindowCenter");
            Add(0x0028, 0x1051, "DS", "WindowWidth");
            Add(0x0028, 0x1052, "DS", "RescaleIntercept");
            Add(0x0028, 0x1053, "DS", "RescaleSlope");
            Add(0x0028, 0x1054, "LO", "RescaleType");
            Add(0x0028, 0x2110, "CS", "LossyImageCompression");
            Add(0x0028, 0x3010, "SQ", "VOILUTSequence");
            Add(0x0028, 0x9110, "SQ", "PixelMeasuresSequence");
            Add(0x0028, 0x9132, "SQ", "FrameVOILUTSequence");
            Add(0x0040, 0x0555, "SQ", "AcquisitionContextSequence");
            Add(0x2050, 0x0020, "CS", "PresentationLUTShape");
            Add(0x5200, 0x9229, "SQ", "SharedFunctionalGroupsSequence");
            Add(0x5200, 0x9230, "SQ", "PerFrameFunctionalGroupsSequence");
            // Pixel Data read with implicit VR gets OW from this entry, so WriteElement writes it
            // with a 32-bit length.
            Add(0x7FE0, 0x0010, "OW", "PixelData");
            Add(0x0018, 0x9504, "SQ", "XRay3DFrameTypeSequence");
        }

        /// <summary>
        /// A repeated tag or keyword overwrites the earlier entry instead of throwing.
        /// </summary>
        private static void Add(ushort group, ushort element, string vr, string keyword)
        {
            var key = DicomDataset.Key(group, element);
            VRs[key] = vr;
            // Entries with a null keyword are reachable only through GetVR.
            if (keyword != null)
                Keywords[keyword] = key;
        }

        /// <summary>The VR of a tag; private and unknown tags are read as LO (text) unless odd group lengths.</summary>
        public static string GetVR(ushort group, ushort element)
        {
            // The result drives implicit VR reading, Set with a null VR, and the choice of padding
            // byte in SetString.
            if (VRs.TryGetValue(DicomDataset.Key(group, element), out var vr))
                return vr;
            // Element 0000 of any group is the group length, a UL. This is checked before the
            // odd-group rule, so (0x0009, 0x0000) gives UL.
            if (element == 0x0000)
                return "UL";
            // Unknown tags in odd (private) groups give UN, which is written with a 32-bit length.
            // Unknown tags in even groups give LO, e.g. (0x0012, 0x0020), which SetString pads
            // with a space.
            return (group & 1) == 1 ? "UN" : "LO";
        }

        /// <summary>The tag of a keyword; throws <see cref="KeyNotFoundException"/> for an unknown keyword.</summary>
        public static uint GetTag(string keyword)
        {
            // A null keyword throws ArgumentNullException from the dictionary lookup.
            if (Keywords.TryGetValue(keyword, out var tag))
                return tag;
            throw new KeyNotFoundException("Unknown DICOM keyword " + keyword);
        }
    }
}
