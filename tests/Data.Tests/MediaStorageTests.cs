using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using CompressionStream.Strategies;
using CompressionStream.Streams;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.ExternalLegacyMetadata;
using Evvovik.MediaStorage.RawConvert;
using Evvovik.MediaStorage.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Xml;
using Xunit;

namespace Data.Tests
{
    public class MediaStorageTests
    {
        [Fact]
        public void Volume_header_is_built_from_a_multiframe_dicom_file_in_a_temp_folder()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcm");
            try
            {
                using (var writer = new DicomWriter())
                {
                    writer.DicomImaging.Columns = 4;
                    writer.DicomImaging.Rows = 3;
                    writer.DicomImaging.NumberOfFrames = 2;
                    writer.DicomImaging.BitsAllocated = 16;
                    writer.DicomImaging.BitsStored = 12;
                    writer.DicomImaging.PixelSpacing = new[] { 0.2, 0.3 };
                    writer.SetStringValue(0x0018, 0x0050, "0.4");
                    writer.UInt16RawData = new byte[4 * 3 * 2 * 2];
                    writer.SaveToFile(file);
                }

                using (var reader = new DicomReader(file))
                {
                    var header = reader.BuildVolumeHeaderFromSlice(1);

                    Assert.Equal(4, header.VoxelCountX);
                    Assert.Equal(3, header.VoxelCountY);
                    Assert.Equal(2, header.VoxelCountZ);
                    Assert.Equal(0.3, header.VoxelSizeX);
                    Assert.Equal(12, header.DataBitsPerVoxel);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Volume_header_of_a_dicom_without_bits_stored_is_a_read_error()
        {
            var writer = new DicomWriter();
            writer.DicomImaging.Columns = 4;
            writer.DicomImaging.Rows = 3;
            writer.DicomImaging.BitsAllocated = 16;
            var reader = new DicomReader(writer.SaveToStream());

            Assert.Throws<OwsReadException>(() => reader.BuildVolumeHeaderFromSlice(5));
            Assert.Null(reader.TryBuildVolumeHeaderFromMultiframe());
        }

        [Fact]
        public void Volume_compressed_with_shift_erase_zeroes_decompresses_to_the_same_voxels()
        {
            var header = new VolumeHeader(16, 16, 2, 1, 1, 1, 16, 12);
            var voxels = new byte[header.VolumeSizeInBytes];
            for (int i = 0; i < voxels.Length; i += 2)
            {
                voxels[i] = (byte)(i * 7);
                voxels[i + 1] = (byte)(i % 16); // 12-bit data: the high byte keeps 4 bits
            }

            var compressed = new MemoryStream();
            using (var compress = new CompressVolumeStream(header, new MemoryStream(voxels), new ShiftEraseZeroesCompressionStrategy(), new CompressVolumeStreamParameters()))
                compress.CopyTo(compressed);
            compressed.Position = 0;
            var restored = new MemoryStream();
            new DecompressVolumeStream(new ShiftEraseZeroesDecompressionStrategy(compressed)).CopyTo(restored);

            Assert.True(compressed.Length < voxels.Length);
            Assert.Equal(voxels, restored.ToArray());
        }

        private sealed class ShortReadStream : MemoryStream
        {
            public ShortReadStream(byte[] data) : base(data) { }
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 100));
        }

        [Fact]
        public void Volume_read_from_streams_that_return_short_reads_is_compressed_and_restored_slice_by_slice()
        {
            var header = new VolumeHeader(16, 16, 3, 1, 1, 1, 16, 12);
            var voxels = new byte[header.VolumeSizeInBytes];
            for (int i = 0; i < voxels.Length; i += 2)
            {
                voxels[i] = (byte)(i * 7);
                voxels[i + 1] = (byte)(i % 16);
            }

            var compressed = new MemoryStream();
            using (var compress = new CompressVolumeStream(header, new ShortReadStream(voxels), new ShiftEraseZeroesCompressionStrategy(), new CompressVolumeStreamParameters()))
                compress.CopyTo(compressed);
            compressed.Position = 0;
            var restored = new MemoryStream();
            new DecompressVolumeStream(new ShiftEraseZeroesDecompressionStrategy(new ShortReadStream(compressed.ToArray()))).CopyTo(restored);

            Assert.Equal(voxels, restored.ToArray());
        }

        [Fact]
        public void Legacy_metadata_property_without_key_reads_back_with_its_nested_properties()
        {
            var property = new LegacyMetadataProperty(null, "parent");
            property.PropProps.Add(new LegacyMetadataProperty("child", "value"));
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, property);
                stream.Position = 0;
                var read = (LegacyMetadataProperty)formatter.Deserialize(stream);

                Assert.Null(read.Key);
                Assert.Equal("parent", read.Value);
                Assert.Equal("value", read.PropProps.Single().Value);
            }
        }

        [Fact]
        public void Volume_position_near_zero_is_limited_to_16_characters_keeping_its_exponent()
        {
            var limit16 = typeof(DicomModuleWriterVolume).GetMethod("Limit16", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

            var text = (string)limit16.Invoke(null, new object[] { -1.2345678901234567E-05 });

            Assert.True(text.Length <= 16, text);
            Assert.Equal(-1.2345678901234567E-05, double.Parse(text, CultureInfo.InvariantCulture), 12);
        }

        /// <summary>
        /// A medium's dose values go into its DOSEVALUES as a save writes them (by tag), each named by its DICOM tag and
        /// written with a dot whatever the station's culture, and the dose area product reads back as a save reads it.
        /// The medium's model carries WPF types, so the elements are put in directly.
        /// </summary>
        [Fact]
        public void Dose_values_are_written_by_their_tags_with_a_dot_and_the_dose_area_product_reads_back()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            try
            {
                var elements = new NGDoseValuesElements();
                var doseValues = new XElement("DOSEVALUES");
                foreach (var element in new[] { elements.ProvideDapElement(1.5), elements.ProvideExposureTimeElement(120), elements.ProvideKvpElement(60.5), elements.ProvideXRayTubeCurrentElement(7) })
                    doseValues.InsertOrUpdateValueByTag(element);

                Assert.Equal(new[] { "DOSEVALUE 0018,115E 1.5", "DOSEVALUE 0018,1150 120", "DOSEVALUE 0018,0060 60.5", "DOSEVALUE 0018,1151 7" },
                    doseValues.Elements().Select(element => element.Name + " " + (string)element.Attribute("tag") + " " + element.Value));
                var tryGetDap = typeof(NGDoseValuesElements).Assembly.GetType("Evvovik.MediaStorage.Tools.XmlDataExtensions").GetMethod("TryGetDap");
                Assert.Equal("1.5", tryGetDap.Invoke(null, new object[] { doseValues.ToString() }));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Auto_correction_text_is_parsed_and_version_one_means_none()
        {
            var model = "C,1500 X,lin N,1,2 L,frame".ParseAutoCorr();

            Assert.Equal(1.5, model.MaxGray);
            Assert.Equal(new[] { 1, 2 }, model.FilterIndices);
            Assert.Equal("lin", model.LinLog);
            Assert.Null("V,1 C,1500".ParseAutoCorr().MaxGray);
        }

        [Fact]
        public void Xray_parameters_are_read_up_to_the_first_zero_byte()
        {
            var supplemental = new SupplementalData { SzXRayParam = Encoding.ASCII.GetBytes("kV,60 mA,7\0garbage") };

            Assert.Equal("kV,60 mA,7", supplemental.ReadXRayParams());
            Assert.Equal(string.Empty, new SupplementalData().ReadXRayParams());
            Assert.True(CommonLoadSaveTools.IsVolumeCategory("xray3d.volume.main"));
            Assert.False(CommonLoadSaveTools.IsVolumeCategory("XRay3D.Projection"));
        }
    }
}
