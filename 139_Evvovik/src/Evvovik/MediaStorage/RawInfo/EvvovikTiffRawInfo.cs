using System.Collections.Generic;
using VelnoLin.Tools.MediaFileIO.Tiff;

namespace Evvovik.MediaStorage.RawInfo
{
    /// <summary>
    ///     Extensions to Tiff that are required to convert it to DICOM
    /// </summary>
    public class EvvovikTiffRawInfo
    {
        /// <summary>
        /// Parameterless path, also used by deserializers, marks data as written before 4.1.2 so
        /// the serializer reads it the old way.
        /// </summary>
        public EvvovikTiffRawInfo()
        {
            TiffCodecVersion = TiffCodecVersion.Before4_1_2;
        }

        /// <summary>
        /// Data built here always comes from the 4.1.2 codec; the lists and arrays are stored as
        /// given, not copied.
        /// </summary>
        public EvvovikTiffRawInfo(List<FreeImageTiffTag> tiffTags, SupplementalData supplementalData, byte[] macroData)
        {
            TiffCodecVersion = TiffCodecVersion.V4_1_2;
            TiffTags = tiffTags;
            EvvovikSupplemental = supplementalData;
            EvvovikMacroData = macroData;
        }

        /// <summary>
        ///     Tiff codec version that wrote these data, for making distinctions in serializer
        /// </summary>
        public TiffCodecVersion TiffCodecVersion { get; set; }

        /// <summary>
        ///     Evvovik specific Tiff tags
        /// </summary>
        public List<FreeImageTiffTag> TiffTags { get; set; }

        /// <summary>
        ///     Additional metadata on top of Tiff tags
        /// </summary>
        public SupplementalData EvvovikSupplemental { get; set; }

        /// <summary>
        ///     Miniature cut of the scanned glass slide
        /// </summary>
        public byte[] EvvovikMacroData { get; set; }
    }
}
