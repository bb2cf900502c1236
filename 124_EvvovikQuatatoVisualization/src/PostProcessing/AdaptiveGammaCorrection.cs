/*
 * Picks a gamma exponent for a 16-bit image and remaps the image in place with it. CorrectGamma
 * finds the maximum in a central crop and builds a histogram of the whole image up to that
 * maximum. It drops values below 10 and the brightest tenth of the counted pixels, then bisects
 * gamma between 0.1 and 1.0 until the mean normalized brightness of the remaining pixels is near
 * 0.25. ApplyGammaLut then overwrites every pixel through a lookup table scaled to
 * absoluteMaxValue, and the chosen gamma is returned.
 */
using System;
using System.Linq;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization.PostProcessing
{
    public class AdaptiveGammaCorrection
    {
        public static double CorrectGamma(double defaultGamma, Image2DUShortCli image, ushort absoluteMaxValue)
        {
            double gamma = defaultGamma;

            // The crop spans columns Width/4 up to Width - Width/4 and rows 20 up to Height - 20;
            // with Width 800 that is columns 200 to 599.
            int offsetX = (int)(image.Width / 4);
            int offsetY = 20;

            //crop a border of the image, vertically only if the image is high enough
            if (image.Height <= 2 * offsetY)
            {
                // With 40 rows or fewer, a 20-row margin on both sides would leave no rows, so all
                // rows are kept.
                offsetY = 0;
            }

            int newWidth = image.Width - offsetX;
            int newHeight = image.Height - offsetY;

            ushort min = FindAreaMin(image, offsetX, offsetY, newWidth, newHeight);
            ushort max = FindAreaMax(image, offsetX, offsetY, newWidth, newHeight);

            Console.WriteLine("Found min val:" + min + " max val: " + max);
            // Pixels anywhere in the image that are above the crop maximum fall outside the
            // histogram and are ignored from here on.
            int[] accumulationWindow = ComputeHistogram(image, max);

            int maxVal = max;
            // Bins below 10 are left out of this sum, the dark count and the average below.
            long histoSum = GetAccumulatedQuantity(accumulationWindow, 10, maxVal);
            Console.WriteLine("Constrained 100 Count: " + histoSum.ToString());

            long brightTail = histoSum / 10;
            long histoSum90 = histoSum - brightTail;
            long accumulated = 0;

            //skip the brightest 10% of the pixels
            while (accumulated < brightTail && maxVal > 10)
            {
                // Walks down from the top bin until at least a tenth of the counted pixels has
                // been passed, or until maxVal reaches 10; maxVal ends one below the last bin
                // taken.
                accumulated += maxVal < accumulationWindow.Length ? accumulationWindow[maxVal] : 0;
                maxVal--;
            }

            Console.WriteLine("Histo 100% Sum: " + histoSum.ToString() + " , Histo 90% Sum: " + histoSum90 + " , Histo 90% Sum index: " + maxVal);

            // dark is the divisor of the average; if it is zero the average is NaN, no bound
            // moves, and gamma stays 0.55 for all 20 iterations.
            long dark = 0;
            for (int x = 10; x <= maxVal; ++x)
            {
                dark += accumulationWindow[x];
            }

            double lowerGamma = 0.1;
            double upperGamma = 1.0;

            int iteration = 0;
            // For i below max, raising gamma lowers (i/max)^gamma, so an average above 0.25 raises
            // the lower bound and one below lowers the upper bound; if the average stays above
            // 0.25 even at 1.0, gamma approaches 1.0.
            while (iteration++ < 20)
            {
                gamma = (lowerGamma + upperGamma) / 2;

                double average = 0;

                for (int i = 10; i <= maxVal; ++i)
                {
                    average += Math.Pow((double)i / max, gamma) * accumulationWindow[i];
                }
                average /= dark;
                Console.WriteLine("Iter " + iteration + " Gamma: " + gamma + " AvgBrightness: " + average);

                if (average > 0.25)
                {
                    lowerGamma = gamma;
                }
                if (average < 0.25)
                {
                    upperGamma = gamma;
                }
                // Stops early once the average is within 1% of the 0.25 target.
                if (Math.Abs(average - 0.25) < 0.0025)
                {
                    break;
                }
            }

            ApplyGammaLut(image, max, gamma, absoluteMaxValue);

            return gamma;
        }

	    private static unsafe ushort FindAreaMin(Image2DUShortCli image, int iLeft, int iTop, int iRight, int iBottom)
		{
            // Scans the row-major pixels in columns [iLeft, iRight) and rows [iTop, iBottom) after
            // clamping to the image; an empty area returns UInt16.MaxValue.
            ushort* pSourceData = (ushort*)image.ImageDataPtr.ToPointer();
            ushort fMinVal = (ushort) UInt16.MaxValue;

            iLeft = Math.Max(iLeft, 0);
            iRight = Math.Min(iRight, image.Width);

            iTop = Math.Max(iTop, 0);
            iBottom = Math.Min(iBottom, image.Height);

            for (int y = iTop; y < iBottom; y++)
            {
                for (int x = iLeft; x < iRight; x++)
                {
                    fMinVal = (ushort)Math.Min(pSourceData[x + y * image.Width], fMinVal);
                }
            }

            return fMinVal;
		}

        private static unsafe ushort FindAreaMax(Image2DUShortCli image, int iLeft, int iTop, int iRight, int iBottom)
        {
            ushort* pSourceData = (ushort*)image.ImageDataPtr.ToPointer();
            // Uses the same scan as FindAreaMin; an empty area returns 0.
            ushort fMaxVal = 0;

            iLeft = Math.Max(iLeft, 0);
            iRight = Math.Min(iRight, image.Width);

            iTop = Math.Max(iTop, 0);
            iBottom = Math.Min(iBottom, image.Height);

            for (int y = iTop; y < iBottom; y++)
            {
                for (int x = iLeft; x < iRight; x++)
                {
                    fMaxVal = pSourceData[x + y * image.Width] > fMaxVal
                        ? pSourceData[x + y * image.Width]
                        : fMaxVal;
                }
            }

            return fMaxVal;
        }
        
        private static long GetAccumulatedQuantity(int[] histo, int iMinVal, int iMaxVal)
        {
            // Sums bins iMinVal through iMaxVal inclusive, with both bounds clamped to the array's
            // range.
            long iResult = 0;
            int iMax = Math.Min(histo.Length, iMaxVal + 1);
            for (int i = Math.Max(0, iMinVal); i < iMax; i++)
            {
                iResult += histo[i];
            }
            return iResult;
        }

        private static unsafe void ApplyGammaLut(Image2DUShortCli image, ushort maxInputValue, double gamma, ushort maxOutputValue)
        {
            //change gamma lut to size of input
            int gammaLutSize = maxInputValue + 1;
            ushort[] gammaLUT = new ushort[gammaLutSize];

            // A zero maximum would make every ratio zero divided by zero, so the single entry is
            // set to half the output range instead.
            if (maxInputValue == 0)
            {
                gammaLUT[0] = (ushort)(maxOutputValue / 2);
            }
            else
            {
                for (int i = 0; i < gammaLutSize; ++i)
                {
                    // With maxInputValue 4000, gamma 0.5 and maxOutputValue 65535, entry 1000
                    // gives (0.25)^0.5 = 0.5, which becomes 32767.
                    float value = (float)Math.Pow((float)i / (float)maxInputValue, gamma);
                    if (value > 1)
                    {
                        value = 1;
                    }
                    gammaLUT[i] = (ushort)(value * maxOutputValue);
                }
            }

            //calc image size
            int imgSize = image.Width * image.Height;

            //convert pointer
            ushort* img = (ushort*)image.ImageDataPtr.ToPointer();

            for (int i = 0; i < imgSize; ++i)
            {
                //use uint to reduce amount of conversions left
                uint pixelVal = img[i];

                // Pixels above the maximum are clamped, so they map to the top LUT entry and the
                // index stays within its maxInputValue + 1 entries.
                uint bounded = Math.Min(maxInputValue, pixelVal);
                img[i] = gammaLUT[bounded];
            }
        }

        /// <summary>
        /// Gives each pixel value from 0 through maxValue its own bin; larger values are skipped.
        /// </summary>
        private static unsafe int[] ComputeHistogram(Image2DUShortCli image, int maxValue)
        {
            //compute histogram depending on input, so the input cannot be bigger than maxVal

            int[] histogramLut = new int[maxValue + 1];

            int imgSize = image.Width * image.Height;

            ushort* img = (ushort*)image.ImageDataPtr.ToPointer();

            int iterSize = histogramLut.Length;
            for (int i = 0; i < imgSize; ++i)
            {
                ushort t = img[i];
                if (t < iterSize)
                {
                    histogramLut[t]++;
                }
            }

            return histogramLut;
        }
    }
}
