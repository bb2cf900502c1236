// Stands in for FilterWrapper.ManagedFilter, the C++/CLI wrapper over the native image filter library
// (no registry serves it here). Each call works in place on a gray image given by the address of its
// first row, width, height and stride in bytes. The filters are done in plain managed code: inversion
// against the maximum gray value, 3x3 median, 3x3 Gaussian low pass, 3x3 relief (emboss around mid
// gray), DAK as a local contrast boost (pixel minus its 5x5 mean added back), CLAHE on 8x8 tiles with
// clip limit 2 and bilinear blending, unsharp masking with two box radii, amount in percent and a
// threshold. Border pixels that a kernel can't cover keep their values.
using System;

namespace FilterWrapper
{
    public static unsafe class ManagedFilter
    {
        public static void ApplyInversionToGray8(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue)
        {
            var img = Read8(data, width, height, stride);
            for (var i = 0; i < img.Length; i++)
                img[i] = img[i] >= maxGrayValue ? 0 : (int)maxGrayValue - img[i];
            Write8(img, data, width, height, stride, maxGrayValue);
        }

        public static void ApplyInversionToGray16(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue)
        {
            var img = Read16(data, width, height, stride);
            for (var i = 0; i < img.Length; i++)
                img[i] = img[i] >= maxGrayValue ? 0 : (int)maxGrayValue - img[i];
            Write16(img, data, width, height, stride, maxGrayValue);
        }

        public static void ApplyMedianToGray8(IntPtr data, uint width, uint height, uint stride)
        {
            var img = Read8(data, width, height, stride);
            Write8(Median(img, (int)width, (int)height), data, width, height, stride, byte.MaxValue);
        }

        public static void ApplyMedianToGray16(IntPtr data, uint width, uint height, uint stride)
        {
            var img = Read16(data, width, height, stride);
            Write16(Median(img, (int)width, (int)height), data, width, height, stride, ushort.MaxValue);
        }

        public static void ApplyLowPassToGray8(IntPtr data, uint width, uint height, uint stride)
        {
            var img = Read8(data, width, height, stride);
            Write8(LowPass(img, (int)width, (int)height), data, width, height, stride, byte.MaxValue);
        }

        public static void ApplyLowPassToGray16(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue)
        {
            var img = Read16(data, width, height, stride);
            Write16(LowPass(img, (int)width, (int)height), data, width, height, stride, maxGrayValue);
        }

        public static void ApplyReliefToGray8(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue)
        {
            var img = Read8(data, width, height, stride);
            Write8(Relief(img, (int)width, (int)height, maxGrayValue), data, width, height, stride, maxGrayValue);
        }

        public static void ApplyReliefToGray16(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue)
        {
            var img = Read16(data, width, height, stride);
            Write16(Relief(img, (int)width, (int)height, maxGrayValue), data, width, height, stride, maxGrayValue);
        }

        public static void ApplyDAKToGray8(IntPtr data, uint width, uint height, uint stride)
        {
            var img = Read8(data, width, height, stride);
            Write8(LocalContrast(img, (int)width, (int)height), data, width, height, stride, byte.MaxValue);
        }

        public static void ApplyDAKToGray16(IntPtr data, uint width, uint height, uint stride)
        {
            var img = Read16(data, width, height, stride);
            Write16(LocalContrast(img, (int)width, (int)height), data, width, height, stride, ushort.MaxValue);
        }

        public static void ApplyCLAHEToGray8(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue)
        {
            var img = Read8(data, width, height, stride);
            Write8(Clahe(img, (int)width, (int)height, Math.Min(maxGrayValue, byte.MaxValue)), data, width, height, stride, maxGrayValue);
        }

        public static void ApplyCLAHEToGray16(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue)
        {
            var img = Read16(data, width, height, stride);
            Write16(Clahe(img, (int)width, (int)height, Math.Min(maxGrayValue, ushort.MaxValue)), data, width, height, stride, maxGrayValue);
        }

        public static void ApplyUnsharpToGray8(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue, int radius1, int radius2, int amount, int threshold)
        {
            var img = Read8(data, width, height, stride);
            Write8(Unsharp(img, (int)width, (int)height, radius1, radius2, amount, threshold), data, width, height, stride, maxGrayValue);
        }

        public static void ApplyUnsharpToGray16(IntPtr data, uint width, uint height, uint stride, uint maxGrayValue, int radius1, int radius2, int amount, int threshold)
        {
            var img = Read16(data, width, height, stride);
            Write16(Unsharp(img, (int)width, (int)height, radius1, radius2, amount, threshold), data, width, height, stride, maxGrayValue);
        }

        #region Buffer access

        private static int[] Read8(IntPtr data, uint width, uint height, uint stride)
        {
            var img = new int[width * height];
            for (var y = 0; y < height; y++)
            {
                var row = (byte*)data + y * stride;
                for (var x = 0; x < width; x++)
                    img[y * width + x] = row[x];
            }
            return img;
        }

        private static void Write8(int[] img, IntPtr data, uint width, uint height, uint stride, uint maxGrayValue)
        {
            var max = (int)Math.Min(maxGrayValue, byte.MaxValue);
            for (var y = 0; y < height; y++)
            {
                var row = (byte*)data + y * stride;
                for (var x = 0; x < width; x++)
                    row[x] = (byte)Clamp(img[y * width + x], max);
            }
        }

        private static int[] Read16(IntPtr data, uint width, uint height, uint stride)
        {
            var img = new int[width * height];
            for (var y = 0; y < height; y++)
            {
                var row = (ushort*)((byte*)data + y * stride);
                for (var x = 0; x < width; x++)
                    img[y * width + x] = row[x];
            }
            return img;
        }

        private static void Write16(int[] img, IntPtr data, uint width, uint height, uint stride, uint maxGrayValue)
        {
            var max = (int)Math.Min(maxGrayValue, ushort.MaxValue);
            for (var y = 0; y < height; y++)
            {
                var row = (ushort*)((byte*)data + y * stride);
                for (var x = 0; x < width; x++)
                    row[x] = (ushort)Clamp(img[y * width + x], max);
            }
        }

        private static int Clamp(int value, int max) => value < 0 ? 0 : value > max ? max : value;

        #endregion

        #region Filters on int images

        private static int[] Median(int[] img, int w, int h)
        {
            var result = (int[])img.Clone();
            var window = new int[9];
            for (var y = 1; y < h - 1; y++)
            for (var x = 1; x < w - 1; x++)
            {
                var n = 0;
                for (var dy = -1; dy <= 1; dy++)
                for (var dx = -1; dx <= 1; dx++)
                    window[n++] = img[(y + dy) * w + x + dx];
                Array.Sort(window);
                result[y * w + x] = window[4];
            }
            return result;
        }

        private static int[] LowPass(int[] img, int w, int h)
        {
            var result = (int[])img.Clone();
            for (var y = 1; y < h - 1; y++)
            for (var x = 1; x < w - 1; x++)
            {
                var sum = 0;
                for (var dy = -1; dy <= 1; dy++)
                for (var dx = -1; dx <= 1; dx++)
                    sum += img[(y + dy) * w + x + dx] * (2 - Math.Abs(dx)) * (2 - Math.Abs(dy));
                result[y * w + x] = (sum + 8) / 16;
            }
            return result;
        }

        private static int[] Relief(int[] img, int w, int h, uint maxGrayValue)
        {
            var result = (int[])img.Clone();
            var mid = (int)(maxGrayValue / 2);
            for (var y = 1; y < h - 1; y++)
            for (var x = 1; x < w - 1; x++)
                result[y * w + x] = mid + img[(y - 1) * w + x - 1] - img[(y + 1) * w + x + 1];
            return result;
        }

        private static int[] LocalContrast(int[] img, int w, int h)
        {
            var mean = BoxMean(img, w, h, 2);
            var result = new int[img.Length];
            for (var i = 0; i < img.Length; i++)
                result[i] = img[i] + (img[i] - mean[i]);
            return result;
        }

        private static int[] Unsharp(int[] img, int w, int h, int radius1, int radius2, int amount, int threshold)
        {
            if (amount == 0)
                return img;
            var fine = radius1 > 0 ? BoxMean(img, w, h, radius1) : img;
            var coarse = BoxMean(img, w, h, Math.Max(radius2, 1));
            var result = (int[])img.Clone();
            for (var i = 0; i < img.Length; i++)
            {
                var detail = fine[i] - coarse[i];
                if (Math.Abs(detail) > threshold)
                    result[i] = img[i] + (int)Math.Round(detail * (amount / 100.0));
            }
            return result;
        }

        /// <summary>Mean over a (2r+1)x(2r+1) window clipped at the image edges.</summary>
        private static int[] BoxMean(int[] img, int w, int h, int r)
        {
            var integral = new long[(w + 1) * (h + 1)];
            for (var y = 0; y < h; y++)
            {
                long rowSum = 0;
                for (var x = 0; x < w; x++)
                {
                    rowSum += img[y * w + x];
                    integral[(y + 1) * (w + 1) + x + 1] = integral[y * (w + 1) + x + 1] + rowSum;
                }
            }
            var result = new int[img.Length];
            for (var y = 0; y < h; y++)
            for (var x = 0; x < w; x++)
            {
                int x0 = Math.Max(0, x - r), y0 = Math.Max(0, y - r), x1 = Math.Min(w, x + r + 1), y1 = Math.Min(h, y + r + 1);
                var sum = integral[y1 * (w + 1) + x1] - integral[y0 * (w + 1) + x1] - integral[y1 * (w + 1) + x0] + integral[y0 * (w + 1) + x0];
                result[y * w + x] = (int)Math.Round(sum / (double)((x1 - x0) * (y1 - y0)));
            }
            return result;
        }

        private static int[] Clahe(int[] img, int w, int h, uint maxGrayValue)
        {
            const int tiles = 8;
            const double clipLimit = 2.0;
            var levels = (int)maxGrayValue + 1;
            int tilesX = Math.Min(tiles, w), tilesY = Math.Min(tiles, h);
            var maps = new int[tilesX * tilesY][];
            for (var ty = 0; ty < tilesY; ty++)
            for (var tx = 0; tx < tilesX; tx++)
            {
                int x0 = tx * w / tilesX, x1 = (tx + 1) * w / tilesX, y0 = ty * h / tilesY, y1 = (ty + 1) * h / tilesY;
                var hist = new int[levels];
                for (var y = y0; y < y1; y++)
                for (var x = x0; x < x1; x++)
                    hist[Math.Min(img[y * w + x], levels - 1)]++;
                var count = (x1 - x0) * (y1 - y0);
                var limit = Math.Max(1, (int)(clipLimit * count / levels));
                long excess = 0;
                for (var i = 0; i < levels; i++)
                    if (hist[i] > limit) { excess += hist[i] - limit; hist[i] = limit; }
                var add = (int)(excess / levels);
                var rest = (int)(excess % levels);
                var map = new int[levels];
                long cdf = 0;
                for (var i = 0; i < levels; i++)
                {
                    cdf += hist[i] + add + (i < rest ? 1 : 0);
                    map[i] = (int)(cdf * maxGrayValue / count);
                }
                maps[ty * tilesX + tx] = map;
            }

            var result = new int[img.Length];
            for (var y = 0; y < h; y++)
            for (var x = 0; x < w; x++)
            {
                // Position relative to the tile centres, for bilinear blending of the four nearest maps.
                var fx = (x + 0.5) * tilesX / w - 0.5;
                var fy = (y + 0.5) * tilesY / h - 0.5;
                int tx0 = (int)Math.Floor(fx), ty0 = (int)Math.Floor(fy);
                double ax = fx - tx0, ay = fy - ty0;
                int txa = Math.Max(tx0, 0), txb = Math.Min(tx0 + 1, tilesX - 1), tya = Math.Max(ty0, 0), tyb = Math.Min(ty0 + 1, tilesY - 1);
                var v = Math.Min(img[y * w + x], levels - 1);
                var top = maps[tya * tilesX + txa][v] * (1 - ax) + maps[tya * tilesX + txb][v] * ax;
                var bottom = maps[tyb * tilesX + txa][v] * (1 - ax) + maps[tyb * tilesX + txb][v] * ax;
                result[y * w + x] = (int)Math.Round(top * (1 - ay) + bottom * ay);
            }
            return result;
        }

        #endregion
    }
}
