// Stands in for ManagedDcmtkWrapper2.ThirdPartyReader/MediaDescription, the DCMTK-based reader of
// DICOM volumes written by other vendors (a native library that no registry serves here). Done with
// plain .NET file IO: uncompressed explicit/implicit VR little endian files; a multi-frame file or a
// series of single-frame files (one volume per SeriesInstanceUID, slices ordered by InstanceNumber).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ManagedDcmtkWrapper2
{
    /// <summary>What a third-party DICOM volume holds, as DICOM text values.</summary>
    public class MediaDescription
    {
        public string Filepath;
        public string[] orderedSlicePaths;
        public int VoxelCountX;
        public int VoxelCountY;
        public int VoxelCountZ;
        public int BitsPerVoxel;
        public int DataBitsPerVoxel;
        public string PixelSpacing;
        public string ImagerPixelSpacing;
        public string SliceThickness;
        public byte[] MiddleSlice;
        public string PatientName;
        public string PatientBirthdate;
        public string PatientBirthtime;
        public string PatientSex;
        public string AcquisitionDate;
        public string AcquisitionTime;
        public string AcquisitionDateTime;
    }

    public class ThirdPartyReader
    {
        /// <summary>The volumes among the files (files that are no readable DICOM image are skipped).</summary>
        public MediaDescription[] GetMediaDescription(IEnumerable<string> paths)
        {
            var files = new List<DcmFile>();
            foreach (var path in paths ?? Enumerable.Empty<string>())
            {
                var file = DcmFile.TryRead(path, false);
                if (file != null && file.Rows > 0 && file.Columns > 0 && file.HasPixelData)
                    files.Add(file);
            }

            var result = new List<MediaDescription>();
            foreach (var series in files.GroupBy(f => f.Get(0x0020, 0x000E) ?? f.Path))
            {
                var slices = series.OrderBy(f => f.IntValue(0x0020, 0x0013) ?? 0).ThenBy(f => f.Path, StringComparer.Ordinal).ToList();
                var first = slices[0];
                int frames = first.IntValue(0x0028, 0x0008) ?? 1;
                int depth = slices.Count == 1 ? Math.Max(1, frames) : slices.Count;
                var middlePath = slices[slices.Count / 2].Path;
                var middle = DcmFile.TryRead(middlePath, true);
                int sliceSize = first.Rows * first.Columns * Math.Max(1, first.BitsAllocated / 8);
                byte[] middleSlice = slices.Count == 1
                    ? Slice(middle.PixelData, sliceSize, depth / 2)
                    : Slice(middle.PixelData, sliceSize, 0);

                result.Add(new MediaDescription
                {
                    Filepath = first.Path,
                    orderedSlicePaths = slices.Select(s => s.Path).ToArray(),
                    VoxelCountX = first.Columns,
                    VoxelCountY = first.Rows,
                    VoxelCountZ = depth,
                    BitsPerVoxel = first.BitsAllocated,
                    DataBitsPerVoxel = first.IntValue(0x0028, 0x0101) ?? first.BitsAllocated,
                    PixelSpacing = first.Get(0x0028, 0x0030),
                    ImagerPixelSpacing = first.Get(0x0018, 0x1164),
                    SliceThickness = first.Get(0x0018, 0x0050),
                    MiddleSlice = middleSlice,
                    PatientName = first.Get(0x0010, 0x0010),
                    PatientBirthdate = first.Get(0x0010, 0x0030),
                    PatientBirthtime = first.Get(0x0010, 0x0032),
                    PatientSex = first.Get(0x0010, 0x0040),
                    AcquisitionDate = first.Get(0x0008, 0x0022),
                    AcquisitionTime = first.Get(0x0008, 0x0032),
                    AcquisitionDateTime = first.Get(0x0008, 0x002A)
                });
            }
            return result.ToArray();
        }

        /// <summary>The voxels of the slices in order, concatenated into a buffer of <paramref name="bufferLength"/> bytes.</summary>
        public byte[] LoadVolume(string[] orderedSlicePaths, long bufferLength)
        {
            var buffer = new byte[bufferLength];
            long offset = 0;
            foreach (var path in orderedSlicePaths)
            {
                var pixels = DcmFile.TryRead(path, true)?.PixelData ?? throw new InvalidDataException("Not a readable DICOM image: " + path);
                int count = (int)Math.Min(pixels.Length, bufferLength - offset);
                Buffer.BlockCopy(pixels, 0, buffer, (int)offset, count);
                offset += count;
                if (offset >= bufferLength)
                    break;
            }
            return buffer;
        }

        private static byte[] Slice(byte[] data, int sliceSize, int index)
        {
            var slice = new byte[sliceSize];
            if (data != null)
            {
                int start = Math.Min(index * sliceSize, data.Length);
                Buffer.BlockCopy(data, start, slice, 0, Math.Min(sliceSize, data.Length - start));
            }
            return slice;
        }
    }

    /// <summary>The top-level text attributes and pixel data of a DICOM file.</summary>
    internal sealed class DcmFile
    {
        private readonly Dictionary<uint, byte[]> _values = new Dictionary<uint, byte[]>();

        public string Path { get; private set; }
        public byte[] PixelData { get; private set; }
        public bool HasPixelData { get; private set; }
        public int Rows => UShort(0x0028, 0x0010);
        public int Columns => UShort(0x0028, 0x0011);
        public int BitsAllocated => UShort(0x0028, 0x0100);

        public string Get(ushort group, ushort element)
        {
            return _values.TryGetValue(((uint)group << 16) | element, out var v) ? Encoding.ASCII.GetString(v).TrimEnd('\0', ' ') : null;
        }

        public int? IntValue(ushort group, ushort element)
        {
            return int.TryParse(Get(group, element), out var value) ? value : (int?)null;
        }

        private int UShort(ushort group, ushort element)
        {
            return _values.TryGetValue(((uint)group << 16) | element, out var v) && v.Length >= 2 ? BitConverter.ToUInt16(v, 0) : 0;
        }

        public static DcmFile TryRead(string path, bool withPixels)
        {
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    var reader = new BinaryReader(stream);
                    if (stream.Length < 132)
                        return null;
                    stream.Position = 128;
                    if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "DICM")
                        return null;
                    var file = new DcmFile { Path = path };
                    bool explicitVr = true;
                    while (stream.Position + 8 <= stream.Length)
                    {
                        ushort group = reader.ReadUInt16();
                        ushort element = reader.ReadUInt16();
                        uint length;
                        string vr = null;
                        if (group == 0xFFFE)
                        {
                            reader.ReadUInt32();
                            continue; // items and delimiters of sequences: their content is read flat and ignored
                        }
                        if (group == 0x0002 || explicitVr)
                        {
                            vr = Encoding.ASCII.GetString(reader.ReadBytes(2));
                            if (vr == "OB" || vr == "OW" || vr == "SQ" || vr == "UN" || vr == "UT" || vr == "OF")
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
                            length = reader.ReadUInt32();
                        }

                        if (group == 0x7FE0 && element == 0x0010)
                        {
                            file.HasPixelData = true;
                            if (withPixels)
                                file.PixelData = reader.ReadBytes((int)Math.Min(length == 0xFFFFFFFF ? stream.Length - stream.Position : length, stream.Length - stream.Position));
                            break;
                        }
                        if (vr == "SQ" || length == 0xFFFFFFFF)
                            continue;
                        var value = reader.ReadBytes((int)Math.Min(length, stream.Length - stream.Position));
                        uint key = ((uint)group << 16) | element;
                        if (!file._values.ContainsKey(key))
                            file._values[key] = value;
                        if (group == 0x0002 && element == 0x0010)
                            explicitVr = Encoding.ASCII.GetString(value).TrimEnd('\0', ' ') != "1.2.840.10008.1.2";
                    }
                    return file;
                }
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
