using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>
    /// One DICOM data element: its VR and raw little-endian value bytes, or, for a sequence, its items.
    /// </summary>
    internal sealed class DicomElement
    {
        /// <summary>
        /// A two-letter value representation such as "US" or "SQ"; WriteElement writes null as
        /// "UN".
        /// </summary>
        public string VR;
        public byte[] Value;
        /// <summary>
        /// Set only for sequences, whose Value is null.
        /// </summary>
        public List<DicomDataset> Items;
    }

    /// <summary>
    /// The elements of a DICOM file (or of one sequence item), keyed by (group &lt;&lt; 16 | element).
    /// Reads explicit and implicit VR little endian files with or without the 128 byte preamble and
    /// writes explicit VR little endian Part 10 files.
    /// </summary>
    internal sealed class DicomDataset
    {
        public const string ExplicitVrLittleEndian = "1.2.840.10008.1.2.1";
        public const string ImplicitVrLittleEndian = "1.2.840.10008.1.2";

        /// <summary>
        /// Sorted by key, so elements are written in ascending tag order as DICOM files require.
        /// </summary>
        public readonly SortedDictionary<uint, DicomElement> Elements = new SortedDictionary<uint, DicomElement>();

        /// <summary>
        /// Example: group 0x0028 with element 0x0010 gives 0x00280010. Sorting by key therefore
        /// orders by group first, then by element.
        /// </summary>
        public static uint Key(ushort group, ushort element) => ((uint)group << 16) | element;

        public bool Contains(ushort group, ushort element) => Elements.ContainsKey(Key(group, element));

        public DicomElement Get(ushort group, ushort element)
        {
            Elements.TryGetValue(Key(group, element), out var result);
            return result;
        }

        public void Set(ushort group, ushort element, string vr, byte[] value)
        {
            // A null VR is looked up in DicomDictionary, and a null value is stored as an empty
            // array.
            Elements[Key(group, element)] = new DicomElement { VR = vr ?? DicomDictionary.GetVR(group, element), Value = value ?? new byte[0] };
        }

        public void Remove(ushort group, ushort element) => Elements.Remove(Key(group, element));

        public string GetString(ushort group, ushort element)
        {
            var e = Get(group, element);
            if (e?.Value == null)
                return null;
            // Trailing NUL and space bytes are padding and are removed.
            return DicomEncoding.GetString(e.Value).TrimEnd('\0', ' ');
        }

        public void SetString(ushort group, ushort element, string value)
        {
            // Setting null removes the element instead of storing an empty value.
            if (value == null)
            {
                Remove(group, element);
                return;
            }
            var bytes = DicomEncoding.GetBytes(value);
            // DICOM values have even length. UI values are padded with a NUL byte and all others
            // with a space, so "1.2.3" (5 bytes) becomes 6 bytes ending in 0.
            if (bytes.Length % 2 != 0)
            {
                var vr = DicomDictionary.GetVR(group, element);
                Array.Resize(ref bytes, bytes.Length + 1);
                bytes[bytes.Length - 1] = vr == "UI" ? (byte)0 : (byte)' ';
            }
            Set(group, element, null, bytes);
        }

        public ushort? GetUShort(ushort group, ushort element)
        {
            var e = Get(group, element);
            if (e?.Value == null || e.Value.Length < 2)
                return null;
            return BitConverter.ToUInt16(e.Value, 0);
        }

        public void SetUShort(ushort group, ushort element, ushort? value)
        {
            if (value == null)
                Remove(group, element);
            else
                Set(group, element, "US", BitConverter.GetBytes(value.Value));
        }

        public double[] GetDoubles(ushort group, ushort element)
        {
            var text = GetString(group, element);
            if (string.IsNullOrWhiteSpace(text))
                return null;
            // Multiple values are separated by backslashes; a part that is not a number throws
            // FormatException.
            return text.Split('\\').Select(s => double.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        }

        public void SetDoubles(ushort group, ushort element, double[] values)
        {
            SetString(group, element, values == null ? null : string.Join("\\", values.Select(FormatDecimal)));
        }

        public double? GetDouble(ushort group, ushort element)
        {
            var values = GetDoubles(group, element);
            // Only the first of several values is returned.
            return values == null || values.Length == 0 ? (double?)null : values[0];
        }

        public void SetDouble(ushort group, ushort element, double? value)
        {
            SetString(group, element, value == null ? null : FormatDecimal(value.Value));
        }

        public int? GetInt(ushort group, ushort element)
        {
            var text = GetString(group, element);
            if (int.TryParse(text?.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var value))
                return value;
            return null;
        }

        public DateTime? GetDate(ushort dateGroup, ushort dateElement, ushort timeGroup, ushort timeElement)
        {
            var date = GetString(dateGroup, dateElement);
            if (string.IsNullOrEmpty(date) || date.Length < 8)
                return null;
            if (!DateTime.TryParseExact(date.Substring(0, 8), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var result))
                return null;
            // A time group of 0 means the date is returned without a time of day.
            var time = timeGroup == 0 ? null : GetString(timeGroup, timeElement);
            // Only the first six time digits (HHmmss) are used and fractions of a second are
            // ignored. An unreadable time leaves the date at midnight.
            if (!string.IsNullOrEmpty(time) && time.Length >= 6 &&
                int.TryParse(time.Substring(0, 2), out var h) && int.TryParse(time.Substring(2, 2), out var m) && int.TryParse(time.Substring(4, 2), out var s))
                result = result.Add(new TimeSpan(h, m, s));
            return result;
        }

        internal static string FormatDecimal(double value)
        {
            // DS values hold at most 16 characters.
            var text = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            // "R" gives round-tripping text; when that is too long, ten significant digits are
            // used. For example, 0.1 + 0.2 gives "0.30000000000000004" (19 characters), which is
            // written as "0.3".
            if (text.Length > 16)
                text = value.ToString("G10", System.Globalization.CultureInfo.InvariantCulture);
            return text;
        }

        /// <summary>
        /// ISO-8859-1 maps every byte to one character, so value lengths in bytes equal string
        /// lengths.
        /// </summary>
        internal static readonly Encoding DicomEncoding = Encoding.GetEncoding("iso-8859-1");

        #region Reading

        public static DicomDataset Read(Stream stream, out bool isDicom)
        {
            var dataset = new DicomDataset();
            isDicom = false;
            var reader = new BinaryReader(stream);
            long start = stream.Position;
            // A file with a preamble starts with the meta group, which is always explicit VR.
            // Element (0002,0010) may switch the mode later.
            bool explicitVr = true;
            // 128 bytes of preamble plus "DICM" need 132 bytes. Without the marker, reading starts
            // again at start.
            if (stream.Length - start >= 132)
            {
                stream.Position = start + 128;
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) == "DICM")
                    isDicom = true;
                else
                    stream.Position = start;
            }
            if (!isDicom)
            {
                // Without preamble: accept a data set that starts with a group 0002 or 0008 element.
                if (stream.Length - start < 8)
                    return dataset;
                var group = reader.ReadUInt16();
                stream.Position = start;
                if (group != 0x0002 && group != 0x0008)
                    return dataset;
                isDicom = true;
                stream.Position = start;
                // The VR mode is guessed from whether bytes 4 and 5 of the first element are two
                // upper case letters.
                explicitVr = LooksExplicit(reader, stream);
            }

            ReadElements(reader, stream, dataset, stream.Length, explicitVr, true);
            return dataset;
        }

        private static bool LooksExplicit(BinaryReader reader, Stream stream)
        {
            long pos = stream.Position;
            reader.ReadUInt32();
            var vr = reader.ReadBytes(2);
            // The position is restored so that the first element is read again in full.
            stream.Position = pos;
            return vr.Length == 2 && char.IsUpper((char)vr[0]) && char.IsUpper((char)vr[1]);
        }

        private static void ReadElements(BinaryReader reader, Stream stream, DicomDataset dataset, long end, bool explicitVr, bool topLevel)
        {
            while (stream.Position + 8 <= end)
            {
                ushort group = reader.ReadUInt16();
                ushort element = reader.ReadUInt16();
                // The item delimitation tag ends an undefined-length item; its 4 length bytes are
                // skipped.
                if (group == 0xFFFE && element == 0xE00D)
                {
                    reader.ReadUInt32();
                    return; // end of an undefined-length item
                }

                // Group 0002 is always explicit VR, whatever the transfer syntax.
                bool explicitHere = group == 0x0002 || explicitVr;
                string vr;
                uint length;
                if (explicitHere)
                {
                    vr = Encoding.ASCII.GetString(reader.ReadBytes(2));
                    // These VRs have two reserved bytes and a 32-bit length; all other explicit
                    // VRs have a 16-bit length.
                    if (vr == "OB" || vr == "OW" || vr == "OF" || vr == "SQ" || vr == "UT" || vr == "UN")
                    {
                        reader.ReadUInt16();
                        length = reader.ReadUInt32();
                    }
                    else
                    {
                        length = reader.ReadUInt16();
                    }
                }
                else
                {
                    vr = DicomDictionary.GetVR(group, element);
                    length = reader.ReadUInt32();
                }

                // && binds tighter than ||, so SQ elements and any undefined-length element other
                // than Pixel Data are read as sequences.
                if (vr == "SQ" || length == 0xFFFFFFFF && !(group == 0x7FE0 && element == 0x0010))
                {
                    var items = ReadSequence(reader, stream, length, explicitVr);
                    dataset.Elements[Key(group, element)] = new DicomElement { VR = "SQ", Items = items };
                    continue;
                }

                if (length == 0xFFFFFFFF)
                {
                    // Encapsulated pixel data: keep the rest of the file as it is.
                    length = (uint)(end - stream.Position);
                }

                // The length is clipped to the bytes left before end, so a truncated file gives a
                // short value.
                var value = reader.ReadBytes((int)Math.Min(length, end - stream.Position));
                dataset.Elements[Key(group, element)] = new DicomElement { VR = vr, Value = value };

                // The transfer syntax sets the VR mode for the elements after it. Inside sequence
                // items it is not checked.
                if (topLevel && group == 0x0002 && element == 0x0010)
                {
                    var syntax = Encoding.ASCII.GetString(value).TrimEnd('\0', ' ');
                    explicitVr = syntax != ImplicitVrLittleEndian;
                }
            }
        }

        private static List<DicomDataset> ReadSequence(BinaryReader reader, Stream stream, uint length, bool explicitVr)
        {
            var items = new List<DicomDataset>();
            // An undefined length runs to the sequence delimiter or to the end of the stream.
            long end = length == 0xFFFFFFFF ? stream.Length : stream.Position + length;
            while (stream.Position + 8 <= end)
            {
                ushort group = reader.ReadUInt16();
                ushort element = reader.ReadUInt16();
                uint itemLength = reader.ReadUInt32();
                // The delimiter's 4 length bytes were already read above.
                if (group == 0xFFFE && element == 0xE0DD)
                    break; // sequence delimitation
                // Anything other than an item tag here stops reading with InvalidDataException.
                if (group != 0xFFFE || element != 0xE000)
                    throw new InvalidDataException("Malformed DICOM sequence");
                var item = new DicomDataset();
                // An undefined-length item ends at its item delimiter, which ReadElements
                // consumes.
                long itemEnd = itemLength == 0xFFFFFFFF ? end : stream.Position + itemLength;
                ReadElements(reader, stream, item, itemEnd, explicitVr, false);
                items.Add(item);
            }
            return items;
        }

        #endregion

        #region Writing

        /// <summary>Writes a Part 10 file: preamble, "DICM", file meta group and the data set (explicit VR LE).</summary>
        public void WriteFile(Stream stream)
        {
            var writer = new BinaryWriter(stream);
            writer.Write(new byte[128]);
            writer.Write(Encoding.ASCII.GetBytes("DICM"));

            var meta = new DicomDataset();
            // File Meta Information Version, bytes 00 01.
            meta.Set(0x0002, 0x0001, "OB", new byte[] { 0, 1 });
            // The media storage SOP class and instance UIDs come from the data set, with fixed
            // UIDs when it has none.
            meta.SetString(0x0002, 0x0002, GetString(0x0008, 0x0016) ?? "1.2.840.10008.5.1.4.1.1.7");
            meta.SetString(0x0002, 0x0003, GetString(0x0008, 0x0018) ?? "1.2.276.0.0");
            // Always explicit VR little endian, the only encoding WriteElement produces.
            meta.SetString(0x0002, 0x0010, ExplicitVrLittleEndian);
            meta.SetString(0x0002, 0x0012, "1.2.276.0.7230010.3.0.3.6.0");
            // The meta group goes to memory first because its group length element, which precedes
            // it, needs its byte count.
            using (var metaBody = new MemoryStream())
            {
                var metaWriter = new BinaryWriter(metaBody);
                foreach (var pair in meta.Elements)
                    WriteElement(metaWriter, pair.Key, pair.Value);
                metaWriter.Flush();
                WriteElement(writer, Key(0x0002, 0x0000), new DicomElement { VR = "UL", Value = BitConverter.GetBytes((uint)metaBody.Length) });
                writer.Write(metaBody.ToArray());
            }

            // Group 0002 elements of the data set are skipped; the meta group written above takes
            // their place.
            foreach (var pair in Elements.Where(p => (p.Key >> 16) != 0x0002))
                WriteElement(writer, pair.Key, pair.Value);
            writer.Flush();
        }

        private static void WriteElement(BinaryWriter writer, uint key, DicomElement element)
        {
            writer.Write((ushort)(key >> 16));
            writer.Write((ushort)(key & 0xFFFF));
            var vr = element.VR ?? "UN";
            writer.Write(Encoding.ASCII.GetBytes(vr));
            // Sequences and items are always written with undefined length and delimiters, so no
            // nested lengths have to be computed.
            if (vr == "SQ")
            {
                writer.Write((ushort)0);
                writer.Write(0xFFFFFFFF);
                foreach (var item in element.Items ?? new List<DicomDataset>())
                {
                    writer.Write((ushort)0xFFFE);
                    writer.Write((ushort)0xE000);
                    writer.Write(0xFFFFFFFF);
                    foreach (var pair in item.Elements)
                        WriteElement(writer, pair.Key, pair.Value);
                    writer.Write((ushort)0xFFFE);
                    writer.Write((ushort)0xE00D);
                    writer.Write(0u);
                }
                writer.Write((ushort)0xFFFE);
                writer.Write((ushort)0xE0DD);
                writer.Write(0u);
                return;
            }

            var value = element.Value ?? new byte[0];
            // An odd-length value gets a trailing zero byte to reach even length.
            if (value.Length % 2 != 0)
            {
                var padded = new byte[value.Length + 1];
                Buffer.BlockCopy(value, 0, padded, 0, value.Length);
                value = padded;
            }
            // The same long-form VRs as when reading, except SQ, which is handled above.
            if (vr == "OB" || vr == "OW" || vr == "OF" || vr == "UT" || vr == "UN")
            {
                writer.Write((ushort)0);
                writer.Write((uint)value.Length);
            }
            else
            {
                writer.Write((ushort)value.Length);
            }
            writer.Write(value);
        }

        #endregion
    }
}
