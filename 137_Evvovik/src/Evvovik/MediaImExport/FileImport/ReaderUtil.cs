/*
 * Helpers used by the file importers: culture-independent number parsing, 3D vector and point
 * parsing from token arrays, gzip detection and transparent decompression, and matrix
 * transposition used to build normal matrices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.MediaFileIO;

namespace Evvovik.MediaImExport.FileImport
{
    public static class ReaderUtil
    {
        public static Vector3D ParseVector(string[] strings, int firstindex)
        {
            // The three tokens from firstindex to firstindex + 2 must exist; for example,
            // firstindex 2 needs at least five tokens.
            Assertion.IsTrue(firstindex + 2 < strings.Length);
            return new Vector3D(ToDouble(strings[firstindex]), ToDouble(strings[firstindex + 1]), ToDouble(strings[firstindex + 2]));
        }

        public static Point3D ParsePosition(string[] strings, int firstindex)
        {
            Assertion.IsTrue(firstindex + 2 < strings.Length);
            return new Point3D(ToDouble(strings[firstindex]), ToDouble(strings[firstindex + 1]), ToDouble(strings[firstindex + 2]));
        }

        public static double ToDouble(string value)
        {
            // Invariant culture makes "1.5" parse as one and a half whatever the machine's locale.
            return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool IsGZipHeader(byte[] arr)
        {
            // Bytes 31 and 139 (0x1F 0x8B) are the gzip magic number; buffers shorter than two
            // bytes are treated as not gzipped.
            return arr.Length >= 2 &&
                arr[0] == 31 && 
                arr[1] == 139;
        }

        /// <summary>
        /// transparently loads the stream, that can be in either raw or gzipped format
        /// </summary>
        /// <param name="inputStream">the source stream</param>
        /// <returns>the decompressed content</returns>
        public static MemoryStream ProvideStream(Stream inputStream)
        {
            var result = new MemoryStream();
            // Only the first two bytes of the buffer are inspected, so the whole input is buffered
            // first.
            var processed = VelnoLin.Tools.MediaFileIO.StreamTools.LoadIntoMemoryStream(inputStream);
            if (ReaderUtil.IsGZipHeader(processed.GetBuffer())) // decompress from gzip
                using (var zipStream = new GZipStream(processed, CompressionMode.Decompress))
                {
                    zipStream.CopyTo(result);
                }
            else
                processed.CopyTo(result);
            // CopyTo leaves the result's position at its end, so callers must seek to the start
            // before reading it.
            return result;
        }

        public static Matrix3D TransposeMatrix(Matrix3D original)
        {
            // Rows become columns, so the translation offsets move into the fourth column and M14
            // to M34 move into the offset row; STLReader inverts this to get the normal matrix.
            return new Matrix3D(original.M11, original.M21, original.M31, original.OffsetX, 
                                original.M12, original.M22, original.M32, original.OffsetY, 
                                original.M13, original.M23, original.M33, original.OffsetZ, 
                                original.M14, original.M24, original.M34, original.M44);
        }
    }
}
