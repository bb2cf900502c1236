/*
 * Small helpers for the STL reader: culture-independent parsing of three numbers from split text
 * tokens, detecting and unpacking gzip-compressed input into a memory stream, and transposing a
 * WPF Matrix3D so the reader can build its normal matrix.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Windows.Media.Media3D;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.MediaFileIO;

namespace Evvovik.MediaImExport.FileImport
{
    /// <summary>
    /// helper methods for reading stl files
    /// </summary>
    internal static class StlReaderUtil
    {
        /// <summary>
        /// Asserts that three tokens exist from firstindex on; in "facet normal 0 0 1" the vector
        /// starts at index 2.
        /// </summary>
        public static Vector3D ParseVector(string[] strings, int firstindex)
        {
            Assertion.IsTrue(firstindex + 2 < strings.Length);
            return new Vector3D(ToDouble(strings[firstindex]), ToDouble(strings[firstindex + 1]), ToDouble(strings[firstindex + 2]));
        }

        public static Point3D ParsePosition(string[] strings, int firstindex)
        {
            Assertion.IsTrue(firstindex + 2 < strings.Length);
            return new Point3D(ToDouble(strings[firstindex]), ToDouble(strings[firstindex + 1]), ToDouble(strings[firstindex + 2]));
        }

        /// <summary>
        /// The invariant culture makes "." the decimal separator regardless of the machine's
        /// locale.
        /// </summary>
        public static double ToDouble(string value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Tests the two gzip magic bytes; an array shorter than two bytes is never treated as
        /// gzip.
        /// </summary>
        public static bool IsGZipHeader(byte[] arr)
        {
            return arr.Length >= 2 && arr[0] == 31 && arr[1] == 139;
        }

        /// <summary>
        /// Compressed input is recognised by its first bytes and decompressed; other input is
        /// copied as it is. The returned stream's position is left after the copied data, so a
        /// reader must seek back to the start.
        /// </summary>
        public static MemoryStream ProvideStream(Stream inputStream)
        {
            var outputStream = new MemoryStream();
            var memoryStream = StreamTools.LoadIntoMemoryStream(inputStream);
            if (IsGZipHeader(memoryStream.GetBuffer()))
            {
                using (var zipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {
                    zipStream.CopyTo(outputStream);
                }
            }
            else
            {
                memoryStream.CopyTo(outputStream);
            }
            return outputStream;
        }

        /// <summary>
        /// WPF keeps the translation in OffsetX, OffsetY and OffsetZ on the fourth row, so the
        /// transpose swaps those with M14, M24 and M34 and keeps M44 on the diagonal.
        /// </summary>
        public static Matrix3D TransposeMatrix(Matrix3D original)
        {
            return new Matrix3D(original.M11, original.M21, original.M31, original.OffsetX,
                                original.M12, original.M22, original.M32, original.OffsetY,
                                original.M13, original.M23, original.M33, original.OffsetZ,
                                original.M14, original.M24, original.M34, original.M44);
        }
    }
}
