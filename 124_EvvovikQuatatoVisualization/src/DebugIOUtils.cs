/*
 * Writes debug snapshots of splines and images to disk as plain text, raw binary or uncompressed
 * 16-bit grayscale TIFF, reads a 16-bit TIFF back into an Image2DUShortCli, and compares two
 * 16-bit images pixel by pixel. One static lock is taken around the file access of every dump and
 * restore method, so only one of them touches the disk at a time. The unsafe methods reach pixels
 * through ImageDataPtr and index them as a packed run of Width*Height elements. ToBitmap is the
 * shared conversion that the ushort TIFF writer encodes from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.CppCliLib;
using System.Linq;
using System.Runtime.InteropServices;

namespace Evvovik.Quatato.Visualization
{
    public class DebugIOUtils
    {
        /// <summary>
        /// Shared by all file-writing and file-reading methods here; ComputeDifferences and
        /// ToBitmap never take it.
        /// </summary>
        private static readonly object _fileLock = new object();

        /// <summary>
        /// Writes "&lt;prefix&gt;_spline.txt" with three sections (control points, sampled points,
        /// sampled normals), each a title line, a count line, then one point or vector per line in
        /// its default ToString form.
        /// </summary>
        public static void DumpSplineToFile(VelnoLin.Tools.CppCliLib.SplineBase spline, string titlePrefix)
        {
            lock (DebugIOUtils._fileLock)
            {
                string path = string.Format("{0}_spline.txt", titlePrefix);
                Console.WriteLine("Dumping image: " + path);
                // FileMode.Create replaces any existing file of the same name.
                StreamWriter streamWriter = new StreamWriter(new FileStream(path, FileMode.Create));
                streamWriter.WriteLine("Control Points");
                streamWriter.WriteLine(spline.ControlPoints.Count.ToString());
                using (IEnumerator<System.Windows.Media.Media3D.Point3D> controlPointEnumerator = spline.ControlPoints.GetEnumerator())
                {
                    while (controlPointEnumerator.MoveNext())
                        streamWriter.WriteLine(controlPointEnumerator.Current);
                }
                streamWriter.WriteLine("SampledPoints");
                streamWriter.WriteLine(spline.SampledPoints.Count.ToString());
                using (IEnumerator<System.Windows.Media.Media3D.Point3D> sampledPointEnumerator = spline.SampledPoints.GetEnumerator())
                {
                    while (sampledPointEnumerator.MoveNext())
                        streamWriter.WriteLine(sampledPointEnumerator.Current);
                }
                streamWriter.WriteLine("SampledNormals");
                streamWriter.WriteLine(spline.SampledNormals.Count.ToString());
                using (IEnumerator<System.Windows.Media.Media3D.Vector3D> sampledNormalEnumerator = spline.SampledNormals.GetEnumerator())
                {
                    while (sampledNormalEnumerator.MoveNext())
                        streamWriter.WriteLine(sampledNormalEnumerator.Current);
                }
                streamWriter.Flush();
                // Closing the writer also closes the FileStream it wraps.
                streamWriter.Close();
            }
        }

        /// <summary>
        /// Raw dump whose name carries the size, e.g. prefix "a" for a 640x480 image gives
        /// "a_640_480.bin"; the content is width and height as 4-byte ints in machine byte order,
        /// then Width*Height 2-byte pixels.
        /// </summary>
        public static unsafe void Dump(Image2DUShortCli image, string titlePrefix)
        {
            lock (DebugIOUtils._fileLock)
            {
                string path = string.Format("{0}_{1}_{2}.bin", titlePrefix, image.Width, image.Height);
                Console.WriteLine("Dumping image: " + path);
                FileStream fileStream = new FileStream(path, FileMode.Create);
                byte[] widthBytes = BitConverter.GetBytes(image.Width);
                fileStream.Write(widthBytes, 0, widthBytes.Length);
                byte[] heightBytes = BitConverter.GetBytes(image.Height);
                fileStream.Write(heightBytes, 0, heightBytes.Length);
                // Two bytes per ushort pixel, so 640x480 needs 614400 bytes.
                byte[] buffer = new byte[image.Width * image.Height * 2];
                IntPtr imageDataPtr = image.ImageDataPtr;
                ushort* numPtr = (ushort*)imageDataPtr.ToPointer();
                int pixelIndex = 0;
                // Pixels are read as one packed sequence with no row padding; BitConverter uses
                // machine byte order, so on little-endian hardware the low byte of each pixel
                // comes first.
                for (; pixelIndex < image.Width * image.Height; ++pixelIndex)
                {
                    byte[] pixelBytes = BitConverter.GetBytes(numPtr[pixelIndex]);
                    buffer[pixelIndex * 2] = pixelBytes[0];
                    buffer[pixelIndex * 2 + 1] = pixelBytes[1];
                }
                fileStream.Write(buffer, 0, buffer.Length);
                fileStream.Flush();
                fileStream.Close();
            }
        }

        /// <summary>
        /// Converts float pixels to a Gray16 TIFF by scaling each value by 65535 and truncating to
        /// ushort, so 0.5 becomes 32767. Output index 0 takes the last input pixel, which on a
        /// packed buffer turns the image by 180 degrees.
        /// </summary>
        public static unsafe void DumpAsTiff(Image2DFloatCli image, string name)
        {
            string path = name + ".tif";
            byte[] pixels = new byte[image.Stride * image.Height];

            IntPtr imageDataPtr = image.ImageDataPtr;
            float* numPtr = (float*)imageDataPtr.ToPointer();
            for (int index = 0; index < image.Width * image.Height; ++index)
            {
                byte[] bytes = BitConverter.GetBytes((ushort)(numPtr[image.Width * image.Height - 1 - index] * ushort.MaxValue));
                pixels[index * 2] = bytes[0];
                pixels[index * 2 + 1] = bytes[1];
            }
            WriteableBitmap writeableBitmap = new WriteableBitmap(image.Width, image.Height, 96.0, 96.0, PixelFormats.Gray16, null);
            // Gray16 row length in bytes, rounding bits up to whole bytes; width 640 gives 1280,
            // matching the 2-byte packing above.
            int stride = (image.Width * PixelFormats.Gray16.BitsPerPixel + 7) / 8;
            writeableBitmap.WritePixels(new Int32Rect(0, 0, image.Width, image.Height), pixels, stride, 0);
            // Only encoding and writing hold the lock; the bitmap is built before it is taken.
            lock (DebugIOUtils._fileLock)
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Create))
                {
                    // A single uncompressed frame, so the saved pixels are the exact 16-bit
                    // values.
                    TiffBitmapEncoder tiffBitmapEncoder = new TiffBitmapEncoder()
                    {
                        Compression = TiffCompressOption.None,
                        Frames = {
              BitmapFrame.Create(writeableBitmap)
            }
                    };
                    tiffBitmapEncoder.Save(fileStream);
                }
            }
        }

        /// <summary>
        /// Encodes the bitmap from ToBitmap, so values and orientation are kept as they are, unlike
        /// the float overload which scales and reverses them.
        /// </summary>
        public static void DumpAsTiff(Image2DUShortCli image, string name)
        {
            string path = name + ".tif";
            lock (DebugIOUtils._fileLock)
            {
                Console.WriteLine("Dumping image: " + path);
                using (FileStream fileStream = new FileStream(path, FileMode.Create))
                {
                    TiffBitmapEncoder tiffBitmapEncoder = new TiffBitmapEncoder()
                    {
                        Compression = TiffCompressOption.None,
                        Frames = {
              BitmapFrame.Create(DebugIOUtils.ToBitmap(image))
            }
                    };
                    tiffBitmapEncoder.Save(fileStream);
                }
            }
        }

        /// <summary>
        /// Opens "&lt;name&gt;.tif", decodes its first frame with the pixel format kept, and copies
        /// that frame into a new image of the frame's width and height.
        /// </summary>
        public static Image2DUShortCli RestoreFromTiff(string name)
        {
            string str = string.Format("{0}.tif", name);
            Image2DUShortCli image2Ds;
            lock (DebugIOUtils._fileLock)
            {
                Console.WriteLine("Restoring image: " + str);
                using (FileStream fileStream = new FileStream(str, FileMode.Open))
                {
                    // OnLoad makes the decoder read all pixels now, so they stay usable after the
                    // stream closes; First throws if the file yields no frames.
                    BitmapFrame first = Enumerable.First<BitmapFrame>(new TiffBitmapDecoder(fileStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames);
                    image2Ds = new Image2DUShortCli(first.PixelWidth, first.PixelHeight);
                    // Rows are copied with the new image's own Stride, so the frame's rows must
                    // fit that width in bytes.
                    byte[] pixels = new byte[image2Ds.Stride * image2Ds.Height];
                    first.CopyPixels(pixels, image2Ds.Stride, 0);
                    // Moves the managed copy into the image's native pixel buffer.
                    Marshal.Copy(pixels, 0, image2Ds.ImageDataPtr, pixels.Length);
                    fileStream.Close();
                }
            }
            return image2Ds;
        }

        /// <summary>
        /// Compares two images of equal size and returns a mask that is 65535 where the pixels
        /// differ and 0 elsewhere, with differences set to the mismatch count. On a size mismatch
        /// it returns null and sets differences to 1, so a nonzero count alone does not mean a mask
        /// exists.
        /// </summary>
        public static unsafe Image2DUShortCli ComputeDifferences(
          Image2DUShortCli candidate,
          Image2DUShortCli correctResult,
          out int differences)
        {
            if (candidate.Width != correctResult.Width || candidate.Height != correctResult.Height)
            {
                Console.WriteLine("Dimensions do not agree");
                differences = 1;
                return null;
            }
            Image2DUShortCli differenceMask = new Image2DUShortCli(candidate.Width, candidate.Height);
            IntPtr maskDataPtr = differenceMask.ImageDataPtr;
            ushort* maskPixels = (ushort*)maskDataPtr.ToPointer();
            IntPtr candidateDataPtr = candidate.ImageDataPtr;
            ushort* candidatePixels = (ushort*)candidateDataPtr.ToPointer();
            IntPtr correctDataPtr = correctResult.ImageDataPtr;
            ushort* correctPixels = (ushort*)correctDataPtr.ToPointer();
            // Indexes are linear; for width 640, index 1285 is row 2, column 5.
            int pixelCount = candidate.Width * candidate.Height;
            differences = 0;
            for (int index = 0; index < pixelCount; ++index)
            {
                // Every mask pixel is written, so the result does not depend on what the new image
                // held.
                maskPixels[index] = 0;
                ushort* candidatePixel = candidatePixels + index;
                ushort* correctPixel = correctPixels + index;
                if (*candidatePixel != *correctPixel)
                {
                    // Each mismatch is logged with its linear index, so large differences produce
                    // one console line per pixel.
                    Console.WriteLine("!Difference at {0}: Candidate val {1}, true val {2}", index, *candidatePixel, *correctPixel);
                    maskPixels[index] = ushort.MaxValue;
                    ++differences;
                }
            }
            return differenceMask;
        }

        /// <summary>
        /// Copies Stride*Height bytes out of the native buffer into a managed array and writes them
        /// into a new Gray16 bitmap at 96 DPI, so the result no longer refers to the image's native
        /// memory.
        /// </summary>
        public static BitmapSource ToBitmap(Image2DUShortCli image)
        {
            byte[] pixels = new byte[image.Stride * image.Height];
            Marshal.Copy(image.ImageDataPtr, pixels, 0, pixels.Length);
            WriteableBitmap writeableBitmap = new WriteableBitmap(image.Width, image.Height, 96.0, 96.0, PixelFormats.Gray16, null);
            writeableBitmap.WritePixels(new Int32Rect(0, 0, image.Width, image.Height), pixels, image.Stride, 0);
            return writeableBitmap;
        }
    }
}
