/*
 * Picks a gamma for a 16-bit image and applies it in place. The image is copied into a managed
 * array, and the brightest pixel is found in a central window. A histogram up to that maximum is
 * built, and the brightest tenth of counted pixels is trimmed. Gamma is then bisected until the
 * mean corrected level is near 0.25. A lookup table built from that gamma rewrites every pixel,
 * and the result is copied back into the caller's image.
 */
using System;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization.PostProcessing
{
    public class SafeAdaptiveGammaCorrection
    {
        public static double CorrectGamma(double defaultGamma, Image2DUShortCli image, ushort absoluteMaxValue)
        {
            var managedImage = new ManagedImage(image);

            // Analyze center area only to avoid over-'correct' (external bg)
            var areaWidth  = image.Width  / 4;
            // The window spans the middle half of the columns and skips 20 rows at the top and
            // bottom; images 40 rows tall or less use every row.
            var areaHeight = 20;

            if (image.Height <= 2 * areaHeight)
                areaHeight = 0;

            var maxVal   = FindAreaMax(managedImage, areaWidth, areaHeight, (image.Width - areaWidth), image.Height - areaHeight);
            // Pixels above the window maximum are not counted, so the histogram has exactly maxVal
            // + 1 bins.
            var histo    = ComputeHistogram(managedImage, maxVal);

            // Leave out the brightest 10% of the data
            int topVal   = maxVal;
            // Bins below 10 are ignored throughout; the target is a tenth of the pixels in bins 10
            // to maxVal.
            var totSum   = GetAccumulatedQuantity(histo, 10, topVal) / 10;
            long topSum  = 0;

            // Walks down from maxVal removing whole bins until that tenth is reached, but never
            // below bin 10.
            while (topSum < totSum && topVal > 10)
            {
                topSum += (topVal < histo.Length) ? histo[topVal] : 0;
                topVal--;
            }

            int minVal;
            long sum = 0;

            for (minVal = 10; minVal <= topVal; minVal++)
                sum += histo[minVal];

            // Bisect gamma until the mean corrected level reaches 25%
            var gMin  = 0.1;
            var gMax  = 1.0;
            var gamma = defaultGamma;

            int iCnt;
            for (iCnt = 0; iCnt < 20; ++iCnt)
            {
                // Only the midpoint is used, so defaultGamma is replaced on the first pass; the
                // first trial is always 0.55.
                gamma = (gMin + gMax) / 2.0;

                var ratio = 0d;
                for (minVal = 10; minVal <= topVal; minVal++)
                {
                    // Levels are at most 1, so a larger gamma lowers the ratio; a ratio above 0.25
                    // therefore moves gMin up.
                    var level = Math.Max(0d, Math.Min(1d, (double) minVal / (double) maxVal));
                    ratio += Math.Pow(level, gamma) * histo[minVal];
                }
                // If no pixels fall in bins 10 to topVal, sum is zero and the ratio is NaN, so
                // neither bound moves.
                ratio /= sum;

                if      (ratio > 0.25) gMin = gamma;
                else if (ratio < 0.25) gMax = gamma;

                // Stops once within 1% of 0.25; otherwise the last of 20 midpoints is used.
                if (Math.Abs(ratio - 0.25) < 0.0025) break;
            }

            // maxVal comes from the window, so brighter pixels outside it are clamped to the top
            // of the table.
            ApplyGammaLut(managedImage, maxVal, gamma, absoluteMaxValue);

            managedImage.CopyIntoCli(image);

            return gamma;
        }



        private class ManagedImage
        {
            public readonly ushort[] Data;
            public readonly int Width;
            public readonly int Height;


            public ManagedImage(Image2DUShortCli source)
            {
                Width = source.Width;
                Height = source.Height;

                // Marshal.Copy has no ushort overload, so data passes through a short array and
                // BlockCopy reinterprets the bits, 2 bytes per pixel.
                var tmp = new short[Width*Height];
                System.Runtime.InteropServices.Marshal.Copy(source.ImageDataPtr, tmp, 0, Width * Height);
                Data = new ushort[tmp.Length];
                Buffer.BlockCopy(tmp, 0, Data, 0, Data.Length * 2);
            }

            public void CopyIntoCli(Image2DUShortCli target)
            {
                var tmp = new short[Width * Height];
                Buffer.BlockCopy(Data, 0, tmp, 0, tmp.Length * 2);
                // Writes target.Width * target.Height values, matching this buffer only when the
                // target has the source's size.
                System.Runtime.InteropServices.Marshal.Copy(tmp, 0, target.ImageDataPtr, (target.Width * target.Height));
            }
        }

        #region Private methods

        private static ushort FindAreaMin(ManagedImage image, int iLeft, int iTop, int iRight, int iBottom)
        {
            ushort vMin;

            iLeft   = Math.Max(iLeft, 0);
            iRight  = Math.Min(iRight,  image.Width );
            iTop    = Math.Max(iTop, 0);
            iBottom = Math.Min(iBottom, image.Height);
            // Returns 65535 when the clamped area is empty.
            vMin = 65535;
            for (var iRow = iTop; iRow < iBottom; iRow++)
            {
                for (var iCol = iLeft; iCol < iRight; iCol++)
                {
                    vMin = Math.Min(image.Data[iCol + iRow * image.Width], vMin);
                }
            }

            return vMin;
        }

        private static ushort FindAreaMax(ManagedImage image, int iLeft, int iTop, int iRight, int iBottom)
        {
            ushort vMax;
            int iRow, iCol;

            iLeft = Math.Max(iLeft, 0);
            iRight = Math.Min(iRight, image.Width);
            iTop = Math.Max(iTop, 0);
            iBottom = Math.Min(iBottom, image.Height);
            // Returns 0 when the clamped area is empty.
            vMax = 0;

            for (iRow = iTop; iRow < iBottom; iRow++)
            {
                for (iCol = iLeft; iCol < iRight; iCol++)
                {
                    vMax = Math.Max(image.Data[iCol + iRow * image.Width], vMax);
                }
            }

            return vMax;
        }

        private static long GetAccumulatedQuantity(int[] histo, int iMinVal, int iMaxVal)
        {
            long quantity;
            int vMax;
            int iCnt;

            iMinVal = Math.Max(0, iMinVal);
            // Both bounds are inclusive and clipped to the histogram, so asking for 10 to 1000 on
            // a 501-bin histogram sums bins 10 to 500.
            vMax = Math.Min(histo.Length, iMaxVal + 1);
            quantity = 0;

            for (iCnt = iMinVal; iCnt < vMax; iCnt++)
            {
                quantity += histo[iCnt];
            }

            return quantity;
        }

        private static void ApplyGammaLut(ManagedImage image, ushort maxInputValue, double gamma, ushort maxOutputValue)
        {
            var iRange = maxInputValue + 1;
            var LUT = new ushort[iRange];
            int val;
            float tmp;
            var y = maxOutputValue;
            var x = maxInputValue;
            int iCnt, lCnt;
            long longSum;

            if (maxInputValue == 0)
            {
                // With a zero maximum, the single entry maps every pixel to half the output range.
                LUT[0] = (ushort)(y / 2);
            }
            else
            {
                for (val = 0; val <= maxInputValue; val++)
                {
                    tmp = (float) Math.Pow((float)val / (float)maxInputValue, gamma);
                    if (tmp > 1.0) tmp = 1.0f;
                    // Truncates toward zero; for example, maxIn 1000, gamma 0.5, maxOut 4095 and
                    // input 250 give 0.5 × 4095 = 2047.
                    LUT[val] = (ushort)(tmp * y);
                }
            }
            iCnt = image.Width * image.Height;
            for (lCnt = 0; lCnt < iCnt; lCnt++)
            {
                longSum = image.Data[lCnt];
                // Clamping to maxInputValue keeps every index inside the table.
                val = (ushort)Math.Min(x, longSum);
                image.Data[lCnt] = LUT[val];
            }
        }

        private static int[] ComputeHistogram(ManagedImage image, int maxValue)
        {
            var histo = new int[maxValue + 1];
            int n1 = histo.Length;
            int count = image.Width * image.Height;
            ushort val;
            var im = image.Data;
            uint iCnt;

            for (iCnt = 0; iCnt < count; iCnt++)
            {
                val = im[iCnt];
                if (val < n1) ++histo[val];
            }

            return histo;
        }
        #endregion
    }
}
