using VelnoLin.Tools.MediaFileIO.Tiff;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>Reads the private blocks of classic image TIFF files.</summary>
    public static class EvvovikTiffReader
    {
        /// <summary>
        /// The supplemental data block (private tag 65000) of the TIFF in <paramref name="buffer"/>
        /// (first <paramref name="length"/> bytes); an empty block if the file has none.
        /// </summary>
        public static SupplementalData GetTiffSupplemental(byte[] buffer, int length)
        {
            var raw = TiffDirectory.ReadRawTag(buffer, length, TiffTagNames.SupplementalTagId) ?? new byte[0];
            return SupplementalData.FromBytes(raw);
        }

        /// <summary>The macro image bytes (private tag 65001), null if the file has none.</summary>
        public static byte[] GetTiffMacros(byte[] buffer, int length)
        {
            return TiffDirectory.ReadRawTag(buffer, length, TiffTagNames.MacroTagId);
        }
    }
}
