using System;

namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    /// <summary>A typed view on some attributes of a DICOM data set; setting a value writes the tag.</summary>
    public abstract class DicomTagGroupBase
    {
        internal DicomTagGroupBase(DicomDataset dataset)
        {
            Dataset = dataset;
        }

        internal DicomDataset Dataset { get; }

        /// <summary>
        /// Formats a DICOM DA value of 8 characters (yyyyMMdd). A null value stays null.
        /// </summary>
        internal static string FormatDate(DateTime? value) => value?.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Formats a DICOM TM value of 6 characters (HHmmss). Fractions of a second are dropped,
        /// and null stays null.
        /// </summary>
        internal static string FormatTime(DateTime? value) => value?.ToString("HHmmss", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>The image pixel, image plane and VOI LUT attributes.</summary>
    public class DicomImagingGroup : DicomTagGroupBase
    {
        /// <summary>Photometric interpretations as read.</summary>
        public enum Photometric_Interpretation
        {
            /// <summary>
            /// Monochrome1 and MONOCHROME1 are different members with different numeric values (0
            /// and 4), and likewise for the MONOCHROME2 pair.
            /// </summary>
            Monochrome1,
            Monochrome2,
            PaletteColor,
            RGB,
            MONOCHROME1,
            MONOCHROME2
        }

        internal DicomImagingGroup(DicomDataset dataset) : base(dataset) { }

        public ushort? SamplesPerPixel { get => Dataset.GetUShort(0x0028, 0x0002); set => Dataset.SetUShort(0x0028, 0x0002, value); }
        public string PhotometricInterpretation { get => Dataset.GetString(0x0028, 0x0004); set => Dataset.SetString(0x0028, 0x0004, value); }
        public ushort? PlanarConfiguration { get => Dataset.GetUShort(0x0028, 0x0006); set => Dataset.SetUShort(0x0028, 0x0006, value); }
        /// <summary>
        /// The number of frames is written as decimal text and read back as an int.
        /// </summary>
        public int? NumberOfFrames { get => Dataset.GetInt(0x0028, 0x0008); set => Dataset.SetString(0x0028, 0x0008, value?.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public ushort? Rows { get => Dataset.GetUShort(0x0028, 0x0010); set => Dataset.SetUShort(0x0028, 0x0010, value); }
        public ushort? Columns { get => Dataset.GetUShort(0x0028, 0x0011); set => Dataset.SetUShort(0x0028, 0x0011, value); }
        public double[] PixelSpacing { get => Dataset.GetDoubles(0x0028, 0x0030); set => Dataset.SetDoubles(0x0028, 0x0030, value); }
        public double[] ImagerPixelSpacing { get => Dataset.GetDoubles(0x0018, 0x1164); set => Dataset.SetDoubles(0x0018, 0x1164, value); }
        public ushort? BitsAllocated { get => Dataset.GetUShort(0x0028, 0x0100); set => Dataset.SetUShort(0x0028, 0x0100, value); }
        public ushort? BitsStored { get => Dataset.GetUShort(0x0028, 0x0101); set => Dataset.SetUShort(0x0028, 0x0101, value); }
        public ushort? HighBit { get => Dataset.GetUShort(0x0028, 0x0102); set => Dataset.SetUShort(0x0028, 0x0102, value); }
        public ushort? PixelRepresentation { get => Dataset.GetUShort(0x0028, 0x0103); set => Dataset.SetUShort(0x0028, 0x0103, value); }
        public double? WindowCenter { get => Dataset.GetDouble(0x0028, 0x1050); set => Dataset.SetDouble(0x0028, 0x1050, value); }
        public double? WindowWidth { get => Dataset.GetDouble(0x0028, 0x1051); set => Dataset.SetDouble(0x0028, 0x1051, value); }
        public double? RescaleIntersept { get => Dataset.GetDouble(0x0028, 0x1052); set => Dataset.SetDouble(0x0028, 0x1052, value); }
        public double? RescaleSlope { get => Dataset.GetDouble(0x0028, 0x1053); set => Dataset.SetDouble(0x0028, 0x1053, value); }
        public string PresentationLUTShape { get => Dataset.GetString(0x2050, 0x0020); set => Dataset.SetString(0x2050, 0x0020, value); }
        public string InstanceNumber { get => Dataset.GetString(0x0020, 0x0013); set => Dataset.SetString(0x0020, 0x0013, value); }

        /// <summary>
        /// The VOI LUT sequence (0028,3010) as XML text:
        /// &lt;VOILUTSequence&gt;&lt;item descriptor="first\bits\count" data="v0\v1\..."/&gt;&lt;/VOILUTSequence&gt;;
        /// null when the data set has none.
        /// </summary>
        public string VOILUTSequence
        {
            get
            {
                var element = Dataset.Get(0x0028, 0x3010);
                // An empty sequence is reported as null, the same as a missing one.
                if (element?.Items == null || element.Items.Count == 0)
                    return null;
                var root = new System.Xml.Linq.XElement("VOILUTSequence");
                foreach (var item in element.Items)
                {
                    var descriptor = item.Get(0x0028, 0x3002)?.Value;
                    var data = item.Get(0x0028, 0x3006)?.Value;
                    var node = new System.Xml.Linq.XElement("item");
                    // The descriptor needs three 16-bit values (6 bytes). If it is shorter, the
                    // item gets no descriptor attribute.
                    if (descriptor != null && descriptor.Length >= 6)
                        node.SetAttributeValue("descriptor", string.Join("\\", BitConverter.ToUInt16(descriptor, 0), BitConverter.ToUInt16(descriptor, 2), BitConverter.ToUInt16(descriptor, 4)));
                    if (data != null)
                    {
                        // The data is read two bytes per value, so an odd trailing byte is ignored
                        // and 5 bytes give 2 values.
                        var values = new string[data.Length / 2];
                        for (int i = 0; i < values.Length; i++)
                            values[i] = BitConverter.ToUInt16(data, i * 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        node.SetAttributeValue("data", string.Join("\\", values));
                    }
                    root.Add(node);
                }
                return root.ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
            }
        }
    }

    /// <summary>The imaging attributes as written; same tags as <see cref="DicomImagingGroup"/>.</summary>
    public class DicomImagingGroupWrite : DicomImagingGroup
    {
        /// <summary>Photometric interpretations as written (the enum names are the DICOM terms).</summary>
        public new enum Photometric_Interpretation
        {
            /// <summary>
            /// This enum hides the base enum, and the numeric values differ between them. Here
            /// MONOCHROME1 is 0 and RGB is 2, while the base has them as 4 and 3.
            /// </summary>
            MONOCHROME1,
            MONOCHROME2,
            RGB
        }

        internal DicomImagingGroupWrite(DicomDataset dataset) : base(dataset) { }
    }

    /// <summary>General series/equipment/acquisition attributes.</summary>
    public class DicomMediaInfoGroup : DicomTagGroupBase
    {
        internal DicomMediaInfoGroup(DicomDataset dataset) : base(dataset) { }

        /// <summary>
        /// The date getters pass 0,0 as the second tag. The time getters pass both the date tag and
        /// the time tag, but their setters write only the time tag.
        /// </summary>
        public DateTime? StudyDate { get => Dataset.GetDate(0x0008, 0x0020, 0, 0); set => Dataset.SetString(0x0008, 0x0020, FormatDate(value)); }
        public DateTime? StudyTime { get => Dataset.GetDate(0x0008, 0x0020, 0x0008, 0x0030); set => Dataset.SetString(0x0008, 0x0030, FormatTime(value)); }
        public DateTime? ContentDate { get => Dataset.GetDate(0x0008, 0x0023, 0, 0); set => Dataset.SetString(0x0008, 0x0023, FormatDate(value)); }
        public DateTime? ContentTime { get => Dataset.GetDate(0x0008, 0x0023, 0x0008, 0x0033); set => Dataset.SetString(0x0008, 0x0033, FormatTime(value)); }

        public DateTime? AcquisitionDateTime
        {
            get
            {
                var text = Dataset.GetString(0x0008, 0x002A);
                // A value needs at least yyyyMMddHHmmss (14 characters), so a date-only value
                // reads as null. Anything after the 14th character, such as fractions or an
                // offset, is ignored.
                if (string.IsNullOrEmpty(text) || text.Length < 14)
                    return null;
                return DateTime.TryParseExact(text.Substring(0, 14), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var result)
                    ? result
                    : (DateTime?)null;
            }
            // The value is written to the second, with no fraction and no offset.
            set => Dataset.SetString(0x0008, 0x002A, value?.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture));
        }

        public string AccessionNumber { get => Dataset.GetString(0x0008, 0x0050); set => Dataset.SetString(0x0008, 0x0050, value); }
        public string Modality { get => Dataset.GetString(0x0008, 0x0060); set => Dataset.SetString(0x0008, 0x0060, value); }
        public string Manufacturer { get => Dataset.GetString(0x0008, 0x0070); set => Dataset.SetString(0x0008, 0x0070, value); }
        public string InstitutionName { get => Dataset.GetString(0x0008, 0x0080); set => Dataset.SetString(0x0008, 0x0080, value); }
        public string ReferringPhysiciansName { get => Dataset.GetString(0x0008, 0x0090); set => Dataset.SetString(0x0008, 0x0090, value); }
        public string StationName { get => Dataset.GetString(0x0008, 0x1010); set => Dataset.SetString(0x0008, 0x1010, value); }
        public string ManufacturerModelName { get => Dataset.GetString(0x0008, 0x1090); set => Dataset.SetString(0x0008, 0x1090, value); }
        public string DerivationDescription { get => Dataset.GetString(0x0008, 0x2111); set => Dataset.SetString(0x0008, 0x2111, value); }
        public string PositionerType { get => Dataset.GetString(0x0018, 0x1508); set => Dataset.SetString(0x0018, 0x1508, value); }
        public string DetectorType { get => Dataset.GetString(0x0018, 0x7004); set => Dataset.SetString(0x0018, 0x7004, value); }
        public string SeriesNumber { get => Dataset.GetString(0x0020, 0x0011); set => Dataset.SetString(0x0020, 0x0011, value); }

        /// <summary>
        /// The primary anatomic structure sequence (0008,2228) as XML in the layout of DCMTK's
        /// dcm2xml: &lt;sequence tag="0008,2228" name="PrimaryAnatomicStructureSequence"&gt;&lt;item&gt;
        /// &lt;element tag="0008,0100" name="CodeValue"&gt;T-54390&lt;/element&gt;...; null if absent.
        /// </summary>
        public string PrimaryAnatomicStructureSequence => DicomXml.SequenceToXml(Dataset, 0x0008, 0x2228, "PrimaryAnatomicStructureSequence");
    }

    public class DicomPatientGroup : DicomTagGroupBase
    {
        internal DicomPatientGroup(DicomDataset dataset) : base(dataset) { }

        public string PatientsName { get => Dataset.GetString(0x0010, 0x0010); set => Dataset.SetString(0x0010, 0x0010, value); }
        public string PatientID { get => Dataset.GetString(0x0010, 0x0020); set => Dataset.SetString(0x0010, 0x0020, value); }
        public DateTime? PatientsBirthDate { get => Dataset.GetDate(0x0010, 0x0030, 0, 0); set => Dataset.SetString(0x0010, 0x0030, FormatDate(value)); }
        public DateTime? PatientsBirthTime { get => Dataset.GetDate(0x0010, 0x0030, 0x0010, 0x0032); set => Dataset.SetString(0x0010, 0x0032, FormatTime(value)); }
        /// <summary>Patient's Sex (0010,0040): "M" male, "F" female, "O" other; anything else reads as unknown (written empty).</summary>
        public VelnoLin.Tools.Sex PatientsSex
        {
            get
            {
                // The value is trimmed and upper-cased before matching, so " m" reads as Male.
                switch (Dataset.GetString(0x0010, 0x0040)?.Trim().ToUpperInvariant())
                {
                    case "M": return VelnoLin.Tools.Sex.Male;
                    case "F": return VelnoLin.Tools.Sex.Female;
                    case "O": return VelnoLin.Tools.Sex.Other;
                    default: return VelnoLin.Tools.Sex.Unknown;
                }
            }
            set
            {
                // Unknown and any other value are written as an empty string, so the tag stays
                // present.
                string code = value == VelnoLin.Tools.Sex.Male ? "M" : value == VelnoLin.Tools.Sex.Female ? "F" : value == VelnoLin.Tools.Sex.Other ? "O" : string.Empty;
                Dataset.SetString(0x0010, 0x0040, code);
            }
        }
    }

    public class DicomStudyGroup : DicomTagGroupBase
    {
        internal DicomStudyGroup(DicomDataset dataset) : base(dataset) { }

        public string StudyInstanceUID { get => Dataset.GetString(0x0020, 0x000D); set => Dataset.SetString(0x0020, 0x000D, value); }
        public string StudyID { get => Dataset.GetString(0x0020, 0x0010); set => Dataset.SetString(0x0020, 0x0010, value); }
        public string ImageComments { get => Dataset.GetString(0x0020, 0x4000); set => Dataset.SetString(0x0020, 0x4000, value); }
    }

    public class DicomRadiationGroup : DicomTagGroupBase
    {
        internal DicomRadiationGroup(DicomDataset dataset) : base(dataset) { }

        public double? KVp { get => Dataset.GetDouble(0x0018, 0x0060); set => Dataset.SetDouble(0x0018, 0x0060, value); }
        public string DeviceSerialNumber { get => Dataset.GetString(0x0018, 0x1000); set => Dataset.SetString(0x0018, 0x1000, value); }
        public string SoftwareVersions { get => Dataset.GetString(0x0018, 0x1020); set => Dataset.SetString(0x0018, 0x1020, value); }
        /// <summary>
        /// The exposure time is written as decimal text and read back as an int, the same as
        /// XRayTubeCurrent.
        /// </summary>
        public int? ExposureTime { get => Dataset.GetInt(0x0018, 0x1150); set => Dataset.SetString(0x0018, 0x1150, value?.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public int? XRayTubeCurrent { get => Dataset.GetInt(0x0018, 0x1151); set => Dataset.SetString(0x0018, 0x1151, value?.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public double? ImageAndFluoroscopyAreaDoseProduct { get => Dataset.GetDouble(0x0018, 0x115E); set => Dataset.SetDouble(0x0018, 0x115E, value); }
    }

    /// <summary>DX image module attributes.</summary>
    public class DicomDxImageGroup : DicomTagGroupBase
    {
        internal DicomDxImageGroup(DicomDataset dataset) : base(dataset) { }

        public string BurnedInAnnotation { get => Dataset.GetString(0x0028, 0x0301); set => Dataset.SetString(0x0028, 0x0301, value); }
        public string PixelIntensityRelationship { get => Dataset.GetString(0x0028, 0x1040); set => Dataset.SetString(0x0028, 0x1040, value); }

        public short? PixelIntensityRelationshipSign
        {
            // An SS value takes 2 bytes, and a shorter value reads as null.
            get { var e = Dataset.Get(0x0028, 0x1041); return e?.Value != null && e.Value.Length >= 2 ? BitConverter.ToInt16(e.Value, 0) : (short?)null; }
            // Setting null removes the tag instead of writing an empty value.
            set { if (value == null) Dataset.Remove(0x0028, 0x1041); else Dataset.Set(0x0028, 0x1041, "SS", BitConverter.GetBytes(value.Value)); }
        }

        public string RescaleType { get => Dataset.GetString(0x0028, 0x1054); set => Dataset.SetString(0x0028, 0x1054, value); }
        public string LossyImageCompression { get => Dataset.GetString(0x0028, 0x2110); set => Dataset.SetString(0x0028, 0x2110, value); }
    }

    /// <summary>The program's private attributes (private creator "EVVOVIK" in group 0029).</summary>
    public class DicomEvvovikGroup : DicomTagGroupBase
    {
        /// <summary>
        /// The elements below lie in the block 10xx reserved by the private creator in (0029,0010),
        /// which SetPrivImageXmlDump writes.
        /// </summary>
        internal const ushort Group = 0x0029;
        internal const ushort ImageXmlElement = 0x1010;
        internal const ushort CompositeXmlElement = 0x1011;
        internal const ushort RawDataArrayElement = 0x1020;
        internal const ushort ObjectModelPlaceElement = 0x1021;

        internal DicomEvvovikGroup(DicomDataset dataset) : base(dataset) { }

        /// <summary>The length of the private raw data array, null if the data set holds none.</summary>
        public int? PrivRawDataArrayLength => Dataset.Get(Group, RawDataArrayElement)?.Value?.Length;
    }
}
