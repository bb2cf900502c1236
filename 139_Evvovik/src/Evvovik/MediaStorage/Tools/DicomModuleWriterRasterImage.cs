/*
 * Converts a raster image header and its pixel buffer into DICOM pixel data and image attributes
 * on a DicomWriter. SetPixelData strips row padding from the buffer, swaps Bgr24 pixels into RGB
 * order, and hands the result to the writer as 16-bit raw data (for 9 to 16 bits per pixel) or
 * byte raw data (for anything else). SetImagePixelModuleAttributes writes the matching geometry,
 * photometric and windowing attributes, with an RGB path for Bgr24 and a monochrome path for every
 * other format. It then derives anatomy code sequences from the take type string. Both public
 * methods read the same header, so the samples and bits they describe agree only when both are
 * called with the header of the same image.
 */
using System;
using System.Windows.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using DicomTagGroups = VelnoLin.Tools.MediaFileIO.DicomTagGroups;

namespace Evvovik.MediaStorage.Tools
{
    /// <summary>
    /// Holds only static methods; the class is abstract, so it is never instantiated itself and
    /// callers use the class name directly.
    /// </summary>
    public abstract class DicomModuleWriterRasterImage
    {
        #region Methods public	
        /// <summary>
        /// Builds a new, tightly packed buffer and assigns it to the writer. The source is
        /// addressed with rasterImageHeader.Stride, which may exceed width times bytes per pixel,
        /// while the destination uses the packed stride. pixelData must hold PixelHeight rows of
        /// the source stride, or the indexing or Array.Copy throws.
        /// </summary>
        public static void SetPixelData(DicomWriter dicomWriter, RasterImageHeader rasterImageHeader, byte[] pixelData)
        {
            PixelFormat imageFormat = rasterImageHeader.Format;
            // Whole bytes per pixel, rounded up: Bgr24 gives (24+7)/8 = 3, a 16-bit gray format
            // gives 2, an 8-bit one gives 1.
            int samplesPerPixel = (imageFormat.BitsPerPixel + 7) / 8;
            // Packed row length in bytes: a Bgr24 image 100 pixels wide gives 300 bytes, even if
            // the source rows are padded to 304.
            int stride = rasterImageHeader.PixelWidth * samplesPerPixel;
            var destination = new byte[rasterImageHeader.PixelHeight * stride];

            // Bgr24 stores each pixel as blue, green, red, and the loop writes red, green, blue.
            // This matches the RGB photometric interpretation with planar configuration 0 that
            // SetImagePixelModuleAttributes writes.
            if (rasterImageHeader.Format == PixelFormats.Bgr24)
            {
                for (int i = 0; i < rasterImageHeader.PixelHeight; i++)
                {
                    for (int j = 0; j < rasterImageHeader.PixelWidth; j++)
                    {
                        // index addresses the packed destination row and copyToReference the
                        // padded source row. For pixel j = 2 on row i = 1, with width 100 and
                        // source stride 304, they are 306 and 310.
                        int index = 3 * j + (i * stride);
                        int copyToReference = 3 * j + (i * rasterImageHeader.Stride);
                        // The source byte at offset +2 (red) goes first and the byte at offset 0
                        // (blue) goes last; green stays in the middle.
                        destination[index] = pixelData[copyToReference + 2];
                        destination[index + 1] = pixelData[copyToReference + 1];
                        destination[index + 2] = pixelData[copyToReference];
                    }
                }
            }
            else
            {
                // Other formats keep their byte order, so each row is copied as one block of
                // packed-stride bytes and any trailing padding in the source is dropped.
                for (int count = 0; count < rasterImageHeader.PixelHeight; count++)
                {
                    Array.Copy(pixelData, count * rasterImageHeader.Stride, destination, count * stride, stride);
                }
            }

            // 9 to 16 bits per pixel goes out as 16-bit raw data; 8-bit gray and 24-bit Bgr24 both
            // fall through to byte raw data. The early return means only one of the two properties
            // is set per call.
            if (imageFormat.BitsPerPixel > 8 && imageFormat.BitsPerPixel <= 16)
            {
                dicomWriter.UInt16RawData = destination;
                return;
            }
            dicomWriter.ByteRawData = destination;
        }

        /// <summary>
        /// Fills the writer's imaging attributes for the header's format and size, then writes the
        /// anatomy sequences for classicTakeType. The options value is the number of samples per
        /// pixel, and BitsPerPixel is divided by it to get bits per sample. Bgr24 gives 3 samples
        /// of 8 bits; a 16-bit gray format gives 1 sample of 16 bits.
        /// </summary>
        public static void SetImagePixelModuleAttributes(DicomWriter dicomWriter, RasterImageHeader imageHeader, string classicTakeType)
        {
            ushort options;

            if (imageHeader.Format.Equals(PixelFormats.Bgr24))
            {
                options = 3;
                // For RGB, planar configuration 0 means the samples of each pixel are interleaved,
                // as in the buffer SetPixelData builds. Lossy compression is left empty and no
                // window is set.
                dicomWriter.DicomImaging.PhotometricInterpretation = DicomTagGroups.DicomImagingGroupWrite.Photometric_Interpretation.RGB.ToString();
                dicomWriter.DicomImaging.PlanarConfiguration = 0;
                dicomWriter.DicomDxImage.LossyImageCompression = string.Empty;
            }
            else
            {
                // Monochrome path, taken by every format other than Bgr24; MONOCHROME2 displays
                // the lowest value as black.
                options = 1;
                dicomWriter.DicomImaging.PhotometricInterpretation = DicomTagGroups.DicomImagingGroupWrite.Photometric_Interpretation.MONOCHROME2.ToString();
                // The default window is centred on half the value range and spans all of it: 8
                // bits gives centre 128 and width 256, 16 bits gives 32768 and 65536.
                dicomWriter.DicomImaging.WindowCenter = (double)(1 << (imageHeader.Format.BitsPerPixel - 1));
                dicomWriter.DicomImaging.WindowWidth = (double)(1 << imageHeader.Format.BitsPerPixel);
                // A slope of 1 and an intercept of 0 leave stored values unchanged, consistent
                // with the IDENTITY presentation LUT shape and rescale type US set below.
                dicomWriter.DicomImaging.RescaleIntersept = 0;
                dicomWriter.DicomImaging.RescaleSlope = 1;
                dicomWriter.DicomImaging.PresentationLUTShape = "IDENTITY";
                dicomWriter.DicomDxImage.LossyImageCompression = "00";
                dicomWriter.DicomDxImage.PixelIntensityRelationship = "LIN";
                dicomWriter.DicomDxImage.PixelIntensityRelationshipSign = -1;
                dicomWriter.DicomDxImage.RescaleType = "US";
            }

            // The header sizes are cast to ushort, so sizes above 65535 do not fit these
            // attributes.
            dicomWriter.DicomImaging.Rows = (ushort)imageHeader.PixelHeight;
            dicomWriter.DicomImaging.Columns = (ushort)imageHeader.PixelWidth;
            // A PixelRepresentation of 0 marks the samples as unsigned.
            dicomWriter.DicomImaging.PixelRepresentation = 0;
            dicomWriter.DicomImaging.SamplesPerPixel = options;
            // BitsAllocated, BitsStored and HighBit all follow from bits per sample, so the data
            // fills the whole allocated width. 16 bits gives high bit 15; Bgr24 gives 8 bits per
            // sample and high bit 7.
            dicomWriter.DicomImaging.BitsAllocated = (ushort)(imageHeader.Format.BitsPerPixel / options);
            dicomWriter.DicomImaging.BitsStored = (ushort)(imageHeader.Format.BitsPerPixel / options);
            dicomWriter.DicomImaging.HighBit = (ushort)((imageHeader.Format.BitsPerPixel / options) - 1);
            // Writes a fixed, backslash-separated pair of values into group 8, element 8.
            dicomWriter.SetStringValue(8, 8, "ORIGINAL\\PRIMARY");
            dicomWriter.DicomDxImage.BurnedInAnnotation = "NO";

            // Spacing is written only when both physical sizes are known, ordered Y then X, so row
            // spacing comes before column spacing. Bgr24 images store it as pixel spacing and all
            // other formats as imager pixel spacing.
            if (imageHeader.PhysicalPixelSizeY.HasValue && imageHeader.PhysicalPixelSizeX.HasValue)
            {
                double[] pixelSpacing = new double[] { imageHeader.PhysicalPixelSizeY.Value, imageHeader.PhysicalPixelSizeX.Value };
                if (imageHeader.Format.Equals(PixelFormats.Bgr24))
                {
                    dicomWriter.DicomImaging.PixelSpacing = pixelSpacing;
                }
                else
                {
                    dicomWriter.DicomImaging.ImagerPixelSpacing = pixelSpacing;
                }
            }

            // Each helper parses classicTakeType on its own. Each returns without writing anything
            // when the type part or the regio part is not exactly two characters long.
            SetAnatomicRegion(dicomWriter, classicTakeType);
            SetPrimaryAnatomicRegion(dicomWriter, classicTakeType);
        }

        #endregion

        #region Methods private	

        /// <summary>
        /// Picks one anatomy code and meaning from the take type and regio, and writes them as a
        /// one-item code sequence at group 8, element 0x2218. Both parameters are typed object and
        /// cast inside, so a writer that is not a DicomWriter, or a take type that is not a string,
        /// throws InvalidCastException.
        /// </summary>
        private static void SetAnatomicRegion( object dicomWriter, object classicTakeType )
        {
            string anatomyCode;
            string codeMeaning;
            string type = ( string ) ClassicTakeTypeHelper.GetType( ( string ) classicTakeType );
            // Only two-character types and regios are mapped; any other input leaves the writer
            // untouched.
            if( type.Length != 2 )
            {
                return;
            }

            string sRegio = ( string ) ClassicTakeTypeHelper.GetRegio( ( string ) classicTakeType );
            if( sRegio.Length != 2 )
            {
                return;
            }

            // Tooth types are split by their first digit: 1, 2, 5 and 6 map to the maxilla, 3, 4,
            // 7 and 8 to the mandible, and any other first character to both jaws. For example,
            // "36" yields "Mandible".
            if( ClassicTakeTypeHelper.IsToothType( type ) )
            {
                switch( type[ 0 ] )
                {
                    case '1':
                    case '2':
                    case '5':
                    case '6':
                        anatomyCode = "T-11170";
                        codeMeaning = "Maxilla";
                        break;
                    case '3':
                    case '4':
                    case '7':
                    case '8':
                        anatomyCode = "T-11180";
                        codeMeaning = "Mandible";
                        break;
                    default:
                        anatomyCode = "T-D1217";
                        codeMeaning = "Maxilla and mandible";
                        break;
                }
            }
            else if( type == "XP" )
            {
                // Non-tooth types are tested in order, and "XP" covers both jaws whatever the
                // regio.
                anatomyCode = "T-D1217";
                codeMeaning = "Maxilla and mandible";
            }
            else if( type == "XC" && sRegio == "04" )
            {
                // "XC" maps to the hand only with regio "04"; "XC" with any other regio falls
                // through to the head.
                anatomyCode = "T-D8700";
                codeMeaning = "Hand";
            }
            else
            {
                // Fallback for every non-tooth type not matched above.
                anatomyCode = "T-D1100";
                codeMeaning = "Head";
            }

            // Each item carries CodeValue, the designator SNM3 and CodeMeaning, all built by Tag,
            // and is written at index 0 of the sequence.
            var tags = new DicomFileWrapper.DicomTag[]
                                     {
                                         Tag("CodeValue", anatomyCode), 
                                         Tag("CodingSchemeDesignator", "SNM3"), 
                                         Tag("CodeMeaning", codeMeaning)
                                     };
            ( ( DicomWriter ) dicomWriter ).SetDcmSequence( 8, 0x2218, 0, tags );
        }

        /// <summary>
        /// Writes a single tooth code for tooth types only. The first digit of the type chooses the
        /// jaw, the side and whether the tooth is deciduous; the second digit chooses the tooth in
        /// that quadrant. The result goes to group 8, element 0x2228, alongside the region written
        /// by SetAnatomicRegion.
        /// </summary>
        private static void SetPrimaryAnatomicRegion( object dicomWriter, object classicTakeType )
        {
            string type = ( string ) ClassicTakeTypeHelper.GetType( ( string ) classicTakeType );
            string sRegio = ( string ) ClassicTakeTypeHelper.GetRegio( ( string ) classicTakeType );
            bool isToothType = ClassicTakeTypeHelper.IsToothType( type );

            // Unlike SetAnatomicRegion, this method writes nothing for non-tooth types such as
            // "XP".
            if( type.Length != 2 || sRegio.Length != 2 || !isToothType )
            {
                return;
            }

            // Both start empty and keep that value when no case below matches, in which case the
            // sequence is written with empty values.
            string code = string.Empty;
            string codeMeaning = string.Empty;

            // Quadrants 1 to 4 accept second digits 1 to 8; quadrants 5 to 8 accept only 1 to 5.
            // For example, "11" gives "Maxillary right central incisor tooth" and "36" gives
            // "Mandibular left first molar tooth".
            switch( type[ 0 ] )
            {
                case '1':
                    switch( type[ 1 ] )
                    {
                        case '1':
                            code = "T-54280";
                            codeMeaning = "Maxillary right central incisor tooth";
                            break;
                        case '2':
                            code = "T-54270";
                            codeMeaning = "Maxillary right lateral incisor tooth";
                            break;
                        case '3':
                            code = "T-54260";
                            codeMeaning = "Maxillary right canine tooth";
                            break;
                        case '4':
                            code = "T-54250";
                            codeMeaning = "Maxillary right first premolar tooth";
                            break;
                        case '5':
                            code = "T-54240";
                            codeMeaning = "Maxillary right second premolar tooth";
                            break;
                        case '6':
                            code = "T-54230";
                            codeMeaning = "Maxillary right first molar tooth";
                            break;
                        case '7':
                            code = "T-54220";
                            codeMeaning = "Maxillary right second molar tooth";
                            break;
                        case '8':
                            code = "T-54210";
                            codeMeaning = "Maxillary right third molar tooth";
                            break;
                    }
                    break;

                case '2':
                    switch( type[ 1 ] )
                    {
                        case '1':
                            code = "T-54290";
                            codeMeaning = "Maxillary left central incisor tooth";
                            break;
                        case '2':
                            code = "T-54300";
                            codeMeaning = "Maxillary left lateral incisor tooth";
                            break;
                        case '3':
                            code = "T-54310";
                            codeMeaning = "Maxillary left canine tooth";
                            break;
                        case '4':
                            code = "T-54320";
                            codeMeaning = "Maxillary left first premolar tooth";
                            break;
                        case '5':
                            code = "T-54330";
                            codeMeaning = "Maxillary left second premolar tooth";
                            break;
                        case '6':
                            code = "T-54340";
                            codeMeaning = "Maxillary left first molar tooth";
                            break;
                        case '7':
                            code = "T-54350";
                            codeMeaning = "Maxillary left second molar tooth";
                            break;
                        case '8':
                            code = "T-54360";
                            codeMeaning = "Maxillary left third molar tooth";
                            break;
                    }
                    break;

                case '3':
                    switch( type[ 1 ] )
                    {
                        case '1':
                            code = "T-54440";
                            codeMeaning = "Mandibular left central incisor tooth";
                            break;
                        case '2':
                            code = "T-54430";
                            codeMeaning = "Mandibular left lateral tooth";
                            break;
                        case '3':
                            code = "T-54420";
                            codeMeaning = "Mandibular left canine tooth";
                            break;
                        case '4':
                            code = "T-54410";
                            codeMeaning = "Mandibular left first premolar tooth";
                            break;
                        case '5':
                            code = "T-54400";
                            codeMeaning = "Mandibular left second premolar tooth";
                            break;
                        case '6':
                            code = "T-54390";
                            codeMeaning = "Mandibular left first molar tooth";
                            break;
                        case '7':
                            code = "T-54380";
                            codeMeaning = "Mandibular left second molar tooth";
                            break;
                        case '8':
                            code = "T-54370";
                            codeMeaning = "Mandibular left third molar tooth";
                            break;
                    }
                    break;

                case '4':
                    switch( type[ 1 ] )
                    {
                        case '1':
                            code = "T-54450";
                            codeMeaning = "Mandibular right central incisor tooth";
                            break;
                        case '2':
                            code = "T-54460";
                            codeMeaning = "Mandibular right lateral incisor tooth";
                            break;
                        case '3':
                            code = "T-54470";
                            codeMeaning = "Mandibular right canine tooth";
                            break;
                        case '4':
                            code = "T-54480";
                            codeMeaning = "Mandibular right first premolar tooth";
                            break;
                        case '5':
                            code = "T-54490";
                            codeMeaning = "Mandibular right second premolar tooth";
                            break;
                        case '6':
                            code = "T-54500";
                            codeMeaning = "Mandibular right first molar tooth";
                            break;
                        case '7':
                            code = "T-54510";
                            codeMeaning = "Mandibular right second molar tooth";
                            break;
                        case '8':
                            code = "T-54520";
                            codeMeaning = "Mandibular right third molar tooth";
                            break;
                    }
                    break;

                // Quadrants 5 to 8 hold the deciduous teeth, five per quadrant, so a second digit
                // of 6 to 8 matches no case there.
                case '5':
                    switch( type[ 1 ] )
                    {
                        case '1':
                            code = "T-54610";
                            codeMeaning = "Deciduous maxillary right central incisor tooth";
                            break;
                        case '2':
                            code = "T-54620";
                            codeMeaning = "Deciduous maxillary right lateral incisor tooth";
                            break;
                        case '3':
                            code = "T-54630";
                            codeMeaning = "Deciduous maxillary right canine tooth";
                            break;
                        case '4':
                            code = "T-54640";
                            codeMeaning = "Deciduous maxillary right first molar tooth";
                            break;
                        case '5':
                            code = "T-54650";
                            codeMeaning = "Deciduous maxillary right second molar tooth";
                            break;
                    }
                    break;

                case '6':
                    switch( type[ 1 ] )
                    {
                        case '1':
                            code = "T-54660";
                            codeMeaning = "Deciduous maxillary left central incisor tooth";
                            break;
                        case '2':
                            code = "T-54670";
                            codeMeaning = "Deciduous maxillary left lateral incisor tooth";
                            break;
                        case '3':
                            code = "T-54680";
                            codeMeaning = "Deciduous maxillary left canine tooth";
                            break;
                        case '4':
                            code = "T-54690";
                            codeMeaning = "Deciduous maxillary left first molar tooth";
                            break;
                        case '5':
                            code = "T-54700";
                            codeMeaning = "Deciduous maxillary left second molar tooth";
                            break;
                    }
                    break;

                case '7':
                    switch( type[ 1 ] )
                    {
                        case '1':
                            code = "T-54760";
                            codeMeaning = "Deciduous mandibular left central incisor tooth";
                            break;
                        case '2':
                            code = "T-54770";
                            codeMeaning = "Deciduous mandibular left lateral incisor tooth";
                            break;
                        case '3':
                            code = "T-54780";
                            codeMeaning = "Deciduous mandibular left canine tooth";
                            break;
                        case '4':
                            code = "T-54790";
                            codeMeaning = "Deciduous mandibular left first molar tooth";
                            break;
                        case '5':
                            code = "T-54800";
                            codeMeaning = "Deciduous mandibular left second molar tooth";
                            break;
                    }
                    break;

                case '8':
                    switch( type[ 1 ] )
                    {
                        case '1':
                            code = "T-54710";
                            codeMeaning = "Deciduous mandibular right central incisor tooth";
                            break;
                        case '2':
                            code = "T-54720";
                            codeMeaning = "Deciduous mandibular right lateral incisor tooth";
                            break;
                        case '3':
                            code = "T-54730";
                            codeMeaning = "Deciduous mandibular right canine tooth";
                            break;
                        case '4':
                            code = "T-54740";
                            codeMeaning = "Deciduous mandibular right first molar tooth";
                            break;
                        case '5':
                            code = "T-54750";
                            codeMeaning = "Deciduous mandibular right second molar tooth";
                            break;
                    }
                    break;
            }

            // Uses the same three-item layout as the anatomic region sequence, but under the
            // primary structure element.
            var tags = new DicomFileWrapper.DicomTag[]
                                     {
                                         Tag("CodeValue", code), 
                                         Tag("CodingSchemeDesignator", "SNM3"), 
                                         Tag("CodeMeaning", codeMeaning)
                                     };
            ((DicomWriter)dicomWriter).SetDcmSequence( 8, 0x2228, 0, tags );
        }

        /// <summary>
        /// Builds one key/value item for a code sequence.
        /// </summary>
        private static DicomFileWrapper.DicomTag Tag(string key, string value)
        {
            var tag = new DicomFileWrapper.DicomTag();
            tag.Key = key;
            tag.Value = value;
            return tag;
        }

        #endregion	
    }
}
