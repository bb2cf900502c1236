namespace VelnoLin.Tools.MediaFileIO.Tiff
{
    /// <summary>One TIFF tag of an image file: its id, name, data type and value as text.</summary>
    public class FreeImageTiffTag
    {
        /// <summary>The TIFF field types (values as in the TIFF specification).</summary>
        public enum FI_TagType : ushort
        {
            FIDT_NOTYPE = 0,
            FIDT_BYTE = 1,
            FIDT_ASCII = 2,
            FIDT_SHORT = 3,
            FIDT_LONG = 4,
            FIDT_RATIONAL = 5,
            FIDT_SBYTE = 6,
            FIDT_UNDEFINED = 7,
            FIDT_SSHORT = 8,
            FIDT_SLONG = 9,
            FIDT_SRATIONAL = 10,
            FIDT_FLOAT = 11,
            FIDT_DOUBLE = 12,
            BYTE = FIDT_BYTE,
            ASCII = FIDT_ASCII,
            SHORT = FIDT_SHORT,
            LONG = FIDT_LONG,
            RATIONAL = FIDT_RATIONAL,
            UNDEFINED = FIDT_UNDEFINED,
            TASCII = FIDT_ASCII,
            TSHORT = FIDT_SHORT
        }

        public FreeImageTiffTag()
        {
        }

        public FreeImageTiffTag(ushort tagId, string tagKey, FI_TagType type, string tagValue)
        {
            TagId = tagId;
            TagKey = tagKey;
            Type = type;
            TagValue = tagValue;
        }

        public ushort TagId { get; set; }

        public string TagKey { get; set; }

        public FI_TagType Type { get; set; }

        public string TagValue { get; set; }

        /// <summary>The raw bytes of binary (UNDEFINED/BYTE) tags; null for others.</summary>
        public byte[] RawValue { get; set; }

        public override string ToString() => TagKey + "=" + TagValue;
    }
}
