// Stands in for DicomFileWrapper.DicomDirReader of the native-backed DicomFileWrapper assembly (part 002,
// which stays out of the build). The native DICOMDIR parser is not to be had here; this reads the
// directory records of a DICOMDIR file (explicit VR little endian) with plain .NET file IO.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DicomFileWrapper
{
    public enum DirectoryEntryType
    {
        Unknown,
        PatientRecord,
        StudyRecord,
        SeriesRecord,
        ImageRecord
    }

    public class DirectoryEntry
    {
        public DirectoryEntryType ItemType { get; set; }

        /// <summary>The referenced file id (0004,1500), components joined with a backslash.</summary>
        public string RelativePath { get; set; }
    }

    public class DicomDirReader
    {
        public DicomDirReader() { }

        /// <summary>
        /// Lists the directory records of a DICOMDIR file: record type (0004,1430) and referenced file
        /// id (0004,1500). Throws <see cref="InvalidDataException"/> if the file is no DICOM file.
        /// </summary>
        public static IList<DirectoryEntry> GetEntries(string dicomDirPath)
        {
            var result = new List<DirectoryEntry>();
            using (var reader = new BinaryReader(File.OpenRead(dicomDirPath)))
            {
                var stream = reader.BaseStream;
                if (stream.Length < 132)
                    throw new InvalidDataException("Not a DICOM file");
                stream.Position = 128;
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "DICM")
                    throw new InvalidDataException("Not a DICOM file");

                DirectoryEntry current = null;
                while (stream.Position + 8 <= stream.Length)
                {
                    ushort group = reader.ReadUInt16();
                    ushort element = reader.ReadUInt16();
                    if (group == 0xFFFE)
                    {
                        // Item / delimitation items carry a 4 byte length and no VR.
                        reader.ReadUInt32();
                        if (element == 0xE000)
                        {
                            current = new DirectoryEntry();
                            result.Add(current);
                        }
                        continue;
                    }

                    string vr = Encoding.ASCII.GetString(reader.ReadBytes(2));
                    uint length;
                    if (vr == "OB" || vr == "OW" || vr == "SQ" || vr == "UN" || vr == "UT" || vr == "OF")
                    {
                        reader.ReadUInt16();
                        length = reader.ReadUInt32();
                    }
                    else
                    {
                        length = reader.ReadUInt16();
                    }

                    if (vr == "SQ")
                        continue; // descend into the sequence items
                    if (length == 0xFFFFFFFF)
                        continue;

                    byte[] value = reader.ReadBytes((int)length);
                    if (group != 0x0004 || current == null)
                        continue;
                    string text = Encoding.ASCII.GetString(value).TrimEnd('\0', ' ');
                    if (element == 0x1430)
                        current.ItemType = ToEntryType(text);
                    else if (element == 0x1500)
                        current.RelativePath = text;
                }
            }

            result.RemoveAll(e => e.ItemType == DirectoryEntryType.Unknown && e.RelativePath == null);
            return result;
        }

        private static DirectoryEntryType ToEntryType(string recordType)
        {
            switch (recordType)
            {
                case "PATIENT": return DirectoryEntryType.PatientRecord;
                case "STUDY": return DirectoryEntryType.StudyRecord;
                case "SERIES": return DirectoryEntryType.SeriesRecord;
                case "IMAGE": return DirectoryEntryType.ImageRecord;
                default: return DirectoryEntryType.Unknown;
            }
        }
    }
}
