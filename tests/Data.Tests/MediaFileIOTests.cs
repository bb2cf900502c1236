using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DicomFileWrapper;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Types;
using Xunit;

namespace Data.Tests
{
    /// <summary>The DICOM/TIFF file IO and acquisition rules the media storage rests on.</summary>
    public class MediaFileIOTests
    {
        [Fact]
        public void Dicom_file_written_to_disk_reads_back_with_its_attributes_and_pixels()
        {
            // Each run uses a unique temp name, and the finally block deletes the file even when
            // an assertion fails.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcm");
            // These are 2x2 pixels of 16 bits, as little-endian byte pairs: 1, 2, 3 and 4 + 1*256
            // = 260.
            var pixels = new byte[] { 1, 0, 2, 0, 3, 0, 4, 1 };
            try
            {
                using (var writer = new DicomWriter())
                {
                    writer.DicomPatient.PatientsName = "Doe^Jane";
                    writer.DicomPatient.PatientsBirthDate = new DateTime(1980, 5, 17);
                    writer.DicomImaging.Rows = 2;
                    writer.DicomImaging.Columns = 2;
                    writer.DicomImaging.BitsAllocated = 16;
                    writer.DicomImaging.PixelSpacing = new[] { 0.25, 0.5 };
                    // The third voxel size, 0.75, is read back from the value written under this
                    // tag.
                    writer.SetStringValue(0x0018, 0x0050, "0.75");
                    writer.UInt16RawData = pixels;
                    // SaveToFile returns 0 when the file is written.
                    Assert.Equal(0, writer.SaveToFile(file));
                }

                using (var reader = new DicomReader(file))
                {
                    Assert.True(reader.IsDicomFile());
                    Assert.Equal("Doe^Jane", reader.DicomPatient.PatientsName);
                    Assert.Equal(new DateTime(1980, 5, 17), reader.PatientsBirthDateTime());
                    Assert.Equal((ushort)2, reader.DicomImaging.Rows);
                    Assert.Equal((ushort)16, reader.DicomImaging.BitsAllocated);
                    Assert.Equal(pixels, reader.ByteImage());
                    // X comes from the column spacing (second value), Y from the row spacing.
                    Assert.Equal(new[] { 0.5, 0.25, 0.75 }, reader.GetVoxelSize());
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Header_buffer_keeps_the_attributes_but_drops_the_pixel_data()
        {
            var writer = new DicomWriter();
            writer.DicomMediaInfo.Modality = "IO";
            writer.ByteRawData = new byte[] { 9, 9 };
            var reader = new DicomReader(writer.SaveToStream());

            // The header buffer parses again as DICOM and keeps the attributes, but it has no
            // pixel data.
            var header = new DicomReader(new MemoryStream(reader.GetHeaderBuffer()));

            Assert.Equal("IO", header.DicomMediaInfo.Modality);
            Assert.Null(header.ByteImage());
        }

        [Fact]
        public void Code_sequence_and_private_image_xml_survive_a_round_trip()
        {
            var writer = new DicomWriter();
            // Sequence items are keyed by DICOM keyword. An unknown keyword throws
            // KeyNotFoundException, as the next test but one shows.
            writer.SetDcmSequence(0x0008, 0x2228, 0, new[]
            {
                new DicomTag { Key = "CodeValue", Value = "T-54390" },
                new DicomTag { Key = "CodingSchemeDesignator", Value = "SNM3" }
            });
            writer.SetPrivImageXmlDump("<IMAGE type=\"XI\" regio=\"36\" />");

            var reader = new DicomReader(writer.SaveToStream());

            Assert.Contains("T-54390", reader.DicomMediaInfo.PrimaryAnatomicStructureSequence);
            Assert.Equal("36", (string)reader.ImageXml().Attribute("regio"));
        }

        [Fact]
        public void Non_dicom_data_is_no_dicom_file_and_unknown_keywords_are_rejected()
        {
            // The reader opens plain text without throwing, but it reports that there is no DICOM
            // file and no image XML.
            var reader = new DicomReader(new MemoryStream(Encoding.ASCII.GetBytes("just some text, no DICOM at all, long enough")));

            Assert.False(reader.IsDicomFile());
            Assert.Null(reader.ImageXml());
            Assert.Throws<KeyNotFoundException>(() =>
                new DicomWriter().SetDcmSequence(0x0008, 0x2228, 0, new[] { new DicomTag { Key = "NoSuchKeyword", Value = "x" } }));
        }

        [Fact]
        public void Tiff_tags_and_the_supplemental_block_are_read_from_ifd0()
        {
            var supplemental = new SupplementalData { SzTakeType = Encoding.ASCII.GetBytes("XI36"), UdwTakeID = 7 };
            // The TIFF field types are 2 = ASCII (the terminating zero counts), 3 = SHORT and 7 =
            // UNDEFINED for the raw supplemental block.
            var tiff = BuildTiff(("Software", 305, Encoding.ASCII.GetBytes("XG 2.1 .1J\0"), 2),
                                 ("Orientation", 274, BitConverter.GetBytes((ushort)3), 3),
                                 ("EvvovikSupplemental", TiffTagNames.SupplementalTagId, supplemental.ToBytes(), 7));

            var tags = FreeImageReader.GetTiffTags(null, tiff, Encoding.ASCII);
            var block = EvvovikTiffReader.GetTiffSupplemental(tiff, tiff.Length);

            // The terminating zero of the ASCII value is dropped when the value is read as a
            // string.
            Assert.Equal("XG 2.1 .1J", FreeImageReader.GetTiffTagAsString(tags, "Software"));
            Assert.Equal("3", FreeImageReader.GetTiffTagAsString(tags, "Orientation"));
            Assert.True(FreeImageReader.IsEvvovikTiff(tags));
            Assert.Equal(7u, block.UdwTakeID);
            Assert.Equal("XI36", Encoding.ASCII.GetString(block.SzTakeType).TrimEnd('\0'));
            // IFD0 has no macros tag, so the result is null rather than an empty block.
            Assert.Null(EvvovikTiffReader.GetTiffMacros(tiff, tiff.Length));
        }

        [Fact]
        public void Software_string_parts_and_classic_export_rules()
        {
            // "XG 2.1 .1JU" splits into the logo "XG", the state "." and the label "1". The "J"
            // marks the image as JPEG-compressed.
            var software = new XGSoftwareString("XG 2.1 .1JU");

            Assert.Equal("XG", software.Logo);
            Assert.Equal(".", software.State);
            Assert.Equal("1", software.Label);
            Assert.True(software.GetIsJpegCompressed());
            // Written again: no longer JPEG, archive flag squashed, label follows the markers.
            Assert.Equal("XG 2.1 .0", XGSoftwareString.CreateSwStringForClassicExport("XG 2.1 .1JU", true, false));
            // With these arguments only the "J" goes and the "U" stays.
            Assert.Equal("XG 2.1 .1U", XGSoftwareString.CreateSwStringForClassicExport("XG 2.1 .1JU", false, null));
        }

        [Fact]
        public void Xray_parameters_set_known_values_and_keep_the_rest()
        {
            var info = new GeneralAcquisitionInfo { XRayTubeVoltage = 60 };

            // "*" leaves the voltage at 60. "0,085" is read with a comma as the decimal separator.
            // Unknown keys such as ProgramId are kept in AdditionalValues.
            info.SetOrAddValues(new Dictionary<string, string>
            {
                { "XRayTubeCurrent", "7" },
                { "XRayTubeVoltage", "*" },
                { "ForheadBrace", "0,085" },
                { "ProgramId", "12" }
            });
            // The take type is trimmed and upper-cased and then joined with the region: " xi " and
            // "36" give "XI36".
            info.SetClassicTakeType(" xi ", "36");

            Assert.Equal(7, info.XRayTubeCurrent);
            Assert.Equal(60, info.XRayTubeVoltage);
            Assert.Equal(0.085, info.ForheadBrace);
            Assert.Equal("12", info.AdditionalValues["ProgramId"]);
            Assert.Equal("XI36", info.ClassicTakeType);
        }

        [Fact]
        public void Orientation_marker_notation_is_parsed_and_bad_text_rejected()
        {
            // "0:2=L" maps to Top with mark "L". Text without the position part throws
            // FormatException.
            var marker = new OrientationMarker("0:2=L", true);

            Assert.Equal(Alignment2D.Top, marker.LogicalPosition);
            Assert.Equal("L", marker.LRMark);
            Assert.True(marker.IsBurnedIn);
            Assert.Throws<FormatException>(() => new OrientationMarker("L", false));
        }

        /// <summary>A little-endian TIFF with one IFD holding the given tags (values after the IFD).</summary>
        private static byte[] BuildTiff(params (string name, ushort id, byte[] value, ushort type)[] tags)
        {
            // TIFF requires IFD entries in ascending tag order.
            var sorted = tags.OrderBy(t => t.id).ToArray();
            // An IFD is a 2-byte entry count, 12 bytes per entry and a 4-byte next-IFD offset. For
            // three tags that is 2 + 36 + 4 = 42.
            int ifdSize = 2 + sorted.Length * 12 + 4;
            // The 8-byte header comes first, so values stored out of line start at 8 + 42 = 50 for
            // three tags.
            int dataOffset = 8 + ifdSize;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(Encoding.ASCII.GetBytes("II"));
                writer.Write((ushort)42);
                // IFD0 begins right after the 8-byte header.
                writer.Write(8u);
                writer.Write((ushort)sorted.Length);
                var data = new MemoryStream();
                foreach (var tag in sorted)
                {
                    // The count is in units of the field type. Only SHORT (3) is counted in 2-byte
                    // units; every other type used here is byte-sized.
                    int unit = tag.type == 3 ? 2 : 1;
                    writer.Write(tag.id);
                    writer.Write(tag.type);
                    writer.Write((uint)(tag.value.Length / unit));
                    // Values of up to 4 bytes sit in the entry itself, padded with zeros to 4
                    // bytes.
                    if (tag.value.Length <= 4)
                    {
                        var inline = new byte[4];
                        Buffer.BlockCopy(tag.value, 0, inline, 0, tag.value.Length);
                        writer.Write(inline);
                    }
                    else
                    {
                        // A larger value goes after the IFD, at dataOffset plus the bytes already
                        // queued before it.
                        writer.Write((uint)(dataOffset + data.Length));
                        data.Write(tag.value, 0, tag.value.Length);
                    }
                }
                // A next-IFD offset of 0 ends the chain after IFD0.
                writer.Write(0u);
                writer.Write(data.ToArray());
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
