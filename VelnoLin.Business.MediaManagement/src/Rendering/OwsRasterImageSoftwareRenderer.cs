using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Color;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Rendering
{
    /// <summary>
    /// Renders a raster image medium in software, without a view: the stored pixels are mirrored
    /// and rotated as the medium says (when asked), run through copies of the view filters, and
    /// mapped to display values with brightness, contrast, gamma and inversion
    /// (<see cref="BCGIExecutor"/>). Gray images become 8 bit gray, or 24 bit color with pseudo
    /// colors; color images become 24 bit color, each channel mapped alike.
    /// </summary>
    public class OwsRasterImageSoftwareRenderer
    {
        private readonly IFilterLocator _filterLocator;

        public OwsRasterImageSoftwareRenderer(IFilterLocator filterLocator)
        {
            _filterLocator = filterLocator ?? throw new ArgumentNullException(nameof(filterLocator));
        }

        /// <summary>
        /// Renders <paramref name="image"/>. Brightness and contrast are the frame's values (0
        /// leaves the image unchanged; contrast -1 flattens it to middle gray, +1 doubles its
        /// spread), gamma above 1 lightens the mid tones. <paramref name="maxGrayValue"/> is the
        /// brightest gray value of the data (e.g. 4095 for 12 bit data); null takes the highest
        /// value the pixel format holds.
        /// </summary>
        public ImageVisualInformation Render(IRasterImageModel image, bool applyMirroring, bool applyRotation,
            double brightness, double contrast, double gamma, bool applyInversion, bool applyPseudoColors,
            IList<IOwsViewFilter> filters, uint? maxGrayValue)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            // A missing source instance and a source without raster image both end in the
            // exception below.
            var source = image.GetDefaultSourceInstance()?.RasterImage;
            if (source == null)
            {
                throw new InvalidOperationException("The raster image has no pixel data to render.");
            }

            if (applyMirroring && image.Mirroring != AxisAligned2DMirroring.None)
            {
                // Mirroring comes before rotation; for quarter turns the other order mirrors about
                // the other axis.
                source = source.Mirror(image.Mirroring);
            }

            if (applyRotation && image.Rotation != 0.0)
            {
                source = source.Rotate(image.Rotation);
            }

            // Formats outside the six known ones throw NotSupportedException here, before any
            // pixels are copied.
            var colorFormat = ToPixelColorFormat(source.Header.Format);
            var isGray = colorFormat == PixelColorFormat.Gray8 || colorFormat == PixelColorFormat.Gray16;
            // 16 bit gray without a given maximum takes 65535, so 12 bit data (0..4095) would
            // render dark; passing 4095 maps 4095 to 1.0. For color images maxGray only reaches
            // the filters.
            var maxGray = maxGrayValue ?? (colorFormat == PixelColorFormat.Gray16 ? ushort.MaxValue : byte.MaxValue);

            // The filters work in place, so they get a copy of the pixels.
            var pixels = (byte[])source.PixelData.Clone();
            // Filters run on the mirrored and rotated pixels, before brightness, contrast, gamma
            // and inversion.
            ApplyFilters(filters, pixels, source.Header, colorFormat, maxGray);

            // The frame's contrast is an offset around 0, the executor takes a factor: 0 gives
            // 1.0, -1 gives 0.0, 0.5 gives 1.5.
            var bcgi = new BCGIExecutor(brightness, 1.0 + contrast, gamma, applyInversion);
            return new ImageVisualInformation(isGray
                ? RenderGray(pixels, source.Header, colorFormat, maxGray, bcgi, applyPseudoColors)
                : RenderColor(pixels, source.Header, colorFormat, bcgi));
        }

        private static void ApplyFilters(IList<IOwsViewFilter> filters, byte[] pixels, RasterImageHeader header, PixelColorFormat format, uint maxGray)
        {
            // A null list, null entries and inactive filters leave the pixels untouched.
            var activeFilters = (filters ?? new List<IOwsViewFilter>()).Where(filter => filter != null && filter.IsActive).ToList();
            if (activeFilters.Count == 0)
            {
                return;
            }

            // Pinned so the address in the filter data stays valid while the filters run; freed in
            // finally even when a filter throws.
            var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                // Input and output are the same buffer, so each filter works on the previous
                // filter's result, in list order.
                var data = new FilterData2D
                {
                    Data = handle.AddrOfPinnedObject(),
                    Width = (uint)header.PixelWidth,
                    Height = (uint)header.PixelHeight,
                    Stride = (uint)header.Stride,
                    Format = format,
                    MaxGrayValue = maxGray
                };

                foreach (var filter in activeFilters)
                {
                    // A copy runs, so the frame's own filter is not touched by this rendering.
                    var runningFilter = filter.Copy() ?? filter;
                    runningFilter.SetInput(data);
                    runningFilter.SetOutput(data);
                    runningFilter.Apply();
                }
            }
            finally
            {
                handle.Free();
            }
        }

        private static IOwsRasterImage RenderGray(byte[] pixels, RasterImageHeader header, PixelColorFormat format, uint maxGray, BCGIExecutor bcgi, bool applyPseudoColors)
        {
            int width = header.PixelWidth;
            int height = header.PixelHeight;
            var outputFormat = applyPseudoColors ? PixelFormats.Bgr24 : PixelFormats.Gray8;
            int outputBytesPerPixel = outputFormat.BitsPerPixel / 8;
            // Output rows use a stride computed for the output format, not the source stride.
            int outputStride = RasterImageHeader.ComputeStride(width, outputFormat.BitsPerPixel);
            var output = new byte[(long)outputStride * height];
            // A maximum of 0 would divide by zero, so it is read as 1. With 255, a raw 128 becomes
            // 0.502.
            double scale = maxGray == 0 ? 1.0 : maxGray;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Source rows are read at the source stride, skipping row padding; Gray16
                    // takes two bytes per pixel.
                    int index = y * header.Stride + x * (format == PixelColorFormat.Gray16 ? 2 : 1);
                    // BitConverter reads in the machine's byte order.
                    double raw = format == PixelColorFormat.Gray16 ? BitConverter.ToUInt16(pixels, index) : pixels[index];
                    // Raw values above maxGray give more than 1.0; ToByte and PseudoColor clamp
                    // them.
                    double value = bcgi.ApplyToNormalizedValue(raw / scale);
                    int target = y * outputStride + x * outputBytesPerPixel;

                    if (applyPseudoColors)
                    {
                        PseudoColor(value, out byte red, out byte green, out byte blue);
                        // Bgr24 stores blue first.
                        output[target] = blue;
                        output[target + 1] = green;
                        output[target + 2] = red;
                    }
                    else
                    {
                        output[target] = ToByte(value);
                    }
                }
            }

            return new OwsRasterImage(new RasterImageHeader(width, height, outputFormat, header.PhysicalPixelSizeX, header.PhysicalPixelSizeY, outputStride), output);
        }

        private static IOwsRasterImage RenderColor(byte[] pixels, RasterImageHeader header, PixelColorFormat format, BCGIExecutor bcgi)
        {
            int width = header.PixelWidth;
            int height = header.PixelHeight;
            // Three source bytes for Rgb24 and Bgr24, four for Bgr32 and Bgra32; the fourth byte
            // is never read.
            int bytesPerPixel = header.Format.BitsPerPixel / 8;
            // Only Rgb24 has red first; for the other formats the bytes already lie in output
            // order.
            bool isRgb = format == PixelColorFormat.Rgb24;
            var outputFormat = PixelFormats.Bgr24;
            int outputStride = RasterImageHeader.ComputeStride(width, outputFormat.BitsPerPixel);
            var output = new byte[(long)outputStride * height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int index = y * header.Stride + x * bytesPerPixel;
                    byte first = pixels[index];
                    byte third = pixels[index + 2];
                    int target = y * outputStride + x * 3;
                    // Channels are normalized by 255 whatever maxGray is, and each goes through
                    // the same mapping.
                    output[target] = ToByte(bcgi.ApplyToNormalizedValue((isRgb ? third : first) / 255.0));
                    output[target + 1] = ToByte(bcgi.ApplyToNormalizedValue(pixels[index + 1] / 255.0));
                    output[target + 2] = ToByte(bcgi.ApplyToNormalizedValue((isRgb ? first : third) / 255.0));
                }
            }

            return new OwsRasterImage(new RasterImageHeader(width, height, outputFormat, header.PhysicalPixelSizeX, header.PhysicalPixelSizeY, outputStride), output);
        }

        /// <summary>
        /// Maps a display value (0..1) onto a blue, cyan, green, yellow, red scale.
        /// </summary>
        private static void PseudoColor(double value, out byte red, out byte green, out byte blue)
        {
            // Worked values: 0 blue, 0.25 cyan (v=1), 0.5 green (v=2), 0.75 yellow (v=3), 1.0 red
            // (v=4).
            double v = Math.Max(0.0, Math.Min(1.0, value)) * 4.0;
            double r = Math.Max(0.0, Math.Min(1.0, v - 2.0));
            double g = v < 1.0 ? v : (v < 3.0 ? 1.0 : 4.0 - v);
            double b = Math.Max(0.0, Math.Min(1.0, 2.0 - v));
            red = ToByte(r);
            green = ToByte(g);
            blue = ToByte(b);
        }

        private static byte ToByte(double value)
        {
            // Clamped to 0..1, then rounded to even: 0.5 gives 127.5, which becomes 128.
            return (byte)Math.Round(Math.Max(0.0, Math.Min(1.0, value)) * 255.0);
        }

        private static PixelColorFormat ToPixelColorFormat(PixelFormat format)
        {
            if (format == PixelFormats.Gray8)
            {
                return PixelColorFormat.Gray8;
            }

            if (format == PixelFormats.Gray16)
            {
                return PixelColorFormat.Gray16;
            }

            if (format == PixelFormats.Bgr24)
            {
                return PixelColorFormat.Bgr24;
            }

            if (format == PixelFormats.Rgb24)
            {
                return PixelColorFormat.Rgb24;
            }

            if (format == PixelFormats.Bgr32)
            {
                return PixelColorFormat.Bgr32;
            }

            if (format == PixelFormats.Bgra32)
            {
                return PixelColorFormat.Bgra32;
            }

            throw new NotSupportedException($"Rendering {format} images is not supported.");
        }
    }
}
