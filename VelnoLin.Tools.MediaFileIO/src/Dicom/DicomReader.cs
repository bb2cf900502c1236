using System;
using System.IO;
using System.Xml.Linq;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>
    /// Reads a DICOM file (uncompressed, explicit or implicit VR little endian) from a file or stream
    /// and gives typed access to its attributes and pixel data.
    /// </summary>
    public partial class DicomReader : IDisposable
    {
        private readonly DicomDataset _dataset;
        private readonly bool _isDicom;

        public DicomReader(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                _dataset = DicomDataset.Read(stream, out _isDicom);
            FileName = fileName;
        }

        /// <summary>Reads the stream from its current position; the stream is left open.</summary>
        public DicomReader(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (!stream.CanSeek)
            {
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                copy.Position = 0;
                stream = copy;
            }
            _dataset = DicomDataset.Read(stream, out _isDicom);
        }

        internal DicomReader(DicomDataset dataset)
        {
            _dataset = dataset;
            _isDicom = true;
        }

        /// <summary>The file read, null when read from a stream.</summary>
        public string FileName { get; }

        internal DicomDataset Dataset => _dataset;

        public DicomImagingGroup DicomImaging => new DicomImagingGroup(_dataset);
        public DicomMediaInfoGroup DicomMediaInfo => new DicomMediaInfoGroup(_dataset);
        public DicomPatientGroup DicomPatient => new DicomPatientGroup(_dataset);
        public DicomStudyGroup DicomStudy => new DicomStudyGroup(_dataset);
        public DicomRadiationGroup DicomRadiation => new DicomRadiationGroup(_dataset);
        public DicomDxImageGroup DicomDxImage => new DicomDxImageGroup(_dataset);
        public DicomEvvovikGroup DicomEvvovik => new DicomEvvovikGroup(_dataset);

        public bool IsDicomFile() => _isDicom && _dataset.Elements.Count > 0;

        /// <summary>A DICOMDIR carries the Media Storage Directory SOP class (1.2.840.10008.1.3.10).</summary>
        public bool IsDicomDir()
        {
            return IsDicomFile() &&
                   (_dataset.GetString(0x0002, 0x0002) == "1.2.840.10008.1.3.10" || _dataset.Contains(0x0004, 0x1220));
        }

        /// <summary>The value of any text attribute, null if absent.</summary>
        public string GetStringValue(ushort group, ushort element) => _dataset.GetString(group, element);

        /// <summary>The stored pixel data (7FE0,0010) as it is in the file; null if the file has none.</summary>
        public byte[] ByteImage() => _dataset.Get(0x7FE0, 0x0010)?.Value;

        /// <summary>The stored pixel data, as <see cref="ByteImage"/>.</summary>
        public byte[] ByteRawData() => ByteImage();

        /// <summary>
        /// The bytes of <paramref name="count"/> frames starting at frame <paramref name="first"/>.
        /// </summary>
        public byte[] ByteRawDataSlicesAt(int first, int count)
        {
            var data = ByteImage();
            if (data == null)
                return null;
            int frameSize = FrameSize();
            int start = first * frameSize;
            int length = Math.Max(0, Math.Min(count * frameSize, data.Length - start));
            var result = new byte[length];
            if (length > 0)
                Buffer.BlockCopy(data, start, result, 0, length);
            return result;
        }

        private int FrameSize()
        {
            var imaging = DicomImaging;
            return (imaging.Rows ?? 0) * (imaging.Columns ?? 0) * (imaging.SamplesPerPixel ?? 1) * ((imaging.BitsAllocated ?? 8) / 8);
        }

        /// <summary>
        /// The pixel data for display: with <paramref name="applyWindowing"/> the modality rescale
        /// (RescaleSlope/RescaleIntercept) is applied to 16-bit data, clamped to 0..65535.
        /// </summary>
        public byte[] PixelDataForDisplay(bool applyWindowing)
        {
            var data = ByteImage();
            if (data == null || !applyWindowing || DicomImaging.BitsAllocated != 16)
                return data;
            double slope = DicomImaging.RescaleSlope ?? 1.0;
            double intercept = DicomImaging.RescaleIntersept ?? 0.0;
            if (slope == 1.0 && intercept == 0.0)
                return data;
            bool signed = DicomImaging.PixelRepresentation == 1;
            var result = new byte[data.Length];
            for (int i = 0; i + 1 < data.Length; i += 2)
            {
                double raw = signed ? BitConverter.ToInt16(data, i) : BitConverter.ToUInt16(data, i);
                var value = (ushort)Math.Max(0, Math.Min(ushort.MaxValue, Math.Round(raw * slope + intercept)));
                result[i] = (byte)value;
                result[i + 1] = (byte)(value >> 8);
            }
            return result;
        }

        /// <summary>
        /// Voxel size X, Y, Z in mm: PixelSpacing (row spacing first) and SliceThickness, from the top
        /// level or the shared functional groups; 1.0 where a value is missing.
        /// </summary>
        public double[] GetVoxelSize()
        {
            var spacing = DicomImaging.PixelSpacing ?? DicomImaging.ImagerPixelSpacing;
            double? thickness = _dataset.GetDouble(0x0018, 0x0050);
            var measures = _dataset.Get(0x5200, 0x9229)?.Items?[0]?.Get(0x0028, 0x9110)?.Items?[0];
            if (measures != null)
            {
                spacing = spacing ?? measures.GetDoubles(0x0028, 0x0030);
                thickness = thickness ?? measures.GetDouble(0x0018, 0x0050);
            }
            return new[]
            {
                spacing != null && spacing.Length > 1 ? spacing[1] : 1.0,
                spacing != null && spacing.Length > 0 ? spacing[0] : 1.0,
                thickness ?? 1.0
            };
        }

        public DateTime? AcquisitionDateTime() => DicomMediaInfo.AcquisitionDateTime;

        public DateTime? PatientsBirthDateTime() => DicomPatient.PatientsBirthDate;

        /// <summary>The private image XML dump, null if the file has none.</summary>
        public XElement ImageXml() => ParseXml(_dataset.GetString(DicomEvvovikGroup.Group, DicomEvvovikGroup.ImageXmlElement));

        /// <summary>The private composite XML dump as document, null if the file has none.</summary>
        public XDocument CompositeXml() => ParseDocument(_dataset.GetString(DicomEvvovikGroup.Group, DicomEvvovikGroup.CompositeXmlElement));

        /// <summary>The private raw data array, null if the file has none.</summary>
        public byte[] PrivRawDataArray() => _dataset.Get(DicomEvvovikGroup.Group, DicomEvvovikGroup.RawDataArrayElement)?.Value;

        /// <summary>The private object model place (path of the object model within the media), null if absent.</summary>
        public string PrivObjectModelPlace() => _dataset.GetString(DicomEvvovikGroup.Group, DicomEvvovikGroup.ObjectModelPlaceElement);

        /// <summary>The file's bytes without the pixel data (a complete Part 10 file).</summary>
        public byte[] GetHeaderBuffer()
        {
            var header = new DicomDataset();
            foreach (var pair in _dataset.Elements)
            {
                if (pair.Key != DicomDataset.Key(0x7FE0, 0x0010))
                    header.Elements[pair.Key] = pair.Value;
            }
            using (var stream = new MemoryStream())
            {
                header.WriteFile(stream);
                return stream.ToArray();
            }
        }

        private static XElement ParseXml(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            try
            {
                return XElement.Parse(text.TrimEnd('\0', ' '));
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        private static XDocument ParseDocument(string text)
        {
            var root = ParseXml(text);
            return root == null ? null : new XDocument(root);
        }

        public void Dispose()
        {
        }
    }
}
