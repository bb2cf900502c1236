using System;
using System.IO;
using System.Linq;
using DicomFileWrapper;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>
    /// Builds a DICOM data set (optionally starting from an existing header) and writes it as an
    /// explicit VR little endian Part 10 file.
    /// </summary>
    public class DicomWriter : IDisposable
    {
        private readonly DicomDataset _dataset;

        public DicomWriter()
        {
            _dataset = new DicomDataset();
        }

        /// <summary>Starts from the attributes of an existing DICOM header (e.g. <see cref="DicomReader.GetHeaderBuffer"/>).</summary>
        public DicomWriter(byte[] dicomHeader)
        {
            // With no header, the writer starts from an empty data set, just like the
            // parameterless constructor.
            if (dicomHeader == null)
            {
                _dataset = new DicomDataset();
                return;
            }
            using (var stream = new MemoryStream(dicomHeader))
                _dataset = DicomDataset.Read(stream, out _);
            // Group 0002 is the file meta information, which belongs to the file and not to the
            // data set, so it is dropped from the copied header. The keys are copied to a list
            // first so that removing entries does not change the collection being enumerated.
            foreach (var key in _dataset.Elements.Keys.Where(k => (k >> 16) == 0x0002).ToList())
                _dataset.Elements.Remove(key);
        }

        /// <summary>
        /// Each access returns a new view over the same data set. The views keep only that
        /// reference, so a value written through one is seen by all the others.
        /// </summary>
        public DicomImagingGroupWrite DicomImaging => new DicomImagingGroupWrite(_dataset);
        public DicomMediaInfoGroup DicomMediaInfo => new DicomMediaInfoGroup(_dataset);
        public DicomPatientGroup DicomPatient => new DicomPatientGroup(_dataset);
        public DicomStudyGroup DicomStudy => new DicomStudyGroup(_dataset);
        public DicomRadiationGroup DicomRadiation => new DicomRadiationGroup(_dataset);
        public DicomDxImageGroup DicomDxImage => new DicomDxImageGroup(_dataset);

        /// <summary>8-bit (or already little-endian packed) pixel data, written as OB.</summary>
        public byte[] ByteRawData
        {
            // ByteRawData, UInt16RawData and UInt16Voxels all write Pixel Data (7FE0,0010). The
            // last setter used decides the VR, and both getters return the same bytes.
            get => _dataset.Get(0x7FE0, 0x0010)?.Value;
            set => _dataset.Set(0x7FE0, 0x0010, "OB", value);
        }

        /// <summary>16-bit pixel data as little-endian bytes, written as OW.</summary>
        public byte[] UInt16RawData
        {
            get => _dataset.Get(0x7FE0, 0x0010)?.Value;
            set => _dataset.Set(0x7FE0, 0x0010, "OW", value);
        }

        /// <summary>16-bit pixel data as values, written as OW.</summary>
        public ushort[] UInt16Voxels
        {
            set
            {
                // Each value takes two bytes in the host's byte order. For example, 3 voxels
                // become 6 bytes.
                var bytes = new byte[value.Length * 2];
                Buffer.BlockCopy(value, 0, bytes, 0, bytes.Length);
                _dataset.Set(0x7FE0, 0x0010, "OW", bytes);
            }
        }

        public void SetStringValue(ushort group, ushort element, string value)
        {
            // A null value is stored as an empty value, so the tag is still present.
            _dataset.SetString(group, element, value ?? string.Empty);
        }

        public void InsertEmptyTag(ushort group, ushort element)
        {
            var vr = DicomDictionary.GetVR(group, element);
            // A sequence gets an empty item list instead of empty bytes, so GetOrAddItem reuses it
            // later.
            if (vr == "SQ")
                _dataset.Elements[DicomDataset.Key(group, element)] = new DicomElement { VR = "SQ", Items = new System.Collections.Generic.List<DicomDataset>() };
            else
                _dataset.Set(group, element, vr, new byte[0]);
        }

        /// <summary>Sets item <paramref name="itemIndex"/> of sequence (group,element) to the given tags (keywords).</summary>
        public void SetDcmSequence(ushort group, ushort element, int itemIndex, DicomTag[] tags)
        {
            // Any missing items before itemIndex are added as empty items.
            var item = GetOrAddItem(_dataset, group, element, itemIndex);
            foreach (var tag in tags)
                SetByKeyword(item, tag.Key, tag.Value);
        }

        /// <summary>Sets item <paramref name="itemIndex"/> of sequence (group,element) to nested one-item sequences.</summary>
        public void SetDcmSequence(ushort group, ushort element, int itemIndex, SequenceGroup[] groups)
        {
            var item = GetOrAddItem(_dataset, group, element, itemIndex);
            foreach (var sequenceGroup in groups)
            {
                var tag = DicomDictionary.GetTag(sequenceGroup.Key);
                // Each group becomes item 0 of its own nested sequence. The tag's high 16 bits are
                // the group and its low 16 bits are the element, so 0x00082228 gives (0008,2228).
                var nested = GetOrAddItem(item, (ushort)(tag >> 16), (ushort)(tag & 0xFFFF), 0);
                // If Values is null, the nested sequence still gets one empty item.
                foreach (var value in sequenceGroup.Values ?? new DicomTag[0])
                    SetByKeyword(nested, value.Key, value.Value);
            }
        }

        /// <summary>Stores the private image XML dump.</summary>
        public void SetPrivImageXmlDump(string imageXml)
        {
            // The private creator in (0029,0010) reserves elements (0029,1000) to (0029,10FF), so
            // it is written together with the data in that block. The trailing space pads the
            // 7-character name to an even length of 8.
            _dataset.Set(DicomEvvovikGroup.Group, 0x0010, "LO", DicomDataset.DicomEncoding.GetBytes("EVVOVIK "));
            _dataset.Set(DicomEvvovikGroup.Group, DicomEvvovikGroup.ImageXmlElement, "UT", DicomDataset.DicomEncoding.GetBytes(imageXml ?? string.Empty));
        }

        /// <summary>Writes the file; returns 0 on success.</summary>
        public int SaveToFile(string fileName)
        {
            // File.Create replaces any existing file. Failures surface as exceptions, and the only
            // value returned is 0.
            using (var stream = File.Create(fileName))
                _dataset.WriteFile(stream);
            return 0;
        }

        /// <summary>Writes the file to a new memory stream positioned at its start.</summary>
        public Stream SaveToStream()
        {
            var stream = new MemoryStream();
            _dataset.WriteFile(stream);
            // The stream is rewound so the caller can read it from the start. Disposing it is up
            // to the caller.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Disposal does nothing, and the writer can still be used afterwards.
        /// </summary>
        public void Dispose()
        {
        }

        private static DicomDataset GetOrAddItem(DicomDataset dataset, ushort group, ushort element, int itemIndex)
        {
            var key = DicomDataset.Key(group, element);
            // An existing element that is not a sequence (Items is null) is replaced, and its
            // value is lost.
            if (!dataset.Elements.TryGetValue(key, out var sequence) || sequence.Items == null)
            {
                sequence = new DicomElement { VR = "SQ", Items = new System.Collections.Generic.List<DicomDataset>() };
                dataset.Elements[key] = sequence;
            }
            // The list is padded up to the index. On an empty sequence, itemIndex 2 adds 3 items.
            // A negative index adds nothing, and the indexer then throws.
            while (sequence.Items.Count <= itemIndex)
                sequence.Items.Add(new DicomDataset());
            return sequence.Items[itemIndex];
        }

        private static void SetByKeyword(DicomDataset dataset, string keyword, string value)
        {
            var tag = DicomDictionary.GetTag(keyword);
            ushort group = (ushort)(tag >> 16), element = (ushort)(tag & 0xFFFF);
            var vr = DicomDictionary.GetVR(group, element);
            switch (vr)
            {
                case "UL":
                    // A UL value can hold several numbers separated by backslashes, each stored as
                    // 4 bytes, so "1\2" gives 8 bytes. Empty entries are skipped, null or empty
                    // text gives a zero-length value, and non-numeric parts throw.
                    var parts = (value ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    dataset.Set(group, element, vr, parts.SelectMany(p => BitConverter.GetBytes(uint.Parse(p, System.Globalization.CultureInfo.InvariantCulture))).ToArray());
                    break;
                case "FD":
                    // Only a single value is accepted, stored as 8 bytes. Null or non-numeric text
                    // throws.
                    dataset.Set(group, element, vr, BitConverter.GetBytes(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                case "AT":
                    // "gggg,eeee" or a keyword
                    uint at = value.Contains(",")
                        ? (uint.Parse(value.Split(',')[0], System.Globalization.NumberStyles.HexNumber) << 16) | uint.Parse(value.Split(',')[1], System.Globalization.NumberStyles.HexNumber)
                        : DicomDictionary.GetTag(value);
                    // The group is written before the element, each as two bytes, so "0008,0100"
                    // gives 08 00 00 01 on a little-endian host.
                    dataset.Set(group, element, vr, BitConverter.GetBytes((ushort)(at >> 16)).Concat(BitConverter.GetBytes((ushort)(at & 0xFFFF))).ToArray());
                    break;
                default:
                    // Every other VR is stored as text, with null written as empty.
                    dataset.SetString(group, element, value ?? string.Empty);
                    break;
            }
        }
    }
}
